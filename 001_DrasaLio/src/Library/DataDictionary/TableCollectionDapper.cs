/*
 * Loads and saves table metadata rows in a Tables table and hides every table the current user may
 * not see. Deserialize reads rows by column position, in the order of the create statement.
 * Serialize writes them through the named parameters of the update statement. Data groups and
 * roles are stored as newline-separated GUID text and resolved against the data group, security or
 * metadata role collections on load. Lookups, counts, copies and filters pass their results
 * through CanUserAccess, which combines a role check with a per-plugin version check; while the
 * base class is loading, that check lets every non-null table through.
 */
using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.Storage;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public class TableCollection : MetaDataCollection<Table>, ITableCollection
    {
        private readonly ISecurity _security;
        private readonly IMetaDataRoleCollection _roles;
        private readonly IDatabaseCollection _databases;
        private readonly IDataGroupCollection _dataGroups;
        /// <summary>
        /// Set to true once any deserialized table resolves at least one role; nothing here sets it
        /// back to false.
        /// </summary>
        private bool _usingRoles;

        public bool UsingRoles
        {
            get
            {
                return _usingRoles;
            }
        }

        public TableCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IPluginRepository plugins, ILogger logger, IDatabaseCollection databases, 
            IDataGroupCollection dataGroups, ISecurity security, IMetaDataRoleCollection roles) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _databases = databases;
            _dataGroups = dataGroups;
            _security = security;
            _roles = roles;

            // Column order here must match the ordinals read in Deserialize, from ID at 0 to
            // PluginData at 17.
            _createTable = "create table Tables (ID char(36) not null primary key, Name varchar(128), DatabaseID char(36), "
                + "TableName varchar(128), Caption varchar(60), Reportable bit, Virtual bit, SchemaName varchar(60), OriginalTable varchar(36), "
                + "SubtableFilter text, NoRefresh bit, DataGroups text, Roles text, UserDefined text, Version varchar(20), Updated datetime, Plugin text, PluginData text)";
            // Serialize adds no ID, UserDefined, Version or Updated parameter itself, so those
            // come from base.Serialize.
            _updateTable = "update Tables set Name=@Name, DatabaseID=@Database, TableName=@TableName, Caption=@Caption, Reportable=@Reportable, "
                + "Virtual=@Virtual, SchemaName=@Schema, OriginalTable=@OriginalTable, SubtableFilter=@SubtableFilter, NoRefresh=@NoRefresh, "
                + "DataGroups=@DataGroups, Roles=@Roles, UserDefined=@UserDefined, Version=@Version, Updated=@Updated, Plugin=@Plugin, PluginData=@PluginData where ID=@ID";

            _tableName = "Tables";
            // Several tables may share a Name, e.g. the same table in two databases; this[string]
            // can tell them apart with a database-qualified name.
            _allowDuplicateNames = true;
        }

        protected override Table CreateItem()
        {
            return new Table();
        }

        protected override void SetItemProperties(Table item)
        {
            item.SetReferences(_localizer, _evaluatorFactory, this, _databases);
        }

        /// <summary>
        /// The number of tables the current user can access: those CopyTo copies, so a copy (ToList) holds only them.
        /// </summary>
        public override int Count
        {
            get
            {
                // Enumerates every table and runs the full access check, plugin version calls
                // included, on each one.
                return Enumerable.Count(this, CanUserAccess);
            }
        }

        /// <summary>
        /// Writes only accessible tables, packed from arrayIndex with no gaps; the array needs room
        /// for Count entries after arrayIndex or SetValue throws.
        /// </summary>
        public override void CopyTo(Table[] array, int arrayIndex)
        {
            foreach (Table currentTable in this)
            {
                if (CanUserAccess(currentTable))
                {
                    array.SetValue(currentTable, arrayIndex);
                    ++arrayIndex;
                }
            }
        }

        public override bool Contains(Table item)
        {
            // A table held by the base collection still reports false when the current user cannot
            // access it.
            bool returnValue = base.Contains(item);
            if (returnValue && !CanUserAccess(item))
            {
                returnValue = false;
            }
            return returnValue;
        }

        public IEnumerable<Table> Where(Func<Table, bool> predicate)
        {
            // The predicate runs over all tables, accessible or not, and access is checked
            // afterwards; the result is a list built at call time, not a live view.
            IEnumerable<Table> tables = Enumerable.Where(this, predicate);
            IList<Table> validTables = new List<Table>();
            foreach (Table eachItem in tables)
            {
                if (CanUserAccess(eachItem))
                {
                    validTables.Add(eachItem);
                }
            }
            return validTables;
        }

        public bool Any(Func<Table, bool> predicate)
        {
            // Goes through Where, so the whole filtered list is built even when the first match
            // would do.
            return Where(predicate).Any();
        }

        private bool CanUserAccess(Table item)
        {
            // Null never passes. During loading, with no security object, or with no current user,
            // any table passes; otherwise a table passes when it has no roles or the user is in
            // one of them.
            bool returnValue = item != null && (loading || _security == null || _security.CurrentUser == null
                || (_security.CurrentUser != null && (item.Roles.Count == 0 || _security.IsCurrentUserInRole(item.Roles))));

            // If invalidated by security test, we don't need to check version
            if (!loading && returnValue)
            {
                // The version check runs only for tables with a Version and only when plugins are
                // present.
                if (!string.IsNullOrWhiteSpace(item.Version) && _plugins != null)
                {
                    foreach (var currentPlugin in _plugins.DataDictionary.Instances)
                    {
                        _logger.InfoFormat("Calling GetVersion method of plugin {0}", currentPlugin.Metadata.Name);
                        try
                        {
                            var result = currentPlugin.Value.GetVersion(item);
                            _logger.InfoFormat("Plugin GetVersion returned {0}", result);
                            // A blank plugin result leaves this plugin out of the decision.
                            if (!string.IsNullOrWhiteSpace(result))
                            {
                                var plus = item.Version[item.Version.Length - 1] == '+';
                                var minus = item.Version[item.Version.Length - 1] == '-';
                                // A trailing '+' or '-' is stripped before comparing, e.g. Version
                                // "3.1+" compares "3.1" with the plugin result.
                                var checkWith = (plus || minus ? item.Version.Substring(0, item.Version.Length - 1) : item.Version);
                                var compared = StringFunctions.CompareVersions(checkWith, result);
                                // With '+', a positive CompareVersions result hides the table;
                                // with '-', a negative one does. With no suffix any textual
                                // difference hides it, so "1.0" and "1.00" count as different. The
                                // first plugin that hides the table ends the loop.
                                if ((compared > 0 && plus) || (compared < 0 && minus) || (checkWith != result && !plus && !minus))
                                {
                                    returnValue = false;
                                    break;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // The error is logged and rethrown, so a failing plugin makes the
                            // access check, and the lookup that called it, throw.
                            _logger.ErrorFormat("Plugin method threw exception: {0}", exception);
                            throw;
                        }
                    }
                }
            }

            return returnValue;
        }

        public Table GetItem(string name)
        {
            // Name lookup comes first; if it yields nothing, including when the table is hidden,
            // the text is tried as a GUID.
            Table returnItem = this[name];
            if (returnItem == null)
            {
                try
                {
                    // Text that is not a GUID throws here and the exception is swallowed, so the
                    // method returns null.
                    Guid id = Guid.Parse(name);
                    returnItem = this[id];
                }
                catch { }
            }
            return returnItem;
        }

        public new Table this[string name]
        {
            get
            {
                Table item = base[name];
                if (item == null)
                {
                    // With no direct match, dotted names are matched case-insensitively against
                    // Name and the database name. "Sales.Orders" gives database and table, and
                    // "Sales.dbo.Orders" adds the schema. With more parts, everything after the
                    // schema is rejoined, so "Sales.dbo.Order.Lines" looks for table ORDER.LINES.
                    // A single part with no match stays null.
                    string[] parts = name.Split('.');
                    var db = parts[0].ToUpper();
                    var count = parts.Length;
                    if (count == 2)
                    {
                        var tableName = parts[1].ToUpper();
                        item = Where(t => t.Name.ToUpper() == tableName
                            && t.Database != null && t.Database.Name.ToUpper() == db).FirstOrDefault();
                    }
                    else if (count == 3)
                    {
                        var schema = parts[1].ToUpper();
                        var tableName = parts[2].ToUpper();
                        item = Where(t => t.Name.ToUpper() == tableName && t.Database != null
                            && t.Database.Name.ToUpper() == db && t.Schema.ToUpper() == schema).FirstOrDefault();
                    }
                    else if (count > 3)
                    {
                        var schema = parts[1].ToUpper();
                        var tableName = "";
                        for (int index = 2; index < count; index++)
                        {
                            tableName += parts[index].ToUpper() + (index == count - 1 ? "" : ".");
                        }
                        item = Where(t => t.Name.ToUpper() == tableName && t.Database != null
                            && t.Database.Name.ToUpper() == db && t.Schema.ToUpper() == schema).FirstOrDefault();
                    }
                }

                // Also covers a direct hit from base[name]; null fails the check and stays null.
                if (!CanUserAccess(item))
                {
                    item = null;
                }

                return item;
            }
        }

        public new Table this[int index]
        {
            get
            {
                // The index is passed to base unchanged; a hidden table at that position yields
                // null rather than the next visible one.
                Table item = base[index];
                if (!CanUserAccess(item))
                {
                    item = null;
                }

                return item;
            }
        }

        public new Table this[Guid ID]
        {
            get
            {
                // A hidden table comes back as null, the same as an unknown ID.
                Table item = base[ID];
                if (!CanUserAccess(item))
                {
                    item = null;
                }

                return item;
            }
        }

        protected override void Deserialize(IDataReader reader, Table item)
        {
            Table deserializedTable = item;

            // parsing names the column about to be read, so after a failed read it still
            // identifies that column.
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));

            parsing = "Name";
            item.Name = reader.GetString(1);

            parsing = "Database";
            // An empty or malformed database ID throws here; the Database setter also fills
            // databaseGUID.
            Guid databaseID = Guid.Parse(reader.GetString(2));
            item.Database = _databases[databaseID];

            parsing = "TableName";
            item.TableName = reader.GetString(3);

            parsing = "Caption";
            item.Caption = reader.GetString(4);

            parsing = "Reportable";
            item.Reportable = reader.GetBoolean(5);

            parsing = "Virtual";
            item.Virtual = reader.GetBoolean(6);

            parsing = "Schema";
            item.Schema = reader.GetString(7);

            parsing = "OriginalTable";
            // Kept as raw text and resolved later by Table.OriginalTable.
            deserializedTable.originalTableID = reader.GetString(8);

            parsing = "SubtableFilter";
            item.SubtableFilter = reader.GetString(9);

            parsing = "NoRefresh";
            item.NoRefresh = reader.GetBoolean(10);

            parsing = "DataGroups";
            string dataGroups = reader.GetString(11);
            DeserializeDataGroups(deserializedTable, dataGroups);

            parsing = "Roles";
            string rolesCombined = reader.GetString(12);
            DeserializeRoles(deserializedTable, rolesCombined);

            parsing = "UserDefined";
            item.UserDefined = reader.GetString(13);

            parsing = "Version";
            item.Version = reader.GetString(14);

            parsing = "Updated";
            // Read through GetValue and ToString, so it accepts either text or a DateTime from the
            // provider; the parse uses the current culture.
            deserializedTable.Updated = DateTime.Parse(reader.GetValue(15).ToString());

            parsing = "Plugin";
            // GetValue().ToString() turns a database null into an empty string rather than
            // throwing.
            item.Plugin = reader.GetValue(16).ToString();

            parsing = "PluginData";
            item.PluginData = reader.GetValue(17).ToString();
        }

        protected override void Serialize(IDbCommand command, Table item)
        {
            Table serializedTable = item;

            DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            // Writes the stored ID strings, not the resolved objects, for Database and
            // OriginalTable.
            DataFunctions.AddParameterWithValue(command, "Database", serializedTable.databaseGUID);
            DataFunctions.AddParameterWithValue(command, "TableName", item.TableName);
            DataFunctions.AddParameterWithValue(command, "Caption", item.Caption);
            DataFunctions.AddParameterWithValue(command, "Reportable", item.Reportable);
            DataFunctions.AddParameterWithValue(command, "Virtual", item.Virtual);
            DataFunctions.AddParameterWithValue(command, "Schema", item.Schema);
            DataFunctions.AddParameterWithValue(command, "OriginalTable", serializedTable.originalTableID);
            DataFunctions.AddParameterWithValue(command, "SubtableFilter", item.SubtableFilter);
            DataFunctions.AddParameterWithValue(command, "NoRefresh", item.NoRefresh);

            string dataGroups = "";
            foreach (IDataGroup group in item.DataGroups)
            {
                // Each GUID is followed by a newline, e.g. two groups give "id1\nid2\n"; the split
                // in DeserializeDataGroups drops the empty entry after the last newline.
                dataGroups += group.ID.ToString() + "\n";
            }
            DataFunctions.AddParameterWithValue(command, "DataGroups", dataGroups);

            string roles = "";
            foreach (Role role in item.Roles)
            {
                roles += role.ID.ToString() + "\n";
            }
            DataFunctions.AddParameterWithValue(command, "Roles", roles);

            base.Serialize(command, item);

            DataFunctions.AddParameterWithValue(command, "Plugin", item.Plugin);
            DataFunctions.AddParameterWithValue(command, "PluginData", item.PluginData);
        }

        public Table[] GetItems(string database, bool reportableOnly, string filter, string updated)
        {
            bool checkFilter = !string.IsNullOrWhiteSpace(filter);
            string upperFilter = (checkFilter ? filter.ToUpper() : "");
            // A blank updated string sets no date limit; otherwise only tables updated at or after
            // the parsed date pass.
            DateTime testDate = (string.IsNullOrWhiteSpace(updated) ? DateTime.MinValue : DateTime.Parse(updated));
            bool checkDB = !string.IsNullOrWhiteSpace(database);
            // Filter text matches Name or Caption case-insensitively. The database is compared
            // with Database.ID.ToString(), which is lower-case with hyphens, so the argument must
            // be in that form.
            return Where(t => (!checkFilter || t.Name.ToUpper().Contains(upperFilter)
                || t.Caption.ToUpper().Contains(upperFilter)) && (!reportableOnly || t.Reportable)
                && t.Updated >= testDate && (!checkDB || (t.Database != null && t.Database.ID.ToString() == database))).ToArray();
        }

        public List<Table> GetTablesInDataGroup(IDataGroup dataGroup, bool reportableOnly, bool activeDatabaseOnly)
        {
            // A null group means no group filter; with activeDatabaseOnly, tables without a
            // database still pass.
            return Where(t => (dataGroup == null || t.DataGroups.Contains(dataGroup)) && (!reportableOnly || t.Reportable)
                && (!activeDatabaseOnly || t.Database == null || t.Database.Active)).ToList();
        }

        public Table[] GetTablesInDataGroup(string dataGroupID, bool reportableOnly, bool activeDatabaseOnly)
        {
            // A malformed ID throws; if the lookup yields null, every table passes the group test.
            IDataGroup dataGroup = _dataGroups[Guid.Parse(dataGroupID)];
            return Where(t => (dataGroup == null || t.DataGroups.Contains(dataGroup)) && (!reportableOnly || t.Reportable)
                && (!activeDatabaseOnly || t.Database == null || t.Database.Active)).ToArray();
        }

        public Table[] GetTablesInRole(string roleID, bool reportableOnly, bool activeDatabaseOnly)
        {
            Guid id = Guid.Parse(roleID);
            // Roles are matched by ID, so a role object from another source with the same ID still
            // counts.
            return Where(t => t.Roles.Where(r => r.ID == id).Any() && (!reportableOnly || t.Reportable)
                && (!activeDatabaseOnly || t.Database == null || t.Database.Active)).ToArray();
        }

        private void DeserializeDataGroups(Table item, string dataGroups)
        {
            // Clearing first lets a reload replace the previous groups; IDs that do not resolve
            // are skipped, but malformed ones throw.
            item.DataGroups.Clear();
            if (!string.IsNullOrWhiteSpace(dataGroups))
            {
                string[] allGroups = dataGroups.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                DataGroup group;

                foreach (string groupID in allGroups)
                {
                    group = _dataGroups[Guid.Parse(groupID)];

                    if (group != null)
                    {
                        item.DataGroups.Add(group);
                    }
                }
            }
        }

        private void DeserializeRoles(Table item, string roles)
        {
            item.Roles.Clear();
            if (!string.IsNullOrWhiteSpace(roles))
            {
                string[] allRoles = roles.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string roleID in allRoles)
                {
                    var itemId = Guid.Parse(roleID);
                    // Roles from the security service are used when it exists. Only without it are
                    // metadata roles used, copied into new Role objects with the same name and ID.
                    // With neither, no role is added and the table has no roles for CanUserAccess
                    // to check.
                    if (_security != null)
                    {
                        Role role = _security.Roles[itemId];
                        if (role != null)
                        {
                            item.Roles.Add(role);
                            _usingRoles = true;
                        }
                    }
                    else if (_roles != null)
                    {
                        MetaDataRole role = _roles[itemId];
                        if (role != null)
                        {
                            Role tableRole = new Role(role.Name, role.ID);

                            item.Roles.Add(tableRole);
                            _usingRoles = true;
                        }
                    }
                }
            }
        }
    }
}
