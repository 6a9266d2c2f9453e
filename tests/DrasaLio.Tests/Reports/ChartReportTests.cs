using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A chart made, saved, reloaded, run and exported through the report engine over the SQLite data source.
	/// </summary>
	public class ChartReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task BarChartExportsItsPointsAndTheirValues()
		{
			var report = (ChartReport)_host.Engine.Reports.New(ReportTypes.Chart);
			report.Name = "Amount by customer";
			report.ChartTypes.Add(ViewType.Bar);
			report.CategoryField = (ChartField)report.AddField(_host["Customers.Name"]);
			var amount = (ChartField)report.AddField(_host["Orders.Amount"]);
			amount.SummaryType = SummaryTypes.Sum;
			report.DataFields.Add(amount);
			_host.Engine.Reports.Add(report);

			report = _host.SaveAndReload(report);
			Assert.Equal("Customers.Name", report.CategoryField.Field.Name);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			// the spreadsheet holds the chart's points; the PDF's page holds the chart drawn from the same sums
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export(report, FileTypes.XLSX));
			Assert.Equal(new[] { "Name|Amount", "Alfreds|350", "Bottom-Dollar|700", "Chop-suey|210" }, rows);
			byte[] pdf = ReportTestHost.Export(report, FileTypes.PDF);
			using (var document = UglyToad.PdfPig.PdfDocument.Open(pdf))
			{
				Assert.Equal(1, document.NumberOfPages);
			}
			var chart = report.ReportLayout.AllControls<XRChart>().Single();
			Assert.Equal(new[] { "Alfreds 350", "Bottom-Dollar 700", "Chop-suey 210" }, ((DataTable)chart.DataSource).Rows.Cast<DataRow>().Select(r => r[report.CategoryField.ResultSetFieldName] + " " + r[report.DataFields[0].ResultSetFieldName]));
		}

		[Fact]
		public async Task PieChartWithShadowExports()
		{
			var report = (ChartReport)_host.Engine.Reports.New(ReportTypes.Chart);
			report.Name = "Share by customer";
			report.ChartTypes[0] = ViewType.Pie;
			report.Shadow = true;
			report.CategoryField = (ChartField)report.AddField(_host["Customers.Name"]);
			var amount = (ChartField)report.AddField(_host["Orders.Amount"]);
			amount.SummaryType = SummaryTypes.Sum;
			report.DataFields.Add(amount);
			_host.Engine.Reports.Add(report);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			ReportTestHost.Export(report, FileTypes.PDF);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
