using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    public class TableCollectionEF : MetaDataCollectionEF<Table>, ITableCollection
    {
        private readonly IDatabaseCollection _databases;
        private readonly IDataGroupCollection _dataGroups;
        private readonly ISecurity _security;
        private bool _usingRoles;

        public TableCollectionEF(IDbContextFactory<DrasaLioContext> db, IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory,
            IDatabaseCollection databases, IDataGroupCollection dataGroups, ISecurity security, IConfiguration config) : base(db, projectSettings, localizer, evaluatorFactory)
        {
            _databases = databases;
            _dataGroups = dataGroups;
            _security = security;
            LoadCollection();
        }

        public bool UsingRoles => _usingRoles;

        public void LoadCollection()
        {
            _items.Clear();
            _usingRoles = false;
            Dictionary<Table, int?> originalTables = new Dictionary<Table, int?>();
            using (DrasaLioContext context = _dbFactory.CreateDbContext())
            {
                foreach (Table table in context.Tables)
                {
                    _items.TryAdd(table.ID, table);
                    originalTables[table] = context.Entry(table).Property<int?>("OriginalTableUId").CurrentValue;
                }
            }

            foreach (Table table in _items.Values)
            {
                table.SetReferences(_localizer, _evaluatorFactory, this, _databases);
                table.Database = _databases.FirstOrDefault(x => x.UId == table.DatabaseUId);
                table.originalTableID = _items.Values.FirstOrDefault(x => originalTables[table] != null && x.UId == originalTables[table])?.ID.ToString() ?? "";

                table.DataGroupIDs ??= new List<Guid>();
                table.DataGroups.Clear();
                foreach (Guid id in table.DataGroupIDs)
                {
                    DataGroup group = _dataGroups[id];
                    if (group != null)
                    {
                        table.DataGroups.Add(group);
                    }
                }

                table.MetaDataRoles ??= new List<Guid>();
                table.Roles.Clear();
                if (_security != null)
                {
                    foreach (Guid id in table.MetaDataRoles)
                    {
                        Role role = _security.Roles[id];
                        if (role != null)
                        {
                            table.Roles.Add(role);
                            _usingRoles = true;
                        }
                    }
                }
            }
        }

        public IEnumerable<Table> Where(Func<Table, bool> predicate)
        {
            return _items.Values.Where(predicate).Where(CanUserAccess).ToList();
        }

        public bool Any(Func<Table, bool> predicate)
        {
            return Where(predicate).Any();
        }

        public Table New()
        {
            return New("");
        }

        public Table New(string Name)
        {
            return New(Name, Guid.NewGuid());
        }

        public Table New(string Name, Guid ID)
        {
            Table table = new() { ID = ID, Name = Name, Project = _projectSettings as EFModels.ProjectInstance };
            table.SetReferences(_localizer, _evaluatorFactory, this, _databases);
            _items.TryAdd(table.ID, table);
            return table;
        }

        public List<Table> GetTablesInDataGroup(IDataGroup dataGroup, bool reportableOnly, bool activeDatabaseOnly)
        {
            return Where(t => (dataGroup == null || t.DataGroupIDs.Contains(dataGroup.ID)) && (!reportableOnly || t.Reportable)
                && (!activeDatabaseOnly || t.Database == null || t.Database.Active)).ToList();
        }

        public Table[] GetTablesInDataGroup(string dataGroupID, bool reportableOnly, bool activeDatabaseOnly)
        {
            return GetTablesInDataGroup(_dataGroups[Guid.Parse(dataGroupID)], reportableOnly, activeDatabaseOnly).ToArray();
        }

        public Table[] GetTablesInRole(string roleID, bool reportableOnly, bool activeDatabaseOnly)
        {
            Guid id = Guid.Parse(roleID);
            return Where(t => (t.MetaDataRoles.Contains(id) || t.Roles.Any(r => r.ID == id)) && (!reportableOnly || t.Reportable)
                && (!activeDatabaseOnly || t.Database == null || t.Database.Active)).ToArray();
        }

        public new bool SaveItem(Table item)
        {
            using (DrasaLioContext db = _dbFactory.CreateDbContext())
            {
                item.Project = db.Projects.Find(db.CurrentProj);
                if (item.Database != null)
                {
                    item.DatabaseUId = item.Database.UId;
                }

                item.DataGroupIDs = item.DataGroups.Select(x => x.ID).Distinct().ToList();
                if (_security != null)
                {
                    item.MetaDataRoles = item.Roles.Select(x => x.ID).Distinct().ToList();
                }

                // only the table itself is written: its database, data groups and original table are saved by their own collections
                if (item.OriginalTable != null && item.OriginalTable.UId != 0)
                {
                    db.Entry(item.OriginalTable).State = EntityState.Unchanged;
                }
                item.Updated = DateTime.Now.ToUniversalTime();
                item.Updated = item.Updated.AddMilliseconds(-item.Updated.Millisecond);
                db.Entry(item).State = item.UId == 0 ? EntityState.Added : EntityState.Modified;
                db.SaveChanges();
            }
            return true;
        }

        protected override bool CanUserAccess(Table item)
        {
            return item != null && (_security == null || _security.CurrentUser == null || item.Roles.Count == 0 || _security.IsCurrentUserInRole(item.Roles));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.Where(CanUserAccess).GetEnumerator();
        }
    }
}
