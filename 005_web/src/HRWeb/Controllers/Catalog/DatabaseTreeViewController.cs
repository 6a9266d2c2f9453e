/*
 * Builds a JSON tree for administrators: databases, then each database's tables, then each table's
 * fields, calculated fields and joins, read through the Entity Framework context. The tree is
 * shaped by per-user flags kept in a distributed cache. The POST actions write or remove those
 * flags under keys made of the user name plus a suffix, and GetHierarchicalData reads them on the
 * next load. The flags control whether captions are added to names, whether non-reportable items
 * are kept, and the cutoff after which items are marked updated. The finished tree goes through
 * DevExtreme's DataSourceLoader and is serialized with Newtonsoft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DrasaLio.Localization;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.DataDictionary;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Distributed;

namespace DrasaLio.Web
{
    [Authorize(Policy = "Administrators")]
    public class DatabaseTreeViewController : SQBaseController
    {
        private DrasaLioContext _db { get; set; }
        private ILocalizer _localizer { get; set; }
        private IEvaluatorFactory<string> _evaluatorFactory { get; set; }
        private IDistributedCache _cache { get; set; }
        
        public DatabaseTreeViewController(DrasaLioContext db, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IDistributedCache distributedCache)
        {
            _db = db;
            // If the shared "CurrentProject" entry is missing or not an integer, TryParse fails
            // and CurrentProj keeps whatever value the context already had.
            if (Int32.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
                _db.CurrentProj = currentProj;
            _localizer = localizer;
            _evaluatorFactory = evaluatorFactory;
            _cache = distributedCache;
        }
        
        public ActionResult HierarchicalDataStructure()
        {
            return View();
        }

        [HttpGet]
        public async Task<ActionResult> GetHierarchicalData(DataSourceLoadOptions loadOptions)
        {
            // Database rows become the top-level nodes directly; their "Tables" group children are
            // attached in the last loop.
            var dbs = await _db.Databases.Select(x => new TreeViewItem { Name = x.Name, Id = x.UId, Type = EntityType.Database, DateUpdated = x.Updated, Expanded = true, Version = x.Version }).ToListAsync();

            // Tables are loaded into memory with their Database so the delimiter-stripping sort
            // below runs in memory, and the join loop can look tables up by ID without further
            // queries.
            var tables = await _db.Tables.Include(x => x.Database).Include(x => x.OriginalTable).ToListAsync();

            string needCaptions = _cache.GetString(User.Identity.Name + "NeedCaptions");

            List<TreeViewItem> treeViewTables;
            List<TreeViewItem> treeViewFields;

            // Any non-empty cached value turns caption mode on; the stored text itself is never
            // examined.
            if (!String.IsNullOrEmpty(needCaptions))
            {
                // In caption mode, names read "Name (Caption)" and sorting ignores case and the
                // owning database's begin and end delimiters, so with "[" and "]" a table
                // "[orders]" sorts as "ORDERS".
                treeViewTables = (from x in tables.OrderBy(c => c.Name.ToUpper().Replace(c.Database.BeginDelimiter, "").Replace(c.Database.EndDelimiter, ""))
                    select new TreeViewItem
                    {
                        Name = x.Name + " (" + x.Caption + ")", Id = x.UId, Type = EntityType.Table,
                        Parent = x.DatabaseUId, Reportable = x.Reportable, Virtual = x.Virtual,
                        Subtable = !string.IsNullOrEmpty(x.OriginalTableName), DateUpdated = x.Updated,
                        Version = x.Version
                    }).ToList();

                // This sort runs inside the query, reaching each field's database through its
                // table for the delimiters. Calculated fields are excluded here because they get
                // their own group node.
                treeViewFields = await _db.Fields.OrderBy(c => c.Name.ToUpper().Replace(c.Table.Database.BeginDelimiter, "").Replace(c.Table.Database.EndDelimiter, ""))
                    .Where(y => !(y is CalculatedField))
                    .Select(x => new TreeViewItem
                    {
                        Name = x.Name + " (" + x.Caption + ")", Id = x.UId, Type = EntityType.Field, Parent = x.TableUId,
                        Reportable = x.Reportable, DateUpdated = x.Updated
                    }).ToListAsync();
            }
            else
            {
                // Without captions, tables sort with delimiters stripped but case kept, and fields
                // sort by their raw name.
                treeViewTables = (from x in tables.OrderBy(c => c.Name.Replace(c.Database.BeginDelimiter, "").Replace(c.Database.EndDelimiter, ""))
                    select new TreeViewItem
                    {
                        Name = x.Name, Id = x.UId, Type = EntityType.Table,
                        Parent = x.DatabaseUId, Reportable = x.Reportable, Virtual = x.Virtual,
                        Subtable = !string.IsNullOrEmpty(x.OriginalTableName), DateUpdated = x.Updated,
                        Version = x.Version
                    }).ToList();

                treeViewFields = await _db.Fields.OrderBy(c => c.Name)
                    .Where(y => !(y is CalculatedField))
                    .Select(x => new TreeViewItem
                    {
                        Name = x.Name, Id = x.UId, Type = EntityType.Field, Parent = x.TableUId,
                        Reportable = x.Reportable, DateUpdated = x.Updated, Version = x.Version
                    }).ToListAsync();
            }


            string showNonReportable = _cache.GetString(User.Identity.Name + "ShowNonReportable");

            // Unless the user stored a show-non-reportable flag, non-reportable tables and fields
            // are dropped. A dropped table loses its whole subtree because the loop below builds
            // only from treeViewTables.
            if (string.IsNullOrEmpty(showNonReportable))
            {
                treeViewTables = treeViewTables.Where(x => x.Reportable).ToList();
                treeViewFields = treeViewFields.Where(x => x.Reportable).ToList();
            }

            // Calculated fields skip the Reportable filter. Only those whose UserDefinedFormula is
            // exactly true are excluded, so a null value still passes.
            var treeViewCalculatedFields = await _db.CalculatedFields.OrderBy(c => c.Name)
                .Where(y => y.UserDefinedFormula != true)
                .Select(x => new TreeViewItem
                {
                    Name = x.Name, Id = x.UId, Type = EntityType.CalculatedField, Parent = x.TableUId,
                    DateUpdated = x.Updated, Version = x.Version
                }).ToListAsync();

            // All joins are read once and then filtered per table in memory.
            var joins = await _db.Joins.ToListAsync();

            foreach (var tbl in treeViewTables)
            {
                var table = tables.FirstOrDefault(x => x.UId == tbl.Id);
                var joinsForTable = joins.Where(x => x.ChildTableID == table.ID || x.ParentTableID == table.ID).ToList();

                var tableJoins = new List<TreeViewItem>();
                
                foreach (var j in joinsForTable)
                {
                    j.SetReferences(_localizer, _evaluatorFactory);
                
                    // A join may list this table on either side; the node is named after the table
                    // on the other side, or gets an empty name if that table is not among the
                    // loaded rows.
                    Guid childTableId = (table.ID == j.ChildTableID) ? j.ParentTableID : j.ChildTableID;
                    var childTable = tables.FirstOrDefault(p => p.ID == childTableId);

                    var joinItem = new TreeViewItem { Id = j.UId, Name = childTable == null ? "" : childTable.Name, Type = EntityType.Join, Parent = tbl.Id, DateUpdated = j.Updated };
                    tableJoins.Add(joinItem);
                }

                var fields = treeViewFields.Where(x => x.Parent == tbl.Id);
                // The group nodes use fixed Ids 0, 1 and 2 under each table, so a group is
                // identified only by its Id together with its Parent.
                var fieldsParent = new TreeViewItem() { Name = "Fields", Id = 0, Type = EntityType.Fields, Parent = tbl.Id };
                fieldsParent.Children.AddRange(fields);

                var computedFields = treeViewCalculatedFields.Where(x => x.Parent == tbl.Id);
                var computedFieldsParent = new TreeViewItem() { Name = "CalculatedFields", Id = 1, Type = EntityType.CalculatedFields, Parent = tbl.Id };
                computedFieldsParent.Children.AddRange(computedFields);

                var joinParent = new TreeViewItem() { Name = "Relations", Id = 2, Type = EntityType.Joins, Parent = tbl.Id };
                joinParent.Children.AddRange(tableJoins);

                // The table's date rolls up to the latest of its own date, its fields' dates and
                // its joins' dates. For example, a table at day 3 with a field at day 7 and a join
                // at day 5 becomes day 7. Calculated-field dates are not included. This must run
                // before the database loop marks tables, which compares against the rolled-up
                // date.
                tbl.DateUpdated = fields.Select(x => x.DateUpdated).Union(tableJoins.Select(x => x.DateUpdated)).Union(new List<DateTime>() {tbl.DateUpdated}).Max();

                tbl.Children.Add(fieldsParent);
                tbl.Children.Add(computedFieldsParent);
                tbl.Children.Add(joinParent);

                SetUpdatedValueForItems(fields);
                SetUpdatedValueForItems(tableJoins);
            }

            foreach (var db in dbs)
            {
                // Each database gets one expanded "Tables" group holding the tables whose Parent
                // is its UId. Tables are marked updated here, after their dates have been rolled
                // up.
                var tablesParent = new TreeViewItem() { Name = "Tables", Id = 0, Type = EntityType.Tables, Parent = db.Id, Expanded = true };
                var tabs = treeViewTables.Where(x => x.Parent == db.Id);
                SetUpdatedValueForItems(tabs);
                tablesParent.Children.AddRange(tabs);
                db.Children.Add(tablesParent);
            }

            var rootItem = new TreeViewItem() { Name = "Databases", Id = 0, Type = EntityType.Databases, Expanded = true };
            rootItem.Children.AddRange(dbs);
            // DataSourceLoader applies the client's load options to a one-element list holding the
            // root.
            return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(new List<TreeViewItem>() { rootItem }, loadOptions)), "application/json");
        }

        /// <summary>
        /// Sets Updated on each item whose DateUpdated is at or after the user's cached cutoff;
        /// with no cutoff stored nothing is marked. The cache is read again on every call.
        /// DateTime.Parse throws if the stored text, saved unchecked by SetDate, is not a date.
        /// </summary>
        private void SetUpdatedValueForItems(IEnumerable<TreeViewItem> items)
        {
            var updateDate = _cache.GetString(User.Identity.Name + "UpdateDate");
            if (!string.IsNullOrEmpty(updateDate))
            {
                var updateDateTime = DateTime.Parse(updateDate);
                foreach (var item in items)
                {
                    if (item.DateUpdated >= updateDateTime)
                    {
                        item.Updated = true;
                    }
                }
            }
        }

        [HttpPost]
        public IActionResult SetDate(string updatedDate)
        {
            // An empty value clears the cutoff, so the next load marks nothing as updated.
            if (string.IsNullOrEmpty(updatedDate))
            {
                _cache.Remove(User.Identity.Name + "UpdateDate");
            }
            else
            {
                _cache.SetString(User.Identity.Name + "UpdateDate", updatedDate);
            }
            return Ok();
        }

        [HttpPost]
        public IActionResult SetNeedCaptions(string needCaptions)
        {
            // Only the presence of a value matters to GetHierarchicalData, so any non-empty text
            // turns captions on.
            if (string.IsNullOrEmpty(needCaptions))
            {
                _cache.Remove(User.Identity.Name + "NeedCaptions");
            }
            else
            {
                _cache.SetString(User.Identity.Name + "NeedCaptions", needCaptions);
            }
            return Ok();
        }

        [HttpPost]
        public IActionResult SetUseTreeView(string treeview)
        {
            // This key has no user-name prefix, so a single value is shared by all users.
            if (string.IsNullOrEmpty(treeview))
            {
                _cache.Remove("UseTreeView");
            }
            else
            {
                _cache.SetString("UseTreeView", treeview);
            }
            return Ok();
        }

        [HttpPost]
        public IActionResult SetShowNonReportable(string showNonReportable)
        {
            // Clearing this flag restores the default of hiding non-reportable tables and fields.
            if (string.IsNullOrEmpty(showNonReportable))
            {
                _cache.Remove(User.Identity.Name + "ShowNonReportable");
            }
            else
            {
                _cache.SetString(User.Identity.Name + "ShowNonReportable", showNonReportable);
            }
            return Ok();
        }

        private string StripDelims(string tostrip)
        {
            // Keeps only letters, digits and whitespace, so "[Order-Items]" becomes "OrderItems".
            return new string(tostrip.Where(c => Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c)).ToArray());
        }
    }
}
