using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.Mail;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Tests.Mail;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MimeKit;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// What a logged in user does with a saved report through the API of the web program: watching and cancelling it
	/// in the report monitor, locking it for the designer, saving its layout there and previewing or dropping it, filing it in tags,
	/// exporting it; and testing the e-mail settings. The controllers are made from services registered as Startup
	/// registers them, and share one session cache as the requests of one user do.
	/// </summary>
	public class ReportActionsTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();
		private readonly IDistributedCache _session = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
		private readonly ServiceProvider _program;
		private readonly IReport _report;

		public ReportActionsTests()
		{
			// the services Startup adds beside AddDrasaLio
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSignalR();
			services.AddSingleton<IReportMonitor, ReportMonitor>();
			services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
			services.AddSingleton(_host.Engine);
			services.AddSingleton(_host.Security);
			services.AddSingleton(_host.Services.GetRequiredService<ILocalizer>());
			services.AddSingleton(_session);
			_program = services.BuildServiceProvider();

			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Customers";
			report.AddField(_host["Customers.Name"]);
			_host.Engine.Reports.Add(report);
			_host.Engine.Reports.SaveReport(report);
			_report = report;
		}

		public void Dispose()
		{
			_program.Dispose();
			_host.Dispose();
		}

		/// <summary>
		/// The controller as the program makes it, with the request of the logged in user.
		/// </summary>
		private T Controller<T>() where T : ControllerBase
		{
			return LoggedInRequest.For(ActivatorUtilities.CreateInstance<T>(_program), _session, _host.Services);
		}

		private static byte[] Read(IActionResult result)
		{
			var file = Assert.IsType<FileStreamResult>(result);
			using var bytes = new MemoryStream();
			file.FileStream.CopyTo(bytes);
			return bytes.ToArray();
		}

		[Fact]
		public void ARunningReportShowsInTheMonitorAndCancelStopsIt()
		{
			var monitor = _program.GetRequiredService<IReportMonitor>();
			var token = new CancellationTokenSource();
			monitor.AddRunningReport(_report.ID, LoggedInRequest.UserName, _report.Name, token);

			var hub = ActivatorUtilities.CreateInstance<ReportMonitorHub>(_program);
			var running = Assert.Single(hub.GetRunningReports());
			Assert.Equal((_report.ID, "Customers", LoggedInRequest.UserName, false), (running.ReportID, running.Name, running.User, running.Cancelled));

			var cancel = Controller<CancelReportController>();
			// the report the user opened is the current one of the session
			_session.StoreReportForContext(cancel.User.Identity, _report);
			_session.SetContextPropertyValue(cancel.User.Identity, _report.ID, ContextPropertyTypes.CurrentReport);
			Assert.IsType<CreatedAtActionResult>(cancel.Post());
			Assert.True(token.IsCancellationRequested);
			Assert.True(running.Cancelled);

			// an administrator cancels another user's report from the monitor page
			var other = new CancellationTokenSource();
			monitor.AddRunningReport(_report.ID, "SALES", _report.Name, other);
			hub.CancelReport(new RunningReport { ReportID = _report.ID, User = "SALES" });
			Assert.True(other.IsCancellationRequested);
		}

		[Fact]
		public async Task TheDesignerLocksTheReportAndTheLayoutItSavesIsWhatTheNextPreviewShows()
		{
			Assert.IsType<OkObjectResult>(Controller<StartEditReportController>().Get(_report.ID));
			// a second designer is refused while the lock holds, and is let in once the first one cancels
			Assert.IsType<BadRequestResult>(Controller<StartEditReportController>().Get(_report.ID));
			Assert.IsType<OkResult>(Controller<LockReportController>().Get(_report.ID));
			Assert.IsType<CreatedAtActionResult>(Controller<CancelEditReportController>().Post(_report.ID));
			Assert.IsType<OkObjectResult>(Controller<StartEditReportController>().Get(_report.ID));

			// the designer opens the layout of the report the user has open, a caption is added to the page header, and
			// the layout is saved through the designer's controller into the report storage that Startup registers
			var designer = LoggedInRequest.For(new CustomReportDesignerController(null), _session, _host.Services);
			_session.StoreReportForContext(designer.User.Identity, _report);
			var page = Controller<ReportDesignerController>();
			page.TempData = new TempDataDictionary(page.HttpContext, Fake.Of<ITempDataProvider>());
			var layout = ((ReportDesignerModel)Assert.IsType<ViewResult>(page.Index(_report.ID.ToString(), null)).Model).Report;
			layout.Bands[BandKind.PageHeader].Controls.Add(new XRLabel { Text = "Our customers", WidthF = 300, HeightF = 20 });
			designer.Request.Body = new MemoryStream();
			layout.SaveLayoutToXml(designer.Request.Body);
			designer.Request.Body.Position = 0;
			_program.GetRequiredService<IHttpContextAccessor>().HttpContext = designer.HttpContext;
			ReportStorageWebExtension.RegisterExtensionGlobal(ActivatorUtilities.CreateInstance<CustomReportStorage>(_program));
			Assert.IsType<OkObjectResult>(await designer.SetData(_report.ID.ToString()));

			async Task<List<string>> Preview()
			{
				var preview = LoggedInRequest.For(ActivatorUtilities.CreateInstance<ReportPreviewController>(_host.Services), _session, _host.Services);
				preview.TempData = new TempDataDictionary(preview.HttpContext, Fake.Of<ITempDataProvider>());
				using var pdf = new MemoryStream();
				((XtraReport)Assert.IsType<ViewResult>(await preview.Report(_report.ID.ToString())).Model).ExportToPdf(pdf);
				return ReportTestHost.ReadPdf(pdf.ToArray());
			}
			Assert.Equal(new[] { "Our customers", "Alfreds", "Bottom-Dollar", "Chop-suey" }, await Preview());

			// the delete layout call drops it: the report makes its own layout again
			Assert.IsType<CreatedAtActionResult>(Controller<DeleteLayoutController>().Post(_report.ID));
			Assert.Equal(new[] { "Alfreds", "Bottom-Dollar", "Chop-suey" }, await Preview());
		}

		[Fact]
		public async Task ALayoutTheStorageCannotSaveIsNotAnsweredAsSaved()
		{
			var designer = LoggedInRequest.For(new CustomReportDesignerController(null), _session, _host.Services);
			designer.Request.Body = new MemoryStream();
			new XtraReport().SaveLayoutToXml(designer.Request.Body);
			designer.Request.Body.Position = 0;
			_program.GetRequiredService<IHttpContextAccessor>().HttpContext = designer.HttpContext;
			ReportStorageWebExtension.RegisterExtensionGlobal(ActivatorUtilities.CreateInstance<CustomReportStorage>(_program));
			// saved as a new layout under a name that is the ID of no report or template
			await Assert.ThrowsAsync<FormatException>(() => designer.SetNewData("Customers copy"));
		}

		[Fact]
		public void ATagIsMadeRenamedFilledAndDeleted()
		{
			string id = Guid.NewGuid().ToString();
			Assert.IsType<CreatedAtActionResult>(Controller<TagsController>().Post(new TagModel { ID = id, Name = "Sales" }));
			Assert.IsType<CreatedAtActionResult>(Controller<TagsController>().Post(new TagModel { ID = id, Name = "Sales 2025" }));
			Assert.Equal("Sales 2025", Controller<TagsController>().Get(Guid.Parse(id)).Value.Name);

			// the report moves into the tag as the report editors file it, on its save
			_report.Tags.Add(_host.Engine.Tags[Guid.Parse(id)]);
			_host.Engine.Reports.SaveReport(_report);
			string child = Guid.NewGuid().ToString();
			Assert.IsType<CreatedAtActionResult>(Controller<TagsController>().Post(new TagModel { ID = child, Name = "Europe", ParentTag = id }));
			Assert.Equal(new[] { _report.ID }, Controller<TagHeadersController>().Get().Single(x => x.ID == id).ReportsInThisTag);
			Assert.Equal(new[] { "Customers" }, Controller<TagsController>().Get().Single(x => x.ID == id).ContainingReports);
			var sales = Controller<TagTreeController>().Get().Single(x => x.ID == id);
			Assert.Equal(("Customers", "Europe"), (sales.ReportObjectsForThisTag.Single().Name, sales.ChildTags.Single().Name));

			// a deleted tag hands its child tags up and lets its reports go
			Assert.IsType<CreatedAtActionResult>(Controller<DeleteTagController>().Post(Guid.Parse(id)));
			Assert.IsType<NotFoundResult>(Controller<TagsController>().Get(Guid.Parse(id)).Result);
			Assert.Contains(Controller<TagTreeController>().Get(), x => x.ID == child);
			Assert.DoesNotContain(_host.Engine.Reports[_report.ID].Tags, x => x.ID.ToString() == id);
			Assert.IsType<NotFoundResult>(Controller<DeleteTagController>().Post(Guid.Parse(id)));
		}

		[Fact]
		public void ATagWithAnExpressionHoldsTheReportsItMatches()
		{
			string id = Guid.NewGuid().ToString();
			Assert.IsType<CreatedAtActionResult>(Controller<TagsController>().Post(new TagModel { ID = id, Name = "All of ours", Expression = "true" }));
			Assert.Contains(_report.ID, Controller<TagHeadersController>().Get().Single(x => x.ID == id).ReportsInThisTag);
		}

		[Fact]
		public async Task ASavedReportExportsDirectlyToPdfAndXlsx()
		{
			var options = Controller<ReportExportOptionsController>().Get(_report.ID).Value;
			Assert.Equal((_report.ID.ToString(), "Customers"), (options.ReportID, options.ReportName));

			async Task<byte[]> Export(string type)
			{
				var export = Controller<DirectExportController>();
				(options.Type, options.FileNameNoType) = (type, "Our customers");
				export.HttpContext.RequestServices.GetRequiredService<IDistributedCache>().SetContextPropertyValue(export.User.Identity, options, ContextPropertyTypes.ExportOptions);
				var file = Assert.IsType<FileStreamResult>(await export.Get(_report.ID));
				Assert.Equal("Our customers." + type.ToLowerInvariant(), file.FileDownloadName);
				return Read(file);
			}

			Assert.Equal(new[] { "Alfreds", "Bottom-Dollar", "Chop-suey" }, ReportTestHost.ReadXlsx(await Export("XLSX")).Where(x => x != "Name"));
			Assert.Equal(new[] { "Alfreds", "Bottom-Dollar", "Chop-suey" }, ReportTestHost.ReadPdf(await Export("PDF")).Where(x => x != "Name"));
			// the export has ended: it no longer shows as running
			Assert.Empty(_program.GetRequiredService<IReportMonitor>().GetRunningReports());
		}

		[Fact]
		public void TheQRImageIsAPng()
		{
			var image = Assert.IsType<FileContentResult>(Controller<QRImageController>().Get("JBSWY3DPEHPK3PXP"));
			Assert.Equal("image/png", image.ContentType);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, image.FileContents.Take(4));
		}

		[Fact]
		public void TestEmailSettingsSendATestMessageWithTheGivenOrTheStoredPassword()
		{
			using var smtp = new SmtpTestServer();
			_host.Services.GetRequiredService<IUserSettingsCollection>()[LoggedInRequest.UserName].Email.Password = "stored";
			var settings = new EmailSettingsModel { Address = "reports@example.com", Name = "Reports", ServerAddress = "127.0.0.1", Port = smtp.Port, TransportType = MailTransportType.SMTP, UserName = "reports", PasswordStore = "typed" };

			Assert.IsType<CreatedAtActionResult>(Controller<TestEmailSettingsController>().Post(settings));
			Assert.True(smtp.Received.TryTake(out MimeMessage message, 5000));
			Assert.Equal("reports@example.com", message.To.Mailboxes.Single().Address);
			settings.PasswordStore = EmailSettingsModel.PasswordPlaceholder;
			Assert.IsType<CreatedAtActionResult>(Controller<TestEmailSettingsController>().Post(settings));
			Assert.Equal(new[] { "reports:typed", "reports:stored" }, smtp.Logins);
			// no server answers: the call says why
			settings.Port = 1;
			Assert.IsType<BadRequestObjectResult>(Controller<TestEmailSettingsController>().Post(settings));
		}
	}
}
