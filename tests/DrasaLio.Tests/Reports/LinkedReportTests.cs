using System;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.Filtering;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A report with a linked report: the linked report runs with the values of the report it is linked to.
	/// </summary>
	public class LinkedReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task EmbeddedReportRunsForEachCustomerWithThatCustomersOrders()
		{
			// the linked report: the orders of one customer, by a filter on the customer's name
			var orders = _host.SaveOrdersOfACustomer();
			var customer = orders.FilterConditions.Single();

			var customers = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			customers.Name = "Customers and their orders";
			var name = (QuickReportField)customers.AddField(_host["Customers.Name"]);
			name.Group = 1;
			customers.AddField(_host["Customers.Country"]);
			var link = new LinkedReport(_host.Engine.Reports) { Report = orders, Field = name, Type = LinkedReportTypes.Embedded, Location = LinkedReportLocation.GroupHeader };
			link.AddLinkedReportParameter(customer, name.ID, LinkedReportParameterTypes.Field);
			customers.LinkedReports.Add(link);
			_host.Engine.Reports.Add(customers);

			customers = _host.SaveAndReload(customers);
			Assert.Equal("Orders of a customer", customers.LinkedReports.Single().Report.Name);

			Assert.True(await _host.Engine.RunReportAsync(customers), _host.Engine.Error);
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export(customers, FileTypes.PDF));
			Assert.Equal(new[] { "Name:Alfreds", "10 50", "11 300", "Germany", "Name:Bottom-Dollar", "12 700", "Canada", "Name:Chop-suey", "13 120", "14 90", "China" }, lines);
			// the spreadsheet holds the rows of the report itself
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export(customers, FileTypes.XLSX));
			Assert.Equal(new[] { "Alfreds|Germany", "Bottom-Dollar|Canada", "Chop-suey|China" }, rows);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
