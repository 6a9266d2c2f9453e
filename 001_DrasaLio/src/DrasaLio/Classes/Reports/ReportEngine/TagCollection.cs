using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DrasaLio.Collections;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine
{
    public class TagCollection : BaseKeyedCollection<Tag>, ITagCollection
    {
        private Tag? _allReportsTag = null;
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private IDbContextFactory<DrasaLioAppContext> _dbContextFactory;

        public Tag AllReportsTag
        {
            get
            {
                if (_allReportsTag == null)
                {
                    _allReportsTag = this.New();
                    _allReportsTag.Name = "ALL_TAG_CAPTION";
                    _allReportsTag.ID = Tag.ALL_REPORTS_TAG_ID;
                    _allReportsTag.Expression = "true";
                    _allReportsTag.Internal = true;
                    _allReportsTag.AddPermission(new Permission(_security.EveryoneRole, AccessRights.Full));
                }
                return _allReportsTag;
            }
        }

        public IReportCollection Reports { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TagCollection(ISecurity security, ILocalizer localizer, IDbContextFactory<DrasaLioAppContext> dbContextFactory)
        {
            _security = security;
            _dbContextFactory = dbContextFactory;
            _localizer = localizer;
            this._allowDuplicateNames = true;
        }

        public void LoadCollection(IDbConnection? conn = null)
        {
            this.Clear();
            using (var _context = _dbContextFactory.CreateDbContext())
            {
                if (!_context.Tags.Any() && conn != null)
                {
                    this.LoadLegacyCollection(conn);
                }
                var tags = _context.Tags.Include(x => x.Tenant);
                foreach (var tag in tags)
                {
                    // Add Tag to collection and wire up any object references
                    if (tag.Tenant != null)
                    {
                        tag.Tenant.SetReferences(_localizer);
                    }
                    this.Add(tag);
                    tag.SetReferences(_security);
                }
            }
        }

        private void LoadLegacyCollection(IDbConnection conn)
        {
            // Open database connection
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            string table = "Tags";
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "select * from " + table;
                IDataReader reader;
                try
                {
                    reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        var item = this.CreateItem();
                        item.Loading = true;
                        this.SetItemProperties(item);
                        Deserialize(reader, item);
                        using (var _context = _dbContextFactory.CreateDbContext())
                        {
                            if (!_context.Tags.Any(x => x.ID == item.ID))
                            {
                                if (item.Tenant != null)
                                {
                                    _context.Tenants.Attach(item.Tenant);
                                }
                                _context.Tags.Add(item);
                                _context.SaveChanges();
                            }
                        }
                        item.Loading = false;
                    }
                    reader.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void CreateDefaultTags(ILocalizer localizer)
        {
            this.AllReportsTag.Name = localizer.LanguageResources[this.AllReportsTag.Name];
            if (this.Where(x => x.ID == this.AllReportsTag.ID).SingleOrDefault() == null)
            {
                this.Add(this.AllReportsTag);
            }
        }


        

        private void Deserialize(IDataReader reader, ITag item)
        {
            Tag t = (Tag)item;
            item.ID = Guid.Parse(reader.GetString(0));
            item.Name = reader.GetString(1);
            t.ParentTagID = reader.GetValue(2).ToString();
            item.Expression = reader.GetValue(3).ToString();
            var tenantID = reader.GetValue(4);
            if (tenantID is not DBNull && !string.IsNullOrWhiteSpace(tenantID.ToString())) {
                Guid id = Guid.Parse(tenantID.ToString());
                item.Tenant = _security.Tenants[id];
            }
        }

        protected override Tag CreateItem()
        {
            Tag t = new Tag();
            t.SetReferences(_security);
            return t;
        }

        protected override void SetItemProperties(Tag item)
        {
            base.SetItemProperties(item);
            item._tags = this;
            item._security = _security;
        }

        public bool DeleteItem(Tag item)
        {
            bool deleted = false;
            if (item.CanUserAccess())
            {
                using (var _context = _dbContextFactory.CreateDbContext())
                {
                    _context.Tags.Remove(item);
                    _context.SaveChanges();
                    deleted = true;
                }
            }
            if (deleted)
            {
                // Update items that point to this tag as parent
                foreach (Tag t in this.Where(t => t.ParentTag == item))
                {
                    t.ParentTag = item.ParentTag;
                    this.SaveItem(t);
                }
                // Update reports referenced by this tag
                if (Reports != null)
                {
                    foreach (var r in Reports.Where(r => r.Tags.Contains(item)))
                    {
                        r.Tags.Remove(item);
                        Reports.SaveReport(r);
                    }
                }
            }
            return deleted;
        }

        public override bool Remove(Tag item)
        {
            this.DeleteItem(item);
            return base.Remove(item);
        }

        public new IEnumerable<Tag> Where(Func<Tag, bool> predicate)
        {
            IEnumerable<Tag>? rawResults = this.ToList().Where(predicate);
            IList<Tag> finalResults = new List<Tag>();
            foreach (var result in rawResults)
            {
                if (result.CanUserAccess()) finalResults.Add(result);
            }
            return finalResults;
        }

        public override bool Contains(Tag item)
        {
            bool found = base.Contains(item);
            if (found && !item.CanUserAccess()) found = false;
            return found;
        }

        public new Tag? this[int index]
        {
            get
            {
                var item = base[index];
                if (item != null && !item.CanUserAccess()) item = null;
                return item;
            }
        }

        public new Tag? this[Guid ID]
        {
            get
            {
                var item = base[ID];
                if (item != null && !item.CanUserAccess()) item = null;
                return item;
            }
        }

        public new Tag? this[string Name]
        {
            get
            {
                var item = base[Name];
                if (item != null && !item.CanUserAccess()) item = null;
                return item;
            }
        }

        public bool DeleteItem(string ID)
        {
            Tag? item = this[ID];
            if (item == null) return false;
            return DeleteItem(item);
        }

        public bool SaveItem(Tag item)
        {
            bool successful;
            if (item.CanUserAccess())
            {
                
                using (var _context = _dbContextFactory.CreateDbContext())
                {
                    if (item.UId > 0) {
                        _context.Tags.Attach(item);
                    }
                    _context.Update(item);
                    _context.SaveChanges();
                    successful = true;
                }
            }
            else
            {
                return false;
            }
            return successful;
        }
    }
}
