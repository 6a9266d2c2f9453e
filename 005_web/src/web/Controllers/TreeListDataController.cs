/*
 * Builds the children of a lazily loaded metadata tree. Each GET receives a comma-separated list
 * of parent node ids, and the suffix each id ends with picks the level to expand: the root
 * Databases node, databases, the Tables group, tables, the Fields/CalculatedFields/Relations
 * groups, and their members. Per-user display switches and an update cutoff come from the
 * distributed cache, keyed by the user name plus a fixed suffix. The constructor reads the current
 * project from the same cache before any query runs. All produced nodes pass through
 * SetUpdatedValueForItems and are returned serialized as one JSON array.
 */
using DrasaLio.DataDictionary;

namespace DrasaLio.Web.Controllers
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Caching.Distributed;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>
    /// Get is reached by a GET on api/TreeListData, with parentIds bound from the request.
    /// </summary>
    [Route("api/[controller]")]
    public class TreeListDataController : Controller
    {
        /// <summary>
        /// Context, localizer, evaluator factory and cache are injected per controller instance;
        /// the cache also holds per-user settings read in Get.
        /// </summary>
        private DrasaLioContext _db { get; set; }
        private Localization.ILocalizer _localizer { get; set; }
        private ExpressionEvaluator.IEvaluatorFactory<string> _evaluatorFactory { get; set; }
        private Microsoft.Extensions.Caching.Distributed.IDistributedCache _cache { get; set; }

        public TreeListDataController(DrasaLioContext db, Localization.ILocalizer localizer, ExpressionEvaluator.IEvaluatorFactory<string> evaluatorFactory, Microsoft.Extensions.Caching.Distributed.IDistributedCache distributedCache)
        {
            _db = db;
            // CurrentProject is read under one shared key, not per user; when it is missing or not
            // an integer, the context keeps its own CurrentProj.
            if (int.TryParse(distributedCache.GetString("CurrentProject"), out var currentProj))
                _db.CurrentProj = currentProj;
            _localizer = localizer;
            _evaluatorFactory = evaluatorFactory;
            _cache = distributedCache;
        }

        [HttpGet()]
        public object Get(string parentIds)
        {
            // 显示真实名称
            var showcaptions = false;
            // Both switches are stored per user as boolean text; bool.Parse throws on any other
            // non-empty value, and a missing entry leaves the switch off.
            var datacaption = _cache.GetString(this.User.Identity.Name + "NeedCaptions");
            if (!string.IsNullOrEmpty(datacaption))
            {
                showcaptions = bool.Parse(datacaption);
            }
            // 显示不可出报表的数据对象
            bool showNonCaptions = false;
            var dataNonCaption = _cache.GetString(this.User.Identity.Name + "ShowNonReportable");
            if (!string.IsNullOrEmpty(dataNonCaption))
            {
                showNonCaptions |= bool.Parse(dataNonCaption);
            }
            //采用树型结构展示MDM
            var dataRoot = "Databases_0_0_Databases";
            // A null or empty parentIds yields one empty id, which produces the root node; an
            // empty entry such as the middle of "a,,b" also adds a root node. Children of several
            // ids are appended in request order.
            var allParentIds = string.IsNullOrEmpty(parentIds) ? new string[] { "" } : parentIds.Split(',');
            var items = new List<dynamic>();
            foreach (var parent in allParentIds)
            {
                //数据库
                if (string.IsNullOrEmpty(parent))
                {
                    items.Add(new TreeViewItem
                    {
                        Name = "Databases",
                        Id = 0,
                        Type = EntityType.Databases,
                        HasChildren = true,
                    });
                }

                // Only this exact id expands to the database list, with each database shown
                // expanded.
                if (parent == dataRoot)
                {
                    items.AddRange(_db.Databases.Select(x => new TreeViewItem
                    {
                        Name = x.Name,
                        Id = x.UId,
                        Type = EntityType.Database,
                        ParentNodeId = parent,
                        DateUpdated = x.Updated,
                        Expanded = true,
                        Version = x.Version,
                        HasChildren = true,
                    }).ToList());
                }

                // The suffix checks don't overlap: "_Databases" never ends with "_Database", and
                // "_Tables" and "_CalculatedFields" never satisfy "_Table" or "_Fields", so each
                // id matches at most one branch.
                if (parent.EndsWith("_" + EntityType.Database.ToString()))
                {
                    // The database UId is the third underscore-separated segment; HasChildren
                    // counts all tables, without the reportable filter applied below.
                    var databaseid = int.Parse(parent.Split("_")[2]);
                    // 获取所有有效的表格数据
                    var hasChildren = _db.Tables.Count(x => x.DatabaseUId == databaseid) > 0;
                    items.Add(new TreeViewItem
                    {
                        Name = "Tables",
                        Id = 0,
                        Type = EntityType.Tables,
                        ParentNodeId = parent,
                        Parent = databaseid,
                        HasChildren = hasChildren,
                    });
                }
                if (parent.EndsWith("_" + EntityType.Tables.ToString()))
                {
                    // Here the UId is the second segment, unlike Database and Table ids. Sorting
                    // runs in the query on the upper-cased name with the database's begin and end
                    // delimiters removed; with delimiters [ and ], "[orders]" sorts as ORDERS.
                    var parentid = int.Parse(parent.Split("_")[1]);
                    // 获取所有有效的表格数据
                    var ret = _db.Tables.Where(x => x.DatabaseUId == parentid).OrderBy(c => c.Name.ToUpper().Replace(c.Database.BeginDelimiter, "").Replace(c.Database.EndDelimiter, "")).
                        Select(x => new TreeViewItem
                        {
                            Name = x.Name,
                            DisplayName = x.Name + (showcaptions ? " (" + x.Caption + ")" : ""),
                            Id = x.UId,
                            Type = EntityType.Table,
                            HasChildren = true,
                            ParentNodeId = parent,
                            Parent = x.DatabaseUId,
                            Reportable = x.Reportable,
                            Virtual = x.Virtual,
                            Subtable = !string.IsNullOrEmpty(x.OriginalTableName),
                            DateUpdated = x.Updated,
                            Version = x.Version
                        }).ToList();
                    // 不检测不显示的对象
                    if (!showNonCaptions)
                    {
                        // Non-reportable tables are dropped after loading unless the user's
                        // ShowNonReportable switch is on.
                        ret = ret.Where(X => X.Reportable).ToList();
                    }
                    items.AddRange(ret);
                }

                if (parent.EndsWith("_" + EntityType.Table.ToString()))
                {
                    // A table expands to three fixed group nodes with Ids 0, 1 and 2. Each group's
                    // HasChildren comes from a count query.
                    var tableid = int.Parse(parent.Split("_")[2]);
                    // 获取所有有效的数据
                    var hasFields = _db.Fields.Count(x => x.TableUId == tableid) > 0;
                    var hasCalculatedFields = _db.CalculatedFields.Count(x => x.TableUId == tableid) > 0;
                    // 计算表格对象
                    var table = _db.Tables.Find(tableid);
                    // Joins refer to tables by ID rather than UId, so the table row is loaded
                    // first; a join counts whether this table is on its child side or its parent
                    // side.
                    var hasTableJoins = _db.Joins.Count(x => x.ChildTableID == table.ID || x.ParentTableID == table.ID) > 0;

                    var fieldsnode = new TreeViewItem
                    {
                        Name = "Fields",
                        Id = 0,
                        Type = EntityType.Fields,
                        Parent = tableid,
                        ParentNodeId = parent,
                        HasChildren = hasFields,
                    };
                    items.Add(fieldsnode);

                    var cfieldsnode = new TreeViewItem
                    {
                        Name = "CalculatedFields",
                        Id = 1,
                        Type = EntityType.CalculatedFields,
                        Parent = tableid,
                        ParentNodeId = parent,
                        HasChildren = hasCalculatedFields,
                    };
                    items.Add(cfieldsnode);

                    var joinsnode = new TreeViewItem
                    {
                        Name = "Relations",
                        Id = 2,
                        Type = EntityType.Joins,
                        Parent = tableid,
                        ParentNodeId = parent,
                        HasChildren = hasTableJoins,
                    };
                    items.Add(joinsnode);
                }

                if (parent.EndsWith("_" + EntityType.Fields.ToString()))
                {
                    // Rows that are CalculatedField instances are excluded so that they only
                    // appear under the CalculatedFields group; sorting then happens in memory.
                    var parentid = int.Parse(parent.Split("_")[1]);
                    // 获取所有有效的数据
                    var ret = _db.Fields.Where(y => !(y is CalculatedField) && y.TableUId == parentid).Select(x => new TreeViewItem
                    {
                        Name = x.Name,
                        DisplayName = x.Name + (showcaptions ? " (" + x.Caption + ")" : ""),
                        Id = x.UId,
                        Type = EntityType.Field,
                        Parent = x.TableUId,
                        Reportable = x.Reportable,
                        DateUpdated = x.Updated,
                        ParentNodeId = parent,
                    }).ToList();
                    // StripDelims also drops underscores, so "[ORDER_ID]" sorts as "ORDERID".
                    ret = ret.OrderBy(c => StripDelims(c.Name.ToUpper())).ToList();
                    //不检测不显示的项目
                    if (!showNonCaptions)
                    {
                        ret = ret.Where(X => X.Reportable).ToList();
                    }
                    items.AddRange(ret);

                }

                if (parent.EndsWith("_" + EntityType.CalculatedFields.ToString()))
                {
                    // Only calculated fields without a user-defined formula are listed, ordered by
                    // raw Name. Unlike tables and fields, they are not filtered by Reportable.
                    var parentid = int.Parse(parent.Split("_")[1]);
                    // 获取所有有效的数据
                    var ret = _db.CalculatedFields.OrderBy(c => c.Name).Where(y => !y.UserDefinedFormula && y.TableUId == parentid).Select(x => new TreeViewItem
                    {
                        Name = x.Name,
                        DisplayName = x.Name + (showcaptions ? " (" + x.Caption + ")" : ""),
                        Id = x.UId,
                        Type = EntityType.CalculatedField,
                        Parent = x.TableUId,
                        ParentNodeId = parent,
                        DateUpdated = x.Updated,
                        Version = x.Version,
                    }).ToList();
                    items.AddRange(ret);

                }

                if (parent.EndsWith("_" + EntityType.Joins.ToString()))
                {
                    // The table UId is the second segment, and the join lookup again goes through
                    // the table's ID.
                    var tableid = int.Parse(parent.Split("_")[1]);
                    // 计算表格对象
                    var table = _db.Tables.Find(tableid);
                    // 获取所有的连接定义
                    var joins = _db.Joins.Where(x => x.ChildTableID == table.ID || x.ParentTableID == table.ID).ToList();
                    var ret = new List<TreeViewItem>();
                    foreach (var item in joins)
                    {
                        // Each loaded join is handed the localizer and evaluator factory before
                        // its node is built.
                        item.SetReferences(_localizer, _evaluatorFactory);
                        // The node names the table on the other side of the join: if this table is
                        // the child, the parent table is shown, otherwise the child. When that
                        // table isn't found, the node still appears with an empty name.
                        var childTableId = table.ID == item.ChildTableID ? item.ParentTableID : item.ChildTableID;
                        var childtable = _db.Tables.FirstOrDefault(table => table.ID == childTableId);
                        // 生成结构对象
                        var joinobj = new TreeViewItem
                        {
                            Id = item.UId,
                            Name = childtable == null ? "" : childtable.Name,
                            Type = EntityType.Join,
                            Parent = tableid,
                            ParentNodeId = parent,
                            DateUpdated = item.Updated,
                        };
                        items.Add(joinobj);
                    }
                }
            }
            // Every node, including root and group nodes, goes through the update marking before
            // serialization.
            SetUpdatedValueForItems(items.Select(x => x as TreeViewItem));
            return JsonConvert.SerializeObject(items);
        }

        private string StripDelims(string tostrip)
        {
            // Keeps only letters, digits and whitespace, so brackets, quotes, underscores and
            // other punctuation are removed before comparing.
            return new string(tostrip.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)).ToArray());
        }

        private void SetUpdatedValueForItems(IEnumerable<TreeViewItem> items)
        {
            // The cutoff is read per user. With no entry nothing is marked, and non-empty text
            // that DateTime.Parse can't read throws.
            var time = _cache.GetString(this.User.Identity.Name + "UpdateDate");
            if (!string.IsNullOrEmpty(time))
            {
                var updateDate = DateTime.Parse(time);
                foreach (var item in items)
                {
                    // A node updated exactly at the cutoff also counts as updated, because the
                    // comparison is inclusive.
                    if (item.DateUpdated >= updateDate)
                    {
                        item.Updated = true;
                    }
                }
            }
        }

    }
}
