namespace DrasaLio.DataDictionary
{
    using DrasaLio.ExpressionEvaluator;
    using DrasaLio.Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class JoinCollection : MetaDataCollection<Join>, IJoinCollection
    {
        ITableCollection _tables;
        IFieldCollection _fields;
        public JoinCollection(Storage.IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, Plugins.IPluginRepository plugins, Microsoft.Extensions.Logging.ILogger logger, ITableCollection tables, IFieldCollection fields) : base(provider, localizer, evaluatorFactory, plugins, logger)
        {
            _tables = tables;
            _fields = fields;
            _createTable = "create table Joins (ID char(36) not null primary key, Name varchar(128), ParentTable char(36), ChildTable char(36), Expressions text, "
                + "ComplexExpression text, JoinType int, Weight int, HowToFilterUnfavoredTable int, UserDefined text, Version varchar(20), Updated datetime)";
            _updateTable = "update Joins set Name=@Name, ParentTable=@ParentTable, ChildTable=@ChildTable, Expressions=@Expressions, ComplexExpression=@ComplexExpression, "
                + "JoinType=@JoinType, Weight=@Weight, HowToFilterUnfavoredTable=@HowToFilterUnfavoredTable, UserDefined=@UserDefined, Version=@Version, Updated=@Updated where ID=@ID";
            _tableName = "Joins";
            _allowDuplicateNames = true;
        }

        protected override Join CreateItem()
        {
            return new Join();
        }

        protected override void SetItemProperties(Join item)
        {
            item.SetReferences(_localizer, _evaluatorFactory, _tables, _fields);
        }

        public IEnumerable<Join> Where(Func<Join, bool> predicate)
        {
            return Enumerable.Where(this, predicate);
        }

        public bool Any(Func<Join, bool> predicate)
        {
            return Enumerable.Any(this, predicate);
        }

        public List<Join> GetJoinsForTable(Table table)
        {
            return Where(j => j.ParentTable == table || j.ChildTable == table).ToList();
        }

        public Join GetJoin(Table table1, Table table2)
        {
            return Where(j => (j.ParentTable == table1 && j.ChildTable == table2) || (j.ParentTable == table2 && j.ChildTable == table1)).FirstOrDefault();
        }

        public Join GetJoin(string tableID1, string tableID2)
        {
            return GetJoin(_tables[Guid.Parse(tableID1)], _tables[Guid.Parse(tableID2)]);
        }

        protected override void Deserialize(System.Data.IDataReader reader, Join item)
        {
            parsing = "ID";
            item.ID = Guid.Parse(reader.GetString(0));
            parsing = "Name";
            item.Name = reader.GetString(1);
            parsing = "ParentTable";
            item.ParentTableID = Guid.Parse(reader.GetString(2));
            parsing = "ChildTable";
            item.ChildTableID = Guid.Parse(reader.GetString(3));
            parsing = "Expressions";
            DeserializeExpressions(item, reader.GetValue(4).ToString());
            parsing = "ComplexExpression";
            item.ComplexExpression = reader.GetValue(5).ToString();
            parsing = "JoinType";
            item.JoinType = (JoinTypes)reader.GetInt32(6);
            parsing = "Weight";
            item.Weight = reader.GetInt32(7);
            parsing = "HowToFilterUnfavoredTable";
            item.HowToFilterUnfavoredTable = (FilterUnfavoredTableLocation)reader.GetInt32(8);
            parsing = "UserDefined";
            item.UserDefined = reader.GetString(9);
            parsing = "Version";
            item.Version = reader.GetString(10);
            parsing = "Updated";
            item.Updated = DateTime.Parse(reader.GetValue(11).ToString());
        }

        protected override void Serialize(System.Data.IDbCommand command, Join item)
        {
            Library.DataFunctions.AddParameterWithValue(command, "Name", item.Name);
            Library.DataFunctions.AddParameterWithValue(command, "ParentTable", item.ParentTableID.ToString());
            Library.DataFunctions.AddParameterWithValue(command, "ChildTable", item.ChildTableID.ToString());
            string expressions = "";
            foreach (JoinExpression expr in item.Expressions)
                expressions += expr.ParentFieldID + "," + expr.ChildFieldID + "\n";
            Library.DataFunctions.AddParameterWithValue(command, "Expressions", expressions);
            Library.DataFunctions.AddParameterWithValue(command, "ComplexExpression", item.ComplexExpression);
            Library.DataFunctions.AddParameterWithValue(command, "JoinType", (int)item.JoinType);
            Library.DataFunctions.AddParameterWithValue(command, "Weight", item.Weight);
            Library.DataFunctions.AddParameterWithValue(command, "HowToFilterUnfavoredTable", (int)item.HowToFilterUnfavoredTable);
            base.Serialize(command, item);
        }

        void DeserializeExpressions(Join item, string expressions)
        {
            item.Expressions.Clear();
            item.ParentFields.Clear();
            item.ChildFields.Clear();
            if (!string.IsNullOrWhiteSpace(expressions))
            {
                foreach (string pair in expressions.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] ids = pair.Split(',');
                    if (ids.Length == 2)
                    {
                        JoinExpression expr = new JoinExpression(ids[1], ids[0], item);
                        expr.SetReferences(_fields);
                        item.Expressions.Add(expr);
                        item.ParentFields.Add(ids[0]);
                        item.ChildFields.Add(ids[1]);
                    }
                }
            }
        }
    }
}
