using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.Mail;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Tests.Mail;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class EmailReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();
		private readonly SmtpTestServer _smtp = new SmtpTestServer();

		public void Dispose()
		{
			_smtp.Dispose();
			_host.Dispose();
		}

		[Fact]
		public async Task TheCurrentReportIsMailedToItsRecipientsWithItsRowsAttached()
		{
			IEmailSettings email = _host.Services.GetRequiredService<IUserSettingsCollection>()[LoggedInRequest.UserName].Email;
			(email.Address, email.Name, email.ServerAddress, email.Port, email.TransportType) = ("reports@example.com", "Reports", "127.0.0.1", _smtp.Port, MailTransportType.SMTP);
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Customers";
			report.AddField(_host["Customers.Name"]);
			_host.Engine.Reports.Add(report);
			_host.Engine.Reports.SaveReport(report);

			EmailReportController Controller(params string[] recipients)
			{
				var controller = LoggedInRequest.For(new EmailReportController(_host.Engine, _host.Services.GetRequiredService<ILocalizer>(), _host.Services.GetRequiredService<IPluginRepository>(), Fake.Of<IReportMonitor>()), _host.Services);
				var session = controller.HttpContext.RequestServices.GetRequiredService<IDistributedCache>();
				session.SetContextPropertyValue(controller.User.Identity, report.ID, ContextPropertyTypes.CurrentReport);
				session.SetContextPropertyValue(controller.User.Identity, new ReportExportOptionsModel { ReportID = report.ID.ToString(), Type = "XLSX", FileNameNoType = "Customers", Subject = "Our customers", Recipients = recipients.ToList() }, ContextPropertyTypes.ExportOptions);
				return controller;
			}

			Assert.IsType<CreatedAtActionResult>(await Controller("sales@example.com").Post());
			Assert.True(_smtp.Received.TryTake(out MimeMessage message, 5000));
			Assert.Equal(("Our customers", "sales@example.com"), (message.Subject, message.To.Mailboxes.Single().Address));
			var attachment = (MimePart)message.Attachments.Single();
			Assert.Equal("Customers.xlsx", attachment.FileName);
			using var xlsx = new MemoryStream();
			attachment.Content.DecodeTo(xlsx);
			Assert.Equal(new[] { "Alfreds", "Bottom-Dollar", "Chop-suey" }, ReportTestHost.ReadXlsx(xlsx.ToArray()).OrderBy(x => x));
			// no recipient: nothing is sent
			Assert.IsType<BadRequestObjectResult>(await Controller().Post());
			Assert.False(_smtp.Received.TryTake(out _, 500));
		}
	}
}
