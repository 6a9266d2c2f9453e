using System;
using System.Xml;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Library;
using DrasaLio.Security;

namespace DrasaLio.Filtering;

public class FilterCondition : BaseItem, IFilterCondition
{
    protected ILocalizer _localizer;
    private IContextFactory _contextFactory { get; set; }

    private IEvaluatorFactory<string> _evaluatorFactory;

    private IEvaluator<string> Evaluator
    {
        get
        {
            if (_contextFactory != null && _evaluator == null)
            {
                _evaluatorFactory = new EvaluatorFactory<string>(_contextFactory);
                _evaluator = _evaluatorFactory.GetEvaluator(this);
            }

            return _evaluator;
        }
    }

    private IEvaluator<string> _evaluator;

    /// <summary>
    /// This determines if we ask the user to specify the value at runtime.
    /// The values they specify at runtime are not saved.
    /// </summary>
    public bool AskAtRuntime { get; set; }

    /// <summary>
    /// When AskAtRuntime is true, if this is populated, this will be the prompt shown on
    /// the FilterCriteria screen when asking the user for the value.
    /// </summary>
    public string CustomAskAtRuntimePrompt { get; set; }

    /// <summary>
    /// This will be And, Or or blank for the first condition.
    /// </summary>
    public IFilterConnection Connection
    {
        get
        {
            return _connection;
        }
        set
        {
            _connection = value;
            if (_connection != null)
            {
                _connection.SetReferences(_localizer);
            }
        }
    }

    /// <summary>
    /// This returns something like: (NameLast begins with Sm)
    /// </summary>
    public string Description
    {
        get
        {
            var desc = "";
            if (string.IsNullOrEmpty(_description))
            {
                if (Connection != null)
                {
                    desc = Connection.DisplayName + " ";
                }

                for (var i = 0; i < OpenParentheses; i++)
                {
                    desc = "(" + desc;
                }

                desc += GetFieldCaption();
                if (Operator != null)
                {
                    desc += Operator.DisplayName;
                }

                for (var i = 0; i < Values.Count; i++)
                {
                    var conditionValue = GetConditionValue(i + 1); //indexes on GetConditionValue are on a base of 1

                    //we sometimes have conditions that have multiple values
                    //handle this logic to determine whether to add the word, "and", before the final value
                    switch (Operator.MaximumNumberOfValues)
                    {
                        case 1:
                            desc += " " + conditionValue;
                            break;
                        case 2:
                            if (i == 0)
                            {
                                desc += " " + conditionValue;
                            }
                            else
                            {
                                var and = _localizer == null ? "and" : _localizer.LanguageResources["and"];
                                desc += " " + and + " " + conditionValue;
                            }
                            break;
                        default:
                            if (i == 0)
                            {
                                desc += " " + conditionValue;
                            }
                            else if (!string.IsNullOrWhiteSpace(conditionValue))
                            {
                                desc += ", " + conditionValue;
                            }
                            break;
                    }
                }

                for (var i = 0; i < CloseParentheses; i++)
                {
                    desc += ")";
                }
            }
            else
            {
                desc = _description;
            }

            return desc;
        }
        set
        {
            _description = value;
        }
    }

    public string GetConditionValue(int index)
    {
        string val;

        if (index < 1 || index > Values.Count)
        {
            return "";
        }

        var value = Values[index - 1];

        if (Type == ConditionValueTypes.Field && value.Value is Field)
        {
            val = (value.Value as Field)!.DisplayCaption;
        }
        else if (Field != null && !string.IsNullOrWhiteSpace(Field.ValueConverter))
        {
            if (Type == ConditionValueTypes.Expression)
            {
                if (value.EvaluatedValue is DateTime && IgnoreTimeComponent)
                {
                    val = ((DateTime)value.EvaluatedValue).ToString("d");
                }
                else
                {
                    val = value.EvaluatedValue.ToString();
                }
            }
            else
            {
                if (value.Value is DateTime && IgnoreTimeComponent)
                {
                    val = ((DateTime)value.Value).ToString("d");
                }
                else
                {
                    val = value.Value.ToString();
                }
            }
        }
        else if (Values.ValueType == typeof(DateTime) && IgnoreTimeComponent)
        {

            DateTime dt;
            if (value.EvaluatedValue is DateTime)
            {
                dt = (DateTime)value.EvaluatedValue;
            }
            else //try to parse if possible.
            {
                try
                {
                    dt = DateTime.Parse(value.EvaluatedValue.ToString());
                }
                catch (Exception)
                {
                    dt = DateTime.MinValue;
                }
            }
            val = dt.ToString("d");
        }
        else if (Field != null && !string.IsNullOrWhiteSpace(Field.Format) && Field.Format.Substring(0, 1) == "{" &&
            Field.Format.Substring(0, 2) != "{0")
        {
            var format = Field.Format.Substring(1, Field.Format.Length - 2);
            try
            {

                this.value = value.EvaluatedValue;
                val = Evaluator.Evaluate(format);
            }
            catch
            {
                val = value.EvaluatedValue.ToString();
            }
        }
        else if (Field != null && !string.IsNullOrWhiteSpace(Field.Format))
        {
            val = string.Format(Field.Format, value.EvaluatedValue);
        }
        else
        {
            val = value.EvaluatedValue.ToString();
        }

        if (!string.IsNullOrWhiteSpace(value.ErrorMessage))
        {
            _errorMessage = value.ErrorMessage;
        }
        return val;
    }

    /// <summary>
    /// Used by the filter criteria screen to allow the user to ignore a condition.
    /// </summary>
    public bool DisplayCondition { get; set; } = true;

    /// <summary>
    /// There is a chance when we do the expression evaluation on the value or description
    /// to have a problem and we can communicate that problem by returning an error message.
    /// The ErrorMessage is returned from GetConditionValue and the EvaluatedDescription property.
    /// </summary>
    public string ErrorMessage
    {
        get
        {
            return _errorMessage;
        }
    }

    /// <summary>
    /// This is the same as Description, but if the Description contains a custom descriptor
    /// it will return the evaluated value of the descriptor.
    /// </summary>
    public string EvaluatedDescription
    {
        get
        {
            var val = Description; //get the user-defined value.

            if (val.Substring(0, 1) == "{")
            {
                val = val.Substring(1, val.Length - 2);
                try
                {
                    val = Evaluator.Evaluate(val);
                }
                catch //this could be a simple, un-evaulable description.
                {
                }
            }

            if (_localizer != null)
            {
                val = _localizer.LanguageResources[val];
            }

            return val;
        }
    }

    /// <summary>
    /// The field we're filtering on.
    /// It should always have a value set, unless the condition is a Expression.
    /// </summary>
    public Field Field
    {
        get
        {
            if (_field == null && _fieldID != Guid.Empty && _fields != null)
            {
                _field = _fields[_fieldID];
                if (_field == null && !string.IsNullOrWhiteSpace(_fieldName))
                {
                    _field = _fields[_fieldName];
                }

                //set the value type
                if (_field != null)
                {
                    if (string.IsNullOrEmpty(_field.ValueConverter))
                    {
                        Values.ValueType = _field.DataType;
                        Values.ConvertValue = true;
                    }
                    else
                    {
                        Values.ValueType = _field.EffectiveDataType;
                        if (Type == ConditionValueTypes.Expression)
                        {
                            Values.ConvertValue = true;
                        }
                        else
                        {
                            Values.ConvertValue = false;
                        }
                    }
                }
            }

            return _field;
        }
        set
        {
            if (_field != value)
            {
                _field = value;
                if (_field != null)
                {
                    _fieldID = value.ID;
                    if (string.IsNullOrEmpty(_field.ValueConverter))
                    {
                        Values.ValueType = _field.DataType;
                        Values.ConvertValue = true;
                    }
                    else
                    {
                        Values.ValueType = _field.EffectiveDataType;
                        if (Type == ConditionValueTypes.Expression)
                        {
                            Values.ConvertValue = true;
                        }
                        else
                        {
                            Values.ConvertValue = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True if the user has entered a custom description.
    /// </summary>
    public bool HasCustomDescription
    {
        get
        {
            return !(string.IsNullOrWhiteSpace(_description));
        }
    }

    /// <summary>
    /// This property is set by the FilterCriteria screen and lets you easily ignore this
    /// condition from the FilterConditions collection.
    /// </summary>
    public bool Ignore
    {
        get
        {
            return _ignore ||
            Field == null ||
            (_fields != null && _fields[Field.ID] == null)
            ;
        }
        set
        {
            _ignore = value;
        }
    }

    /// <summary>
    /// True if this should be formatted by Date. For example if the underlying value is
    /// 10/5/16 4:30, this will show just the date.
    /// </summary>
    public bool IgnoreTimeComponent { get; set; }

    /// <summary>
    /// A number between 0 and 5 and zero is the default.
    /// </summary>
    public int OpenParentheses
    {
        get
        {
            return _openParentheses;
        }
        set
        {
            if (value < 0 || value > 5)
            {
                throw new ArgumentException("OpenParentheses must be between 1 and 5.");
            }
            _openParentheses = value;
        }
    }

    /// <summary>
    /// A number between 0 and 5.
    /// </summary>
    public int CloseParentheses
    {
        get
        {
            return _closeParentheses;
        }
        set
        {
            if (value < 0 || value > 5)
            {
                throw new ArgumentException("CloseParentheses must be between 1 and 5.");
            }
            _closeParentheses = value;
        }
    }

    /// <summary>
    /// If True, this will apply the NOT operator to the condition.
    /// </summary>
    public bool Not
    {
        get
        {
            return _not;
        }
        set
        {
            _not = value;
            if (Operator != null)
            {
                Operator.Not = value;
            }
        }
    }

    /// <summary>
    /// The description of the operator.
    /// </summary>
    public IOperator Operator
    {
        get
        {
            return _operator;
        }
        set
        {
            _operator = value;
            if (_operator != null)
            {
                ((ConditionValues)Values).maximumNumberOfValues = _operator.MaximumNumberOfValues;
                _operator.SetReferences(_localizer);
            }
        }
    }

    /// <summary>
    /// Normal this SelectedTable will be the same as the Field's table, but
    /// a user may have selected another table to indirectly query through.
    /// This may always have a value set, so you shouldn't simply check for null.
    /// In the case where the root table consists of Person and Address tables and
    /// the primary key fields are ID_Person and ID_Address, we always want to use
    /// the person table for reading properties through foreign key relationships.
    /// So they'd use ID_Person.Person.NameLast when reading the last name
    /// of the person that ID_Address belongs to. Because the FilterCriteriaControl
    /// only allows the user to select ID_Address when the selected table is Address,
    /// this is how we know the user specifically selected the Address table.
    /// </summary>
    [DontAutomaticallyTest]
    public Table SelectedTable
    {
        get
        {
            if (_selectedTable == null && _selectedTableID != Guid.Empty && _tables != null)
            {
                _selectedTable = _tables[_selectedTableID];
            }
            return _selectedTable;
        }
        set
        {
            if (_selectedTable != value)
            {
                _selectedTable = value;
                if (_selectedTable != null)
                {
                    _selectedTableID = value.ID;
                }
                else
                {
                    _selectedTableID = Guid.Empty;
                }
            }
        }
    }

    /// <summary>
    /// The values this condition is comparing the Field's value against.
    /// </summary>
    public IConditionValues Values
    {
        get
        {
            if (Field != null)
            {
                _values.ValueType = Field.EffectiveDataType;
            }
            return _values;
        }
    }

    /// <summary>
    /// The type of data that the Values contain.
    /// </summary>
    public ConditionValueTypes Type
    {
        get { return _type; }
        set
        {
            _type = value;
            ((ConditionValues)Values).type = _type;
        }
    }

    /// <summary>
    /// This controls if the condition is editable on the FilterCriteria screen.
    /// </summary>
    public bool Visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }

    public bool SaveOnRun { get; set; }
    public bool IgnoreByDefault { get; set; }

    public object value;
    private IFilterConnection _connection;
    private string _description;
    private string _errorMessage;
    private Guid _fieldID;
    private string _fieldName;
    private Field _field;
    protected IFieldCollection _fields;
    private bool _ignore;
    private int _openParentheses;
    private int _closeParentheses;
    private bool _not;
    private IOperator _operator;
    private Guid _selectedTableID;
    private Table _selectedTable;
    protected ITableCollection _tables;
    private readonly IConditionValues _values;
    private ConditionValueTypes _type;
    public bool _visible = true;

    public FilterCondition() : this(null, new OperatorEquals())
    {
    }

    public FilterCondition(Field field) : this(field, new OperatorEquals())
    {

    }

    public FilterCondition(Field field, IOperator oper)
    {
        _values = new ConditionValues();
        Field = field;
        Operator = oper;
        CustomAskAtRuntimePrompt = string.Empty;
        if (oper != null)
        {
            oper.SetReferences(_localizer);
        }
    }

    public void SetReferences(ILocalizer localizer, IFieldCollection fields, IContextFactory contextFactory, ITableCollection tables)
    {
        _localizer = localizer;
        _fields = fields;
        _contextFactory = contextFactory;
        _tables = tables;
        ((ConditionValues)Values).contextFactory = contextFactory;
        ((ConditionValues)Values).fields = fields;
    }

    protected virtual string GetFieldCaption()
    {
        string caption = "";
        if (Field != null)
        {
            caption = Field.DisplayCaption + " ";
        }
        return caption;
    }

    public virtual void Serialize(XmlElement parent)
    {
        var doc = parent.OwnerDocument;
        XmlElement node;

        var filter = doc.CreateElement("filter");
        parent.AppendChild(filter);

        var id = doc.CreateElement("id");
        id.InnerText = ID.ToString();
        filter.AppendChild(id);

        node = doc.CreateElement("field");
        if (Field != null)
        {
            node.InnerText = Field.ID.ToString();
        }
        filter.AppendChild(node);

        node = doc.CreateElement("fieldname");
        if (Field != null)
        {
            node.InnerText = Field.Name;
        }
        filter.AppendChild(node);

        node = doc.CreateElement("operator");
        node.InnerText = Operator.GetClassName();
        filter.AppendChild(node);

        node = doc.CreateElement("not");
        node.InnerText = Operator.Not.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("connection");
        if (Connection != null)
        {
            node.InnerText = Connection.GetClassName();
        }
        filter.AppendChild(node);

        node = doc.CreateElement("openparen");
        node.InnerText = OpenParentheses.ToString();
        filter.AppendChild(node);

        node = doc.CreateElement("closeparen");
        node.InnerText = CloseParentheses.ToString();
        filter.AppendChild(node);

        node = doc.CreateElement("ignore");
        node.InnerText = Ignore.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("ignoretime");
        node.InnerText = IgnoreTimeComponent.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("askatruntime");
        node.InnerText = AskAtRuntime.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("saveonrun");
        node.InnerText = SaveOnRun.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("ignorebydefault");
        node.InnerText = IgnoreByDefault.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("customaskatruntimeprompt");
        node.InnerText = CustomAskAtRuntimePrompt;
        filter.AppendChild(node);

        node = doc.CreateElement("display");
        node.InnerText = DisplayCondition.ToString().ToLower();
        filter.AppendChild(node);

        node = doc.CreateElement("type");
        node.InnerText = Type.ToString();
        filter.AppendChild(node);

        var valuesNode = doc.CreateElement("values");
        filter.AppendChild(valuesNode);

        foreach (IConditionValue item in Values)
        {
            var value = doc.CreateElement("value");
            valuesNode.AppendChild(value);
            if (item.Value == null)
            {
                value.InnerText = "";
            }
            else if (Type == ConditionValueTypes.Field)
            {
                value.InnerText = ((Field)item.Value).ID.ToString();
            }
            else if ((Type == ConditionValueTypes.Literal) && (item.ValueType == typeof(DateTime)) && (!string.IsNullOrWhiteSpace(item.Value.ToString())))
            {
                value.InnerText = ((DateTime)item.Value).ToString("yyyy-MM-dd HH:mm:ss");
            }
            else if (!string.IsNullOrWhiteSpace(item.Value.ToString()))
            {
                value.InnerText = item.Value.ToString();
            }
        }

        node = doc.CreateElement("description");
        if (HasCustomDescription)
        {
            node.InnerText = _description;
        }
        filter.AppendChild(node);

        node = doc.CreateElement("selectedtable");
        if (SelectedTable != null)
        {
            node.InnerText = SelectedTable.ID.ToString();
        }
        filter.AppendChild(node);
    }

    public virtual void Deserialize(XmlNode node, IFieldCollection fields)
    {
        ID = Guid.Parse(node.SelectSingleNode("id")!.InnerText);
        var fieldID = node.SelectSingleNode("field")!.InnerText;
        if (!string.IsNullOrEmpty(fieldID))
        {
            _fieldID = Guid.Parse(fieldID);
        }
        _fieldName = node.SelectSingleNode("fieldname")!.InnerText;
        var operType = node.SelectSingleNode("operator")!.InnerText;
        var nsOperType = operType.GetFullClassName(typeof(FilterCondition));
        var assembly = Assembly.GetAssembly(typeof(FilterCondition));
        Operator = (IOperator)assembly!.CreateInstance(nsOperType);
        Operator.SetReferences(_localizer);
        Not = Convert.ToBoolean(node.SelectSingleNode("not")!.InnerText);
        var connectionName = node.SelectSingleNode("connection")!.InnerText;
        if (connectionName != "")
        {
            var nsConnectionType = connectionName.GetFullClassName(typeof(FilterCondition));
            Connection = (IFilterConnection)assembly.CreateInstance(nsConnectionType);
            Connection.SetReferences(_localizer);
        }
        OpenParentheses = int.Parse(node.SelectSingleNode("openparen")!.InnerText);
        CloseParentheses = int.Parse(node.SelectSingleNode("closeparen")!.InnerText);
        XmlNode? xmlNode = node.SelectSingleNode("ignore");
        if (xmlNode != null)
        {
            Ignore = Convert.ToBoolean(xmlNode.InnerText);
        }
        IgnoreTimeComponent = Convert.ToBoolean(node.SelectSingleNode("ignoretime")!.InnerText);
        AskAtRuntime = Convert.ToBoolean(node.SelectSingleNode("askatruntime")!.InnerText);
        xmlNode = node.SelectSingleNode("saveonrun");
        if (xmlNode != null)
        {
            SaveOnRun = Convert.ToBoolean(xmlNode.InnerText);
        }

        xmlNode = node.SelectSingleNode("ignorebydefault");
        if (xmlNode != null)
        {
            IgnoreByDefault = Convert.ToBoolean(xmlNode.InnerText);
        }

        xmlNode = node.SelectSingleNode("customaskatruntimeprompt");
        if (xmlNode != null)
        {
            CustomAskAtRuntimePrompt = xmlNode.InnerText;
        }
        xmlNode = node.SelectSingleNode("display");
        if (xmlNode != null)
        {
            DisplayCondition = Convert.ToBoolean(xmlNode.InnerText);
        }
        xmlNode = node.SelectSingleNode("type");
        if (xmlNode != null)
        {
            Type = (ConditionValueTypes)Enum.Parse(typeof(ConditionValueTypes), xmlNode.InnerText);
        }
        var valueNodes = node.SelectNodes("values/value");
        foreach (XmlNode value in valueNodes!)
        {
            ConditionValue conditionValue = new ConditionValue();
            conditionValue._deserializedValue = value.InnerText; //we need the field to set the value first because that determines the value type
            Values.Add(conditionValue);
        }

        xmlNode = node.SelectSingleNode("description");
        if (xmlNode != null)
        {
            _description = xmlNode.InnerText;
        }

        xmlNode = node.SelectSingleNode("selectedtable");
        if (xmlNode != null)
        {
            var selectedTableID = xmlNode.InnerText;
            if (!string.IsNullOrWhiteSpace(selectedTableID))
            {
                _selectedTableID = Guid.Parse(selectedTableID);
            }
        }
    }

    public override string ToString()
    {
        return Description;
    }
}
