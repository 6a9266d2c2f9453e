/*
 * Holds the data dictionary's metadata roles in two forms. MetaDataRoleCollection reads and writes
 * rows of a Roles table through the persisted-collection base. MetaDataRoleCollectionEF loads
 * roles from the Entity Framework context into the in-memory cache. While loading a role, both
 * register it with ISecurity when the security role list has no role with that ID or name, and
 * they flag the new security role as MetaData. Only the SQL version refuses to remove roles, and
 * only those flagged Internal or not in the collection.
 */
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Security;
using DrasaLio.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public class MetaDataRoleCollection : MetaDataCollection<MetaDataRole>, IMetaDataRoleCollection
    {
        /// <summary>
        /// Reason text from the last CanRemoveItem call that refused. It is left empty when the
        /// item is null or not in the collection.
        /// </summary>
        protected string _cannotRemoveMessage = "";

        readonly ISecurity _security;

        public MetaDataRoleCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, Plugins.IPluginRepository plugins, Microsoft.Extensions.Logging.ILogger logger,
                                        ISecurity security) :
                                        base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _security = security;
            _tableName = "Roles";
            _createTable = "create table Roles (ID char(64), Name varchar(60), Internal bit, Updated datetime)";
            _updateTable = "update Roles set Name=@Name, Internal=@Internal, Updated=@Updated where ID=@ID";
        }

        protected override MetaDataRole CreateItem()
        {
            return new MetaDataRole();
        }

        public override bool CanRemoveItem(MetaDataRole item)
        {
            bool can = true;

            if (item == null || !Contains(item))
            {
                _cannotRemoveMessage = "";
                can = false;
            }
            else if (item.Internal)
            {
                _cannotRemoveMessage = "Built-in roles cannot be removed.";
                can = false;
            }

            return can;
        }

        protected override void Deserialize(IDataReader reader, MetaDataRole item)
        {
            MetaDataRole role = item;

            // Columns are read by position, in the order of the create-table statement. Before
            // each read, parsing is set to the name of the column being read.
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Name";
            item.Name = reader.GetString(1);
            parsing = "Internal";
            role.Internal = reader.GetBoolean(2);
            parsing = "Updated";
            // Updated is read through its string form with DateTime.Parse, which follows the
            // current culture.
            role.Updated = DateTime.Parse(reader.GetValue(3).ToString());

            // Checks both ID and name, so a security role that already has either one is left
            // alone and no duplicate is made.
            if (_security != null && _security.Roles[item.ID] == null && _security.Roles[item.Name] == null)
            {
                _security.Roles.New(item.Name, item.ID, role.Internal).MetaData = true;
            }
        }

        protected override void Serialize(IDbCommand command, MetaDataRole item)
        {
            // Does not call the base Serialize, because the Roles table has no UserDefined or
            // Version columns.
            Library.DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            Library.DataFunctions.AddParameterWithValue(command, "Internal", item.Internal);
            Library.DataFunctions.AddParameterWithValue(command, "Updated", item.Updated);
        }
    }

    public class MetaDataRoleCollectionEF : MetaDataCollectionEF<MetaDataRole>, IMetaDataRoleCollection
     {
        readonly ISecurity _security;

        public MetaDataRoleCollectionEF(Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioContext> db, ConfigurationManager.IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, Microsoft.Extensions.Configuration.IConfiguration config,
                            ISecurity security) : base(db, projectSettings, localizer, evaluatorFactory)
        {
            SetReferences();
            _security = security;
            LoadCollection();
        }

        /// <summary>
        /// Hides the base LoadCollection rather than overriding it, so a call through a base-typed
        /// reference does not reach this method. The cache is cleared first, so a second call
        /// reloads from the database, and TryAdd keeps the first row for a repeated ID.
        /// </summary>
        public void LoadCollection()
        {
            _items.Clear();
            using var db = _dbFactory.CreateDbContext();
            foreach (MetaDataRole? item in db.MetaDataRoles)
            {
                _items.TryAdd(item.ID, item);
                if (_security != null && _security.Roles[item.ID] == null && _security.Roles[item.Name] == null)
                {
                    _security.Roles.New(item.Name, item.ID, item.Internal).MetaData = true;
                }
            }
        }

        new public static bool UsingRoles => false;

        /// <summary>
        /// Any and Where run over every cached role, without CanUserAccess filtering.
        /// </summary>
        new public bool Any(Func<MetaDataRole, bool> predicate)
        {
            return _items.Values.Any(predicate);
        }

        public MetaDataRole GetMetaDataRole(string tableID1, string tableID2)
        {
            throw new NotImplementedException();
        }

        public MetaDataRole[] GetMetaDataRolesForTable(string tableID, string filter, string updated)
        {
            throw new NotImplementedException();
        }

        public List<MetaDataRole> GetMetaDataRolesForTable(Table table)
        {
            throw new NotImplementedException();
        }

        public MetaDataRole New()
        {
            return New("");
        }

        /// <summary>
        /// Creates the role with a new Guid and only caches it; it reaches the database through
        /// SaveItem. Project is null when the project settings object is not an
        /// EFModels.ProjectInstance.
        /// </summary>
        public MetaDataRole New(string Name)
        {
            MetaDataRole item = new() { ID = Guid.NewGuid(), Name = Name, Project = _projectSettings as EFModels.ProjectInstance };
            _items.TryAdd(item.ID, item);
            return item;
        }

        public IEnumerable<MetaDataRole> Where(Func<MetaDataRole, bool> predicate)
        {
            return _items.Values.Where(predicate);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

    }
}
