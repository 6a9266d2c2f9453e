using System;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A quick report's custom join, custom SQL statement and join statement, as the report editor sets them, saved, reloaded and run.
	/// </summary>
	public class ReportCustomSqlTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task CustomJoinAndSqlStatementAreSavedReloadedAndRun()
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Large orders";
			report.AddField(_host["Customers.Name"]);
			report.AddField(_host["Orders.Amount"]);
			report.CustomJoins.Add(new CustomJoin(_host.Dictionary.Joins.Single()) { JoinType = JoinTypes.FavorParent });
			// the statement the editor offers, as the user edits it
			IDataEngine data = _host.Services.GetRequiredService<IDataEngineManager>().GetDataEngine();
			ITableSQLStatement native = data.GetNativeSQLStatementsForReport(report).Single();
			Assert.Contains("LEFT OUTER JOIN", native.SQLStatement);
			report.SQLStatements.Add(new TableSQLStatement(_host.Dictionary.Tables) { Table = native.Table, SQLStatement = native.SQLStatement + " WHERE Orders.Amount > 100" });
			report.JoinStatement = "SELECT * FROM Customers";
			_host.Engine.Reports.Add(report);

			report = _host.SaveAndReload(report);
			Assert.Equal("SELECT * FROM Customers", report.JoinStatement);
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(new[] { "Alfreds|300", "Bottom-Dollar|700", "Chop-suey|120" }, ReportTestHost.ReadXlsx(ReportTestHost.Export(report, FileTypes.XLSX)));

			// the copy kept for the web session still makes its statement with the custom join
			var copy = (QuickReport)report.Clone();
			copy.SQLStatements.Clear();
			Assert.Contains("LEFT OUTER JOIN", data.GetNativeSQLStatementsForReport(copy).Single().SQLStatement);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
