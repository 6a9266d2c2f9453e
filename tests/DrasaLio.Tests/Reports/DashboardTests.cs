using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.XtraCharts;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A dashboard of a quick report and a chart: its layout is built from the reports, saved with it and loaded back.
	/// </summary>
	public class DashboardTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task DashboardLayoutIsBuiltSavedAndLoaded()
		{
			var orders = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			orders.Name = "Orders";
			orders.AddField(_host["Customers.Name"]);
			orders.AddField(_host["Orders.Amount"]);
			var chart = (ChartReport)_host.Engine.Reports.New(ReportTypes.Chart);
			chart.Name = "Amount by customer";
			chart.ChartTypes.Add(ViewType.Bar);
			chart.CategoryField = (ChartField)chart.AddField(_host["Customers.Name"]);
			var amount = (ChartField)chart.AddField(_host["Orders.Amount"]);
			amount.SummaryType = SummaryTypes.Sum;
			chart.DataFields.Add(amount);
			foreach (IReport report in new IReport[] { orders, chart })
			{
				// what the dashboard's data loading does for each of its reports
				Assert.True(await _host.Engine.RetrieveDataForReportAsync(report), _host.Engine.Error);
				_host.Engine.Reports.Add(report);
				_host.Engine.Reports.SaveReport(report);
			}

			var dashboard = (Dashboard)_host.Engine.Reports.New(ReportTypes.Dashboard);
			dashboard.Name = "Sales";
			dashboard.DashboardReports.Add(new DashboardReport(orders));
			dashboard.DashboardReports.Add(new DashboardReport(chart) { Column = 2 });
			_host.Engine.Reports.Add(dashboard);
			XDocument layout = dashboard.GetLayout();
			// a grid of the quick report and a bar chart of the chart report, each bound to its report's data by the result set's columns
			var items = layout.Root.Element("Items").Elements().ToList();
			Assert.Equal(new[] { "Grid", "Chart" }, items.Select(i => i.Name.LocalName));
			Assert.Equal(new[] { "Orders", "Amount by customer" }, items.Select(i => (string)i.Attribute("Name")));
			Assert.Equal(new[] { "Name", "Amount" }, items[0].Descendants("Dimension").Select(d => (string)d.Attribute("DataMember")));
			Assert.All(items.SelectMany(i => i.Descendants()).Select(d => (string)d.Attribute("DataMember")).Where(m => m != null),
				m => Assert.True(orders.ResultSet.Columns.Contains(m) && chart.ResultSet.Columns.Contains(m), m));
			Assert.Equal(2, layout.Root.Element("LayoutTree").Descendants("LayoutItem").Count());
			dashboard.SetLayout(layout);

			dashboard = _host.SaveAndReload(dashboard);
			Assert.Equal(2, dashboard.Columns);
			Assert.Equal(layout.ToString(), dashboard.GetLayout().ToString());
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
