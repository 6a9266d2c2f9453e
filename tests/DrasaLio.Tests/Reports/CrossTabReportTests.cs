using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A cross-tab made, saved, reloaded, run and exported through the report engine over the SQLite data source, on the
	/// standard template the program ships.
	/// </summary>
	public class CrossTabReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task CrossTabExportsItsCellsAndTotals()
		{
			var standard = new Template();
			standard.Load(new StoredTemplate { Name = "Standard.sqt", TemplateData = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Templates", "Standard.sqt")) });
			_host.Engine.Templates.Add(standard);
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
			Assert.Equal(standard.ID, report.Template.ID);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export(report, FileTypes.XLSX));
			Assert.Equal(new[] { "Name|Q1|Q2|Grand total", "Alfreds|50|300|350", "Bottom-Dollar|700|700", "Chop-suey|120|90|210", "Grand total|870|390|1260" }, rows);
			// the template's narrow cells leave too small a gap between the numbers of a row for the PDF reader to split them into words
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export(report, FileTypes.PDF)).Select(x => x.Replace(" ", ""));
			Assert.Contains("Alfreds50300350", lines);
			Assert.Contains("Chop-suey12090210", lines);
			Assert.Contains("Grandtotal8703901260", lines);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
