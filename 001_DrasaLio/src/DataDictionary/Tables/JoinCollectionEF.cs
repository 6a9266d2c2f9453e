using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    public class JoinCollectionEF : MetaDataCollectionEF<Join>, IJoinCollection
    {
        readonly ITableCollection _tables;
        readonly IFieldCollection _fields;

        public JoinCollectionEF(IDbContextFactory<DrasaLioContext> db, IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IFieldCollection fields, IConfiguration config) : base(db, projectSettings, localizer, evaluatorFactory)
        {
            _tables = tables;
            _fields = fields;
            LoadCollection();
        }

        public void LoadCollection()
        {
            _items.Clear();
            using (DrasaLioContext context = _dbFactory.CreateDbContext())
            {
                foreach (Join join in context.Joins.Include(x => x.Expressions))
                {
                    _items.TryAdd(join.ID, join);
                    join.SetReferences(_localizer, _evaluatorFactory, _tables, _fields);
                }
            }
        }

        public bool Any(Func<Join, bool> predicate)
        {
            return _items.Values.Any(predicate);
        }

        public IEnumerable<Join> Where(Func<Join, bool> predicate)
        {
            return _items.Values.Where(predicate);
        }

        public Join New()
        {
            return New("");
        }

        public Join New(string Name)
        {
            Join join = new() { ID = Guid.NewGuid(), Name = Name, Project = _projectSettings as EFModels.ProjectInstance };
            join.SetReferences(_localizer, _evaluatorFactory, _tables, _fields);
            _items.TryAdd(join.ID, join);
            return join;
        }

        public List<Join> GetJoinsForTable(Table table)
        {
            return _items.Values.Where(x => x.ParentTableID == table.ID || x.ChildTableID == table.ID).ToList();
        }

        public List<Join> GetJoinsForField(Field field)
        {
            string id = field.ID.ToString();
            return _items.Values.Where(x => x.ParentFields.Contains(id) || x.ChildFields.Contains(id)
                || x.Expressions.Any(e => e.ParentFieldID == id || e.ChildFieldID == id)).ToList();
        }

        public Join GetJoin(Table table1, Table table2)
        {
            return GetJoin(table1.ID.ToString(), table2.ID.ToString());
        }

        public Join GetJoin(string tableID1, string tableID2)
        {
            Guid id1 = Guid.Parse(tableID1);
            Guid id2 = Guid.Parse(tableID2);
            return _items.Values.FirstOrDefault(x => (x.ParentTableID == id1 && x.ChildTableID == id2) || (x.ParentTableID == id2 && x.ChildTableID == id1));
        }

        public new bool SaveItem(Join item)
        {
            item.SetFieldIDs();
            using (DrasaLioContext db = _dbFactory.CreateDbContext())
            {
                // expressions taken out of the join are removed from the database
                if (item.UId != 0)
                {
                    List<int> kept = item.Expressions.Select(x => x.UId).ToList();
                    foreach (int uid in db.Set<JoinExpression>().AsNoTracking().Where(x => x.Join.UId == item.UId).Select(x => x.UId).ToList())
                    {
                        if (!kept.Contains(uid))
                        {
                            db.Remove(new JoinExpression { UId = uid });
                        }
                    }
                }

                foreach (JoinExpression expr in item.Expressions)
                {
                    expr.Join = item;
                }
                item.Project = db.Projects.Find(db.CurrentProj);
                item.Updated = DateTime.Now.ToUniversalTime();
                item.Updated = item.Updated.AddMilliseconds(-item.Updated.Millisecond);
                db.Update(item);
                db.SaveChanges();
            }
            return true;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }
    }
}
