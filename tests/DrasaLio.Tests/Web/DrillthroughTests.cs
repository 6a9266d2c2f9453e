using DrasaLio.ReportEngine;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class DrillthroughTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		public void Dispose()
		{
			_host.Dispose();
		}

		[Fact]
		public async Task TheLinkedReportRunsWithTheClickedValuesInItsFiltersAndBecomesTheCurrentReport()
		{
			var orders = _host.SaveOrdersOfACustomer();
			var customer = orders.FilterConditions.Single();
			var controller = LoggedInRequest.For(new DrillthroughController(_host.Engine), _host.Services);

			var options = new DrillthroughOptions { ParentID = Guid.NewGuid(), ChildID = orders.ID, ParsedValues = { [customer.ID] = new List<string> { "Chop-suey" } } };
			Assert.IsType<CreatedAtActionResult>(await controller.Post(options));
			Assert.IsType<BadRequestResult>(await controller.Post(new DrillthroughOptions { ChildID = Guid.NewGuid() }));

			var services = controller.HttpContext.RequestServices;
			var session = services.GetRequiredService<IDistributedCache>();
			Guid current = session.GetContextPropertyValue<Guid>(services, controller.User.Identity, ContextPropertyTypes.CurrentReport);
			Assert.Equal(orders.ID, current);
			var report = (QuickReport)session.GetReportForContext(services, controller.User.Identity, current);
			Assert.Equal(new object[] { "Chop-suey" }, report.FilterConditions.Single().Values.Select(x => x.Value));
			// the saved report keeps its own filter value
			Assert.Equal(new object[] { "nobody" }, ((QuickReport)_host.Engine.Reports[orders.ID]).FilterConditions.Single().Values.Select(x => x.Value));
		}
	}
}
