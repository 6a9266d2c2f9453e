using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.EFModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DrasaLio.Tests.Connections
{
	/// <summary>
	/// A real SQLite reporting database: a query runs through the project's SQLite connection and through ODBC (unixODBC's
	/// SQLite3 driver), and schema discovery
	/// (constructed with a null logger, as the web does) reads its tables and fields with their types into the project database.
	/// </summary>
	public class SQLiteConnectionTests : IDisposable
	{
		private readonly string _folder;
		private readonly string _datafile;

		public SQLiteConnectionTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioConnections" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			_datafile = Path.Combine(_folder, "northwind.db");
			using (var conn = new SQLiteConnection("Data Source=" + _datafile))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "CREATE TABLE Customers (ID INTEGER PRIMARY KEY, Name VARCHAR(40) NOT NULL);" +
						"CREATE TABLE Orders (ID INTEGER PRIMARY KEY, CustomerID INTEGER REFERENCES Customers(ID), Amount DOUBLE, OrderDate DATETIME);" +
						"INSERT INTO Customers VALUES (1, 'Alfreds'), (2, 'Bottom-Dollar');" +
						"INSERT INTO Orders VALUES (10, 1, 12.5, '2024-01-02'), (11, 2, 40, '2024-02-03'), (12, 2, 7.25, '2024-03-04');";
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

		[Theory]
		[InlineData("SQLite")]
		[InlineData("ODBC")]
		public void QueryRunsThroughTheConnectionAndReturnsRows(string provider)
		{
			using (var db = CreateProjectDatabase())
			{
				var project = db.Projects.First();
				IConnectionFactory factory = provider == "SQLite"
					? new SQSQLiteConnectionFactory(project, null, null, NullLogger.Instance, null, null, null) { ConnectionString = "Data Source=" + _datafile }
					: new SQOdbcConnectionFactory(project, null, null, NullLogger.Instance, null, null, null) { Driver = "SQLite3", Database = _datafile };
				IConnection connection = factory.CreateConnection();

				Assert.True(connection.TestConnection(), connection.Error);
				DataTable dt = connection.ExecuteSQLStatement("SELECT Customers.Name, Orders.Amount FROM Orders JOIN Customers ON Customers.ID = Orders.CustomerID WHERE Orders.Amount > " + (provider == "SQLite" ? "@0" : "?") + " ORDER BY Orders.Amount", new object[] { 10.0 }, "Orders", null);

				Assert.Equal("Orders", dt.TableName);
				Assert.Equal(new[] { "Alfreds 12.5", "Bottom-Dollar 40" }, dt.Rows.Cast<DataRow>().Select(r => r["Name"] + " " + Convert.ToDouble(r["Amount"])).ToArray());
				Assert.Null(factory.CreateConnection().ExecuteSQLStatement("SELECT * FROM NoSuchTable", new object[0], "NoSuchTable", null));
			}
		}

		[Fact]
		public async Task SchemaIsDiscoveredIntoTablesAndFieldsWithTypes()
		{
			using (var db = CreateProjectDatabase())
			{
				var discovery = new DrasaLio.SchemaDiscovery.SchemaDiscovery(db, null, db.Projects.First())
				{
					ConnectionString = "Provider=System.Data.SQLite;Data Source=" + _datafile,
				};

				Assert.True(await discovery.FillCollections(), discovery.ErrorMessage);

				var fields = db.Fields.ToList().ToDictionary(x => x.Name.Replace("[", "").Replace("]", ""), x => x.DataType); // a field's name is "Table.Field"
				Assert.Equal(new[] { "Customers", "Orders" }, db.Tables.ToList().Select(x => x.Name.Trim('[', ']')).OrderBy(x => x).ToArray());
				Assert.Equal(typeof(string), fields["Customers.Name"]);
				Assert.Equal(typeof(double), fields["Orders.Amount"]);
				Assert.Equal(typeof(DateTime), fields["Orders.OrderDate"]);
			}
		}

		[Fact]
		public async Task RefreshKeepsOneCopyOfEachSubtableField()
		{
			var staff = Path.Combine(_folder, "staff.db");
			using (var conn = new SQLiteConnection("Data Source=" + staff))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "CREATE TABLE Employees (ID INTEGER PRIMARY KEY, Name VARCHAR(40), ManagerID INTEGER REFERENCES Employees(ID));";
					cmd.ExecuteNonQuery();
				}
			}
			using (var db = CreateProjectDatabase())
			{
				for (int run = 0; run < 2; run++) // the self-join makes a subtable; the second run refreshes it
				{
					await new DrasaLio.SchemaDiscovery.SchemaDiscovery(db, null, db.Projects.First()) { ConnectionString = "Driver=SQLite3;Database=" + staff, Refresh = run > 0 }.FillCollections();
				}

				var fields = db.Fields.IgnoreQueryFilters().ToList().Select(x => x.Name).OrderBy(x => x).ToArray();
				Assert.Equal(new[] { "Employees.ID", "Employees.ManagerID", "Employees.Name", "EmployeesSubtable.ID", "EmployeesSubtable.ManagerID", "EmployeesSubtable.Name" }, fields);
			}
		}

		public void Dispose()
		{
			SQLiteConnection.ClearAllPools();
			try { Directory.Delete(_folder, true); } catch (IOException) { }
		}
	}
}
