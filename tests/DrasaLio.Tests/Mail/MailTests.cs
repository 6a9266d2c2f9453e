using System.Text;
using DrasaLio.Mail;
using MimeKit;
using Xunit;

namespace DrasaLio.Tests.Mail
{
	public class MailTests : IDisposable
	{
		private readonly SmtpTestServer _smtp = new SmtpTestServer();

		[Fact]
		public void AReportMailReachesTheServerWithItsRecipientsAndAttachment()
		{
			var mail = new DrasaLio.Mail.Mail("reports@example.com", "Reports", "127.0.0.1", _smtp.Port, false, null, null, MailTransportType.SMTP)
			{
				Subject = "Sales",
				Body = "The sales report.",
				ReplyAddress = "owner@example.com"
			};
			mail.To.Add("anna@example.com");
			mail.CC.Add("ben@example.com");
			mail.Attachments.Add(new System.Net.Mail.Attachment(new MemoryStream(Encoding.UTF8.GetBytes("Name;Amount\r\nAlfreds;12.5\r\n")), "Sales.csv"));

			mail.Send();

			Assert.True(_smtp.Received.TryTake(out var message, 5000));
			Assert.Equal("Sales", message.Subject);
			Assert.Equal("reports@example.com", message.From.Mailboxes.Single().Address);
			Assert.Equal("owner@example.com", message.ReplyTo.Mailboxes.Single().Address);
			Assert.Equal(new[] { "anna@example.com" }, message.To.Mailboxes.Select(x => x.Address));
			Assert.Equal(new[] { "ben@example.com" }, message.Cc.Mailboxes.Select(x => x.Address));
			Assert.Equal("The sales report.", message.TextBody.Trim());
			var attachment = (MimePart)message.Attachments.Single();
			Assert.Equal("Sales.csv", attachment.FileName);
			using (var content = new MemoryStream())
			{
				attachment.Content.DecodeTo(content);
				Assert.Equal("Name;Amount\r\nAlfreds;12.5\r\n", Encoding.UTF8.GetString(content.ToArray()));
			}
		}

		public void Dispose()
		{
			_smtp.Dispose();
		}
	}
}
