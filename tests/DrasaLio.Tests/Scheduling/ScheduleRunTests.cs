using System.Text;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Mail;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using DrasaLio.Tests.Mail;
using Microsoft.Extensions.DependencyInjection;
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
		private readonly ReportingProject _project = new ReportingProject("CREATE TABLE Orders (ID INTEGER PRIMARY KEY, Customer VARCHAR(40), Amount DOUBLE);" +
			"INSERT INTO Orders VALUES (10, 'Alfreds', 12.5), (11, 'Bottom-Dollar', 40);");
		private readonly SmtpTestServer _smtp = new SmtpTestServer();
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
			schedule.ReportTasks.Add(file);
			schedule.ReportTasks.Add(mail);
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
			// the file task comes first in the schedule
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

		public void Dispose()
		{
			_smtp.Dispose();
			_project.Dispose();
		}
	}
}
