using System.Data;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Tests.Web;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Xunit;

namespace DrasaLio.Tests.Plugins
{
	/// <summary>
	/// The value converter, virtual table and sample plug-ins, built into the project's Plugins folder and loaded
	/// by the program's plug-in repository on its next start.
	/// </summary>
	public class PluginTests : IDisposable
	{
		private readonly ReportingProject _project = new ReportingProject("CREATE TABLE Orders (ID INTEGER PRIMARY KEY, Customer VARCHAR(40), Paid CHAR(1), Amount DOUBLE);" +
			"INSERT INTO Orders VALUES (10, 'Alfreds', 'Y', 12.5), (11, 'Bottom-Dollar', 'N', 40);");

		// the Northwind dictionary (its Order Entry group, as the sample plug-ins expect), then the plug-ins and a restart
		private IServiceProvider StartWithPlugins(Action<IDataDictionary, Database> describe)
		{
			var services = _project.Start();
			var dd = services.GetRequiredService<IDataDictionary>();
			var northwind = dd.Databases.New("Northwind");
			northwind.ConnectionString = "Provider=System.Data.SQLite;Data Source=" + _project.DataFile;
			dd.Databases.SaveItem(northwind);
			dd.DataGroups.SaveItem(dd.DataGroups.New("Order Entry"));
			describe(dd, northwind);

			_project.InstallPlugins("DrasaLio.ValueConverters.dll", "SamplePlugins.dll");
			services = _project.Start();
			Assert.Equal(LoginResult.Success, services.GetRequiredService<ISecurity>().Login(SpecialNames.DefaultAdminUserName, "admin"));
			ContextHelper.SetContextValue(ContextHelper.CurrentDatasource, services.GetRequiredService<IConnectionManager>().GetCurrentDatasourceForUser(SpecialNames.DefaultAdminUserName, null));
			return services;
		}

		private static Field AddField(IDataDictionary dd, Table table, string name, Type type, string converter = null)
		{
			var field = dd.Fields.New(table.Name + "." + name);
			field.Table = table;
			field.DataType = type;
			field.ValueConverter = converter;
			dd.Fields.SaveItem(field);
			return field;
		}

		private static async Task<DataTable> RunQuickReport(IServiceProvider services, string[] fields, Action<Report> prepare = null)
		{
			var engine = services.GetRequiredService<IReportEngine>();
			var dd = services.GetRequiredService<IDataDictionary>();
			var report = (Report)engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Orders";
			foreach (string field in fields)
			{
				report.AddField(dd.Fields[field]);
			}
			prepare?.Invoke(report);
			Assert.True(await engine.RetrieveDataForReportAsync(report), engine.Error);
			return report.ResultSet;
		}

		[Fact]
		public void PluginsLoadFromThePluginsFolderAndTheSamplesAreCalled()
		{
			var services = StartWithPlugins((dd, northwind) => { });
			var plugins = services.GetRequiredService<IPluginRepository>();

			var converters = plugins.ValueConverters.Instances.Select(x => x.Metadata.Name).ToList();
			Assert.Contains("YNToBoolValueConverter", converters);
			Assert.Contains("StringToDateTimeValueConverter", converters);
			Assert.Equal(new[] { "CombinedVirtualTablePlugin", "ExcelToTablePlugin", "SampleVirtualTablePlugin", "SQLStatementPlugin", "StoredProcedurePlugin" }, plugins.VirtualTables.Instances.Select(x => x.Metadata.Name).OrderBy(x => x));
			Assert.Equal("SampleDataDictionaryPlugin", plugins.DataDictionary.Instances.Single().Metadata.Name);
			Assert.Equal(new[] { "ConnectionStringManagerPlugin", "DSNManagerPlugin" }, plugins.Setup.Instances.Select(x => x.Metadata.Name).OrderBy(x => x));

			// the data dictionary plug-in adds its table when the dictionary loads
			var added = services.GetRequiredService<IDataDictionary>().Tables["AddedByPlugin"];
			Assert.Equal("My new table", added.Caption);
			Assert.Equal("Order Entry", added.DataGroups.Single().Name);

			// a link in a report calls the link action plug-in with the clicked value, through the API the link posts to
			var engine = services.GetRequiredService<IReportEngine>();
			var report = (IReport)engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Orders";
			engine.Reports.Add(report);
			engine.Reports.SaveReport(report);
			var clicked = new LinkActionOptions { ParentID = report.ID, PluginID = new Guid("47E55B8C-B7C8-4388-8D36-2A6F360E137D"), Value = "ALFKI" };
			Assert.IsType<OkResult>(LoggedInRequest.For(new LinkActionController(engine), services).Get(clicked));
			Assert.Contains("Action link in report Orders was clicked and passed the value ALFKI", _project.Logged);
		}

		[Fact]
		public async Task AValueConverterChangesAFieldsValuesInAReport()
		{
			var services = StartWithPlugins((dd, northwind) =>
			{
				var orders = dd.Tables.New("Orders");
				orders.Database = northwind;
				dd.Tables.SaveItem(orders);
				AddField(dd, orders, "Customer", typeof(string));
				AddField(dd, orders, "Paid", typeof(string), "YNToBoolValueConverter");
			});

			var rows = await RunQuickReport(services, new[] { "Orders.Customer", "Orders.Paid" });

			Assert.Equal(new object[] { "Alfreds", true, "Bottom-Dollar", false }, rows.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray).ToArray());
		}

		[Fact]
		public async Task AStringToDateTimeConverterReadsTheFormatOfItsField()
		{
			var services = StartWithPlugins((dd, northwind) =>
			{
				var ordered = dd.Tables.New("Ordered");
				ordered.Database = northwind;
				ordered.Virtual = true;
				ordered.Plugin = "SQLStatementPlugin";
				ordered.PluginData = "<pluginData><SQL>SELECT '20240325' AS OrderDate FROM Orders WHERE ID = 10</SQL><parameters /></pluginData>";
				dd.Tables.SaveItem(ordered);
				var date = AddField(dd, ordered, "OrderDate", typeof(string), "StringToDateTimeValueConverter");
				date.PluginData = "<pluginData><format>yyyyMMdd</format></pluginData>";
				dd.Fields.SaveItem(date);
			});

			var rows = await RunQuickReport(services, new[] { "Ordered.OrderDate" });

			Assert.Equal(new DateTime(2024, 3, 25), rows.Rows.Cast<DataRow>().Single()[0]);
		}

		[Fact]
		public async Task AVirtualTableFromSQLYieldsRows()
		{
			var services = StartWithPlugins((dd, northwind) =>
			{
				var big = dd.Tables.New("BigOrders");
				big.Database = northwind;
				big.Virtual = true;
				big.Plugin = "SQLStatementPlugin";
				big.PluginData = "<pluginData><SQL>SELECT Customer, Amount FROM Orders WHERE Amount &gt; 20</SQL><parameters /></pluginData>";
				dd.Tables.SaveItem(big);
				AddField(dd, big, "Customer", typeof(string));
				AddField(dd, big, "Amount", typeof(double));
			});

			var rows = await RunQuickReport(services, new[] { "BigOrders.Customer", "BigOrders.Amount" });

			Assert.Equal(new object[] { "Bottom-Dollar", 40.0 }, rows.Rows.Cast<DataRow>().Single().ItemArray);
		}

		[Fact]
		public async Task AVirtualTableFromExcelKeepsTextBelowANumber()
		{
			string file = Path.Combine(_project.Folder, "Codes.xlsx");
			using (var package = new OfficeOpenXml.ExcelPackage())
			{
				var sheet = package.Workbook.Worksheets.Add("Codes");
				sheet.Cells["A1:A3"].Value = new object[,] { { "Code" }, { 10.0 }, { "A7" } };
				package.SaveAs(new FileInfo(file));
			}
			var services = StartWithPlugins((dd, northwind) =>
			{
				var codes = dd.Tables.New("Codes");
				codes.Database = northwind;
				codes.Virtual = true;
				codes.Plugin = "ExcelToTablePlugin";
				codes.PluginData = "<pluginData><ExcelFile>" + file + "</ExcelFile><WorksheetNumber>0</WorksheetNumber></pluginData>";
				dd.Tables.SaveItem(codes);
				AddField(dd, codes, "Code", typeof(string));
			});

			var rows = await RunQuickReport(services, new[] { "Codes.Code" });

			Assert.Equal(new[] { "10", "A7" }, rows.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
		}

		private static void Execute(string server, string statements)
		{
			using (var conn = new MySqlConnection(server))
			{
				conn.Open();
				using (var cmd = new MySqlCommand(statements, conn))
				{
					cmd.ExecuteNonQuery();
				}
			}
		}

		[Fact]
		public async Task AStoredProcedureVirtualTableYieldsRows()
		{
			string database = "drasalio_procedures_" + Guid.NewGuid().ToString("N");
			string server = Environment.GetEnvironmentVariable("DRASALIO_TEST_MYSQL");
			Assert.False(string.IsNullOrEmpty(server), "DRASALIO_TEST_MYSQL is not set: it holds the connection string of a MariaDB server for the MySQL tests (bash .ci/run starts one and sets it)");
			Execute(server, "CREATE DATABASE " + database + "; USE " + database + ";" +
				"CREATE TABLE Orders (ID INT PRIMARY KEY, Customer VARCHAR(40), Amount DOUBLE);" +
				"INSERT INTO Orders VALUES (10, 'Alfreds', 12.5), (11, 'Bottom-Dollar', 40);" +
				"CREATE PROCEDURE BigOrders(IN minimum DOUBLE) SELECT Customer, Amount FROM Orders WHERE Amount > minimum;");
			try
			{
				var services = StartWithPlugins((dd, northwind) =>
				{
					var sales = dd.Databases.New("Sales");
					sales.ConnectionString = "Provider=MySql.Data.MySqlClient;" + new MySqlConnectionStringBuilder(server) { Database = database }.ConnectionString;
					dd.Databases.SaveItem(sales);
					var procedure = dd.StoredProcedures.New("BigOrders");
					procedure.AddParameter("minimum", typeof(double), "Minimum amount");
					dd.StoredProcedures.SaveItem(procedure);
					var big = dd.Tables.New("BigOrders");
					big.Database = sales;
					big.Virtual = true;
					big.Plugin = "StoredProcedurePlugin";
					big.PluginData = "BigOrders";
					dd.Tables.SaveItem(big);
					AddField(dd, big, "Customer", typeof(string));
					AddField(dd, big, "Amount", typeof(double));
				});

				// the report asks for the procedure's parameter
				var rows = await RunQuickReport(services, new[] { "BigOrders.Customer", "BigOrders.Amount" }, report => report.Parameters["minimum"].Value = 20.0);

				Assert.Equal(new object[] { "Bottom-Dollar", 40.0 }, rows.Rows.Cast<DataRow>().Single().ItemArray);
			}
			finally
			{
				Execute(server, "DROP DATABASE " + database);
			}
		}

		public void Dispose()
		{
			_project.Dispose();
		}
	}
}
