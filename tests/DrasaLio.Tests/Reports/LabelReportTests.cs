using System;
using System.Globalization;
using System.Threading.Tasks;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A label report made, saved, reloaded, run and exported through the report engine over the SQLite data source.
	/// </summary>
	public class LabelReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task AddressLabelsExportOneLabelPerCustomer()
		{
			var report = (LabelReport)_host.Engine.Reports.New(ReportTypes.Label);
			report.Name = "Customer labels";
			report.LabelStyle = LabelStyles.GetStyle("5160 Address");
			report.AddField(_host["Customers.Name"]);
			report.AddField(_host["Customers.Country"]);
			_host.Engine.Reports.Add(report);

			report = _host.SaveAndReload(report);
			Assert.Equal("5160 Address", report.LabelStyle.Name);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export(report, FileTypes.XLSX));
			Assert.Equal(new[] { "Alfreds|Germany", "Bottom-Dollar|Canada", "Chop-suey|China" }, rows);
			// a 5160 sheet holds three labels across: the three customers fill its first row
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export(report, FileTypes.PDF));
			Assert.Equal(new[] { "Alfreds Bottom-Dollar Chop-suey", "Germany Canada China" }, lines);
		}

		[Fact]
		public void LabelSizesSavedUnderOneCultureLoadUnderAnother()
		{
			var report = (LabelReport)_host.Engine.Reports.New(ReportTypes.Label);
			report.Name = "Customer labels";
			report.LabelStyle = LabelStyles.GetStyle("5160 Address");
			report.AddField(_host["Customers.Name"]);
			var culture = CultureInfo.CurrentCulture;
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				var xml = report.SaveToXML();
				CultureInfo.CurrentCulture = new CultureInfo("en-US");
				var loaded = (LabelReport)_host.Engine.Reports.LoadReport(new StoredReport { Name = report.Name, ReportXml = xml.OuterXml });
				Assert.Equal((report.LabelWidth, report.LabelHeight), (loaded.LabelWidth, loaded.LabelHeight));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
