using DevExpress.XtraReports.UI;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class DrilldownTests
	{
		[Fact]
		public void ClickingAGroupOpensItAndClickingItAgainClosesIt()
		{
			var controller = LoggedInRequest.For(new DrilldownController(new Localizer()), FakeSecurity.LoggedIn());

			controller.Post("Region=North");
			controller.Post("Region=South");
			controller.Post("Region=North");

			var services = controller.HttpContext.RequestServices;
			var open = services.GetRequiredService<IDistributedCache>().GetContextPropertyValue<List<string>>(services, controller.User.Identity, ContextPropertyTypes.DrilldownValues);
			Assert.Equal(new[] { "Region=South" }, open);
		}

		[Fact]
		public async Task TheClickedCustomerShowsItsOrdersWhenTheSavedReportRunsAgain()
		{
			using var host = new ReportTestHost();
			var orders = host.SaveOrdersOfACustomer();
			var customer = orders.FilterConditions.Single();
			// the customers, each a drill-down link to its orders; saved and never run
			var customers = (QuickReport)host.Engine.Reports.New(ReportTypes.QuickReport);
			customers.Name = "Customers";
			var name = customers.AddField(host["Customers.Name"]);
			var link = new LinkedReport(host.Engine.Reports) { Report = orders, Field = name, Type = LinkedReportTypes.Drilldown };
			link.AddLinkedReportParameter(customer, name.ID, LinkedReportParameterTypes.Field);
			customers.LinkedReports.Add(link);
			host.Engine.Reports.Add(customers);
			host.Engine.Reports.SaveReport(customers);
			var session = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

			LoggedInRequest.For(new DrilldownController(new Localizer()), session, host.Services).Post("Chop-suey");
			var preview = LoggedInRequest.For(ActivatorUtilities.CreateInstance<ReportPreviewController>(host.Services), session, host.Services);
			preview.TempData = new TempDataDictionary(preview.HttpContext, Fake.Of<ITempDataProvider>());
			var layout = (XtraReport)Assert.IsType<ViewResult>(await preview.Report(customers.ID.ToString())).Model;

			using var pdf = new MemoryStream();
			layout.ExportToPdf(pdf);
			Assert.Equal(new[] { "Alfreds", "Bottom-Dollar", "Chop-suey", "13 120", "14 90" }, ReportTestHost.ReadPdf(pdf.ToArray()));
		}
	}
}
