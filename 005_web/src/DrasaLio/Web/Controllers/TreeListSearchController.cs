/*
 * Serves a search over the data dictionary as a flat JSON list of tree nodes. Get loads all
 * fields, calculated fields and tables, and keeps those whose name or caption contains the search
 * text, ignoring case. It adds the joins of each matched table and any database whose name
 * matches, then flags nodes changed since the user's cached update date. Each node carries a
 * Parent id so the client can place it in the tree. The constructor scopes the database context to
 * the project number cached under CurrentProject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Distributed;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;

namespace DrasaLio.Web.Controllers
{
    [Route("api/[controller]")]
    public class TreeListSearchController : Controller
    {
        DrasaLioContext _db { get; set; }
        ILocalizer _localizer { get; set; }
        IEvaluatorFactory<string> _evaluatorFactory { get; set; }
        IDistributedCache _cache { get; set; }


        public TreeListSearchController(DrasaLioContext db, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IDistributedCache distributedCache)
        {
            _db = db;
            // If the cached value is missing or not an integer, CurrentProj keeps whatever value
            // the context already had.
            if (int.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
                _db.CurrentProj = currentProj;
            _localizer = localizer;
            _evaluatorFactory = evaluatorFactory;
            _cache = distributedCache;
        }


        [HttpGet]
        public object Get(string search)
        {

            // ToList pulls every row first so StripDelims runs in memory; the sort key is the
            // upper-cased name with punctuation removed, so "[Order_Date]" sorts as "ORDERDATE".
            var allfields = _db.Fields.ToList().OrderBy(c => StripDelims(c.Name.ToUpper()));
            var allcalcfields = _db.CalculatedFields.ToList().OrderBy(c => StripDelims(c.Name.ToUpper()));
            var alltables = _db.Tables.ToList().OrderBy(c => StripDelims(c.Name.ToUpper()));



            List<object> forjson = new List<object>();


            // A null or empty search skips all matching, and the response is an empty JSON array.
            if (!string.IsNullOrEmpty(search))
            {
                // Both sides are lower-cased, so the substring match on Name or Caption ignores
                // case.
                string searchstring = search.ToLower();
                foreach (var field in allfields.Where(x => x.Name.ToLower().Contains(searchstring) || x.Caption.ToLower().Contains(searchstring)))
                {
                    TreeViewItem newfield = new TreeViewItem()
                    {
                        Name = field.Name,
                        DisplayName = field.Name + " (" + field.Caption + ")",
                        Id = field.UId,
                        Type = EntityType.Field,
                        Parent = field.TableUId,
                        Reportable = true,
                        DateUpdated = field.Updated
                    };
                    forjson.Add(newfield);

                }

                foreach (var calcfield in allcalcfields.Where(x => x.Name.ToLower().Contains(searchstring) || x.Caption.ToLower().Contains(searchstring)))
                {
                    TreeViewItem newcalcfield = new TreeViewItem()
                    {
                        Name = calcfield.Name,
                        DisplayName = calcfield.Name + " (" + calcfield.Caption + ")",
                        Id = calcfield.UId,
                        Type = EntityType.CalculatedField,
                        Parent = calcfield.TableUId,
                        DateUpdated = calcfield.Updated,
                        Version = calcfield.Version
                    };
                    forjson.Add(newcalcfield);
                }

                // Loaded once, then filtered in memory for each matched table.
                var alljoins = _db.Joins.ToList();
                foreach (var table in alltables.Where(x => x.Name.ToLower().Contains(searchstring) || x.Caption.ToLower().Contains(searchstring)).OrderBy(c => StripDelims(c.Name.ToUpper())))
                {
                    TreeViewItem newtable = new TreeViewItem()
                    {
                        Name = table.Name,
                        DisplayName = table.Name + " (" + table.Caption + ")",
                        Id = table.UId,
                        Type = EntityType.Table,
                        HasChildren = true,
                        Parent = table.DatabaseUId,
                        Reportable = true,
                        Virtual = table.Virtual,
                        Subtable = !string.IsNullOrEmpty(table.OriginalTableName),
                        DateUpdated = table.Updated,
                        Version = table.Version
                    };

                    forjson.Add(newtable);

                    // A join is listed under a matched table whether that table is its child or
                    // its parent, so a join between two matched tables appears twice, once under
                    // each.
                    var joins = alljoins.Where(x => x.ChildTableID == table.ID || x.ParentTableID == table.ID).ToList();
                    foreach (var join in joins)
                    {
                        join.SetReferences(_localizer, _evaluatorFactory);
                        // Picks the table at the other end of the join; for table 5 in a join with
                        // parent 3 and child 5, the other table is 3.
                        var childTableId = table.ID == join.ChildTableID ? join.ParentTableID : join.ChildTableID;

                        var childTable = alltables.FirstOrDefault(table => table.ID == childTableId);

                        // The name reads "other -> this table" and is empty when the other table
                        // is not among the loaded tables.
                        TreeViewItem newjoin = new TreeViewItem()
                        {
                            Id = join.UId,
                            Name = childTable == null ? "" : childTable.Name + " -> " + table.Name,
                            Type = EntityType.Join,
                            Parent = table.UId,
                            DateUpdated = join.Updated
                        };

                        forjson.Add(newjoin);
                    }

                }

                // Databases are matched on Name only, and a matched database is sent expanded.
                foreach (var database in _db.Databases.Where(x => x.Name.ToLower().Contains(searchstring)))
                {
                    TreeViewItem newdb = new TreeViewItem()
                    {
                        Name = database.Name,
                        Id = database.UId,
                        Type = EntityType.Database,
                        DateUpdated = database.Updated,
                        Expanded = true,
                        Version = database.Version,
                        HasChildren = true
                    };
                    forjson.Add(newdb);
                }
            }

            // Every element is a TreeViewItem, so the cast yields the same objects, and flags set
            // here appear in the serialized output.
            SetUpdatedValueForItems(forjson.Select(x => x as TreeViewItem));
            return JsonConvert.SerializeObject(forjson);
        }

        /// <summary>
        /// Keeps only letters, digits and whitespace; used here only to build sort keys.
        /// </summary>
        private string StripDelims(string tostrip)
        {
            return new string(tostrip.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)).ToArray());
        }

        private void SetUpdatedValueForItems(IEnumerable<TreeViewItem> items)
        {
            // The cache key is per user: the identity name followed by "UpdateDate".
            var updateDate = _cache.GetString(this.User.Identity.Name + "UpdateDate");

            if (!string.IsNullOrEmpty(updateDate))
            {
                // A stored value that DateTime.Parse cannot read throws here and fails the
                // request.
                var dateUpdated = DateTime.Parse(updateDate);

                foreach (var item in items)
                {
                    // The comparison is inclusive, so an item updated exactly at the stored time
                    // is flagged.
                    if (item.DateUpdated >= dateUpdated)
                    {
                        item.Updated = true;
                    }
                }
            }
        }
    }
}
