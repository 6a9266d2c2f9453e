/*
 * Provides two base collections for data-dictionary metadata objects. MetaDataCollection extends
 * BasePersistedCollection with the shared UserDefined, Version and Updated columns and stamps
 * Updated on each save. Subclasses supply the table SQL, CreateItem and the column mapping.
 * MetaDataCollectionEF instead keeps items in a concurrent dictionary keyed by ID and screens
 * indexer, Count, Contains and CopyTo access through the overridable CanUserAccess. It writes
 * changes through short-lived Entity Framework contexts taken from the factory. SaveItem never
 * adds to that dictionary, so Add, or a subclass's New or LoadCollection, must put an item there.
 */
using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public abstract class MetaDataCollection<TItem> : BasePersistedCollection<TItem>, IMetaDataCollection<TItem> where TItem : IMetaDataObject
    {
        protected ILocalizer _localizer;
        protected IEvaluatorFactory<string> _evaluatorFactory;
        protected Plugins.IPluginRepository _plugins;

        protected Microsoft.Extensions.Logging.ILogger _logger;
        public MetaDataCollection(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, 
            Plugins.IPluginRepository plugins, Microsoft.Extensions.Logging.ILogger logger) : base (provider)
        {
            _localizer = localizer;
            _evaluatorFactory = evaluatorFactory;
            _plugins = plugins;
            _logger = logger;
            _allowMultipleConnections = true;
        }

        /// <summary>
        /// Sets Updated to the current UTC time less its whole milliseconds before the base save:
        /// 10:15:30.437 becomes 10:15:30.000, plus any ticks below one millisecond, which are kept.
        /// </summary>
        public override void SaveItem(TItem item, IDbConnection conn)
        {
            item.Updated = DateTime.Now.ToUniversalTime();
            item.Updated = item.Updated.AddMilliseconds(-item.Updated.Millisecond);
            base.SaveItem(item, conn);
        }
        /// <summary>
        /// Adds only the shared UserDefined, Version and Updated parameters. Derived collections
        /// add their own columns and call this, as JoinTreeCollection does, or replace it when
        /// their table lacks these columns.
        /// </summary>
        protected override void Serialize(IDbCommand command, TItem item)
        {
            Library.DataFunctions.AddParameterWithValue(command, "UserDefined", item.UserDefined);
            Library.DataFunctions.AddParameterWithValue(command, "Version", item.Version);
            Library.DataFunctions.AddParameterWithValue(command, "Updated", item.Updated);
        }
    }

    public class MetaDataCollectionEF< TItem > where TItem : MetaDataObject
    {
        protected Microsoft.EntityFrameworkCore.IDbContextFactory < DrasaLioContext > _dbFactory;
        protected ConfigurationManager.IProjectSettings _projectSettings;
        protected ILocalizer _localizer;
        protected IEvaluatorFactory<string> _evaluatorFactory;
        /// <summary>
        /// Cache of loaded and newly created items, keyed by ID. DeleteItem and Remove drop an item
        /// from here before they touch the database.
        /// </summary>
        protected System.Collections.Concurrent.ConcurrentDictionary<Guid, TItem> _items = new();

        public MetaDataCollectionEF(Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioContext > dbFactory, ConfigurationManager.IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> factory)
        {
            _dbFactory = dbFactory;
            _projectSettings = projectSettings;
            _localizer = localizer;
            _evaluatorFactory = factory;
        }

        /// <summary>
        /// Passes the localizer and evaluator factory to each item already in _items, so it only
        /// reaches items cached at the moment it is called.
        /// </summary>
        protected void SetReferences()
        {
            foreach (TItem item in _items.Values)
            {
                item.SetReferences(_localizer, _evaluatorFactory);
            }
        }

        public TItem this[Guid id]
        {
            get
            {
                // An unknown ID and an item refused by CanUserAccess both return null, so callers
                // cannot tell the two cases apart.
                if (_items.TryGetValue(id, out TItem? item))
                {
                    TItem val = item;
                    if (CanUserAccess(val))
                    {
                        return val;
                    }
                }
                return null;
            }
        }

        public TItem this[string name]
        {
            get
            {
                // Scans a ToList snapshot and compares upper-cased names, so "Customer" matches
                // "CUSTOMER". The first accessible match in dictionary order wins, and a null name
                // throws as soon as there is an item to compare.
                foreach (TItem val in _items.Values.ToList())
                {
                    if ( (val != null) && ((val.Name.ToUpper() == name.ToUpper()) && CanUserAccess(val)) )
                    {
                        return val;
                    }
                }
                return null;
            }
        }

        public TItem this[int index]
        {
            get
            {
                // The position comes from a fresh snapshot of the dictionary values, whose order
                // is not insertion order. An index outside the range of all cached items throws
                // ArgumentOutOfRangeException, and an inaccessible item yields null.
                TItem val = _items.Values.ToList()[index];
                if ( (val != null) && CanUserAccess(val))
                {
                    return val;
                }
                return null;
            }
        }

        /// <summary>
        /// The number of items the current user can access: those CopyTo copies, so a copy (ToList) holds only them.
        /// </summary>
        public int Count => _items.Values.Count(CanUserAccess);

        public bool Contains(TItem item)
        {
            return _items.Values.Contains(item) && CanUserAccess(item);
        }

        /// <summary>
        /// Writes only accessible items, packed one after another from arrayIndex, so the array
        /// needs Count free slots from that point.
        /// </summary>
        public void CopyTo(TItem[] array, int arrayIndex)
        {
            foreach (TItem value in _items.Values)
            {
                if (CanUserAccess(value))
                {
                    array.SetValue(value, arrayIndex);
                    arrayIndex++;
                }
            }
        }

        public bool DeleteItem(string ID)
        {
            // Guid.Parse throws FormatException on a malformed ID, and the dictionary indexer
            // throws KeyNotFoundException for an ID that is not cached.
            TItem item = _items[Guid.Parse(ID)];
            return DeleteItem(item);
        }

        /// <summary>
        /// Enumerates a snapshot of every cached item, without applying CanUserAccess.
        /// </summary>
        public IEnumerator<TItem> GetEnumerator()
        {
            return ((IEnumerable<TItem>)_items.Values.ToList()).GetEnumerator();
        }

        public bool IsReadOnly => false;

        public IProvider Provider { 
            get => throw new NotImplementedException();
            set => throw new NotImplementedException(); 
        }
        public void Add(TItem item)
        {
            // TryAdd keeps the existing entry when the ID is already cached and silently ignores
            // the new object. Nothing is written to the database.
            _items.TryAdd(item.ID, item);
        }
        public bool CanRemoveItem(TItem item)
        {
            return true;
        }

        public bool CanSaveItem(TItem item)
        {
            return true;
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void CreateTable(IDbConnection conn)
        {
            throw new NotImplementedException();
        }

        public bool DeleteItem(TItem item)
        {
            // The cache entry goes first. The database row is then looked up by UId, not ID, and a
            // missing row is not an error. Exceptions from the context propagate, unlike in
            // Remove.
            _items.TryRemove(item.ID, out _);
            using (var db = _dbFactory.CreateDbContext())
            {
                TItem found = db.Find <TItem >(item.UId);
                if (found != null)
                    db.Remove(found);
                db.SaveChanges();
            }
            return true;
        }

        public void LoadCollection()
        {
            throw new NotImplementedException();
        }

        public void LoadCollection(IDbConnection conn)
        {
            throw new NotImplementedException();
        }

        public bool Remove(TItem item)
        {
            _items.TryRemove(item.ID, out _);
            // Same steps as DeleteItem, but any database exception yields false. By then the item
            // has already left the cache.
            try
            {
                using (var db = _dbFactory.CreateDbContext())
                {
                    TItem found = db.Find<TItem>(item.UId);
                    if (found != null)
                        db.Remove(found);
                    db.SaveChanges();
                }
            }
            catch (Exception) { return false; }

            return true;
        }

        public bool SaveItem(TItem item)
        {
            using (var db = _dbFactory.CreateDbContext())
            {
                // Attaches the item to the project found under the context's CurrentProj key, so
                // every save ties the item to the current project.
                EFModels.ProjectInstance proj = db.Projects.Find(db.CurrentProj);
                item.Project = proj;
                // Rebuilds the stored role-ID list from the Roles objects and skips duplicates, so
                // the persisted MetaDataRoles mirrors Roles.
                if (item is Field)
                {
                    Field field = item as Field;
                    field.MetaDataRoles.Clear();
                    foreach (DrasaLio.Security.Role role in field.Roles)
                    {
                        if (!field.MetaDataRoles.Any(x => x == role.ID))
                            field.MetaDataRoles.Add(role.ID);
                    }
                }
                else if (item is Table)
                {
                    Table tbl = item as Table;
                    // DataGroupIDs is only appended to, never cleared, so IDs already present stay
                    // even if their group is no longer in DataGroups. MetaDataRoles is rebuilt the
                    // same way as a Field's.
                    foreach (DataGroup grp in tbl.DataGroups)
                    {
                        if (!tbl.DataGroupIDs.Contains(grp.ID))
                            tbl.DataGroupIDs.Add(grp.ID);
                    }
                    tbl.MetaDataRoles.Clear();
                    foreach (DrasaLio.Security.Role role in tbl.Roles)
                    {
                        if (!tbl.MetaDataRoles.Contains(role.ID))
                            tbl.MetaDataRoles.Add(role.ID);
                    }
                }
                else if (item is JoinTree)
                {
                    JoinTree joinTree = item as JoinTree;
                    // Table and join IDs are added as strings to the tree's ID lists, which are
                    // not cleared first.
                    foreach (Table tbl in joinTree.Tables)
                    {
                        if (!joinTree._tableIDs.Contains(tbl.ID.ToString()))
                            joinTree._tableIDs.Add(tbl.ID.ToString()); 
                    }
                    foreach (Join join in joinTree.Joins)
                    {
                        if (!joinTree._joinIDs.Contains(join.ID.ToString()))
                            joinTree._joinIDs.Add(join.ID.ToString());
                    }
                }


                if (item is not null)
                {
                    MetaDataObject obj = (MetaDataObject)item;
                    // Applies the same millisecond trimming as MetaDataCollection.SaveItem.
                    // db.Update then tracks the item so that SaveChanges writes it.
                    obj.Updated = DateTime.Now.ToUniversalTime();
                    obj.Updated = obj.Updated.AddMilliseconds(-obj.Updated.Millisecond);
                    db.Update(item);
                }
                db.SaveChanges();
            }
            return true;
        }


        /// <summary>
        /// Access filter used by the indexers, Count, Contains and CopyTo. The default admits every
        /// item; subclasses override it to hide items.
        /// </summary>
        protected virtual bool CanUserAccess(TItem item)
        {
            return true;
        }
    }
}
