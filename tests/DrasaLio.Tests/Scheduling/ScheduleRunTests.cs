using System.Data.SQLite;
using System.Text;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.EFModels;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Mail;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using DrasaLio.Tests.Mail;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MimeKit;
using Xunit;

namespace DrasaLio.Tests.Scheduling
{
	/// <summary>
	/// A schedule saved in the app database, run by Quartz on its trigger and by "run now": its quick report over a SQLite
	/// database is e-mailed to an SMTP server on 127.0.0.1 and written to a folder.
	/// </summary>
	public class ScheduleRunTests : IDisposable
	{
		private readonly string _folder;
		private readonly string _output;
		private readonly SmtpTestServer _smtp = new SmtpTestServer();
		private readonly List<ServiceProvider> _providers = new List<ServiceProvider>();

		public ScheduleRunTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioSchedules" + Guid.NewGuid().ToString("N"));
			_output = Path.Combine(_folder, "out");
			Directory.CreateDirectory(_output);
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(_folder, "northwind.db")))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "CREATE TABLE Orders (ID INTEGER PRIMARY KEY, Customer VARCHAR(40), Amount DOUBLE);" +
						"INSERT INTO Orders VALUES (10, 'Alfreds', 12.5), (11, 'Bottom-Dollar', 40);";
					cmd.ExecuteNonQuery();
				}
			}
		}

		private IServiceProvider Start()
		{
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["CurrentProject"] = "1", ["SchedulerEnabled"] = "true" }).Build());
			services.AddDbContextFactory<DrasaLioContext, DrasaLioContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "project.db")));
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "app.db")));
			services.AddSingleton<IEnvironmentSettings>(new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + _folder }));
			services.AddSingleton<IApplicationSettings, ApplicationSettings>();
			services.AddSingleton<IUserContextSettings>(new UserContextSettings { CurrentUser = () => ContextHelper.GetContextValue(ContextHelper.CurrentUser), CurrentDatasource = () => ContextHelper.GetContextValue(ContextHelper.CurrentDatasource) });
			services.AddSingleton<IProjectSettings>(x => new ProjectInstance(x.GetRequiredService<IEnvironmentSettings>(), null, x.GetRequiredService<IDbContextFactory<DrasaLioContext>>(), null));
			services.AddSingleton<ILocalizer, Localizer>();
			services.AddSingleton<IPluginRepository>(x => new PluginRepository(x.GetRequiredService<IProjectSettings>(), x.GetRequiredService<IApplicationSettings>(), x.GetRequiredService<ILogger<PluginRepository>>(), null));
			services.AddSingleton<IContextFactory, ContextFactory>();
			services.AddSingleton<IEvaluatorFactory<string>, EvaluatorFactory<string>>();
			services.AddSingleton<ILicenseLockProvider, LicenseFileLocker>();
			services.AddSingleton<ILicenseManager, LicenseManager>();
			services.AddSingleton<ITenantCollection, TenantCollection>();
			services.AddSingleton<IRoleCollection, RoleCollection>();
			services.AddSingleton<IUserCollection, UserCollection>();
			services.AddSingleton<ISecurity, DrasaLio.Security.Security>();
			services.AddSingleton<IDataDictionary, DataDictionaryEF>();
			services.AddSingleton<IDatabaseCollection, DatabaseCollectionEF>();
			services.AddSingleton<IDataGroupCollection, DataGroupCollectionEF>();
			services.AddSingleton<IFieldCollection, FieldCollectionEF>();
			services.AddSingleton<IJoinCollection, JoinCollectionEF>();
			services.AddSingleton<IJoinTreeCollection, JoinTreeCollectionEF>();
			services.AddSingleton<IMetaDataRoleCollection, MetaDataRoleCollectionEF>();
			services.AddSingleton<IStoredProcedureCollection, StoredProcedureCollectionEF>();
			services.AddSingleton<ITableCollection, TableCollectionEF>();
			services.AddSingleton<IUserSettingsCollection, UserSettingsCollection>();
			services.AddSingleton<IConnectionManager, ConnectionManager>();
			services.AddSingleton<IDataEngineManager, DataEngineManager>();
			services.AddSingleton<ISubreportProvider, DictionarySubreportStorage>();
			services.AddSingleton<IReportEngine, DrasaLio.ReportEngine.ReportEngine>();
			services.AddSingleton<IScheduler, Scheduler>();
			var provider = services.BuildServiceProvider();
			_providers.Add(provider);

			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioContext>>().CreateDbContext())
			{
				if (ctx.Database.EnsureCreated())
				{
					ctx.Projects.Add(new ProjectInstance { ApplicationName = "Northwind reports" });
					ctx.SaveChanges();
				}
			}
			return provider;
		}

		// the administrator's mail server, the Orders table in the dictionary and a quick report of it
		private Guid CreateReport(IServiceProvider services)
		{
			var security = services.GetRequiredService<ISecurity>();
			Assert.Equal(LoginResult.Success, security.Login(SpecialNames.DefaultAdminUserName, "admin"));
			var email = services.GetRequiredService<IUserSettingsCollection>()[SpecialNames.DefaultAdminUserName];
			email.Email.Address = "reports@example.com";
			email.Email.ServerAddress = "127.0.0.1";
			email.Email.Port = _smtp.Port;
			email.Email.TransportType = MailTransportType.SMTP;
			email.StoreSettings();

			var dd = services.GetRequiredService<IDataDictionary>();
			var northwind = dd.Databases.New("Northwind");
			northwind.ConnectionString = "Provider=System.Data.SQLite;Data Source=" + Path.Combine(_folder, "northwind.db");
			dd.Databases.SaveItem(northwind);
			var orders = dd.Tables.New("Orders");
			orders.Database = northwind;
			dd.Tables.SaveItem(orders);
			var customer = dd.Fields.New("Orders.Customer");
			customer.Table = orders;
			customer.DataType = typeof(string);
			dd.Fields.SaveItem(customer);
			var amount = dd.Fields.New("Orders.Amount");
			amount.Table = orders;
			amount.DataType = typeof(double);
			dd.Fields.SaveItem(amount);

			var reports = services.GetRequiredService<IReportEngine>().Reports;
			var report = (Report)reports.New(ReportTypes.QuickReport);
			report.Name = "Orders";
			report.AddField(customer);
			report.AddField(amount);
			reports.Add(report);
			reports.SaveReport(report);
			return report.ID;
		}

		private ISchedule SaveSchedule(IServiceProvider services, Guid report, DateTime at)
		{
			var schedules = services.GetRequiredService<IScheduler>().Schedules;
			var schedule = schedules.New("Orders daily");
			schedule.User = SpecialNames.DefaultAdminUserName;
			schedule.Datasource = services.GetRequiredService<IConnectionManager>().GetCurrentDatasourceForUser(schedule.User, null);
			schedule.Trigger = new ScheduleDailyTrigger(1, new TimeSpan(at.Hour, at.Minute, at.Second), at.Date, DateTime.MaxValue, false, 0, 0);
			var mail = new ReportTask { ReportToRun = report, OutputType = OutputTypes.Email };
			mail.ExportOptions.Type = FileTypes.CSV;
			mail.ExportOptions.FileName = "Orders";
			mail.ExportOptions.Subject = "Orders";
			mail.ExportOptions.Recipients.Add("anna@example.com");
			var file = new ReportTask { ReportToRun = report, OutputType = OutputTypes.File };
			file.ExportOptions.Type = FileTypes.CSV;
			file.ExportOptions.FileName = Path.Combine(_output, "Orders");
			schedule.ReportTasks.Add(mail);
			schedule.ReportTasks.Add(file);
			schedules.Add(schedule);
			return schedule;
		}

		private void AssertReportDelivered()
		{
			Assert.True(_smtp.Received.TryTake(out var message, 30000), "no mail arrived");
			Assert.Equal("Orders", message.Subject);
			Assert.Equal("anna@example.com", message.To.Mailboxes.Single().Address);
			var attachment = (MimePart)message.Attachments.Single();
			Assert.Equal("Orders.csv", attachment.FileName);
			using (var content = new MemoryStream())
			{
				attachment.Content.DecodeTo(content);
				Assert.Contains("Bottom-Dollar", Encoding.UTF8.GetString(content.ToArray()));
			}
			string file = Path.Combine(_output, "Orders.csv");
			for (int i = 0; i < 100 && !File.Exists(file); i++)
			{
				Thread.Sleep(100);
			}
			Assert.Contains("Alfreds", File.ReadAllText(file));
			File.Delete(file);
		}

		[Fact]
		public async Task ASavedScheduleRunsOnItsTriggerAndOnRunNow()
		{
			var services = Start();
			Guid report = CreateReport(services);
			var id = SaveSchedule(services, report, DateTime.Now.AddSeconds(3)).ID;

			// the program starts again: the schedule comes back from the app database into Quartz
			await _providers[0].GetRequiredService<IScheduler>().Quartz.Shutdown();
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			services = Start();
			var scheduler = services.GetRequiredService<IScheduler>();
			Assert.Equal("Orders daily", scheduler.Schedules[id].Name);
			await scheduler.Quartz.Start();

			AssertReportDelivered();

			scheduler.RunScheduleByID(id);
			AssertReportDelivered();
		}

		public void Dispose()
		{
			foreach (var provider in _providers)
			{
				provider.GetService<IScheduler>()?.Quartz.Shutdown().Wait();
				provider.Dispose();
			}
			_smtp.Dispose();
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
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
