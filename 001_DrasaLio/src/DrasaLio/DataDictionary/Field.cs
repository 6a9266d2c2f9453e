using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// A class that describes a single field.
    /// </summary>
    public class Field : MetaDataObject, IField
    {
        protected IFieldCollection _fields;
        public string tableGUID = string.Empty;
        protected bool _allowValues = true;
        private string _alias; 
        private readonly List<string> _dataSources = new List<string>();
        public string _dataType { get; set; } = typeof(string).ToString();
        private ITableCollection _tables;
        private DrasaLio.Plugins.IPluginRepository _plugins;
        private List<Table> _appearsInTables;
        public List<string> AppearsInTableIDs { get; set; } = new List<string>();
        public int TableUId { get; set; }
        public List<Guid> MetaDataRoles { get; set; } = new List<Guid>();

        [NotMapped]
        public Dictionary<Guid, string> UnloadedFields = new Dictionary<Guid, string>();
        private readonly object _lockObject = new object();

        #region Constructors

        public Field() { }

        public Field(string name)
        {
            this.Name = name;
        }

        #endregion Constructors

        #region Public Properties

        [NotMapped]
        public string EnumFieldData { get; set; }

        [NotMapped]
        public string RelatedFieldData { get; set; }

        [NotMapped]
        public List<Guid> FieldRefIDs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this field will display the full range of
        /// values available when it is a filter or parameter.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public virtual bool AllowValues
        {
            get
            {
                if (this.DataType != null && this.DataType == typeof(bool))
                {
                    return false;
                }
                return this._allowValues;
            }

            set
            {
                if (this._allowValues != value)
                {
                    this._allowValues = value;
                    this.OnPropertyChanged(nameof(AllowValues));
                }
            }
        }

        /// <summary>
        /// Collection of tables that reference this field.
        /// </summary>
        public List<Table> AppearsInTables
        {
            get
            {
                if (this._appearsInTables == null)
                {
                    this._appearsInTables = new List<Table>();
                }
                if(_tables != null && this._appearsInTables.Count == 0 && AppearsInTableIDs != null && AppearsInTableIDs.Count > 0)
                {
                    // Need to refresh
                    for(int x = 0; x < AppearsInTableIDs.Count; x++)
                    {
                        var tbl = _tables[Guid.Parse(AppearsInTableIDs[x])];
                        if(tbl != null)
                        {
                            _appearsInTables.Add(tbl);
                        }
                    }
                }
                return this._appearsInTables;
            }
        }

        /// <summary>
        /// Gets or sets a caption that can be show to the user as descriptive text.
        /// </summary>
        public string Caption
        {
            get
            {
                return this._caption;
            }
            set
            {
                if (this._caption != value)
                {
                    this._caption = value;
                    this.OnPropertyChanged(nameof(Caption));
                }
            }
        }

        private string _caption = "";

        /// <summary>
        /// Gets or sets textual comments associated with the report.
        /// </summary>
        public string Comments
        {
            get
            {
                return this._comments;
            }
            set
            {
                if (this._comments != value)
                {
                    this._comments = value;
                    this.OnPropertyChanged(nameof(Comments));
                }
            }
        }

        private string _comments = "";

        /// <summary>
        /// Gets or sets the content type.
        /// </summary>
        public ContentTypes ContentType
        {
            get
            {
                return this._contentType;
            }
            set
            {
                if (this._contentType != value)
                {
                    this._contentType = value;
                    this.OnPropertyChanged(nameof(ContentType));
                }
            }
        }

        private ContentTypes _contentType;

        /// <summary>
        /// Identifiers related to identification and priority of datasources
        /// </summary>
        public List<string> DataSources
        {
            get
            {
                return this._dataSources;
            }
        }

        /// <summary>
        /// Gets or sets the data type of the field.
        /// </summary>
        [NotMapped]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreDataMember]
        public Type DataType
        {
            get
            {
                if (string.IsNullOrEmpty(this._dataType))
                {
                    return typeof(string);
                }
                return Type.GetType(this._dataType);
            }

            set
            {
                if (value != null)
                {
                    var t = value.ToString();
                    if (this._dataType != t)
                    {
                        this._dataType = value.ToString();
                        this.OnPropertyChanged("DataType");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the summary function.
        /// </summary>
        public SummaryTypes DefaultSummaryType
        {
            get
            {
                return this._defaultSummaryType;
            }
            set
            {
                if (this._defaultSummaryType != value)
                {
                    this._defaultSummaryType = value;
                    this.OnPropertyChanged(nameof(DefaultSummaryType));
                }
            }
        }

        private SummaryTypes _defaultSummaryType;

        /// <summary>
        /// User visible text.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public string DisplayCaption
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.Caption))
                {
                    var dcaption = this._evaluatorFactory == null ? this.Caption : this._evaluatorFactory.EvaluateExpression(this.Caption, this);
                    if (this._localizer != null)
                    {
                        this._displayCaption = this._localizer.LanguageResources[dcaption];
                    }
                    else
                    {
                        this._displayCaption = dcaption;
                    }
                }

                return this._displayCaption;
            }
        }

        private string _displayCaption;

        /// <summary>
        /// User visible text.
        /// </summary>
        public string DisplayHeading
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.Heading))
                {
                    var dheading = this._evaluatorFactory == null ? this.Heading : this._evaluatorFactory.EvaluateExpression(this.Heading, this);
                    if (this._localizer != null)
                    {
                        this._displayHeading = this._localizer.LanguageResources[dheading];
                    }
                    else
                    {
                        this._displayHeading = dheading;
                    }
                }

                return this._displayHeading;
            }
        }

        private string _displayHeading;

        /// <summary>
        /// Effective datatype of the field, used when applying formats and such.
        /// </summary>
        [NotMapped]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreDataMember]
        public Type EffectiveDataType
        {
            get
            {
                // we found that using the OutputDataType was needed when you have a field that returns a non-string datatype from its ValuesMethod
                var t = this.OutputDataType ?? this.DataType;

                if (this.OutputDataType == null && !string.IsNullOrWhiteSpace(this.ValueConverter) && this._plugins != null)
                {
                    var plugin = _plugins.ValueConverters.GetPluginByName(this.ValueConverter);
                    if (plugin != null)
                    {
                        t = plugin.Metadata.TargetType;
                    }
                }
                return t;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the field is a favorite.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public bool Favorite
        {
            get
            {
                return this._favorite;
            }
            set
            {
                this._favorite = value;
            }
        }

        /// <summary>
        /// String List of fieldReference ids and names if provided so an item can be variables created without the full object being available.
        /// ie "12283bd3-b1be-4e3f-bdcb-5268325df26f,Name"
        /// don't pass GUID or Name index or any other value to get GUID and Name from the FieldList.
        /// </summary>
        /// 
        public List<string> FieldRefs
        {
            get
            {
                var fieldList = new List<string>();
                foreach(Field i in FieldList)
                {
                    fieldList.Add($"{i.ID.ToString()},{i.Name}");
                }

                foreach(var i in UnloadedFields.Keys)
                {
                    fieldList.Add($"{i.ToString()},{UnloadedFields[i]}");
                }

                return fieldList;
            }
            set
            {
                if (value != null)
                {
                    foreach (var fieldGuid in value)
                    {
                        if(string.IsNullOrEmpty(fieldGuid))
                        {
                            continue;
                        }

                        if (fieldGuid.Contains(','))
                        {
                            var vals = fieldGuid.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            if (!UnloadedFields.ContainsKey(Guid.Parse(vals[0])) && vals.Length > 1)  //we may have to SetFieldList before FieldRefs
                            {
                                UnloadedFields.Add(Guid.Parse(vals[0]), vals[1]);
                            }
                        }
                        else
                        {
                            if (!UnloadedFields.ContainsKey(Guid.Parse(fieldGuid)))  //we may have to SetFieldList before FieldRefs
                            {
                                UnloadedFields.Add(Guid.Parse(fieldGuid), string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fields related to another field.
        /// Used for substitution fields to include external fields
        /// 
        /// when being used __::ExternalFields::__ is substituted for a join of ALL fields in FieldList
        /// or use 
        /// {0} or {1...n} to place fieldlist objects positionaly
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public virtual List<Field> FieldList
        {
            get
            {
                lock (_lockObject)
                {
                    if (_fieldList == null)
                    {
                        _fieldList = new List<Field>();
                    }

                    if (_fields == null) { return _fieldList; }

                    if (UnloadedFields.Count > 0)
                    {
                        foreach (var key in UnloadedFields.Keys.Select(x => x).ToList())
                        {
                            var field = _fields[key];
                            if (field == null) { field =  _fields[UnloadedFields[key]]; }
                            if (field != null)
                            {
                                _fieldList.Add(field);
                                UnloadedFields.Remove(key);
                            }
                        }
                    }
                }
                return _fieldList;
            }
        }

        /// <summary>
        /// Gets or sets a field name shown internally by Horizons.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public virtual string FieldName { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not users can apply filters to this field.
        /// </summary>
        public bool Filterable
        {
            get
            {
                return this._filterable;
            }
            set
            {
                if (this._filterable != value)
                {
                    this._filterable = value;
                    this.OnPropertyChanged(nameof(Filterable));
                }
            }
        }

        public bool _favorite = true;
        private List<Field> _fieldList;
        private bool _filterable = true;

        /// <summary>
        /// Gets or sets a format string applied to content when displayed by the reports.
        /// </summary>
        public string Format
        {
            get
            {
                return this._format;
            }
            set
            {
                if (this._format != value)
                {
                    this._format = value;
                    this.OnPropertyChanged(nameof(Format));
                }
            }
        }

        private string _format = "";

        /// <summary>
        /// User displayed heading that should describe the content of the field
        /// </summary>
        public string Heading
        {
            get
            {
                if (string.IsNullOrEmpty(this._heading))
                {
                    return this.Caption;
                }
                return this._heading.Replace("\\n", "\n");
            }
            set
            {
                if (this._heading != value)
                {
                    this._heading = value;
                    this.OnPropertyChanged(nameof(Heading));
                }
            }
        }
        private string _heading = "";

        /// <summary>
        /// Gets a value indicating whether the field will ignore the time component.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public bool IgnoreTimeComponent
        {
            get
            {
                return this.Format == "{0:d}";
            }
        }

        /// <summary>
        /// Gets or sets the name used by tables and queries to refer to this field.
        /// </summary>
        /// <remarks>This name must be unique accross all tables and other query members.</remarks>
        [Library.DontAutomaticallyTest]
        public override string Name
        {
            get
            {
                if (Loading || this.Table == null)
                {
                    return this._name;
                }

                return this.Table.Name + "." + this.FieldName;
            }

            set
            {
                if (this._name != value)
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        throw new System.ArgumentException("Name cannot be blank or null.");
                    }
                    this._name = value;
                    this.OnPropertyChanged(nameof(Name));
                    this.FieldName = StringFunctions.GetFieldName(value);
                    this._alias = StringFunctions.GetTableName(value);
                    if (!this.Loading && this._tables != null && this._tables[this._alias] != null)
                    {
                        this.tableGUID = this._tables[this._alias].ID.ToString();
                    }
                }
            }
        }
        private string _name;

        /// <summary>
        /// Gets or sets the ordering of the field, lowest order is first
        /// </summary>
        public int Order
        {
            get
            {
                return this._order;
            }
            set
            {
                if (this._order != value)
                {
                    this._order = value;
                    this.OnPropertyChanged(nameof(Order));
                }
            }
        }
        private int _order;

        /// <summary>
        /// Gets and Sets the Value of the Field _outputDataType
        /// </summary>
        public string _outputDataType { get; set; }

        /// <summary>
        /// Gets or sets the output data type of the field.
        /// </summary>
        [NotMapped]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreDataMember]
        public Type OutputDataType
        {
            get
            {
                if (string.IsNullOrEmpty(this._outputDataType))
                {
                    return null;
                }
                return Type.GetType(this._outputDataType);
            }

            set
            {
                if (value != null)
                {
                    this._outputDataType = value.ToString();
                }
                else
                {
                    this._outputDataType = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets PluginData associated with the report information.
        /// </summary>
        public string PluginData
        {
            get
            {
                return this._pluginData;
            }
            set
            {
                if (this._pluginData != value)
                {
                    this._pluginData = value;
                    this.OnPropertyChanged(nameof(PluginData));
                }
            }
        }

        private string _pluginData = "";

        /// <summary>
        /// Gets or sets a value showing if this field may be displayed by the reports.
        /// </summary>
        public bool Reportable
        {
            get
            {
                return this._reportable;
            }
            set
            {
                if (this._reportable != value)
                {
                    this._reportable = value;
                    this.OnPropertyChanged("Reportable");
                }
            }
        }

        private bool _reportable = true;

        /// <summary>
        /// Role Refs used to apply metaRoleFilters
        /// </summary>
        [NotMapped]
        public List<Role> Roles
        {
            get
            {
                if (this._roles == null)
                {
                    this._roles = new List<Role>();
                }
                return this._roles;
            }
        }

        private List<Role> _roles;

        /// <summary>
        /// Gets or sets a value indicating whether the field can be sorted.
        /// </summary>
        public bool Sortable
        {
            get
            {
                return this._sortable;
            }
            set
            {
                if (this._sortable != value)
                {
                    this._sortable = value;
                    this.OnPropertyChanged(nameof(Sortable));
                }
            }
        }
        private bool _sortable = true;

        /// <summary>
        /// Gets a reference to the parent table.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public Table Table
        {
            get
            {
                if (this._table == null && this._tables != null && this._tables.Count > 0)
                {
                    if(TableUId > 0)
                    {
                        this._table = _tables.FirstOrDefault(x => x.UId == TableUId);
                        if (this._table != null)
                        {
                            tableGUID = this._table.ID.ToString();
                        }
                    }
                    if (this._table == null && string.IsNullOrWhiteSpace(this.tableGUID) && !string.IsNullOrWhiteSpace(this._alias))
                    {
                        this.tableGUID = _tables[this._alias]?.ID.ToString() ?? string.Empty;
                    }
                    if (!string.IsNullOrWhiteSpace(this.tableGUID))
                    {
                        this._table = this._tables[Guid.Parse(this.tableGUID)];
                    }
                    if (this._table == null && !string.IsNullOrWhiteSpace(this._alias))
                    {
                        this._table = this._tables[this._alias];
                        if (this._table != null)
                        {
                            this.tableGUID = this._table.ID.ToString();
                        }
                    }
                }
                return this._table;
            }

            set
            {
                if (this._table != value)
                {
                    this._table = value;
                    if (this._table == null)
                    {
                        this.tableGUID = "";
                    }
                    else
                    {
                        this.tableGUID = value.ID.ToString();
                    }
                    this.OnPropertyChanged("Table");
                }
            }
        }
        private Table _table;

        /// <summary>
        /// tenant of item (used in multi-tenant environments)
        /// </summary>
        public Guid? TenantID { get; set; }

        /// <summary>
        /// tenant of item (used in multi-tenant environments)
        /// </summary>
        [NotMapped]
        [Library.DontAutomaticallyTest()]
        public Tenant Tenant
        {
            get
            {
                return this._tenant;
            }
            set
            {
                this._tenant = value;
                if (this._tenant != null)
                {
                    this.TenantID = value.ID;
                    this.OnPropertyChanged(nameof(Tenant));
                }
            }
        }
        private Tenant _tenant;

        /// <summary>
        /// Gets or sets a value indicating whether or not to remove trailing spaces when displaying text.
        /// </summary>
        [Library.DontAutomaticallyTest]
        public bool TrimTrailingSpaces
        {
            get
            {
                if (this.DataType == typeof(string) && !(this is CalculatedField))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the name of a value converter that will adjust values before displaying them.
        /// </summary>
        public string ValueConverter
        {
            get
            {
                return this._valueConverter;
            }
            set
            {
                if (this._valueConverter != value)
                {
                    this._valueConverter = value;
                    this.OnPropertyChanged("ValueConverter");
                }
            }
        }

        private string _valueConverter = "";

        /// <summary>
        /// Gets or sets the name of a value provider that will provide values for this field.
        /// </summary>
        public string ValuesMethod
        {
            get
            {
                return this._valuesMethod;
            }
            set
            {
                if (this._valuesMethod != value)
                {
                    this._valuesMethod = value;
                    this.OnPropertyChanged("ValuesMethod");
                }
            }
        }

        private string _valuesMethod = "";

        #endregion Public Properties

        #region Public Methods

        public void SetFieldList(string[] fields)
        {
            foreach(var field in fields)
            {
                FieldList.Add(_fields[Guid.Parse(field)]);
            }
        }

        internal int GetFieldListCount()
        {
            if (_fieldList != null)
            {
                return _fieldList.Count;
            }
            return 0;
        }

        /// <summary>
        /// Sets references to external objects after creation or object graph serialization.
        /// </summary>
        /// <param name="localizer">service used to localized headings, captions, and tool tips.</param>
        /// <param name="evaluatorFactory">service used to evaluate expressions.</param>
        /// <param name="tables">collection of tables used to lookup related fields.</param>
        /// <param name="fields">collection of fields used to lookup related fields.</param>
        /// <param name="plugins">service used to locate plug-ins.</param>
        public void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IFieldCollection fields, IPluginRepository plugins)
        {
            base.SetReferences(localizer, evaluatorFactory);
            this._tables = tables;
            this._fields = fields;
            this._plugins = plugins;
        }

        #endregion Public Methods

        #region Protected Members

        protected void FieldListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("FieldList");
        }

        protected void AppearsInTablesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("AppearsInTables");
        }
        #endregion Protected Members

    }
}
