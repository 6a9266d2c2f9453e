using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.ConnectionManagement;
using DrasaLio.EFModels;
using DrasaLio.Tests.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using MySqlConnector;
using Xunit;

namespace DrasaLio.Tests.Connections
{
	/// <summary>
	/// A real MariaDB reporting database: it is added to a project as a MySQL data source by schema discovery (tables, views,
	/// stored procedures as virtual tables, fields with their types, foreign keys as joins), its connection is tested and a query runs through it.
	/// The MariaDB server comes from DRASALIO_TEST_MYSQL (bash .ci/run starts one and sets it).
	/// </summary>
	public class MySqlConnectionTests : IDisposable
	{
		private readonly string _folder;
		private readonly string _connectionstring = MySqlMigrationsTests.ConnectionString("drasalio_northwind_" + Guid.NewGuid().ToString("N"));

		public MySqlConnectionTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioConnections" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			Execute(new MySqlConnectionStringBuilder(_connectionstring) { Database = "" }.ConnectionString, "CREATE DATABASE `" + Database + "`");
			Execute(_connectionstring, "CREATE TABLE Customers (ID INT PRIMARY KEY, Name VARCHAR(40) NOT NULL COMMENT 'Company name');" +
				"CREATE TABLE Orders (ID INT PRIMARY KEY, CustomerID INT, Amount DOUBLE, OrderDate DATETIME, FOREIGN KEY (CustomerID) REFERENCES Customers(ID));" +
				"INSERT INTO Customers VALUES (1, 'Alfreds'), (2, 'Bottom-Dollar');" +
				"INSERT INTO Orders VALUES (10, 1, 12.5, '2024-01-02'), (11, 2, 40, '2024-02-03'), (12, 2, 7.25, '2024-03-04');" +
				"CREATE VIEW BigOrders AS SELECT * FROM Orders WHERE Amount > 10;");
			Execute(_connectionstring, "CREATE PROCEDURE OrdersOver(IN minimum DOUBLE) SELECT * FROM Orders WHERE Amount > minimum");
		}

		private string Database => new MySqlConnectionStringBuilder(_connectionstring).Database;

		private static void Execute(string connectionstring, string sql)
		{
			using (var conn = new MySqlConnection(connectionstring))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = sql;
					cmd.ExecuteNonQuery();
				}
			}
		}

		private DrasaLioContext CreateProjectDatabase()
		{
			var options = new DbContextOptionsBuilder<DrasaLioContext>().UseSqlite("Data Source=" + Path.Combine(_folder, "project.db")).Options;
			var db = new DrasaLioContext(options);
			db.Database.EnsureCreated();
			db.Projects.Add(new ProjectInstance { ApplicationName = "Northwind reports" });
			db.SaveChanges();
			return db;
		}

		[Fact]
		public async Task SchemaIsDiscoveredIntoTablesFieldsAndJoins()
		{
			using (var db = CreateProjectDatabase())
			{
				// the connection string the studio builds for the MySql.Data.MySqlClient provider
				var discovery = new DrasaLio.SchemaDiscovery.SchemaDiscovery(db, null, db.Projects.First())
				{
					ConnectionString = "provider=MySql.Data.MySqlClient;" + _connectionstring,
					BeginDelimiter = "`",
					EndDelimiter = "`",
					Views = true,
					StoredProcedures = true,
				};

				Assert.True(await discovery.FillCollections(), discovery.ErrorMessage);

				Assert.Equal(Database, db.Databases.Single().Name);
				var tables = db.Tables.ToList().ToDictionary(x => x.Name, x => x.ID);
				Assert.Equal(new[] { "BigOrders", "Customers", "Orders", "OrdersOver" }, tables.Keys.OrderBy(x => x).ToArray());
				var fields = db.Fields.ToList().ToDictionary(x => x.Name, x => x.DataType); // a field's name is "Table.Field"
				Assert.Equal(typeof(int), fields["Customers.ID"]);
				Assert.Equal(typeof(string), fields["Customers.Name"]);
				Assert.Equal("Company name", db.Fields.Single(x => x.Name == "Customers.Name").Caption); // from the column's comment
				Assert.Equal(typeof(double), fields["Orders.Amount"]);
				Assert.Equal(typeof(DateTime), fields["Orders.OrderDate"]);
				Assert.Equal(typeof(double), fields["OrdersOver.Amount"]); // the procedure's virtual table, with the fields of its result
				Assert.Equal(new[] { "@minimum" }, db.StoredProcedures.Single().Parameters.Select(x => x.Name).ToArray());
				var join = db.Joins.Single();
				Assert.Equal(tables["Customers"], join.ParentTableID);
				Assert.Equal(tables["Orders"], join.ChildTableID);
			}
		}

		[Fact]
		public void QueryRunsThroughTheConnectionAndReturnsRows()
		{
			using (var db = CreateProjectDatabase())
			{
				IConnectionFactory factory = new SQMySqlConnectionFactory(db.Projects.First(), null, null, NullLogger.Instance, null, null, null) { ConnectionString = _connectionstring };
				IConnection connection = factory.CreateConnection();

				Assert.True(connection.TestConnection(), connection.Error);
				DataTable dt = connection.ExecuteSQLStatement("SELECT Customers.Name, Orders.Amount FROM Orders JOIN Customers ON Customers.ID = Orders.CustomerID WHERE Orders.Amount > @0 ORDER BY Orders.Amount", new object[] { 10.0 }, "Orders", null);

				Assert.Equal("Orders", dt.TableName);
				Assert.Equal(new[] { "Alfreds 12.5", "Bottom-Dollar 40" }, dt.Rows.Cast<DataRow>().Select(r => r["Name"] + " " + Convert.ToDouble(r["Amount"])).ToArray());
				Assert.Null(factory.CreateConnection().ExecuteSQLStatement("SELECT * FROM NoSuchTable", new object[0], "NoSuchTable", null));
				Assert.False(new SQMySqlConnectionFactory(db.Projects.First(), null, null, NullLogger.Instance, null, null, null) { ConnectionString = _connectionstring + ";Password=wrong" }.CreateConnection().TestConnection());
			}
		}

		public void Dispose()
		{
			Execute(new MySqlConnectionStringBuilder(_connectionstring) { Database = "" }.ConnectionString, "DROP DATABASE IF EXISTS `" + Database + "`");
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
			try { Directory.Delete(_folder, true); } catch (IOException) { }
		}
	}
}
