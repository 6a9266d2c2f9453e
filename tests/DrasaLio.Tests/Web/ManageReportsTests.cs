using System.IO.Compression;
using System.Security.Claims;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Primitives;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// Copying, exporting and importing reports through the manage-reports calls of the web program
	/// </summary>
	// the program's Quartz scheduler (HRScheduler) is one per process: the classes whose services make it do not run side by side
	[Collection("HRScheduler")]
	public class ManageReportsTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "DrasaLioManage" + Guid.NewGuid().ToString("N"));

		public ManageReportsTests()
		{
			Directory.CreateDirectory(Path.Combine(_folder, "first"));
			Directory.CreateDirectory(Path.Combine(_folder, "second"));
		}

		public void Dispose()
		{
			System.Data.SQLite.SQLiteConnection.ClearAllPools();
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
			Directory.Delete(_folder, true);
		}

		[Fact]
		public async Task AReportIsCopiedAndItsExportImportsIntoAnotherProject()
		{
			byte[] exported;
			using (var host = new WebApiHost(Path.Combine(_folder, "first")))
			{
				var reports = host.Get<IReportEngine>().Reports;
				var sales = reports.New(ReportTypes.QuickReport);
				sales.Name = "Sales";
				reports.Add(sales);
				reports.SaveReport(sales);

				var copied = Assert.IsType<CreatedAtActionResult>(host.Controller<CopyReportController>().Post(new ReportCopyModel { ID = sales.ID, NewName = "Sales 2025" }));
				Assert.Equal("Sales 2025", reports[(Guid)copied.Value].Name);
				Assert.NotEqual(sales.ID, (Guid)copied.Value);
				Assert.IsType<BadRequestResult>(host.Controller<CopyReportController>().Post(new ReportCopyModel { ID = Guid.NewGuid(), NewName = "None" }));

				var file = Assert.IsType<FileStreamResult>(host.Controller<ExportReportController>().Get(sales.ID));
				using var bytes = new MemoryStream();
				file.FileStream.CopyTo(bytes);
				exported = bytes.ToArray();
			}

			using (var host = new WebApiHost(Path.Combine(_folder, "second")))
			{
				var import = host.Controller<ImportReportController>();
				import.Request.Form = new FormCollection(new Dictionary<string, StringValues>(), new FormFileCollection { new FormFile(new MemoryStream(exported), 0, exported.Length, "file", "Sales.sfx") });

				var created = Assert.IsType<CreatedAtActionResult>(await import.PostFormData());
				Assert.Equal("Sales", host.Get<IReportEngine>().Reports[(Guid)created.Value].Name);
			}
		}

		[Fact]
		public void ExportingAllReportsNeedsTheImportExportRight()
		{
			using var host = new WebApiHost(Path.Combine(_folder, "first"));
			var export = AsClerk(host, host.Controller<ExportAllReportsController>(), importExport: false);
			Assert.IsType<BadRequestResult>(export.Get());
		}

		[Fact]
		public void ExportingAllReportsLeavesOutTheReportsTheUserMayNotRead()
		{
			using var host = new WebApiHost(Path.Combine(_folder, "first"));
			var reports = host.Get<IReportEngine>().Reports;
			foreach (string name in new[] { "Sales", "Payroll" })
			{
				var report = reports.New(ReportTypes.QuickReport);
				report.Name = name;
				if (name == "Payroll")
				{
					report.AddPermission(new Permission { Role = host.Get<ISecurity>().AdministratorRole, Access = AccessRights.Read });
				}
				reports.Add(report);
				reports.SaveReport(report);
			}

			var file = Assert.IsType<FileContentResult>(AsClerk(host, host.Controller<ExportAllReportsController>(), importExport: true).Get());
			using var zip = new ZipArchive(new MemoryStream(file.FileContents));
			Assert.Equal(new[] { "Sales" }, zip.Entries.Select(x => Path.GetFileNameWithoutExtension(x.Name)).ToArray());
		}

		/// <summary>
		/// The controller for a request of CLERK, a user who is no administrator, logged in; his role has the import and export right or not
		/// </summary>
		private static T AsClerk<T>(WebApiHost host, T controller, bool importExport) where T : ControllerBase
		{
			var role = new RoleModel { ID = Guid.NewGuid(), Name = "Clerks", DatagroupsInRole = new(), DatasourcesInRole = new(), UserResourceAccess = new() { new UserResourceModel { Name = SecurityResources.ImportExportResourceName, Access = importExport } } };
			Assert.IsType<CreatedAtActionResult>(host.Controller<RolesController>().Post(role));
			Assert.IsType<CreatedAtActionResult>(host.Controller<UsersController>().Post(new UserModel { Name = "CLERK", Password = "Clerk#2025", Active = true, Roles = new List<Guid> { role.ID }, Tenants = new List<Guid>() }));
			Assert.Equal(LoginResult.Success, host.Get<ISecurity>().Login("CLERK", "Clerk#2025"));
			host.Get<IDistributedCache>().SetContextPropertiesForUser("CLERK", "", "session2", "en");
			controller.HttpContext.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, "CLERK"), new Claim(ClaimTypes.Name, "CLERK"), new Claim(IdentityHelper.SessionIDKey, "session2") }, "Cookies"));
			return controller;
		}
	}
}
