using System;
using System.Threading.Tasks;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A cross-tab made, saved, reloaded, run and exported through the report engine over the SQLite data source.
	/// </summary>
	public class CrossTabReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task CrossTabExportsItsCellsAndTotals()
		{
			var report = (CrossTabReport)_host.Engine.Reports.New(ReportTypes.CrossTabReport);
			report.Name = "Amount by customer and quarter";
			report.RowFields.Add((CrossTabField)report.AddField(_host["Customers.Name"]));
			report.ColumnFields.Add((CrossTabField)report.AddField(_host["Orders.Quarter"]));
			var amount = (CrossTabField)report.AddField(_host["Orders.Amount"]);
			amount.SummaryType = SummaryTypes.Sum;
			report.DataFields.Add(amount);
			_host.Engine.Reports.Add(report);

			report = _host.SaveAndReload(report);
			Assert.Single(report.ColumnFields);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export(report, FileTypes.XLSX));
			Assert.Equal(new[] { "Name|Q1|Q2|Grand total", "Alfreds|50|300|350", "Bottom-Dollar|700|700", "Chop-suey|120|90|210", "Grand total|870|390|1260" }, rows);
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export(report, FileTypes.PDF));
			Assert.Contains("Alfreds 50 300 350", lines);
			Assert.Contains("Chop-suey 120 90 210", lines);
			Assert.Contains("Grand total 870 390 1260", lines);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
