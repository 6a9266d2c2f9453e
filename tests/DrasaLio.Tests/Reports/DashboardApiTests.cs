using System;
using System.IO;
using System.Linq;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// Dashboards through the dashboard API of the web program: a new dashboard, saved with the reports it shows,
	/// opened again after a restart, and edited as the current report of the session.
	/// </summary>
	public class DashboardApiTests : IDisposable
	{
		private readonly string _folder;

		public DashboardApiTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioDashboard" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
		}

		private static IReportBase SaveQuickReport(WebApiHost host, string name)
		{
			var reports = host.Get<IReportEngine>().Reports;
			var report = reports.New(ReportTypes.QuickReport);
			report.Name = name;
			reports.Add(report);
			reports.SaveReport(report);
			return report;
		}

		[Fact]
		public void DashboardIsCreatedSavedAndOpenedAfterARestart()
		{
			Guid id;
			Guid sales;
			using (var host = new WebApiHost(_folder))
			{
				sales = SaveQuickReport(host, "Sales").ID;
				var api = host.Controller<DashboardController>();
				DashboardModel model = api.Get();
				id = model.ID;
				model.Name = "Overview";
				model.RefreshInterval = 60;
				model.DashboardReports.Add(new DashboardReportModel { Report = sales, ReportName = "Sales", Row = 2, Column = 1, Height = 300, Width = 400, RefreshInterval = 45 });
				model.Permissions.Add(new PermissionModel { Role = host.Get<ISecurity>().EveryoneRole.ID.ToString(), Access = AccessRights.Read });

				Assert.IsType<CreatedAtActionResult>(api.Post(model));
			}

			using (var host = new WebApiHost(_folder))
			{
				DashboardModel opened = host.Controller<DashboardController>().Get(id).Value;

				Assert.Equal("Overview", opened.Name);
				Assert.Equal(60, opened.RefreshInterval);
				Assert.Equal(2, opened.Rows);
				var item = Assert.Single(opened.DashboardReports);
				Assert.Equal((sales, "Sales", 2, 1, 300, 400, 45), (item.Report, item.ReportName, item.Row, item.Column, item.Height, item.Width, item.RefreshInterval));
				var permission = Assert.Single(opened.Permissions);
				Assert.Equal((host.Get<ISecurity>().EveryoneRole.ID.ToString(), AccessRights.Read), (permission.Role, permission.Access));
			}
		}

		[Fact]
		public void AReportDeletedSinceTheDashboardWasSavedIsNoLongerShown()
		{
			using var host = new WebApiHost(_folder);
			var kept = SaveQuickReport(host, "Kept");
			var deleted = SaveQuickReport(host, "Deleted");
			var api = host.Controller<DashboardController>();
			DashboardModel model = api.Get();
			model.Name = "Two reports";
			model.DashboardReports.Add(new DashboardReportModel { Report = kept.ID, ReportName = "Kept", Row = 1, Column = 1 });
			model.DashboardReports.Add(new DashboardReportModel { Report = deleted.ID, ReportName = "Deleted", Row = 1, Column = 2 });
			api.Post(model);

			host.Get<IReportEngine>().Reports.Remove(deleted);

			Assert.Equal(new[] { "Kept" }, api.Get(model.ID).Value.DashboardReports.Select(x => x.ReportName));
			Assert.IsType<NotFoundResult>(api.Get(Guid.NewGuid()).Result);
		}

		[Fact]
		public void EditedDashboardBecomesTheCurrentReportWithoutBeingSaved()
		{
			using var host = new WebApiHost(_folder);
			var api = host.Controller<DashboardController>();
			DashboardModel model = api.Get();
			model.Name = "Saved name";
			api.Post(model);

			model.Name = "Edited name";
			var result = Assert.IsType<CreatedAtActionResult>(host.Controller<CurrentDashboardController>().Post(model));

			Assert.Equal(model.ID, result.Value);
			Assert.Equal("Saved name", host.Get<IReportEngine>().Reports[model.ID].Name);
			Assert.Equal("Edited name", RequestHelper.GetReportForContext(host.Get<IDistributedCache>(), host.Get<IServiceProvider>(), host.Identity, model.ID).Name);
		}

		public void Dispose()
		{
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
