using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.EFModels;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OfficeOpenXml;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// The report engine as AddDrasaLio registers it (EF data dictionary), over a SQLite project and app database and a
	/// SQLite data file of customers and orders described in the data dictionary; ADMIN is logged in.
	/// </summary>
	public sealed class ReportTestHost : IDisposable
	{
		private readonly string _folder;
		private readonly ServiceProvider _provider;

		public ReportTestHost()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioReports" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			string data = Path.Combine(_folder, "northwind.db");
			using (var connection = new SQLiteConnection("Data Source=" + data))
			{
				connection.Open();
				using (var create = connection.CreateCommand())
				{
					create.CommandText = "CREATE TABLE Customers (CustomerID INTEGER PRIMARY KEY, Name VARCHAR(40), Country VARCHAR(20));"
						+ "CREATE TABLE Orders (OrderID INTEGER PRIMARY KEY, CustomerID INTEGER, Amount INTEGER, Quarter VARCHAR(2));"
						+ "INSERT INTO Customers VALUES (1, 'Alfreds', 'Germany'), (2, 'Bottom-Dollar', 'Canada'), (3, 'Chop-suey', 'China');"
						+ "INSERT INTO Orders VALUES (10, 1, 50, 'Q1'), (11, 1, 300, 'Q2'), (12, 2, 700, 'Q1'), (13, 3, 120, 'Q1'), (14, 3, 90, 'Q2');";
					create.ExecuteNonQuery();
				}
			}
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			ContextHelper.SetContextValue(ContextHelper.CurrentDatasource, null);

			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["CurrentProject"] = "1" }).Build());
			services.AddDbContextFactory<DrasaLioContext, DrasaLioContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "project.db")));
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "app.db")));
			services.AddSingleton<IUserContextSettings>(new UserContextSettings
			{
				CurrentUser = () => ContextHelper.GetContextValue(ContextHelper.CurrentUser),
				CurrentDatasource = () => ContextHelper.GetContextValue(ContextHelper.CurrentDatasource),
			});
			services.AddSingleton<IProjectSettings>(x => new ProjectInstance(x.GetRequiredService<IEnvironmentSettings>(), null, x.GetRequiredService<IDbContextFactory<DrasaLioContext>>(), null));
			services.AddSingleton<IDataDictionary, DataDictionaryEF>();
			services.AddSingleton<IDatabaseCollection, DatabaseCollectionEF>();
			services.AddSingleton<IDataGroupCollection, DataGroupCollectionEF>();
			services.AddSingleton<IFieldCollection, FieldCollectionEF>();
			services.AddSingleton<IJoinCollection, JoinCollectionEF>();
			services.AddSingleton<IJoinTreeCollection, JoinTreeCollectionEF>();
			services.AddSingleton<IMetaDataRoleCollection, MetaDataRoleCollectionEF>();
			services.AddSingleton<IStoredProcedureCollection, StoredProcedureCollectionEF>();
			services.AddSingleton<ITableCollection, TableCollectionEF>();
			services.AddSingleton<IEnvironmentSettings>(new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + _folder }));
			services.AddSingleton<IApplicationSettings, ApplicationSettings>();
			services.AddSingleton<IUserSettingsCollection, UserSettingsCollection>();
			services.AddSingleton<IContextFactory, ContextFactory>();
			services.AddSingleton<IConnectionManager, ConnectionManager>();
			services.AddSingleton<IEvaluatorFactory<string>, EvaluatorFactory<string>>();
			services.AddSingleton<ILocalizer, Localizer>();
			services.AddSingleton<IDataEngineManager, DataEngineManager>();
			services.AddSingleton<IPluginRepository>(x => new PluginRepository(x.GetRequiredService<IProjectSettings>(), x.GetRequiredService<IApplicationSettings>(), x.GetRequiredService<ILogger<PluginRepository>>(), null));
			services.AddSingleton<FieldFormats, FieldFormats>();
			services.AddSingleton<IReportEngine, DrasaLio.ReportEngine.ReportEngine>();
			services.AddSingleton<IUserCollection, UserCollection>();
			services.AddSingleton<IRoleCollection, RoleCollection>();
			services.AddSingleton<ITenantCollection, TenantCollection>();
			services.AddSingleton<ISecurity, DrasaLio.Security.Security>();
			services.AddSingleton<ILicenseLockProvider, LicenseFileLocker>();
			services.AddSingleton<ISubreportProvider, DictionarySubreportStorage>();
			services.AddSingleton<ILicenseManager, LicenseManager>();
			_provider = services.BuildServiceProvider();

			using (var ctx = _provider.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
			using (var ctx = _provider.GetRequiredService<IDbContextFactory<DrasaLioContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
				ctx.Projects.Add(new ProjectInstance { ApplicationName = "Northwind reports" });
				ctx.SaveChanges();
			}
			Security = _provider.GetRequiredService<ISecurity>();
			if (Security.Login(SpecialNames.DefaultAdminUserName, "admin") != LoginResult.Success)
			{
				throw new InvalidOperationException("ADMIN could not log in");
			}

			Dictionary = _provider.GetRequiredService<IDataDictionary>();
			var northwind = Dictionary.Databases.New("Northwind");
			northwind.ConnectionString = "Provider=System.Data.SQLite;Data Source=" + data;
			northwind.BeginDelimiter = "\"";
			northwind.EndDelimiter = "\"";
			Dictionary.Databases.SaveItem(northwind);
			Table customers = AddTable("Customers", northwind);
			Table orders = AddTable("Orders", northwind);
			Field customerID = AddField(customers, "CustomerID", typeof(int));
			AddField(customers, "Name", typeof(string));
			AddField(customers, "Country", typeof(string));
			Field orderCustomer = AddField(orders, "CustomerID", typeof(int));
			AddField(orders, "OrderID", typeof(int));
			AddField(orders, "Amount", typeof(int));
			AddField(orders, "Quarter", typeof(string));
			var join = Dictionary.Joins.New("CustomerOrders");
			join.ParentTable = customers;
			join.ChildTable = orders;
			join.JoinType = JoinTypes.InnerJoin;
			join.Expressions.Add(new JoinExpression(orderCustomer, customerID, join));
			Dictionary.Joins.SaveItem(join);
			// saving a field swaps in the table record of its own save; read the dictionary back so fields and joins share its tables
			Dictionary.ReloadDataDictionary();
			// what the account controller does after a log in: pick the user's data source
			var connections = _provider.GetRequiredService<IConnectionManager>();
			ContextHelper.SetContextValue(ContextHelper.CurrentDatasource, connections.GetCurrentDatasourceForUser(SpecialNames.DefaultAdminUserName, null));
			Engine = _provider.GetRequiredService<IReportEngine>();
		}

		public ISecurity Security { get; }

		public IDataDictionary Dictionary { get; }

		public IReportEngine Engine { get; }

		public IServiceProvider Services => _provider;

		public Field this[string name] => Dictionary.Fields[name];

		private Table AddTable(string name, Database database)
		{
			var table = Dictionary.Tables.New(name);
			table.Database = database;
			Dictionary.Tables.SaveItem(table);
			return table;
		}

		private Field AddField(Table table, string name, Type type)
		{
			var field = Dictionary.Fields.New(table.Name + "." + name);
			field.Table = table;
			field.DataType = type;
			field.Caption = name;
			Dictionary.Fields.SaveItem(field);
			return field;
		}

		/// <summary>
		/// Saves the report of the orders of one customer, chosen by a filter on the customer's name: the report a customer links to.
		/// </summary>
		public QuickReport SaveOrdersOfACustomer()
		{
			var orders = (QuickReport)Engine.Reports.New(ReportTypes.QuickReport);
			orders.Name = "Orders of a customer";
			orders.AddField(this["Orders.OrderID"]);
			orders.AddField(this["Orders.Amount"]);
			var customer = new FilterCondition(this["Customers.Name"], new OperatorEquals());
			customer.Values.Add("nobody");
			orders.FilterConditions.Add(customer);
			Engine.Reports.Add(orders);
			Engine.Reports.SaveReport(orders);
			return orders;
		}

		/// <summary>
		/// Saves the report, then reads it back from the app database as a restart would.
		/// </summary>
		public T SaveAndReload<T>(T report) where T : IReportBase
		{
			Engine.Reports.SaveReport(report);
			using (var ctx = _provider.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				return (T)Engine.Reports.LoadReport(ctx.Reports.Single(x => x.ID == report.ID));
			}
		}

		/// <summary>
		/// Exports the report to the given type and returns the file's bytes.
		/// </summary>
		public static byte[] Export(IExportable report, FileTypes type)
		{
			report.ExportOptions.Type = type;
			using (var stream = new MemoryStream())
			{
				Assert.Equal(ReportResult.Success, report.Export(stream).Result);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// The text of each non-empty row of the first sheet of an XLSX file, cells joined by "|".
		/// </summary>
		public static List<string> ReadXlsx(byte[] xlsx)
		{
			using (var package = new ExcelPackage(new MemoryStream(xlsx)))
			{
				var sheet = package.Workbook.Worksheets.First();
				var rows = new List<string>();
				if (sheet.Dimension == null)
				{
					return rows;
				}
				for (int r = sheet.Dimension.Start.Row; r <= sheet.Dimension.End.Row; r++)
				{
					var cells = new List<string>();
					for (int c = sheet.Dimension.Start.Column; c <= sheet.Dimension.End.Column; c++)
					{
						string text = sheet.Cells[r, c].Text;
						if (!string.IsNullOrWhiteSpace(text))
						{
							cells.Add(text.Trim());
						}
					}
					if (cells.Count > 0)
					{
						rows.Add(string.Join("|", cells));
					}
				}
				return rows;
			}
		}

		/// <summary>
		/// The text lines of a PDF file, page after page, top to bottom, words joined by a space.
		/// </summary>
		public static List<string> ReadPdf(byte[] pdf)
		{
			using (var document = UglyToad.PdfPig.PdfDocument.Open(pdf))
			{
				return document.GetPages().SelectMany(page => page.GetWords()
					.GroupBy(w => Math.Round(w.BoundingBox.Bottom))
					.OrderByDescending(g => g.Key)
					.Select(g => string.Join(" ", g.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text))))
					.ToList();
			}
		}

		public void Dispose()
		{
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			ContextHelper.SetContextValue(ContextHelper.CurrentDatasource, null);
			_provider.Dispose();
			SQLiteConnection.ClearAllPools();
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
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
