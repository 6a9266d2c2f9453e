using System;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.Filtering;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A quick report made, saved, reloaded, run and exported through the report engine over the SQLite data source.
	/// </summary>
	public class QuickReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task GroupedSortedFilteredReportExportsItsRowsAndTotals()
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Orders by customer";
			var name = (QuickReportField)report.AddField(_host["Customers.Name"]);
			name.Group = 1;
			var amount = (QuickReportField)report.AddField(_host["Orders.Amount"]);
			amount.SummaryType = SummaryTypes.Sum;
			amount.SortOrder = 1;
			amount.SortDirection = SortDirection.Descending;
			var over60 = new FilterCondition(_host["Orders.Amount"], new OperatorGreater());
			over60.Values.Add(60);
			report.FilterConditions.Add(over60);
			_host.Engine.Reports.Add(report);

			report = _host.SaveAndReload(report);
			Assert.Equal(1, report.Fields[0].Group);
			Assert.Single(report.FilterConditions);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(4, report.ResultSet.Rows.Count);
			// the spreadsheet holds the data rows, the PDF the groups with their totals and the grand total
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export(report, FileTypes.XLSX));
			Assert.Equal(new[] { "Alfreds|300", "Bottom-Dollar|700", "Chop-suey|120", "Chop-suey|90" }, rows);
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export(report, FileTypes.PDF));
			Assert.Equal(new[] { "Name:Alfreds", "300", "300", "Name:Bottom-Dollar", "700", "700", "Name:Chop-suey", "120", "90", "210", "1210" }, lines);
		}

		[Fact]
		public async Task ReportWithNoRowsFailsUnlessEmptyResultsAreAllowed()
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Huge orders";
			report.AddField(_host["Orders.Amount"]);
			var huge = new FilterCondition(_host["Orders.Amount"], new OperatorGreater());
			huge.Values.Add(10000);
			report.FilterConditions.Add(huge);

			Assert.False(await _host.Engine.RunReportAsync(report));
			Assert.Equal(nameof(ReportResult.NoRecords), _host.Engine.Error);

			report.AllowEmptyResultSet = true;
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Empty(report.ResultSet.Rows);
			Assert.DoesNotContain(ReportTestHost.ReadPdf(ReportTestHost.Export(report, FileTypes.PDF)), line => line.Any(char.IsDigit));
		}

		[Fact]
		public async Task AnExclusionOnTheReportsOwnTableLeavesTheRows()
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Customers";
			report.AddField(_host["Customers.Name"]);
			// the exclusion table (the first field's) is the exclusion's own table: no keys link the two, so nothing is excluded
			var canada = new FilterCondition(_host["Customers.Country"], new OperatorEquals());
			canada.Values.Add("Canada");
			report.ExcludeConditions.Add(canada);

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(3, report.ResultSet.Rows.Count);
		}

		[Fact]
		public void AUserFindsOnlyTheReportsOpenToThem()
		{
			var open = _host.SaveOrdersOfACustomer();
			var closed = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			closed.Name = "For administrators";
			closed.AddField(_host["Orders.Amount"]);
			closed.AddPermission(new Permission(_host.Security.AdministratorRole, AccessRights.Read));
			_host.Engine.Reports.Add(closed);
			_host.Engine.Reports.SaveReport(closed);
			User viewer = _host.Security.Users.New("VIEWER");
			viewer.SetPlainTextPassword("viewer");
			_host.Security.Users.SaveItem(viewer);
			Assert.Equal(LoginResult.Success, _host.Security.Login("VIEWER", "viewer"));

			Assert.Equal(new[] { open.Name }, _host.Engine.Reports.Where(r => r.Name.Length > 0).Select(r => r.Name));
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
