using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.SQLServices;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace DrasaLio.Tests.SQL
{
	/// <summary>
	/// A report's fields, sort, top and filters given to SQLStatementBuilder over a data dictionary kept
	/// in a real SQLite project database; the SQL it builds, printed for SQLite, is run on a SQLite data file.
	/// </summary>
	public class SQLStatementBuilderTests : IDisposable
	{
		private readonly string _folder;
		private ServiceProvider _provider;

		public SQLStatementBuilderTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioSQL" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
		}

		private IServiceProvider Start()
		{
			_provider = DataDictionary.DataDictionaryEFTests.Start(_folder);
			return _provider;
		}

		[Fact]
		public void ReportFieldsAndFiltersBuildSqlThatSQLiteAnswers()
		{
			string data = Path.Combine(_folder, "northwind.db");
			using (var connection = new SqliteConnection("Data Source=" + data))
			{
				connection.Open();
				var create = connection.CreateCommand();
				create.CommandText = "CREATE TABLE Customers (CustomerID INTEGER, Name TEXT);"
					+ "CREATE TABLE Orders (OrderID INTEGER, CustomerID INTEGER, Amount INTEGER);"
					+ "INSERT INTO Customers VALUES (1, 'Alfreds'), (2, 'Bottom-Dollar'), (3, 'Chop-suey');"
					+ "INSERT INTO Orders VALUES (10, 1, 50), (11, 1, 300), (12, 2, 700), (13, 3, 120), (14, 3, 90), (15, 2, 400);";
				create.ExecuteNonQuery();
			}

			var services = Start();
			var dd = services.GetRequiredService<IDataDictionary>();
			var northwind = dd.Databases.New("Northwind");
			northwind.ConnectionString = "Data Source=" + data;
			northwind.BeginDelimiter = "\"";
			northwind.EndDelimiter = "\"";
			dd.Databases.SaveItem(northwind);
			var customers = dd.Tables.New("Customers");
			customers.Database = northwind;
			dd.Tables.SaveItem(customers);
			var orders = dd.Tables.New("Orders");
			orders.Database = northwind;
			dd.Tables.SaveItem(orders);
			var customerID = dd.Fields.New("Customers.CustomerID");
			customerID.Table = customers;
			customerID.DataType = typeof(int);
			dd.Fields.SaveItem(customerID);
			var name = dd.Fields.New("Customers.Name");
			name.Table = customers;
			name.DataType = typeof(string);
			dd.Fields.SaveItem(name);
			var orderCustomer = dd.Fields.New("Orders.CustomerID");
			orderCustomer.Table = orders;
			orderCustomer.DataType = typeof(int);
			dd.Fields.SaveItem(orderCustomer);
			var amount = dd.Fields.New("Orders.Amount");
			amount.Table = orders;
			amount.DataType = typeof(int);
			dd.Fields.SaveItem(amount);
			var join = dd.Joins.New("CustomerOrders");
			join.ParentTable = customers;
			join.ChildTable = orders;
			join.JoinType = JoinTypes.InnerJoin;
			join.Expressions.Add(new JoinExpression(orderCustomer, customerID, join));
			dd.Joins.SaveItem(join);
			// saving a field swaps in the table record of its own save; read the dictionary back so fields and joins share its tables
			dd.ReloadDataDictionary();
			name = dd.Fields["Customers.Name"];
			amount = dd.Fields["Orders.Amount"];

			// the report: customer name and order amount, largest first, the first three, amounts over 100 and under
			// a value given as an expression (Len("Bottom") * 100 = 600), of customers whose name does not end in "y"
			var builder = new SQLStatementBuilder(dd, HowToFilterUnfavoredTable.IncludeInWhere);
			builder.AddField(name, AggregateFunctionType.NONE);
			builder.AddField(amount, AggregateFunctionType.NONE);
			builder.AddOrderByField(amount, OrderType.DESC);
			builder.AddTopClause(false, 3);
			var filters = new FilterConditions(dd.Fields, services.GetRequiredService<ILocalizer>(), services.GetRequiredService<IContextFactory>(), dd.Tables);
			var over100 = new FilterCondition(amount, new OperatorGreater());
			over100.Values.Add(100);
			filters.Add(over100);
			var underExpression = (FilterCondition)filters.New();
			underExpression.Field = amount;
			underExpression.Operator = new OperatorLess();
			underExpression.Type = ConditionValueTypes.Expression;
			underExpression.Values.Add("Len(\"Bottom\") * 100");
			var notEndingInY = new FilterCondition(name, new OperatorEnds()) { Not = true };
			notEndingInY.Values.Add("y");
			filters.Add(notEndingInY);
			Assert.True(builder.AddWhereCondition(filters));

			SQLStatement sql = Assert.Single(builder.ToNativeSQLStatement()).Value;
			// what the SQLite output helper sets for a single database
			sql.OutputOptions.UseDatabasePrefix = false;
			sql.OutputOptions.UseLimitKeyword = true;
			sql.OutputOptions.UseStrConcatOperator = true;
			sql.OutputOptions.UseNamedParameters = true;
			string text = sql.ToString();

			var rows = new List<string>();
			using (var connection = new SqliteConnection("Data Source=" + data))
			{
				connection.Open();
				var query = connection.CreateCommand();
				query.CommandText = text;
				var values = sql.ParameterValues;
				for (int i = 0; i < values.Count; i++)
				{
					query.Parameters.AddWithValue("@" + i, values[i]);
				}
				using (var reader = query.ExecuteReader())
				{
					while (reader.Read())
					{
						rows.Add(reader.GetString(0) + ":" + reader.GetInt64(1));
					}
				}
			}
			Assert.Equal(new List<string> { "Bottom-Dollar:400", "Alfreds:300" }, rows);

			// MySQL reads + as a sum: the ends-with pattern is bound whole
			new MysqlOutputHelper().SetOutputOptions(sql, null, services.GetRequiredService<IProjectSettings>());
			Assert.EndsWith("Customers.Name NOT LIKE @2) ORDER BY Orders.Amount DESC LIMIT 3", sql.ToString());
			Assert.Equal(new List<object> { 100, 600, "%y" }, sql.ParameterValues);
		}

		[Fact]
		public void ASubQueryOnATenantTableIsFilteredAlsoWhereTheOuterTableIsNot()
		{
			var dd = Start().GetRequiredService<IDataDictionary>();
			var northwind = dd.Databases.New("Northwind");
			dd.Databases.SaveItem(northwind);
			var customers = dd.Tables.New("Customers");
			customers.Database = northwind;
			dd.Tables.SaveItem(customers);
			var orders = dd.Tables.New("Orders");
			orders.Database = northwind;
			dd.Tables.SaveItem(orders);
			var tenant = dd.Fields.New("Orders.TenantID");
			tenant.Table = orders;
			tenant.DataType = typeof(string);
			dd.Fields.SaveItem(tenant);
			dd.ReloadDataDictionary();

			SQLStatement sql = SQLStatement.ParseSQL("SELECT Name FROM Customers WHERE CustomerID IN (SELECT CustomerID FROM Orders)", dd);
			sql.OutputOptions.SupportTenants = true;
			sql.OutputOptions.TenantField = "TenantID";
			sql.OutputOptions.TenantValues = new List<object> { "north" };
			Assert.Equal("SELECT Name FROM Customers WHERE CustomerID IN (SELECT CustomerID FROM Orders WHERE Northwind.Orders.TenantID='north')", sql.ToString());
		}

		[Fact]
		public void TablesOfAJoinTreeOverlappingAnAddedOneStillJoinTheFromClause()
		{
			var dd = Start().GetRequiredService<IDataDictionary>();
			var northwind = dd.Databases.New("Northwind");
			dd.Databases.SaveItem(northwind);
			Field AddKey(string tableName, string fieldName)
			{
				var table = dd.Tables[tableName] ?? dd.Tables.New(tableName);
				table.Database = northwind;
				dd.Tables.SaveItem(table);
				var field = dd.Fields.New(tableName + "." + fieldName);
				field.Table = table;
				field.DataType = typeof(int);
				dd.Fields.SaveItem(field);
				return field;
			}
			void AddJoinAndTree(Field parent, Field child)
			{
				var join = dd.Joins.New(parent.Table.Name + child.Table.Name);
				join.ParentTable = parent.Table;
				join.ChildTable = child.Table;
				join.Expressions.Add(new JoinExpression(child, parent, join));
				dd.Joins.SaveItem(join);
				var tree = dd.JoinTrees.New(join.Name);
				tree.Tables.Add(parent.Table);
				tree.Tables.Add(child.Table);
				tree.Joins.Add(join);
				dd.JoinTrees.SaveItem(tree);
			}
			// two join trees sharing Orders: whichever is added first, the other one's table is joined by path
			AddJoinAndTree(AddKey("Customers", "CustomerID"), AddKey("Orders", "CustomerID"));
			AddJoinAndTree(AddKey("Orders", "OrderID"), AddKey("Items", "OrderID"));
			dd.ReloadDataDictionary();

			var builder = new SQLStatementBuilder(dd, HowToFilterUnfavoredTable.IncludeInWhere);
			foreach (var name in new[] { "Customers.CustomerID", "Orders.OrderID", "Items.OrderID" })
			{
				Assert.True(builder.AddField(dd.Fields[name], AggregateFunctionType.NONE));
			}
			string sql = Assert.Single(builder.ToNativeSQLStatement()).Value.ToString();
			string from = sql.Substring(sql.IndexOf(" FROM "));
			Assert.All(new[] { "Customers", "Orders", "Items" }, table => Assert.Contains(table, from));
		}

		[Fact]
		public void DateFilterIgnoringTimeComparesWithAnotherField()
		{
			var dd = Start().GetRequiredService<IDataDictionary>();
			var orders = dd.Tables.New("Orders");
			orders.Database = dd.Databases.New("Northwind");
			var ordered = dd.Fields.New("Orders.Ordered");
			ordered.Table = orders;
			ordered.DataType = typeof(DateTime);
			var shipped = dd.Fields.New("Orders.Shipped");
			shipped.Table = orders;
			shipped.DataType = typeof(DateTime);

			var shippedLater = new FilterCondition(shipped, new OperatorGreater()) { Type = ConditionValueTypes.Field, IgnoreTimeComponent = true };
			shippedLater.Values.Add(ordered);

			var predicate = (CompoundPredicate)new List<IFilterCondition> { shippedLater }.ToPredicate();
			var comparison = Assert.IsType<ComparisonPredicate>(Assert.Single(predicate.Predicates));
			Assert.Equal(ComparisonOperatorType.GREATERTHAN, comparison.ComparisonOperator);
			Assert.IsNotType<VariableReferenceExpression>(comparison.RHS);
		}

		public void Dispose()
		{
			_provider?.Dispose();
			SqliteConnection.ClearAllPools();
			try
			{
				Directory.Delete(_folder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
