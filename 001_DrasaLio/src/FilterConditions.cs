using System;
using System.Linq;
using System.Text;
using System.Xml;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Security;

namespace DrasaLio.Filtering;

public class FilterConditions : BaseObservableCollection<IFilterCondition>, IFilterConditions
{
    private IContextFactory _contextFactory { get; set; }

    public string nodeName;

    public FilterConditions()
    {
    }

    public FilterConditions(IFieldCollection? fields, ILocalizer? localizer, IContextFactory? contextFactory,
        ITableCollection tables)
    {
        _fields = fields;
        _localizer = localizer;
        _contextFactory = contextFactory;
        _tables = tables;
    }

    public string GetDescription()
    {
        IFilterCondition cond;
        var openParen = 0;
        var closeParen = 0;
        int displayedCount = 0;
        bool ignoreConnection = false;
        IFilterConnection? connection = null;
        var retval = new StringBuilder();
        for (var i = 0; i < Count; i++)
        {
            cond = this[i];
            if (!cond.Ignore && cond.DisplayCondition && cond.Visible)
            {
                displayedCount++;
                if ((displayedCount > 1) && cond.Connection == null)
                {
                    throw new InvalidOperationException("This isn't the first condition and Connection is blank.");
                }
                if (displayedCount > 1)
                {
                    retval.Append(' ');
                }
                if (ignoreConnection)
                {
                    connection = cond.Connection;
                    cond.Connection = null;
                }

                retval.Append(cond.EvaluatedDescription);
                if (ignoreConnection)
                {
                    cond.Connection = connection;
                    ignoreConnection = false;
                }

                openParen += cond.OpenParentheses;
                closeParen += cond.CloseParentheses;
            }
            else if (displayedCount == 0)
            {
                ignoreConnection = true;
            }
        }

        if (openParen > closeParen)
        {
            retval.Append(')');
        }
        else if (openParen < closeParen)
        {
            retval.Insert(0, "(");
        }
        return retval.ToString();
    }

    public IFilterCondition New(Field field)
    {
        var cond = new FilterCondition(field);
        Add(cond);
        return cond;
    }

    public IFilterCondition New(Guid fieldID)
    {
        Field field = _fields![fieldID];
        return New(field);
    }

    public IFilterCondition? this[Guid id]
    {
        get
        {
            return this.Where(c => c.ID == id).FirstOrDefault();
        }
    }

    protected override IFilterCondition CreateItem()
    {
        return new FilterCondition();
    }

    protected override void SetItemProperties(IFilterCondition item)
    {
        ((FilterCondition)item).SetReferences(_localizer, _fields, _contextFactory, _tables);
    }

    protected override void InsertItem(int index, IFilterCondition item)
    {
        base.InsertItem(index, item);
        if (item.Connection == null && index > 0)
        {
            item.Connection = new AndConnection();
        }
    }

    public void SetReferences(IFieldCollection? fields, ILocalizer? localizer, IContextFactory? contextFactory)
    {
        _fields = fields;
        _localizer = localizer;
        _contextFactory = contextFactory;
    }

    public void SaveCollection(XmlNode? parent)
    {
        XmlElement node;
        if (parent!.OwnerDocument == null)
        {
            node = ((XmlDocument)parent).CreateElement(nodeName);
        }
        else
        {
            node = parent.OwnerDocument.CreateElement(nodeName);
        }

        parent.AppendChild(node);

        //only save the criteria that is visible
        foreach (var item in this.Where(f => f.Visible))
        {
            ((FilterCondition)item).Serialize(node);
        }
    }

    public void LoadCollection(XmlNode parent)
    {
        Clear();
        var nodes = parent.SelectNodes(nodeName + "/filter");
        foreach (XmlNode node in nodes!)
        {
            FilterCondition cond = new FilterCondition();
            SetItemProperties(cond);
            cond.Deserialize(node, _fields);
            Add(cond);
        }
    }

    public void LoadCollection(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        nodeName = "filters";
        LoadCollection(doc);
    }

    public string SaveCollection()
    {
        XmlDocument doc = new XmlDocument();
        nodeName = "filters";
        SaveCollection(doc);
        return doc.OuterXml;
    }

    public IFilterCondition GetConditionByField(string fieldName)
    {
        var upperFieldName = fieldName.ToUpper();
        return this.Where(f => f.Field!.Name.ToUpper() == upperFieldName).FirstOrDefault()!;
    }

    public IFilterConditions Clone()
    {
        //this is done through serialization/deserialization

        nodeName = "filters";
        var retval = new FilterConditions() as IFilterConditions;
        ((FilterConditions)retval).SetReferences(_fields, _localizer, _contextFactory);
        ((FilterConditions)retval).nodeName = "filters";
        foreach (var cond in this)
        {
            var newCond = retval.New(cond.Field!) as FilterCondition;
            var doc = new XmlDocument();

            var parentNode = doc.CreateElement(nodeName);
            ((FilterCondition)cond).Serialize(parentNode);

            var condNode = parentNode.SelectSingleNode("filter");
            ((FilterCondition)newCond!).Deserialize(condNode!, _fields);

            //the expression evaluator by default does the entire expression, so we
            //need to take the un-expression evaluated version of the values
            //from the original and set them on the new condition
            for (var i = 0; i < ((FilterCondition)newCond).Values.Count; i++)
            {
                ((FilterCondition)newCond).Values[i].EvaluatedValue = ((FilterCondition)cond).Values[i].EvaluatedValue;
            }

            ((FilterCondition)newCond).Ignore = ((FilterCondition)cond).Ignore;

            if (cond.Operator is OperatorBlank)
            {
                ((OperatorBlank)newCond.Operator!).BlankValue = ((OperatorBlank)cond.Operator).BlankValue;
            }

            newCond.CustomAskAtRuntimePrompt = cond.CustomAskAtRuntimePrompt;
        }
        return retval;
    }

    private IFieldCollection? _fields;
    private readonly ITableCollection _tables;
    private ILocalizer? _localizer;
}
