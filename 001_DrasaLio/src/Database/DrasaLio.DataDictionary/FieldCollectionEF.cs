/*
 * Keeps the data dictionary's fields in memory, keyed by ID, and stores them through Entity
 * Framework. The constructor stores its dependencies and calls LoadCollection. LoadCollection
 * fills the dictionary from the main context's Fields and CalculatedFields, then from formula
 * records in the app context. When the app context holds no formulas, it first copies legacy
 * formulas over from an older connection. SaveItem and DeleteItem send calculated fields to
 * formula records, converting them with Serialize and Deserialize, and send other fields to the
 * main context. Where, GetFieldsForTable and enumeration filter results through CanUserAccess,
 * which checks roles, the current datasource and plugin version rules.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.ReportEngine;
using DrasaLio.Storage;
using DrasaLio.ExpressionEvaluator;
using Microsoft.EntityFrameworkCore;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using DrasaLio.EFModels;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// _items, _dbFactory, _localizer, _evaluatorFactory and _projectSettings come from
    /// MetaDataCollectionEF. Every path that adds a field uses TryAdd, so the first field
    /// registered under an ID stays and later ones with that ID are dropped.
    /// </summary>
    public class FieldCollectionEF : MetaDataCollectionEF<Field>, IFieldCollection, IStoredCollection<Field>
    {
        #region Fields

        /// <summary>
        /// Used by DeserializeRoles only when _security is null; matching roles are copied by name
        /// and ID into new Role objects.
        /// </summary>
        readonly IMetaDataRoleCollection _roles;
        readonly ITableCollection _tables;
        readonly IPluginRepository _plugins;
        readonly IApplicationSettings _applicationSettings;
        /// <summary>
        /// Connection source for legacy formulas, either injected or built in the constructor from
        /// the application's formulas provider file.
        /// </summary>
        readonly IProvider _provider;
        readonly ISecurity _security;
        /// <summary>
        /// Name, connection string and provider that LoadLegacyFormulas registers when the provider
        /// has no connection under this name.
        /// </summary>
        readonly string _formulasConnectionName = "formulas";
        readonly string _formulasConnectionString = "Data Source=SQData.dat";
        readonly string _formulasProvider = "System.Data.SQLite";
        /// <summary>
        /// Returns the current datasource for CanUserAccess; it stays null when no user context is
        /// passed, which turns datasource filtering off.
        /// </summary>
        readonly Func<string> _getCurrentDatasource;
        /// <summary>
        /// Opens the app context that holds FormulaRecord rows for calculated fields; the inherited
        /// factory opens the context for ordinary fields.
        /// </summary>
        readonly IDbContextFactory<DrasaLioAppContext> _dbAppContextFactory;

        #endregion
        #region Constructors

        /// <summary>
        /// Every field is assigned before LoadCollection runs at the end, because loading uses the
        /// localizer, tables, plugins, security and provider.
        /// </summary>
        public FieldCollectionEF(IDbContextFactory<DrasaLioContext> dbContextFactory,
            IDbContextFactory<DrasaLioAppContext> dbAppContextFactory,
            IProjectSettings projectSettings,
            IApplicationSettings applicationSettings,
            ILocalizer localizer,
            IEvaluatorFactory<string> evaluatorFactory, 
            ITableCollection tables, IMetaDataRoleCollection roles, IPluginRepository plugins, 
            ISecurity security, IUserContextSettings context, 
            IProvider formulaProvider = null)
            : base(dbContextFactory, projectSettings, localizer, evaluatorFactory)
        {
            _roles = roles;
            _tables = tables;
            _plugins = plugins;
            _security = security;
            _applicationSettings = applicationSettings;
            _dbAppContextFactory = dbAppContextFactory;

            // A supplied provider wins; otherwise one is built from the settings, so
            // applicationSettings must not be null on that path.
            if (formulaProvider != null)
            {
                _provider = formulaProvider;
            }
            else
            {
                _provider = new Provider(_applicationSettings.FormulasProviderFile, _formulasConnectionName);
            }

            if (context != null)
            {
                _getCurrentDatasource = context.CurrentDatasource;
            }

            LoadCollection();
        }

        #endregion
        #region Load / Store Methods

        /// <summary>
        /// Rebuilds the dictionary in a fixed order: ordinary fields, then calculated fields from
        /// the main context, then formulas from the app context. Because each insert uses TryAdd,
        /// an ID loaded earlier keeps its first object and a later duplicate is skipped.
        /// </summary>
        public void LoadCollection()
        {
            // Clearing first makes a repeated call a full reload rather than a merge.
            _items!.Clear();

            using var dbContext = _dbFactory.CreateDbContext();

            //new approach for reading from EFModel Fields list
            foreach (Field field in dbContext.Fields!)
            {
                // References and roles are still set on a field whose ID was already present, but
                // that object never reaches the dictionary.
                _items!.TryAdd(field!.ID, field);
                field.SetReferences(_localizer!, _evaluatorFactory, _tables, this, _plugins);
                // Stored role IDs are resolved against the security module; an ID with no matching
                // role is skipped, so that role simply drops off the field.
                if (field.MetaDataRoles != null)
                {
                    foreach (Guid guid in field.MetaDataRoles)
                    {
                        Role r = _security.Roles[guid];
                        if (r == null) continue;
                        field.Roles.Add(r);
                        r.SetReferences(_localizer!);
                    }
                }

                // Only fields tied to a tenant get a Tenant object; the others leave it unset.
                if (field.TenantID != null)
                {
                    field.Tenant = _security.Tenants[(Guid)field.TenantID];
                    field.Tenant.SetReferences(_localizer!);
                }
            }

            // Same wiring for calculated fields kept in the main context; these load before
            // formula records, so a formula record with the same ID is ignored.
            foreach (var field in dbContext.CalculatedFields!)
            {
                _items!.TryAdd(field.ID, field);
                field.SetReferences(_localizer!, _evaluatorFactory, _tables, this, _plugins);
                if (field.MetaDataRoles != null)
                {
                    foreach (Guid guid in field.MetaDataRoles)
                    {
                        Role r = _security.Roles[guid];
                        if (r == null) continue;
                        field.Roles.Add(r);
                        r.SetReferences(_localizer!);
                    }
                }

                if (field.TenantID != null)
                {
                    field.Tenant = _security.Tenants[(Guid)field.TenantID];
                    field.Tenant.SetReferences(_localizer!);
                }
            }

            //load formulas into dictionary using the app context
            using var dbAppContext = _dbAppContextFactory.CreateDbContext();

            //Check to see if formulas exist within new DB Context
            if (!dbAppContext.Formulas!.Any())
            {
                //if there are no formulas, call LoadLegacyFormulas and add each to new db context
                foreach (Field formula in LoadLegacyFormulas())
                {
                    _items!.TryAdd(formula!.ID, formula);
                    // SaveItem writes a FormulaRecord for each calculated formula, so the next
                    // load takes the else branch instead of reading the legacy source again.
                    // SaveItem also moves Order past the highest order already in the same table.
                    SaveItem(formula);
                }
            }
            else
            {
                //if there are formulas, Deserialize them, and add them to the _items object
                foreach (FormulaRecord formularecord in dbAppContext.Formulas!)
                {
                    // Deserialize returns a CalculatedField or GroupingCalculatedField whose
                    // references are already set.
                    var calcfield = Deserialize(formularecord);
                    _items!.TryAdd(calcfield!.ID, calcfield);
                }
            }
        }

        /// <summary>
        /// Reads formulas from the older connection-based store through the non-EF FieldCollection.
        /// Returns an empty list when no connection can be had or any step throws, leaving
        /// LoadCollection nothing to migrate.
        /// </summary>
        private List<Field> LoadLegacyFormulas()
        {
            try
            {
                using (IDbConnection con = _provider.GetConnection(_formulasConnectionName))
                {
                    // A null connection means the name is not registered yet. It is registered in
                    // application settings when they exist, otherwise directly with the provider.
                    if (con == null)
                    {
                        if (_applicationSettings != null)
                        {
                            _applicationSettings.ConnectionSettings.Add(new ConnectionSetting(_formulasConnectionName, _formulasConnectionString, _formulasProvider, _projectSettings.EncryptConnectionStrings));
                            _applicationSettings.StoreSettings();
                        }
                        else
                        {
                            _provider.SaveConnection(_formulasConnectionName, _formulasConnectionString, _formulasProvider, _projectSettings.EncryptConnectionStrings);
                        }
                    }
                }

                // Requested again so a connection registered above can be used; if it is still
                // null, control falls through to the empty list.
                using (IDbConnection con = _provider.GetConnection(_formulasConnectionName))
                {
                    if (con != null)
                    {
                        // The legacy collection shares this collection's tables, security and
                        // roles and receives this instance as its last argument; loadingFormulas
                        // is set before it reads from the open connection.
                        FieldCollection fc = new FieldCollection(_provider, _localizer!, _evaluatorFactory, _plugins, null, _tables, _security, _roles, _projectSettings, this);
                        fc.loadingFormulas = true;
                        con.Open();
                        fc.LoadCollection(con, false);
                        con.Close();

                        // Materialized into a list before the using block disposes the connection.
                        return fc.ToList();
                    }
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            return new List<Field>();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Always true; the actual role check happens in CanUserAccess.
        /// </summary>
        public bool UsingRoles
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Tests every loaded field, without the access filter that Where applies.
        /// </summary>
        public bool Any(Func<Field, bool> predicate)
        {
            return _items!.Values.Any(predicate);
        }

        /// <summary>
        /// Gets all of the fields that are directly associated to table.  Cannot be added or deleted from without a change in database structure.  Does not include fields from joining tables.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public List<Field> GetAllFieldsForTable(Table table)
        {
            // Matches by Table reference and skips the access filter, unlike GetFieldsForTable,
            // which compares table IDs.
            return _items!.Values.Where(x => x != null && x.Table == table).ToList();
        }

        /// <summary>
        /// Gets the list of all fields relevant to a table. Includes fields directly attached to the table as well as fields appearing in joining tables.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public List<Field> GetFieldsForTable(Table table)
        {
            // Own fields are matched by table ID and must be Reportable; Where also drops fields
            // the user cannot access.
            List<Field> result = new List<Field>(Where(f => f != null && f.Table != null && f.Table.ID == table.ID && f.Reportable).ToList());
            // Fields from joining tables are appended only when not already present, so a field
            // both owned by and appearing in the table is listed once, with own fields first.
            foreach (Field f in Where(f => f.AppearsInTables.Contains(table) && f.Reportable).ToList())
            {
                if (!result.Contains(f))
                {
                    result.Add(f);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a new Field
        /// </summary>
        /// <returns></returns>
        public Field New()
        {
            return New("");
        }

        public Field New(String Name)
        {
            return New(Name, Guid.NewGuid());
        }

        /// <summary>
        /// Builds and registers a field without storing it; SaveItem must be called to persist it.
        /// If the ID is already present, TryAdd keeps the existing field and the returned one is
        /// not in the collection.
        /// </summary>
        public Field New(String Name, Guid ID)
        {
            Field field = new Field();
            field.ID = ID;
            field.Name = Name;
            // The as cast leaves Project null when the project settings object is not a
            // ProjectInstance.
            field.Project = _projectSettings as DrasaLio.EFModels.ProjectInstance;
            field.SetReferences(_localizer!, _evaluatorFactory, _tables, this, _plugins);
            _items!.TryAdd(field.ID, field);

            return field;
        }

        /// <summary>
        /// Copies matches into a new list, so callers get a snapshot that later changes to the
        /// collection do not alter; every field passes through CanUserAccess.
        /// </summary>
        public IEnumerable<Field> Where(Func<Field, bool> predicate)
        {
            var fields = _items!.Values.Where(predicate);
            IList<Field> result = new List<Field>();
            foreach (Field f in fields)
            {
                if (CanUserAccess(f))
                {
                    result.Add(f);
                }
            }

            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumeration uses the same access filter as Where.
            return Where(f => true).GetEnumerator();
        }

        public void Add(Field item)
        {
            // References are wired before the field becomes visible; a duplicate ID leaves the
            // existing field in place.
            SetItemProperties(item);
            _items!.TryAdd(item.ID, item);
        }

        /// <summary>
        /// Calculated fields are written as FormulaRecord rows in the app context; every other
        /// field goes to the main context through SaveFieldItem.
        /// </summary>
        public bool SaveItem(Field? item)
        {
            try
            {
                // Moves the field to the end of its table: with visible orders 1, 4 and 7 in that
                // table it gets 8. The field itself counts if already in the collection. With no
                // visible fields in the table Max throws, as does a null Table, and the catch
                // leaves Order unchanged.
                item!.Order = Where(f => f.Table.ID == item.Table.ID).Max(f => f.Order) + 1;
            }

            catch (Exception)
            {
                // do nothing
            }

            if (item is CalculatedField calcitem)
            {
                //check if calcfield exists and get formularecord

                using var dbAppContext = _dbAppContextFactory.CreateDbContext();

                // A new record is used for a formula not yet stored; an existing one is loaded so
                // its row is written over.
                var formularecord = new FormulaRecord();

                if (dbAppContext!.Formulas!.Any(x => x.ID == calcitem!.ID))
                {
                    formularecord = dbAppContext.Formulas!.First(x => x.ID == calcitem!.ID);
                }

                // Serialize copies every property of the calculated field into the record before
                // Update and SaveChanges write it.
                Serialize(formularecord!, calcitem);
                dbAppContext.Formulas!.Update(formularecord!);
                dbAppContext.SaveChanges();
                return true;
            }
            else
            {
                return SaveFieldItem(item!);
            }
        }

        /// <summary>
        /// Stores an ordinary field in the main context, tying it to the current project and to a
        /// table row this context knows.
        /// </summary>
        private bool SaveFieldItem(Field item)
        {
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                // CurrentProj selects the project row; the field and its table are linked to it
                // before saving.
                var proj = dbContext.Projects!.Find(dbContext.CurrentProj);
                item.Project = (DrasaLio.EFModels.ProjectInstance)proj!;

                //check if table exists, if not, create one
                var table = item.Table;
                // Tables are matched by UId. An existing row stands in for the field's table
                // during the save. A new table gets the project set on itself and its database so
                // both are saved with it.
                var t = dbContext.Tables!.FirstOrDefault(x => x.UId == item.Table.UId);
                if (t != null)
                {
                    t.Project = (ProjectInstance)proj!;
                    item.Table = t;
                }
                else
                {
                    item.Table.Project = (ProjectInstance)proj!;
                    item.Table.Database.Project = (ProjectInstance)proj!;
                }

                // Copies the IDs of the field's Role objects into MetaDataRoles, which
                // LoadCollection reads back; IDs already present are not added twice.
                foreach (Role role in item.Roles)
                {
                    if (!item.MetaDataRoles.Any(x => x == role.ID))
                    {
                        item.MetaDataRoles.Add(role.ID!);
                    }
                }

                // Stored in UTC with the millisecond part removed: 10:15:30.457 becomes 10:15:30
                // plus any sub-millisecond ticks.
                item.Updated = DateTime.Now.ToUniversalTime();
                item.Updated = item.Updated.AddMilliseconds(-item.Updated.Millisecond);
                dbContext.Update(item);
                dbContext.SaveChanges();
                // the field keeps the dictionary's table, not the copy this context loaded
                item.Table = table;
            }
            return true;
        }

        public bool DeleteItem(Field item)
        {
            // The field leaves memory first, so it is gone from lookups even if the database step
            // throws.
            _items!.Remove(item.ID, out _);
            
            if (item is CalculatedField calcitem)
            {
                //check if calcfield exists and get formularecord
                using var dbAppContext = _dbAppContextFactory.CreateDbContext();
                // A missing record is not an error; the method still returns true.
                var formularecord = dbAppContext.Formulas!.FirstOrDefault(x => x.ID == calcitem.ID);

                if (formularecord != null)
                {
                    dbAppContext.Formulas!.Remove(formularecord!);
                    dbAppContext.SaveChanges();
                }
                return true;
            }
            else
            {
                // Ordinary fields are deleted by the base class.
                return base.DeleteItem(item);
            }
        }

        protected override bool CanUserAccess(Field item)
        {
            // A field is visible when security is absent, no user is signed in, the field has no
            // roles, or the user holds one of its roles; a null field is never visible. The
            // datasource and version checks below can only narrow this result.
            bool allowed = item != null && (_security == null || _security.CurrentUser == null || (_security.CurrentUser != null && (item.Roles.Count == 0 || _security.IsCurrentUserInRole(item.Roles))));
            //if a datasource filtering procedure has been provided by the security module, use it to check if this field
            //is allowed for this datasource
            if (allowed && item!.DataSources.Count > 0 && _getCurrentDatasource != null && _getCurrentDatasource() != null)
            {
                // When the field lists datasources and one is current, it must be among them; a
                // field with an empty list shows on every datasource.
                allowed = item.DataSources.Contains(_getCurrentDatasource());
            }

            //check to see if field is filtered by version number
            if (allowed && !string.IsNullOrWhiteSpace(item?.Version) && _plugins != null)
            {
                // Each data dictionary plugin may report a version for the field; plugins that
                // return blank are skipped, and the first failing comparison hides the field.
                foreach (var datadictionaryplugin in _plugins.DataDictionary.Instances)
                {
                    string pluginversion = datadictionaryplugin.Value.GetVersion(item);
                    if (!String.IsNullOrWhiteSpace(pluginversion))
                    {
                        // A trailing plus or minus marks a bound: Version "3.1+" gives itemversion
                        // "3.1" with greaterthan set.
                        var greaterthan = item!.Version![item.Version.Length - 1] == '+';
                        var lessthan = item.Version[item.Version.Length - 1] == '-';
                        var itemversion = (greaterthan || lessthan) ? item.Version.Substring(0, item.Version.Length - 1) : item.Version;

                        var comparison = DrasaLio.Library.StringFunctions.CompareVersions(itemversion, pluginversion);
                        // With a plus suffix the field is hidden when CompareVersions(itemversion,
                        // pluginversion) is positive, with a minus suffix when it is negative, and
                        // with no suffix whenever the two strings differ at all.
                        if ((comparison > 0 && greaterthan) || (comparison < 0 && lessthan) || (itemversion != pluginversion && !(greaterthan || lessthan)))
                        {
                            allowed = false;
                            break;
                        }
                    }
                }
            }

            return allowed;
        }

        /// <summary>
        /// Rebuilds a calculated field from its FormulaRecord; a non-blank GroupingFields value is
        /// what selects GroupingCalculatedField. List columns hold newline-separated "id,name"
        /// entries, matching what Serialize writes.
        /// </summary>
        protected CalculatedField Deserialize(FormulaRecord? formularecord)
        {
            CalculatedField cf = new CalculatedField();
            if (!string.IsNullOrWhiteSpace(formularecord!.GroupingFields))
            {
                cf = new GroupingCalculatedField();
            }
            // References are set before the properties are filled, so FilterConditions below
            // already has its localizer and context factory.
            SetItemProperties(cf);

            cf.ID = formularecord.ID;
            cf.Name = formularecord.Name;
            cf.tableGUID = formularecord.Table;
            // Type.GetType returns null for a type name it cannot resolve, which leaves DataType
            // null.
            cf.DataType = Type.GetType(formularecord.DataType!);
            cf.Order = formularecord.Order;
            cf.Caption = formularecord.Caption!;
            cf.Heading = formularecord.Heading!;
            cf.Format = formularecord.Format!;
            cf.Reportable = formularecord.Reportable;
            cf.Sortable = formularecord.Sortable;
            cf.Filterable = formularecord.Filterable;
            cf.Comments = formularecord.Comments!;
            cf.AllowValues = formularecord.AllowValues;
            cf.ValueConverter = formularecord.ValueConverter!;
            cf.PluginData = formularecord.PluginData!;
            cf.ValuesMethod = formularecord.ValuesMethod!;
            cf.ContentType = (ContentTypes)formularecord.ContentType;
            DeserializeRoles(cf, formularecord.Roles);
            cf.UserDefined = formularecord.UserDefined!;
            cf.Version = formularecord.Version!;
            cf.Updated = formularecord.Updated;
            cf.DefaultSummaryType = (SummaryTypes)formularecord.DefaultSummaryType;
            DeserializeFieldList(cf, formularecord.FieldList!);
            cf.Expression = formularecord.Expression!;
            cf.ExpressionType = formularecord.ExpressionType;
            // Every field loaded from a formula record is marked as a user-defined formula.
            cf.UserDefinedFormula = true;
            if (cf is GroupingCalculatedField gcf)
            {
                if (string.IsNullOrWhiteSpace(formularecord.FilterConditions))
                {
                    gcf.FilterConditions.Clear();
                }
                else
                {
                    gcf.FilterConditions.LoadCollection(formularecord.FilterConditions);
                }
                var s = formularecord.GroupingFields;
                if (!string.IsNullOrWhiteSpace(s))
                {
                    // Grouping entries are split on line feeds only. An "id,name" entry fills both
                    // lists and a bare ID fills only groupingFieldIDs, so the two lists can differ
                    // in length.
                    var ids = s.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    gcf.groupingFieldIDs.Clear();
                    foreach (var id in ids)
                    {
                        if (id.Contains(','))
                        {
                            var fieldsplit = id.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            gcf.groupingFieldIDs.Add(fieldsplit[0]);
                            gcf.groupingFieldNames.Add(fieldsplit[1]);
                        }
                        else
                        {
                            gcf.groupingFieldIDs.Add(id);
                        }
                    }
                }
                gcf.SummaryType = (SummaryTypes)formularecord.SummaryType;
            }
            // Only table IDs are restored here; AppearsInTables itself is left empty.
            DeserializeAppearsInTables(cf, formularecord.AppearsInTables!);

            var ot = formularecord.OutputDataType;
            if (string.IsNullOrWhiteSpace(ot))
            {
                cf.OutputDataType = null;
            }
            else
            {
                cf.OutputDataType = Type.GetType(ot);
            }

            var tenantid = formularecord.TenantID;
            if (!string.IsNullOrWhiteSpace(tenantid))
            {
                // An unparsable TenantID makes Guid.Parse throw; a tenant that is not found leaves
                // Tenant null.
                cf.Tenant = _security.Tenants.Where(x => x.ID == Guid.Parse(tenantid)).SingleOrDefault();
            }

            return cf;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Lines "&lt;id1&gt;,Price" and "&lt;id2&gt;" store id1 with Price and id2 with an empty
        /// name in UnloadedFields. A repeated ID keeps its first entry. A line "&lt;id&gt;," is
        /// skipped, because removing empty parts leaves no name. Guid.Parse throws on a malformed
        /// ID.
        /// </summary>
        static void DeserializeFieldList(Field item, string? fieldList)
        {
            item.UnloadedFields.Clear();
            item.FieldList.Clear();
            if (!string.IsNullOrWhiteSpace(fieldList))
            {
                var fieldIDs = fieldList.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var id in fieldIDs)
                {
                    if (id.Contains(','))
                    {
                        var fieldsplit = id.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (!item.UnloadedFields.ContainsKey(Guid.Parse(fieldsplit[0])) && fieldsplit.Length > 1)
                        {
                            item.UnloadedFields.Add(Guid.Parse(fieldsplit[0]), fieldsplit[1]);
                        }
                    }
                    else
                    {
                        if (!item.UnloadedFields.ContainsKey(Guid.Parse(id)))
                        {
                            item.UnloadedFields.Add(Guid.Parse(id), string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the ID part of each "id,name" line in AppearsInTableIDs; both collections are
        /// cleared first so a reload does not pile up entries.
        /// </summary>
        static void DeserializeAppearsInTables(Field item, string? tableList)
        {
            item.AppearsInTableIDs.Clear();
            item.AppearsInTables.Clear();
            if (!string.IsNullOrWhiteSpace(tableList))
            {
                var tableIDs = tableList.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var id in tableIDs)
                {
                    if (id.Contains(','))
                    {
                        var fieldsplit = id.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        item.AppearsInTableIDs.Add(fieldsplit[0]);
                    }
                    else
                    {
                        item.AppearsInTableIDs.Add(id);
                    }
                }
            }
        }

        /// <summary>
        /// Role IDs, one per line, resolve through security when present, otherwise through the
        /// role collection, from which a new Role with the same name and ID is added; unknown IDs
        /// are skipped.
        /// </summary>
        void DeserializeRoles(Field item, string? roles)
        {
            item.Roles.Clear();
            if (!string.IsNullOrWhiteSpace(roles))
            {
                var roleids = roles.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var id in roleids)
                {
                    var guid = Guid.Parse(id);
                    if (_security != null)
                    {
                        var r = _security.Roles[guid];
                        if (r != null)
                        {
                            item.Roles.Add(r);
                        }
                    }
                    else if (_roles != null)
                    {
                        var r = _roles[guid];
                        if (r != null)
                        {
                            Role role = new Role(r.Name, r.ID);
                            item.Roles.Add(role);
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Fills the record from the calculated field; list columns use newline-terminated
        /// "id,name" entries that Deserialize reads back.
        /// </summary>
        void Serialize(FormulaRecord? formularecord, CalculatedField item)
        {
            formularecord.ID = item.ID;
            formularecord.Name = item.Name;
            formularecord.Table = item.tableGUID;
            formularecord.DataType = item.DataType.ToString();
            formularecord.Order = item.Order;
            formularecord.Caption = item.Caption;
            formularecord.Heading = item.Heading;
            formularecord.Expression = item.Expression;
            formularecord.ExpressionType = item.ExpressionType;
            formularecord.Format = item.Format;
            formularecord.Reportable = item.Reportable;
            formularecord.Sortable = item.Sortable;
            formularecord.Filterable = item.Filterable;
            formularecord.Comments = item.Comments;
            formularecord.AllowValues = item.AllowValues;
            formularecord.ValueConverter = item.ValueConverter;
            formularecord.PluginData = item.PluginData;
            formularecord.ValuesMethod = item.ValuesMethod;
            formularecord.ContentType = item.ContentType;

            string fieldIDs = string.Empty;
            // Both loaded fields and still-unloaded IDs are written, so a formula whose references
            // were never resolved keeps them across a save.
            foreach (Field field in item.FieldList)
            {
                fieldIDs += field.ID.ToString() + "," + field.Name + "\n";
            }
            foreach (Guid id in item.UnloadedFields.Keys)
            {
                fieldIDs += id.ToString() + "," + item.UnloadedFields[id] + "\n";
            }
            formularecord.FieldList = fieldIDs;

            string roles = "";
            foreach (Role r in item.Roles)
            {
                roles += r.ID.ToString() + "\n";
            }

            formularecord.Roles = roles;
            formularecord.UserDefined = item.UserDefined;
            formularecord.Version = item.Version;
            formularecord.Updated = item.Updated;
            string filterconditions = string.Empty;
            string groupingFields = string.Empty;
            // Non-grouping fields store empty filter and grouping strings and SummaryTypes.None.
            // Deserialize treats an empty GroupingFields string as a plain CalculatedField, so a
            // grouping field with no grouping fields reloads as a plain one.
            var summarytype = SummaryTypes.None;
            if (item is GroupingCalculatedField gcf)
            {
                if (gcf.FilterConditions.Count > 0)
                {
                    filterconditions = gcf.FilterConditions.SaveCollection();
                }

                foreach (Field field in gcf.GroupingFields)
                {
                    groupingFields += field.ID.ToString() + "," + field.Name + "\n";
                }
                summarytype = gcf.SummaryType;
            }
            formularecord.DefaultSummaryType = item.DefaultSummaryType;
            formularecord.FilterConditions = filterconditions;
            formularecord.GroupingFields = groupingFields;
            formularecord.SummaryType = summarytype;

            string tableIDs = "";
            foreach (Table table in item.AppearsInTables)
            {
                tableIDs += table.ID.ToString() + "," + table.Name + "\n";
            }
            formularecord.AppearsInTables = tableIDs;
            string outdatatype = string.Empty;
            if (item.OutputDataType != null)
            {
                outdatatype = item.OutputDataType.ToString();
            }
            formularecord.OutputDataType = outdatatype;
            var tenantid = string.Empty;
            if (item.Tenant != null)
            {
                tenantid = item.Tenant.ID.ToString();
            }
            formularecord.TenantID = tenantid;

            // An expression calling GETPARAMETER in any letter case makes the field unfilterable
            // on both the record and the in-memory item.
            if (item.Expression.ToUpper().Contains("GETPARAMETER("))
            {
                formularecord.Filterable = false;
                item.Filterable = false;
            }
        }

        /// <summary>
        /// Gives a field this collection's shared references. For grouping fields it also wires the
        /// filter conditions, passing the evaluator's context factory, or null when there is no
        /// evaluator factory.
        /// </summary>
        private void SetItemProperties(Field item)
        {
            item.SetReferences(_localizer!, _evaluatorFactory, _tables, this, _plugins);

            var gcf = item as GroupingCalculatedField;
            if (gcf != null)
            {
                IContextFactory? contextfactory = null;
                if (_evaluatorFactory != null)
                {
                    contextfactory = _evaluatorFactory.ContextFactory;
                }
                ((DrasaLio.Filtering.FilterConditions)gcf.FilterConditions).SetReferences(this, _localizer!, contextfactory);
            }
        }

        #endregion
    }
}
