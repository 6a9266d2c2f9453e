using DrasaLio.ReportEngine;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// Copying, exporting and importing reports through the manage-reports calls of the web program
	/// </summary>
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
	}
}
