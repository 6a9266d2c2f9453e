/*
 * Stores the data dictionary's join trees, each made of tables and the joins between them, in two
 * forms. JoinTreeCollection maps rows of a JoinTrees table and keeps member tables and joins as
 * newline-separated ID lists. Deserialize reads those lists back into the tree's _tableIDs and
 * _joinIDs, leaving the Table and Join object lists empty. JoinTreeCollectionEF loads trees
 * through Entity Framework into the in-memory cache. Both give trees the table and join
 * collections through JoinTree.SetReferences.
 */
namespace DrasaLio.DataDictionary
{
    using DrasaLio.Collections;
    using DrasaLio.ExpressionEvaluator;
    using DrasaLio.Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class JoinTreeCollection : MetaDataCollection<JoinTree>, IJoinTreeCollection
    {
        ITableCollection _tables;
        IJoinCollection _joins;
        public JoinTreeCollection(Storage.IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, Plugins.IPluginRepository plugins, Microsoft.Extensions.Logging.ILogger logger, ITableCollection tables, IJoinCollection joins) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _tables = tables;
            _joins = joins;
            _createTable = "create table JoinTrees (ID char(36) not null primary key, Tables text, Joins text, UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update JoinTrees set Tables=@Tables, Joins=@Joins, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "JoinTrees";
        }

        protected override JoinTree CreateItem()
        {
            return new JoinTree();
        }

        /// <summary>
        /// Gives the tree the table and join collections, along with the localizer and evaluator
        /// factory.
        /// </summary>
        protected override void SetItemProperties(JoinTree item)
        {
            item.SetReferences(_localizer, _evaluatorFactory, _tables, _joins);
        }

        protected override void Deserialize(System.Data.IDataReader reader, JoinTree item)
        {
            JoinTree joinTree = item;
            // Columns are read by position, in create-table order. Tables and Joins hold the
            // newline-separated ID lists written by Serialize.
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Tables";
            string tables = reader.GetString(1);
            DeserializeTables(joinTree, tables);
            parsing = "Joins";
            string joins = reader.GetString(2);
            DeserializeJoins(joinTree, joins);
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(3);
            parsing = "Version";
            item.Version = reader.GetString(4);
            parsing = "Updated";
            joinTree.Updated = DateTime.Parse(reader.GetValue(5).ToString());
        }

        protected override void Serialize(System.Data.IDbCommand command, JoinTree item)
        {
            // Each ID is followed by "\n", so two tables give "id1\nid2\n" and no tables give an
            // empty string. base.Serialize then adds UserDefined, Version and Updated.
            string tables = "";
            foreach (Table table in item.Tables)
                tables += table.ID.ToString() + "\n";
            Library.DataFunctions.AddParameterWithValue(command, "Tables", tables);
            string joins = "";
            foreach (Join join in item.Joins)
                joins += join.ID.ToString() + "\n";
            Library.DataFunctions.AddParameterWithValue(command, "Joins", joins);
            base.Serialize(command, item);
        }

        static void DeserializeTables(JoinTree item, string tables)
        {
            // Clears both the Table objects and their IDs, then keeps only the ID strings. The
            // Tables list stays empty here.
            item.Tables.Clear();
            item._tableIDs.Clear();
            if (!string.IsNullOrWhiteSpace(tables))
            {
                // Splits on "\n" or "\r\n" and drops empty pieces, so the trailing separator from
                // Serialize adds nothing: "a\nb\n" gives a and b. The pieces are not parsed as
                // Guids.
                foreach (string id in tables.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    item._tableIDs.Add(id);
                }
            }
        }
        static void DeserializeJoins(JoinTree item, string joins)
        {
            // Parses the Joins column the same way DeserializeTables parses Tables, filling
            // _joinIDs and leaving Joins empty.
            item.Joins.Clear();
            item._joinIDs.Clear();
            if (!string.IsNullOrWhiteSpace(joins))
            {
                foreach (string id in joins.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    item._joinIDs.Add(id);
                }
            }
        }
    }

    public class JoinTreeCollectionEF : MetaDataCollectionEF<JoinTree>, IJoinTreeCollection
    {
        ITableCollection _tables;
        IJoinCollection _joins;
        public JoinTreeCollectionEF(Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioContext> db, ConfigurationManager.IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IJoinCollection joins, Microsoft.Extensions.Configuration.IConfiguration config) : base(db, projectSettings, localizer, evaluatorFactory)
        {
            // The collections are stored before LoadCollection runs, because LoadCollection passes
            // them to every loaded tree.
            _joins = joins;
            _tables = tables;
            LoadCollection();
        }

        /// <summary>
        /// Clears the cache and reloads every JoinTrees row, setting each tree's references as it
        /// goes. A repeated ID keeps the first row.
        /// </summary>
        public void LoadCollection()
        {
            _items.Clear();
            using var db = _dbFactory.CreateDbContext();
            foreach (JoinTree item in db.JoinTrees)
            {
                _items.TryAdd(item.ID, item);
                item.SetReferences(_localizer, _evaluatorFactory, _tables, _joins);
            }
        }

        new public static bool UsingRoles => false;

        /// <summary>
        /// Any and Where see every cached tree, not filtered by CanUserAccess.
        /// </summary>
        new public bool Any(Func<JoinTree, bool> predicate)
        {
            return _items.Values.Any(predicate);
        }

        public JoinTree GetJoinTree(string tableID1, string tableID2)
        {
            throw new NotImplementedException();
        }

        public JoinTree[] GetJoinTreesForTable(string tableID, string filter, string updated)
        {
            throw new NotImplementedException();
        }

        public List<JoinTree> GetJoinTreesForTable(Table table)
        {
            throw new NotImplementedException();
        }

        public JoinTree New()
        {
            return New("");
        }

        /// <summary>
        /// The new tree gets its references before it is cached. It is not written to the database
        /// until SaveItem is called.
        /// </summary>
        public JoinTree New(string Name)
        {
            JoinTree jt = new() { ID = Guid.NewGuid(), Name = Name, Project = _projectSettings as EFModels.ProjectInstance };
            jt.SetReferences(_localizer, _evaluatorFactory, _tables, _joins);
            _items.TryAdd(jt.ID, jt);
            return jt;
        }

        public IEnumerable<JoinTree> Where(Func<JoinTree, bool> predicate)
        {
            return _items.Values.Where(predicate);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

    }
}
