/*
 * Keeps an in-memory set of DataGroup records, loaded from the database and keyed by ID, and
 * filters what callers see by the current user's permissions. The constructor stores the security
 * service before loading, so every loaded item receives it through SetReferences. New adds unsaved
 * items to the same set. Both non-generic enumeration and Where pass items through CanUserAccess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Library;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.EFModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace DrasaLio.DataDictionary
{
    public class DataGroupCollectionEF : MetaDataCollectionEF<DataGroup>, IDataGroupCollection
    {

        private readonly ISecurity _security;

        public DataGroupCollectionEF(IDbContextFactory<DrasaLioContext> db, IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ISecurity security, IConfiguration config) : base(db, projectSettings, localizer, evaluatorFactory)
        {
            // This must be assigned before LoadCollection runs, because SetReferences hands it to
            // each item.
            _security = security;
            LoadCollection();
        }

        public void LoadCollection()
        {
            // Clearing first means a reload replaces the set. TryAdd skips a duplicate ID, so the
            // first item with that ID is kept.
            _items.Clear();

            using (DrasaLioContext context = _dbFactory.CreateDbContext())
            {
                foreach (var item in context.DataGroups)
                {
                    _items.TryAdd(item.ID, item);
                    item.SetReferences(_localizer, _evaluatorFactory, _security);
                }
            }
        }

        public DataGroup New()
        {
            return New("");
        }

        public DataGroup New(string Name)
        {
            var item = new DataGroup();
            item.ID = Guid.NewGuid();
            item.Name = Name;
            // The cast yields null when the project settings are not a ProjectInstance.
            item.Project = _projectSettings as ProjectInstance;

            item.SetReferences(_localizer, _evaluatorFactory, _security);

            // The item is added in memory only and is not written to the database here.
            _items.TryAdd(item.ID, item);
            return item;
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.Values.Where(CanUserAccess).GetEnumerator();
        }

        public new IEnumerable<DataGroup> Where(Func<DataGroup, bool> predicate)
        {
            // The cast makes this call the LINQ extension instead of this method, which avoids
            // recursion.
            var items = ((IEnumerable<DataGroup>)this).Where(predicate).ToList();
            IList<DataGroup> lstItems = new List<DataGroup>();
            foreach (DataGroup item in items)
            {
                if (CanUserAccess(item) == true)
                {
                    lstItems.Add(item);
                }
            }
            return lstItems;
        }

        protected override bool CanUserAccess(DataGroup item)
        {
            bool retval;
            // With no item, no security service or no signed-in user, access is granted.
            if (item == null || _security == null || _security.CurrentUser == null)
            {
                retval = true;
            }
            else
            {
                bool haspermissionsforresource = _security.GetPermissionsForResource(item.ID.ToString()).Count > 0;
                // Access is granted on Full rights, or when no permissions exist for the group's
                // ID. For example, a group with zero permission entries is visible to every user.
                retval = _security.GetCurrentUserAccessToResource(item.ID.ToString(), item.Name, AccessRights.None) == AccessRights.Full || haspermissionsforresource == false;
            }

            return retval;
        }
    }
}
