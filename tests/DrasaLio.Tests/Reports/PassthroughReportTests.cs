using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// An SQL pass-through report made from a statement with a parameter, as the pass-through page asks the report engine for it.
	/// </summary>
	public class PassthroughReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		[Fact]
		public async Task PassthroughReportRunsItsStatementWithItsParameter()
		{
			var connections = _host.Services.GetRequiredService<IConnectionManager>();
			var minimum = new Parameter { Name = "minimum", Type = typeof(int), Value = 100 };
			IReport report = await _host.Engine.CreateSQLPassThroughReportAsync(
				"SELECT Customers.Name, SUM(Orders.Amount) AS Total FROM Customers JOIN Orders ON Orders.CustomerID = Customers.CustomerID WHERE Orders.Amount > @0 GROUP BY Customers.Name ORDER BY Total DESC",
				ReportTypes.QuickReport, _host.Dictionary.Databases.OrderBy(x => x.Order).First(), connections.DataSources.CurrentDatasource, new List<Parameter> { minimum });
			Assert.NotNull(report);
			Assert.True(report.Passthrough);
			Assert.Equal(new[] { "Name", "Total" }, report.GetFields().Select(f => f.Field.Caption));

			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			var rows = ReportTestHost.ReadXlsx(ReportTestHost.Export((IExportable)report, FileTypes.XLSX));
			Assert.Equal(new[] { "Bottom-Dollar|700", "Alfreds|300", "Chop-suey|120" }, rows);
			var lines = ReportTestHost.ReadPdf(ReportTestHost.Export((IExportable)report, FileTypes.PDF));
			Assert.Equal(new[] { "Bottom-Dollar 700", "Alfreds 300", "Chop-suey 120" }, lines);

			// the parameter is asked for as a filter of the report: a new value runs the statement with it
			var filter = Assert.Single(report.FilterConditions);
			filter.Values.Clear();
			filter.Values.Add(500);
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal("Bottom-Dollar", Assert.Single(report.ResultSet.Rows.Cast<System.Data.DataRow>())["Name"]);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
