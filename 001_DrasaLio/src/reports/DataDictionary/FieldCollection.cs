/*
 * Keeps the report field dictionary in the "Fields" table and filters every read by what the
 * current user may see. Rows are turned into Field objects in three steps. CheckDeserializedItem
 * first picks plain, calculated or grouping-calculated from the row, CreateItem then builds that
 * kind, and Deserialize fills it from columns addressed by number. Serialize turns list-valued
 * properties into newline-separated text for the update statement, and the helper methods parse
 * that text back. Count, CopyTo, Contains, the indexers and Where all pass through CanUserAccess,
 * which checks roles, formula ownership, plugin versions and tenant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using DrasaLio.Storage;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using System.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Security;
using DrasaLio.Plugins;
using DrasaLio.Localization;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using DrasaLio.ConfigurationManager;
using DrasaLio.Filtering;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public class FieldCollection: MetaDataCollection<Field>, IFieldCollection
    {
        private readonly ITableCollection _tables;
        private readonly ISecurity _security;
        private readonly IMetaDataRoleCollection _roles;
        private readonly IProjectSettings _projectSettings;

        /// <summary>
        /// When true during Deserialize, every calculated field read is marked as a user-defined
        /// formula.
        /// </summary>
        public bool loadingFormulas;

        /// <summary>
        /// Optional configuration file for the formulas connection; SaveItem and DeleteItem switch
        /// the provider to it only when it is not blank.
        /// </summary>
        internal string formulasConfigFile;
        internal string formulasConnectionName = "formulas";
        /// <summary>
        /// Becomes true once any stored role ID resolves to a role in DeserializeRoles; nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool _usingRoles;

        public bool UsingRoles
        {
            get { return _usingRoles; }
        }

        /// <summary>
        /// When set, SetItemProperties hands this collection to each loaded field instead of the
        /// current one, so the fields resolve references against it.
        /// </summary>
        private readonly FieldCollectionEF _parentFields;

        public FieldCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory,
            IPluginRepository plugins, ILogger logger, ITableCollection tables, ISecurity security, IMetaDataRoleCollection roles, IProjectSettings projectSettings, FieldCollectionEF parentFields = null)
            : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _tables = tables;
            _security = security;
            _roles = roles;
            _projectSettings = projectSettings;
            // Deserialize reads by column number, and those numbers follow this column order (ID
            // is 0, TenantID is 30), so a new column must go at the end or every ordinal shifts.
            _createTable = "create table Fields (ID char(36) not null primary key, Name varchar(128), TableID char(36), DataType varchar(40), OrderNum int, Caption varchar(60), Heading varchar(60), Expression text, ExpressionType int, Format varchar(60), Reportable bit, Sortable bit, Filterable bit, Comments text, AllowValues bit, ValueConverter text, PluginData text, ValuesMethod text, ContentType int, FieldList text, Roles text, UserDefined text, Version varchar(20), Updated datetime, DefaultSummaryType int, FilterConditions text, GroupingFields text, SummaryType int, AppearsInTables text, OutputDataType varchar(40), TenantID char(36))";
            // Each @name here must match a parameter added in Serialize; @ID, @UserDefined,
            // @Version and @Updated are not added in that method.
            _updateTable = "update Fields set Name=@Name, TableID=@Table, DataType=@DataType, OrderNum=@Order, Caption=@Caption, Heading=@Heading, Expression=@Expression, ExpressionType=@ExpressionType, Format=@Format, Reportable=@Reportable, Sortable=@Sortable, Filterable=@Filterable, Comments=@Comments, AllowValues=@AllowValues, ValueConverter=@ValueConverter, PluginData=@PluginData, ValuesMethod=@ValuesMethod, ContentType=@ContentType, FieldList=@FieldList, Roles=@Roles, UserDefined=@UserDefined, Version=@Version, Updated=@Updated, DefaultSummaryType=@DefaultSummaryType, FilterConditions=@FilterConditions, GroupingFields=@GroupingFields, SummaryType=@SummaryType, AppearsInTables=@AppearsInTables, OutputDataType=@OutputDataType, TenantID=@TenantID where ID=@ID";
            _tableName = "Fields";
            // Several fields may share a name, so a name lookup can match more than one field, and
            // the qualified-path fallback in the string indexer narrows by database and schema.
            _allowDuplicateNames = true;
            _parentFields = parentFields;
        }

        /// <summary>
        /// Per-row flags set by CheckDeserializedItem, read by CreateItem and Deserialize, and
        /// cleared again at the end of Deserialize.
        /// </summary>
        protected bool _createCalculatedField;
        protected bool _createGroupingCalculatedField;

        /// <summary>
        /// The grouping flag is checked first because a grouping row may also have a non-field
        /// expression type; it must still produce GroupingCalculatedField.
        /// </summary>
        protected override Field CreateItem()
        {
            if (_createGroupingCalculatedField)
                return new GroupingCalculatedField();
            else if (_createCalculatedField)
                return new CalculatedField();
            else
                return new Field();
        }

        /// <summary>
        /// Must run for a row before CreateItem and Deserialize, since both depend on the flags set
        /// here. A non-blank GroupingFields column (26) selects a grouping field. Otherwise an
        /// ExpressionType (column 8) other than Field selects a calculated field, and anything else
        /// stays a plain Field.
        /// </summary>
        protected override void CheckDeserializedItem(IDataReader reader)
        {
            _createCalculatedField = false;
            _createGroupingCalculatedField = false;

            var groupingFieldsString = reader.GetValue(26).ToString();

            var expressionType = (ExpressionTypes)reader.GetInt32(8);

            if (!string.IsNullOrWhiteSpace(groupingFieldsString))
            {
                _createGroupingCalculatedField = true;
            }
            else if (expressionType != ExpressionTypes.Field)
            {
                _createCalculatedField = true;
            }
        }

        /// <summary>
        /// Wires the localizer, evaluator, tables, plugins and owning collection into each loaded
        /// field. A grouping field also needs its filter conditions wired to the same collection.
        /// </summary>
        protected override void SetItemProperties(Field item)
        {
            IFieldCollection fields;
            fields = this;
            if (_parentFields != null)
                fields = _parentFields;
            item.SetReferences(_localizer, _evaluatorFactory, _tables, fields, _plugins);
            var groupingCalculatedField = item as GroupingCalculatedField;
            if (groupingCalculatedField != null)
            {
                // The context factory stays null when no evaluator factory was supplied.
                IContextFactory factory = null;
                if (_evaluatorFactory != null)
                    factory = _evaluatorFactory.ContextFactory;
                ((FilterConditions)groupingCalculatedField.FilterConditions).SetReferences(fields, _localizer, factory);
            }
        }

        /// <summary>
        /// User-defined formulas live in a separate store. The provider's connection name and
        /// config file are swapped for the delete and then set back to the saved values.
        /// </summary>
        public override bool DeleteItem(Field item)
        {
            // Saved before any change so they can be restored whatever branch was taken.
            string connectionName = Provider.DefaultConnectionName;
            string configFile = Provider.ConfigurationFile;
            var field = item as CalculatedField;
            if (field != null)
            {
                if (field.UserDefinedFormula)
                {
                    Provider.DefaultConnectionName = formulasConnectionName;
                    if (!string.IsNullOrWhiteSpace(formulasConfigFile))
                        Provider.ConfigurationFile = formulasConfigFile;
                }
            }
            var result = base.DeleteItem(item);
            Provider.DefaultConnectionName = connectionName;
            Provider.ConfigurationFile = configFile;
            return result;
        }

        /// <summary>
        /// Uses the same connection swap as DeleteItem, so a user-defined formula is written to the
        /// formulas store and other fields to the default one.
        /// </summary>
        public override bool SaveItem(Field item)
        {
            string connectionName = Provider.DefaultConnectionName;
            string configFile = Provider.ConfigurationFile;
            var field = item as CalculatedField;
            if (field != null)
            {
                if (field.UserDefinedFormula)
                {
                    Provider.DefaultConnectionName = formulasConnectionName;
                    if (!string.IsNullOrWhiteSpace(formulasConfigFile))
                        Provider.ConfigurationFile = formulasConfigFile;
                    // The check ignores case, so an expression such as "GetParameter(x)" makes the
                    // formula non-filterable before it is stored.
                    if (field.Expression.ToUpper().Contains("GETPARAMETER("))
                        item.Filterable = false;
                    if (item.Order == 0)
                    {
                        loading = true;
                        loading = false;
                    }
                }
            }
            var result = base.SaveItem(item);
            Provider.DefaultConnectionName = connectionName;
            Provider.ConfigurationFile = configFile;
            return result;
        }

        /// <summary>
        /// The number of fields the current user can access: those CopyTo copies, so a copy (ToList) holds only them.
        /// </summary>
        public override int Count
        {
            get
            {
                return Enumerable.Count(this, CanUserAccess);
            }
        }

        /// <summary>
        /// List&lt;T&gt; sizes its array from Count before it calls CopyTo, so this loop must copy
        /// exactly the items Count counts. Both use CanUserAccess for that reason, and arrayIndex
        /// moves forward only for items that are copied.
        /// </summary>
        public override void CopyTo(Field[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                if (CanUserAccess(item))
                {
                    array.SetValue(item, arrayIndex);
                    arrayIndex++;
                }
            }
        }

        /// <summary>
        /// A field that is stored but hidden from the current user is reported as absent.
        /// </summary>
        public override bool Contains(Field item)
        {
            var canContain = base.Contains(item);
            if (canContain && !CanUserAccess(item))
                canContain = false;
            return canContain;
        }

        /// <summary>
        /// Returns a materialised list rather than a lazy query, so later changes to the collection
        /// do not affect the result. Both the string indexer and GetItems search through this
        /// method.
        /// </summary>
        public IEnumerable<Field> Where(Func<Field, bool> predicate)
        {
            // ToList already holds only accessible fields through CopyTo; the predicate is then
            // applied to that snapshot.
            var list = this.ToList().Where(predicate);
            IList<Field> accessibleTables = new List<Field>();
            foreach (var table in list)
            {
                if (CanUserAccess(table))
                    accessibleTables.Add(table);
            }
            return accessibleTables;
        }

        /// <summary>
        /// Shares the access filtering of Where, so a hidden field never makes this true.
        /// </summary>
        public bool Any(Func<Field, bool> predicate)
        {
            return Where(predicate).Any();
        }

        /// <summary>
        /// Applies four checks in order, and each later one runs only while the result is still
        /// true and the inherited loading flag is off. A null item or a field with no Table is
        /// always rejected, even during loading.
        /// </summary>
        private bool CanUserAccess(Field item)
        {
            // During loading, with no security object or with no current user, every field with a
            // table passes this first check. Otherwise a field with no roles passes, or a user in
            // one of its roles.
            var result = item != null && item.Table != null && (loading || _security == null || _security.CurrentUser == null || (_security.CurrentUser != null && (item.Roles.Count == 0 || _security.IsCurrentUserInRole(item.Roles)))); ;
            if (!loading && result && _security != null && _security.CurrentUser != null && item is CalculatedField &&
                ((CalculatedField)item).UserDefinedFormula)
            {
                // A user-defined formula stays visible only if the access the user has to its ID
                // is reported as Full or Read.
                result = _security.GetCurrentUserAccessToResource(item.ID.ToString(), AccessRights.Full) == AccessRights.Full ||
                         _security.GetCurrentUserAccessToResource(item.ID.ToString(), AccessRights.Full) == AccessRights.Read;
            }
            // Only fields with a Version string are checked against the data dictionary plugins.
            // The first plugin that rejects the field ends the loop.
            if (!loading && result && !string.IsNullOrWhiteSpace(item.Version) && _plugins != null)
            {
                foreach (var plugin in _plugins.DataDictionary.Instances)
                {
                    _logger.InfoFormat("Calling GetVersion method of plugin {0}", plugin.Metadata.Name);
                    try
                    {
                        var version = plugin.Value.GetVersion(item);
                        _logger.InfoFormat("Plugin GetVersion returned {0}", version);
                        if (!string.IsNullOrWhiteSpace(version))
                        {
                            // A trailing '+' or '-' marks a bound and is removed before comparing.
                            // For "3.1+" the field is hidden when CompareVersions("3.1",
                            // pluginVersion) is positive, for "3.1-" when it is negative. For
                            // "3.1" with no suffix the field is hidden unless the plugin returns
                            // exactly "3.1". A blank plugin version skips the test.
                            var greaterThan = item.Version[item.Version.Length - 1] == '+';
                            var earlierThan = item.Version[item.Version.Length - 1] == '-';
                            var testVersion = greaterThan || earlierThan ? item.Version.Substring(0, item.Version.Length - 1) : item.Version;
                            var compareResult = StringFunctions.CompareVersions(testVersion, version);
                            if ((compareResult > 0 && greaterThan) ||
                                (compareResult < 0 && earlierThan) ||
                                (testVersion != version && !(greaterThan || earlierThan)))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                        // The plugin's exception is logged and rethrown, so any indexer, count or
                        // copy that reaches this check fails with it.
                        throw;
                    }
                }
            }
            // When tenants are enabled and the field belongs to a tenant, a current user outside
            // that tenant sees it only if they are in the administrator role. With no current
            // user, the field stays visible.
            if (!loading && result && _projectSettings != null && _projectSettings.SupportTenants && item.Tenant != null)
            {
                result = (_security.CurrentUser != null && !_security.CurrentUser.Tenants.Select(x => x.ID).ToList().Contains(item.Tenant.ID)) ? _security.CurrentUser.IsInRole(_security.AdministratorRole) : true;
            }
            return result;
        }

        /// <summary>
        /// Looks up by name first, then treats the text as a GUID. A string that is not a GUID
        /// makes Guid.Parse throw, the empty catch absorbs it, and the result is null.
        /// </summary>
        public Field GetItem(string name)
        {
            var result = this[name];
            if(result == null)
            {
                try
                {
                    // A GUID string has no dots, so the string indexer's path fallback never
                    // matches it and this second lookup is needed.
                    result = this[Guid.Parse(name)]; // in case it is a guid...
                }
                catch { }
            }
            return result;
        }
        /// <summary>
        /// Stored field names are compared as "TABLE.FIELD", so the fallback removes the leading
        /// database (and schema) parts and matches the rest. A name with one or two parts that is
        /// not found by the base lookup simply yields null.
        /// </summary>
        public Field this[string name]
        {
            get
            {
                var result = base[name];
                if (result == null)
                {
                    // Example: "Sales.Orders.Amount" gives database "SALES" and three parts, and
                    // it is matched as "ORDERS.AMOUNT" in a table whose database is named Sales.
                    var pathArray = name.Split('.');
                    var database = pathArray[0].ToUpper();
                    if (pathArray.Length == 3)
                    {
                        // format is db.table.field that is referencing a table or field in another database; don't have schema
                        var nameUpper = pathArray[1].ToUpper() + "." + pathArray[2].ToUpper();
                        // This Where is the access-filtered one from this class. All comparisons
                        // use ToUpper, so letter case does not matter.
                        result = this.Where(f => f.Name.ToUpper() == nameUpper && f.Table != null && f.Table.Database != null && f.Table.Database.Name.ToUpper() == database).FirstOrDefault();
                    }
                    else if (pathArray.Length == 4)
                    {
                        // format is db.schema.table.field 
                        var schema = pathArray[1].ToUpper();
                        var nameUpper = pathArray[2].ToUpper() + "." + pathArray[3].ToUpper();
                        result = this.Where(f => f.Name.ToUpper() == nameUpper && f.Table != null && f.Table.Database != null && f.Table.Database.Name.ToUpper() == database && !string.IsNullOrWhiteSpace(f.Table.Schema) && f.Table.Schema.ToUpper() == schema).FirstOrDefault();
                    }
                    else if (pathArray.Length > 4)
                    {
                        // format is db.schema.table.field where the table name contains the dot character
                        var schema = pathArray[1].ToUpper();
                        // With more than four parts, everything after the schema is joined back
                        // with dots. "Db.dbo.My.Table.Col" becomes schema "DBO" and name
                        // "MY.TABLE.COL".
                        var nameUpper = "";
                        for (int x = 2; x < pathArray.Length; x++)
                        {
                            nameUpper += pathArray[x].ToUpper() + ((x == pathArray.Length - 1) ? "" : ".");
                        }
                        result = this.Where(f => f.Name.ToUpper() == nameUpper && f.Table != null && f.Table.Database != null && f.Table.Database.Name.ToUpper() == database && !string.IsNullOrWhiteSpace(f.Table.Schema) && f.Table.Schema.ToUpper() == schema).FirstOrDefault();
                    }
                }
                // Also turns a null result into null safely, because CanUserAccess rejects null
                // items.
                if (!CanUserAccess(result))
                    result = null;
                return result;
            }
        }

        /// <summary>
        /// Hides the base indexer so that a position holding an inaccessible field returns null
        /// instead of the field.
        /// </summary>
        public new Field this[int index]
        {
            get
            {
                var result = base[index];
                if (!CanUserAccess(result))
                    result = null;
                return result;
            }
        }

        /// <summary>
        /// Same filtering as the positional indexer; an ID the user may not see returns null.
        /// </summary>
        public new Field this[Guid ID]
        {
            get
            {
                var result = base[ID];
                if (!CanUserAccess(result))
                    result = null;
                return result;
            }
        }

        /// <summary>
        /// Reads columns by number in the order of _createTable. The object was already built by
        /// CreateItem, so the casts to CalculatedField and GroupingCalculatedField below rely on
        /// the flags still holding their values for this row.
        /// </summary>
        protected override void Deserialize(IDataReader reader, Field item)
        {
            Field field = item;
            // Each read is preceded by the name of the column being parsed, so that name is
            // available if the read that follows fails.
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Name";
            item.Name = reader.GetString(1);
            parsing = "Table";
            // Only the table ID text is stored here; the Table object is not looked up in this
            // method.
            field.tableGUID = reader.GetString(2);
            parsing = "DataType";
            // Type.GetType returns null for a type name it cannot resolve, leaving DataType null.
            item.DataType = Type.GetType(reader.GetString(3));
            parsing = "Order";
            item.Order = reader.GetInt32(4);
            parsing = "Caption";
            item.Caption = reader.GetString(5);
            parsing = "Heading";
            item.Heading = reader.GetString(6);
            parsing = "Format";
            item.Format = reader.GetString(9);
            parsing = "Reportable";
            item.Reportable = reader.GetBoolean(10);
            parsing = "Sortable";
            item.Sortable = reader.GetBoolean(11);
            parsing = "Filterable";
            item.Filterable = reader.GetBoolean(12);
            parsing = "Comments";
            item.Comments = reader.GetString(13);
            parsing = "AllowValues";
            item.AllowValues = reader.GetBoolean(14);
            parsing = "ValueConverter";
            item.ValueConverter = reader.GetString(15);
            parsing = "PluginData";
            item.PluginData = reader.GetString(16);
            parsing = "ValuesMethod";
            item.ValuesMethod = reader.GetString(17);
            parsing = "ContentType";
            item.ContentType = (ContentTypes)reader.GetInt32(18);
            parsing = "Roles";
            string roles = reader.GetString(20);
            // Runs before FieldList, and needs _security or _roles to turn role IDs into Role
            // objects.
            DeserializeRoles(field, roles);
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(21);
            parsing = "Version";
            item.Version = reader.GetString(22);
            parsing = "Updated";
            field.Updated = DateTime.Parse(reader.GetValue(23).ToString());
            parsing = "DefaultSummaryType";
            item.DefaultSummaryType = (SummaryTypes)reader.GetInt32(24);
            parsing = "FieldList";
            string fieldList = reader.GetString(19);
            DeserializeFieldList(field, fieldList);

            // Expression and ExpressionType are read only for calculated kinds; a plain Field
            // ignores columns 7 and 8.
            if (_createCalculatedField || _createGroupingCalculatedField)
            {
                parsing = "Expression";
                var expr = reader.GetString(7);
                var calcField = (CalculatedField)item;
                calcField.Expression = expr;
                parsing = "ExpressionType";
                calcField.ExpressionType = (ExpressionTypes)reader.GetInt32(8);
                // Set from the collection-wide flag, which is what sends later saves and deletes
                // of this field to the formulas connection.
                calcField.UserDefinedFormula = loadingFormulas;

                if (_createGroupingCalculatedField)
                {
                    GroupingCalculatedField groupingCalculatedField = (GroupingCalculatedField)item;
                    parsing = "FilterConditions";
                    // A blank column clears any existing conditions; otherwise the stored text is
                    // loaded back with LoadCollection.
                    var conditions = reader.GetValue(25).ToString();
                    if (string.IsNullOrWhiteSpace(conditions))
                        groupingCalculatedField.FilterConditions.Clear();
                    else
                        groupingCalculatedField.FilterConditions.LoadCollection(conditions);
                    parsing = "GroupingFields";
                    var groupFields = reader.GetValue(26).ToString();
                    if (!string.IsNullOrWhiteSpace(groupFields))
                    {
                        // Each line is "id,name" or just "id", in the same format Serialize
                        // writes. For example "a1b2...,Region\n" adds the ID and the name
                        // "Region".
                        var gfs = groupFields.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        groupingCalculatedField.groupingFieldIDs.Clear();
                        foreach (var gs in gfs)
                        {
                            if (gs.Contains(','))
                            {
                                var g = gs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                groupingCalculatedField.groupingFieldIDs.Add(g[0]);
                                groupingCalculatedField.groupingFieldNames.Add(g[1]);
                            }
                            else
                                groupingCalculatedField.groupingFieldIDs.Add(gs);
                        }
                    }
                    parsing = "SummaryType";
                    groupingCalculatedField.SummaryType = (SummaryTypes)reader.GetInt32(27);
                }
            }

            parsing = "AppearsInTables";
            // Only the ID part of each line is kept; tables are held as IDs here.
            var appearsInTables = reader.GetValue(28).ToString();
            DeserializeAppearsInTables(field, appearsInTables);

            parsing = "OutputDataType";
            var strOutputTypeName = reader.GetValue(29).ToString();
            // A blank value means no output type; otherwise the name is resolved the same way as
            // DataType.
            if (string.IsNullOrWhiteSpace(strOutputTypeName))
                item.OutputDataType = null;
            else
                item.OutputDataType = Type.GetType(strOutputTypeName);

            parsing = "Tenant";
            var tenantid = reader.GetValue(30).ToString();
            if (!string.IsNullOrWhiteSpace(tenantid))
            {
                // The tenant is resolved against the security object's tenant list. An unknown ID
                // leaves Tenant null, and two tenants with the same ID would make SingleOrDefault
                // throw.
                item.Tenant = _security.Tenants.Where(x => x.ID == Guid.Parse(tenantid)).SingleOrDefault();
            }

            // Reset so that a later row, or a CreateItem call outside deserialization, starts from
            // a plain Field.
            _createCalculatedField = false;
            _createGroupingCalculatedField = false;
        }

        /// <summary>
        /// Adds one parameter per placeholder in _updateTable. Lists are written as
        /// newline-terminated lines, usually "id,name", which Deserialize and the helper parsers
        /// read back.
        /// </summary>
        protected override void Serialize(IDbCommand command, Field item)
        {
            Field field = item;
            var isCalcField = item is CalculatedField;
            CalculatedField calcField = null;
            if(isCalcField)
            {
                calcField = (CalculatedField)item;
            }
            // DataType must not be null here, because ToString is called on it.
            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            DataFunctions.AddParameterWithValue(command, "Table", field.tableGUID);
            DataFunctions.AddParameterWithValue(command, "DataType", item.DataType.ToString());
            DataFunctions.AddParameterWithValue(command, "Order", item.Order);
            DataFunctions.AddParameterWithValue(command, "Caption", item.Caption);
            DataFunctions.AddParameterWithValue(command, "Heading", item.Heading);
            // Plain fields store an empty expression and ExpressionType Field. On reading, that
            // makes CheckDeserializedItem choose a plain Field again.
            string exp = string.Empty;
            var expressionType = ExpressionTypes.Field;
            if(isCalcField)
            {
                exp = calcField.Expression;
                expressionType = calcField.ExpressionType;
            }
            DataFunctions.AddParameterWithValue(command, "Expression", exp);
            DataFunctions.AddParameterWithValue(command, "ExpressionType", expressionType);
            DataFunctions.AddParameterWithValue(command, "Format", item.Format);
            DataFunctions.AddParameterWithValue(command, "Reportable", item.Reportable);
            DataFunctions.AddParameterWithValue(command, "Sortable", item.Sortable);
            DataFunctions.AddParameterWithValue(command, "Filterable", item.Filterable);
            DataFunctions.AddParameterWithValue(command, "Comments", item.Comments);
            DataFunctions.AddParameterWithValue(command, "AllowValues", item.AllowValues);
            DataFunctions.AddParameterWithValue(command, "ValueConverter", item.ValueConverter);
            DataFunctions.AddParameterWithValue(command, "PluginData", item.PluginData);
            DataFunctions.AddParameterWithValue(command, "ValuesMethod", item.ValuesMethod);
            DataFunctions.AddParameterWithValue(command, "ContentType", item.ContentType);
            // FieldList
            string fieldList = string.Empty;
            // While the field is still loading, only the IDs of unloaded fields are written.
            // Otherwise loaded fields come first as "id,name", then the unloaded ones with their
            // stored names. Two loaded fields give "g1,Amount\ng2,Tax\n".
            if (item.Loading)
            {
                foreach (var f in field.UnloadedFields.Keys.Select((x) => { return x.ToString(); }))
                {
                    fieldList += f + "\n";
                }
            }
            else
            {
                foreach (var f in item.FieldList)
                {
                    fieldList += f.ID.ToString() + "," + f.Name + "\n";
                }
                foreach (var key in field.UnloadedFields.Keys)
                {
                    fieldList += key.ToString() + "," + field.UnloadedFields[key] + "\n";
                }
            }
            DataFunctions.AddParameterWithValue(command, "FieldList", fieldList);
            // Roles
            string roles = "";
            // One role ID per line; DeserializeRoles drops IDs that no longer resolve.
            foreach (var r in item.Roles)
            {
                roles += r.ID.ToString() + "\n";
            }
            DataFunctions.AddParameterWithValue(command, "Roles", roles);
            // Placed in the middle of the list; the parameters added after it do not depend on its
            // position, since they are bound by name.
            base.Serialize(command, item);
            string filterConditions = string.Empty;
            string groupFields = string.Empty;
            var summaryType = SummaryTypes.None;
            var groupingField = item as GroupingCalculatedField;
            // Non-grouping fields save empty filter conditions, empty grouping fields and
            // SummaryType None. An empty condition collection is also stored as an empty string,
            // so it is cleared again on load.
            if (groupingField != null)
            {
                if (groupingField.FilterConditions.Count > 0)
                    filterConditions = groupingField.FilterConditions.SaveCollection();
                foreach (var f in groupingField.GroupingFields)
                {
                    groupFields += f.ID.ToString() + "," + f.Name + "\n";
                }
                summaryType = groupingField.SummaryType;
            }
            DataFunctions.AddParameterWithValue(command, "DefaultSummaryType", item.DefaultSummaryType);
            DataFunctions.AddParameterWithValue(command, "FilterConditions", filterConditions);
            DataFunctions.AddParameterWithValue(command, "GroupingFields", groupFields);
            DataFunctions.AddParameterWithValue(command, "SummaryType", summaryType);
            // AppearsInTables
            string appearsInTables = "";
            // Mirrors the FieldList rule: raw IDs while loading, otherwise "id,name" from the
            // loaded tables.
            if (item.Loading)
            {
                foreach (var t in field.AppearsInTableIDs)
                {
                    appearsInTables += t + "\n";
                }
            }
            else
            {
                foreach (var t in item.AppearsInTables)
                {
                    appearsInTables += t.ID.ToString() + "," + t.Name + "\n";
                }
            }
            DataFunctions.AddParameterWithValue(command, "AppearsInTables", appearsInTables);
            var stOutputType = string.Empty;
            if (item.OutputDataType != null)
                stOutputType = item.OutputDataType.ToString();
            DataFunctions.AddParameterWithValue(command, "OutputDataType", stOutputType);
            // No tenant is stored as an empty string, which Deserialize reads back as no tenant.
            var tenantid = string.Empty;
            if(item.Tenant != null)
            {
                tenantid = item.Tenant.ID.ToString();
            }
            DataFunctions.AddParameterWithValue(command, "TenantID", tenantid);
        }

        /// <summary>
        /// Every condition must hold. A blank table, filter or date turns its test off, and an
        /// empty date becomes DateTime.MinValue so no field is excluded by date. The table ID is
        /// compared as text with Guid.ToString(), which is lower-case with hyphens.
        /// </summary>
        public Field[] GetItems(string table, bool reportableOnly, string filter, string updated)
        {
            bool checkTable = !string.IsNullOrWhiteSpace(table);
            bool checkFilter = !string.IsNullOrWhiteSpace(filter);
            var upperFilter = checkFilter ? filter.ToUpper() : "";
            // DateTime.Parse throws on text it cannot read as a date.
            var testDate = string.IsNullOrWhiteSpace(updated) ? DateTime.MinValue : DateTime.Parse(updated);
            // The filter matches, ignoring case, Name, Caption, Comments, Heading, UserDefined or,
            // for calculated fields, the Expression. For example "tax" matches a field captioned
            // "Sales Tax".
            var fields = this.Where(f => ((!checkFilter || f.Name.ToUpper().Contains(upperFilter) || f.Caption.ToUpper().Contains(upperFilter)
                || (f is CalculatedField && ((CalculatedField)f).Expression.ToUpper().Contains(upperFilter))
                || f.Comments.ToUpper().Contains(upperFilter) || f.Heading.ToUpper().Contains(upperFilter) || f.UserDefined.ToUpper().Contains(upperFilter))
                && (!reportableOnly || f.Reportable) && f.Updated >= testDate && (!checkTable || (f.Table != null && f.Table.ID.ToString() == table))));
            return fields.ToArray<Field>();
        }

        /// <summary>
        /// Returns the table's own reportable fields first, then reportable fields that list this
        /// table in AppearsInTables. Duplicates are skipped through List.Contains.
        /// </summary>
        public List<Field> GetFieldsForTable(Table table)
        {
            var list = new List<Field>(this.Where(f => f.Table != null && f.Table.ID == table.ID && f.Reportable).ToList());
            // check fields that appear in this table
            foreach(var field in Where(f => f.AppearsInTables.Contains(table) && f.Reportable).ToList())
            {
                if (!list.Contains(field))
                    list.Add(field);
            }
            return list;
        }

        /// <summary>
        /// Unlike GetFieldsForTable, this includes non-reportable fields but only those whose own
        /// Table is the given one.
        /// </summary>
        public List<Field> GetAllFieldsForTable(Table table)
        {
            return new List<Field>(this.Where(f => f.Table != null && f.Table.ID == table.ID).ToList());
        }

        /// <summary>
        /// Clears both lists and refills only UnloadedFields, keyed by GUID. "id,name" stores the
        /// name and a bare "id" stores an empty name. Repeated IDs keep their first entry, and any
        /// non-GUID ID makes Guid.Parse throw.
        /// </summary>
        private static void DeserializeFieldList(Field item, string fieldList)
        {
            item.UnloadedFields.Clear();
            item.FieldList.Clear();
            if (!string.IsNullOrWhiteSpace(fieldList))
            {
                string[] fields = fieldList.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string fieldFields in fields)
                {
                    if (fieldFields.Contains(','))
                    {
                        string[] f = fieldFields.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // An entry like "g1," splits to a single part after empty entries are
                        // removed, so it fails the length test and is skipped.
                        if (!item.UnloadedFields.ContainsKey(Guid.Parse(f[0])) && f.Length > 1)
                            item.UnloadedFields.Add(Guid.Parse(f[0]), f[1]);
                    }
                    else
                    {
                        if (!item.UnloadedFields.ContainsKey(Guid.Parse(fieldFields)))
                            item.UnloadedFields.Add(Guid.Parse(fieldFields), string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts both the raw-ID form and the "id,name" form written by Serialize, and keeps only
        /// the ID in each case.
        /// </summary>
        private static void DeserializeAppearsInTables(Field item, string tableList)
        {
            item.AppearsInTableIDs.Clear();
            item.AppearsInTables.Clear();
            if (!string.IsNullOrWhiteSpace(tableList))
            {
                string[] tables = tableList.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string tbl in tables)
                {
                    if (tbl.Contains(','))
                    {
                        string[] t = tbl.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        item.AppearsInTableIDs.Add(t[0]);
                    }
                    else
                        item.AppearsInTableIDs.Add(tbl);
                }
            }
        }

        /// <summary>
        /// Each line must be a GUID. The security object's roles are used when it exists; otherwise
        /// metadata roles are turned into Role objects with the same name and ID.
        /// </summary>
        private void DeserializeRoles(Field item, string roles)
        {
            item.Roles.Clear();
            if (!string.IsNullOrWhiteSpace(roles))
            {
                var roleIDs = roles.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var roleID in roleIDs)
                {
                    var rid = Guid.Parse(roleID);
                    // When _security is set, _roles is never consulted, even if the ID is missing
                    // from the security roles.
                    if (_security != null)
                    {
                        var role = _security.Roles[rid];
                        if (role != null)
                        {
                            item.Roles.Add(role);
                            _usingRoles = true;
                        }
                    }
                    else if (_roles != null)
                    {
                        MetaDataRole tableRole = ((IStoredCollection<MetaDataRole>)_roles)[rid];
                        if (tableRole != null)
                        {
                            Role role = new DrasaLio.Security.Role(tableRole.Name, tableRole.ID);
                            item.Roles.Add(role);
                            _usingRoles = true;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns "0" for both summary-type columns, which matches the None value Serialize writes
        /// for non-grouping fields. Any other column uses the base default.
        /// </summary>
        protected override string GetDefaultValue(string field)
        {
            switch (field)
            {
                case "DefaultSummaryType":
                case "SummaryType":
                    return "0";
                default:
                    return base.GetDefaultValue(field);
            }
        }
    }
}
