using System.Text;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.Mail;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using DrasaLio.Tests.Mail;
using DrasaLio.Tests.Web;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Xunit;

namespace DrasaLio.Tests.Scheduling
{
	/// <summary>
	/// A schedule saved in the app database, run by Quartz on its trigger and by "run now": its quick report over a SQLite
	/// database is written to a folder, uploaded to an FTP server and e-mailed to an SMTP server, both on 127.0.0.1.
	/// </summary>
	// the program's Quartz scheduler (HRScheduler) is one per process: the classes whose services make it do not run side by side
	[Collection("HRScheduler")]
	public class ScheduleRunTests : IDisposable
	{
		private readonly ReportingProject _project = new ReportingProject("CREATE TABLE Orders (ID INTEGER PRIMARY KEY, Customer VARCHAR(40), Amount DOUBLE);" +
			"INSERT INTO Orders VALUES (10, 'Alfreds', 12.5), (11, 'Bottom-Dollar', 40);");
		private readonly SmtpTestServer _smtp = new SmtpTestServer();
		private readonly FtpTestServer _ftp = new FtpTestServer();
		private readonly string _output;

		public ScheduleRunTests()
		{
			_output = Path.Combine(_project.Folder, "out");
			Directory.CreateDirectory(_output);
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
			email.Email.UserName = "reports";
			email.Email.Password = "secret";
			email.StoreSettings();

			var dd = services.GetRequiredService<IDataDictionary>();
			var northwind = dd.Databases.New("Northwind");
			northwind.ConnectionString = "Provider=System.Data.SQLite;Data Source=" + _project.DataFile;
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
			var upload = new ReportTask { ReportToRun = report, OutputType = OutputTypes.FTP };
			upload.ExportOptions.Type = FileTypes.CSV;
			upload.ExportOptions.FileName = "Orders";
			upload.ExportOptions.FTPServer = "ftp://127.0.0.1:" + _ftp.Port;
			upload.ExportOptions.FTPUserName = "reports";
			upload.ExportOptions.FTPPassword = "secret";
			upload.ExportOptions.FTPFolder = "/reports";
			schedule.ReportTasks.Add(file);
			schedule.ReportTasks.Add(upload);
			schedule.ReportTasks.Add(mail);
			schedules.Add(schedule);
			return schedule;
		}

		private void AssertReportDelivered()
		{
			Assert.True(_smtp.Received.TryTake(out var message, 30000), "no mail arrived");
			Assert.Equal("Orders", message.Subject);
			Assert.Equal("anna@example.com", message.To.Mailboxes.Single().Address);
			// the password is kept encrypted in the app database and sent in clear to the server
			Assert.True(_smtp.Logins.TryDequeue(out var login));
			Assert.Equal("reports:secret", login);
			var attachment = (MimePart)message.Attachments.Single();
			Assert.Equal("Orders.csv", attachment.FileName);
			using (var content = new MemoryStream())
			{
				attachment.Content.DecodeTo(content);
				Assert.Contains("Bottom-Dollar", Encoding.UTF8.GetString(content.ToArray()));
			}
			// the file and upload tasks come before the mail in the schedule
			Assert.True(_ftp.Stored.TryTake(out var uploaded, 0), "nothing was uploaded");
			Assert.Equal("/reports/Orders.csv", uploaded.Key);
			Assert.Contains("Bottom-Dollar", Encoding.UTF8.GetString(uploaded.Value));
			string file = Path.Combine(_output, "Orders.csv");
			Assert.Contains("Alfreds", File.ReadAllText(file));
			File.Delete(file);
		}

		[Fact]
		public async Task ASavedScheduleRunsOnItsTriggerAndOnRunNow()
		{
			var services = _project.Start();
			Guid report = CreateReport(services);
			var id = SaveSchedule(services, report, DateTime.Now.AddSeconds(3)).ID;

			// the program starts again: the schedule comes back from the app database into Quartz
			_project.StopScheduler();
			var scheduler = _project.Start().GetRequiredService<IScheduler>();
			try
			{
				Assert.Equal("Orders daily", scheduler.Schedules[id].Name);
				await scheduler.Quartz.Start();
				AssertReportDelivered();

				scheduler.RunScheduleByID(id);
				AssertReportDelivered();
			}
			finally
			{
				_project.StopScheduler();
			}
		}

		[Fact]
		public void AnUploadThatTheServerRefusesAfterTheTransferFails()
		{
			_ftp.StoredReply = "452 Insufficient storage space";
			var ftp = new FTPFunctions("ftp://127.0.0.1:" + _ftp.Port, "reports", "secret");

			Assert.False(ftp.Upload(new MemoryStream(Encoding.UTF8.GetBytes("Alfreds")), "/reports/Orders.csv"));
			Assert.Contains("Insufficient storage space", ftp.Error);
		}

		// the schedules API as the logged-in ADMIN calls it
		private static SchedulesController SchedulesApi(IServiceProvider services)
		{
			return LoggedInRequest.For(ActivatorUtilities.CreateInstance<SchedulesController>(services, Fake.Of<IHubContext<MessageHub>>()), services);
		}

		[Fact]
		public void AScheduleKeepsTheTriggerPostedThroughTheApi()
		{
			var services = _project.Start();
			Guid report = CreateReport(services);
			var posted = new ScheduleModel { Name = "Orders weekly", TriggerType = ScheduleTriggerType.Weekly, Interval = 1, TriggerTime = new TimeSpan(8, 30, 0), StartDate = new DateTime(2026, 12, 1), EndDate = DateTime.MaxValue, DaysOfWeek = ScheduleDaysOfWeek.Monday | ScheduleDaysOfWeek.Friday };
			posted.ReportTasks.Add(new ReportTaskModel { ReportToRun = report, OutputType = "Email", ExportOptions = { Type = "CSV", FileNameNoType = "Orders", Recipients = { "anna@example.com" } } });
			try
			{
				var id = (Guid)Assert.IsType<CreatedAtActionResult>(SchedulesApi(services).Post(ReportEditorTests.ThroughJson(posted))).Value;

				var back = ReportEditorTests.ThroughJson(SchedulesApi(services).Get(id).Value);
				Assert.Equal((ScheduleTriggerType.Weekly, (short)1, new TimeSpan(8, 30, 0), ScheduleDaysOfWeek.Monday | ScheduleDaysOfWeek.Friday), (back.TriggerType, back.Interval, back.TriggerTime, back.DaysOfWeek));
				var header = SchedulesApi(services).Get().Single();
				Assert.Equal("At 08:30 AM, only on Monday and Friday", header.TriggerText);
				Assert.Contains(DateTime.Parse(header.NextRun).DayOfWeek, new[] { DayOfWeek.Monday, DayOfWeek.Friday });

				back.TriggerType = ScheduleTriggerType.Cron;
				back.CronExpression = "0 15 6 ? * TUE";
				SchedulesApi(services).Post(ReportEditorTests.ThroughJson(back));
				Assert.Equal("0 15 6 ? * TUE", SchedulesApi(services).Get(id).Value.CronExpression);
				Assert.Equal("At 06:15 AM, only on Tuesday", SchedulesApi(services).Get().Single().TriggerText);
			}
			finally
			{
				_project.StopScheduler();
			}
		}

		[Fact]
		public async Task AScheduleReadAndPostedBackWritesItsFileIntoItsFolder()
		{
			var services = _project.Start();
			var scheduler = services.GetRequiredService<IScheduler>();
			var id = SaveSchedule(services, CreateReport(services), DateTime.Now.AddHours(1)).ID;
			try
			{
				Assert.IsType<CreatedAtActionResult>(SchedulesApi(services).Post(ReportEditorTests.ThroughJson(SchedulesApi(services).Get(id).Value)));

				await scheduler.Quartz.Start();
				scheduler.RunScheduleByID(id);
				AssertReportDelivered();
			}
			finally
			{
				_project.StopScheduler();
			}
		}

		[Fact]
		public async Task BatchMailsGoOncePerRecipientWithEachOfTheirReports()
		{
			// run in the same run of the program that described the table and made the report
			var services = _project.Start();
			Guid report = CreateReport(services);
			var security = services.GetRequiredService<ISecurity>();
			var admin = security.Users[SpecialNames.DefaultAdminUserName];
			admin.Email = "admin@example.com";
			security.Users.SaveItem(admin);
			var scheduler = services.GetRequiredService<IScheduler>();
			var schedule = scheduler.Schedules.New("Orders batch");
			schedule.User = SpecialNames.DefaultAdminUserName;
			schedule.Datasource = services.GetRequiredService<IConnectionManager>().GetCurrentDatasourceForUser(schedule.User, null);
			schedule.Trigger = new ScheduleDailyTrigger(1, new TimeSpan(3, 0, 0), DateTime.Today, DateTime.MaxValue, false, 0, 0);
			schedule.SendBatchEmails = true;
			foreach (var (name, recipients) in new[] { ("Orders", new[] { "Administrator", "anna@example.com" }), ("Orders again", new[] { "anna@example.com" }) })
			{
				var task = new ReportTask { ReportToRun = report, OutputType = OutputTypes.Email };
				task.ExportOptions.Type = FileTypes.CSV;
				task.ExportOptions.FileName = name;
				task.ExportOptions.Subject = "Orders";
				foreach (string recipient in recipients)
				{
					task.ExportOptions.Recipients.Add(recipient);
				}
				schedule.ReportTasks.Add(task);
			}
			scheduler.Schedules.Add(schedule);
			await scheduler.Quartz.Start();
			try
			{
				scheduler.RunScheduleByID(schedule.ID);

				var attachments = new Dictionary<string, string[]>();
				for (int i = 0; i < 2; i++)
				{
					Assert.True(_smtp.Received.TryTake(out var message, 30000), "no mail arrived");
					attachments.Add(message.To.Mailboxes.Single().Address, message.Attachments.Select(x => ((MimePart)x).FileName).OrderBy(x => x).ToArray());
				}
				// the role stands for the e-mail addresses of its users
				Assert.Equal(new[] { "Orders.csv" }, attachments["admin@example.com"]);
				Assert.Equal(new[] { "Orders again.csv", "Orders.csv" }, attachments["anna@example.com"]);
				Assert.False(_smtp.Received.TryTake(out _, 500));
			}
			finally
			{
				_project.StopScheduler();
			}
		}

		[Fact]
		public async Task WhileTheSchedulerIsDisabledQuartzSkipsTheSchedule()
		{
			var services = _project.Start();
			Guid report = CreateReport(services);
			var id = SaveSchedule(services, report, DateTime.Now.AddHours(1)).ID;
			_project.StopScheduler();
			var scheduler = _project.Start(schedulerEnabled: false).GetRequiredService<IScheduler>();
			await scheduler.Quartz.Start();
			try
			{
				scheduler.RunScheduleByID(id);

				Assert.False(_smtp.Received.TryTake(out _, 3000));
				Assert.Contains("Scheduler is disabled, so skipping job with id " + id, _project.Logged);
			}
			finally
			{
				_project.StopScheduler();
			}
		}

		[Fact]
		public void ADeletedScheduleIsGoneAfterARestart()
		{
			var services = _project.Start();
			var schedules = services.GetRequiredService<IScheduler>().Schedules;
			var schedule = SaveSchedule(services, CreateReport(services), DateTime.Now.AddHours(1));
			var kept = SaveSchedule(services, schedule.ReportTasks[0].ReportToRun, DateTime.Now.AddHours(2));

			try
			{
				Assert.True(schedules.Remove(schedules[schedule.ID]));
				Assert.Null(schedules[schedule.ID]);
			}
			finally
			{
				_project.StopScheduler();
			}

			schedules = _project.Start().GetRequiredService<IScheduler>().Schedules;
			try
			{
				Assert.Equal(new[] { kept.ID }, schedules.Select(x => x.ID));
			}
			finally
			{
				_project.StopScheduler();
			}
		}

		public void Dispose()
		{
			_smtp.Dispose();
			_ftp.Dispose();
			_project.Dispose();
		}
	}
}
