using System.Net;
using System.Net.Http;
using DrasaLio.Tests.Mail;
using DrasaLio.Tests.Reports;
using MimeKit;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class EmailReportTests : IDisposable
	{
		private readonly SmtpTestServer _smtp = new SmtpTestServer();

		public void Dispose()
		{
			_smtp.Dispose();
		}

		[Fact]
		public void TheCurrentReportIsMailedToTheRecipientsOfTheExportOptionsPageWithItsRowsAttached()
		{
			using var run = new FirstRun();
			var client = run.Program.Client;
			var settings = JObject.Parse(client.GetStringAsync("api/ConfigurationSettings").Result);
			var email = settings["user"]["email"];
			(email["address"], email["name"], email["serverAddress"], email["port"], email["transportType"]) = ("reports@example.com", "Reports", "127.0.0.1", _smtp.Port, "SMTP");
			Assert.Equal(HttpStatusCode.Created, client.PostAsync("api/ConfigurationSettings", new StringContent(settings.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.StatusCode);
			var fields = JArray.Parse(client.GetStringAsync("api/Fields").Result).ToDictionary(x => (string)x["name"]);
			var report = JObject.Parse(client.GetStringAsync("api/QuickReport").Result);
			report["reportCommon"]["name"] = "Customers";
			report["fields"] = new JArray(new JObject { ["id"] = Guid.NewGuid(), ["reportFieldCommon"] = new JObject { ["field"] = fields["Customers.Name"]["id"], ["display"] = true, ["useDefaultFont"] = true, ["useDefaultFormat"] = true } });
			Assert.Equal(HttpStatusCode.Created, client.PostAsync("api/CurrentQuickReport", new StringContent(report.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.StatusCode);

			HttpResponseMessage Mail(string to, string cc)
			{
				// the export options page's own form, filled as a user fills it: the boxes left empty are posted empty
				string page = client.GetStringAsync("/ReportPreview/ExportOptions/" + report["id"]).Result;
				Assert.All(new[] { "Recipients", "CCRecipients", "BCCRecipients" }, x => Assert.Contains("name=\"" + x + "\"", page));
				var form = new Dictionary<string, string> { ["ReportID"] = (string)report["id"], ["FileType"] = "XLSX", ["FileNameNoType"] = "Customers", ["Subject"] = "Our customers",
					["Recipients"] = to, ["CCRecipients"] = cc, ["BCCRecipients"] = "" };
				Assert.Equal(HttpStatusCode.OK, run.Post("/ReportPreview/ExportOptions", page, form).StatusCode);
				return client.PostAsync("api/EmailReport", null).Result;
			}

			Assert.Equal(HttpStatusCode.Created, Mail("sales@example.com", "manager@example.com").StatusCode);
			Assert.True(_smtp.Received.TryTake(out MimeMessage message, 5000));
			Assert.Equal(("Our customers", "sales@example.com", "manager@example.com"), (message.Subject, message.To.Mailboxes.Single().Address, message.Cc.Mailboxes.Single().Address));
			var attachment = (MimePart)message.Attachments.Single();
			Assert.Equal("Customers.xlsx", attachment.FileName);
			using var xlsx = new MemoryStream();
			attachment.Content.DecodeTo(xlsx);
			Assert.Equal(new[] { "Alfreds", "Bottom-Dollar" }, ReportTestHost.ReadXlsx(xlsx.ToArray()).Where(x => x != "Name").OrderBy(x => x));
			// no recipient: nothing is sent
			Assert.Equal(HttpStatusCode.BadRequest, Mail("", "").StatusCode);
			Assert.False(_smtp.Received.TryTake(out _, 500));
		}
	}
}
