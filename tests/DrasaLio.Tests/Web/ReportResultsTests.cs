using System.Data.SQLite;
using DrasaLio.ReportEngine;
using DrasaLio.Tests.Reports;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The results of reports run by the report engine over a SQLite data source, as a user reads them in the exports
	/// </summary>
	public class ReportResultsTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		public void Dispose()
		{
			_host.Dispose();
		}

		[Fact]
		public async Task SumsOfWholeAndFractionalValuesKeepTheirFractions()
		{
			// an INTEGER column keeps a whole amount as an integer and the others as reals; the first country's sum is whole
			string data = _host.Dictionary.Databases.Single().ConnectionString.Split("Data Source=")[1];
			using (var connection = new SQLiteConnection("Data Source=" + data))
			{
				connection.Open();
				using var command = connection.CreateCommand();
				command.CommandText = "UPDATE Orders SET Amount = CASE OrderID WHEN 12 THEN 8 WHEN 13 THEN 3.5 WHEN 14 THEN 1 WHEN 10 THEN 0 ELSE 5.5 END";
				command.ExecuteNonQuery();
			}
			// described as a number with decimals
			_host["Orders.Amount"].DataType = typeof(decimal);
			_host["Orders.Amount"].Format = "{0:#,##0.00}";
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Amount by country";
			report.Summary = true;
			((QuickReportField)report.AddField(_host["Customers.Country"])).Group = 1;
			report.AddField(_host["Orders.Amount"]).SummaryType = SummaryTypes.Sum;

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export(report, FileTypes.PDF));
			Assert.Equal(new[] { "Canada 8.00", "China 4.50", "Germany 5.50", "18.00" }, lines);
		}
	}
}
