using System;
using System.IO;
using System.Linq;
using System.Threading;
using DrasaLio.Filtering;
using DrasaLio.ReportEngine;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// A batch report exports its tasks, each report run with the filter values its task gives, into one file.
	/// </summary>
	public class BatchReportTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();

		private QuickReport SavedReport(string name, params string[] fields)
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = name;
			foreach (string field in fields)
			{
				report.AddField(_host[field]);
			}
			_host.Engine.Reports.Add(report);
			return report;
		}

		[Fact]
		public void BatchExportsEachTaskWithItsFilterValues()
		{
			QuickReport customers = SavedReport("Customers", "Customers.Name", "Customers.Country");
			_host.Engine.Reports.SaveReport(customers);
			QuickReport orders = SavedReport("Large orders", "Orders.OrderID", "Orders.Amount");
			var over = new FilterCondition(_host["Orders.Amount"], new OperatorGreater());
			over.Values.Add(0);
			orders.FilterConditions.Add(over);
			_host.Engine.Reports.SaveReport(orders);

			var batch = (BatchReport)_host.Engine.Reports.New(ReportTypes.BatchReport);
			batch.Name = "Monday batch";
			batch.BatchReportTasks.Add(batch.NewTask(customers));
			IBatchReportTask ordersTask = batch.NewTask(orders);
			var atRuntime = new FilterCondition(_host["Orders.Amount"], new OperatorGreater()) { ID = over.ID };
			atRuntime.Values.Add(250);
			ordersTask.AskAtRuntimeFilterValues.Add(atRuntime);
			batch.BatchReportTasks.Add(ordersTask);
			_host.Engine.Reports.Add(batch);

			batch = _host.SaveAndReload(batch);
			Assert.Equal(new[] { "Customers", "Large orders" }, batch.BatchReportTasks.Select(t => t.Report.Name));

			// as the batch page runs it
			batch.ExportOptions.Type = FileTypes.Pdf;
			using (var stream = new MemoryStream())
			{
				Assert.Equal(ReportResult.Success, batch.Export(stream, CancellationToken.None).Result);
				var lines = ReportTestHost.ReadPdf(stream.ToArray());
				Assert.Equal(new[] { "Alfreds Germany", "Chop-suey China", "11 300", "12 700" }, lines.Where(l => !l.StartsWith("Bottom-Dollar")));
			}
			Assert.Equal(new[] { "Name|Country", "Alfreds|Germany", "Bottom-Dollar|Canada", "Chop-suey|China", "11|300", "12|700" }, ReportTestHost.ReadXlsx(ReportTestHost.Export(batch, FileTypes.XLSX)));
		}

		[Fact]
		public void BatchWithATaskOfAReportNotInTheCollectionSaves()
		{
			var customers = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			var batch = (BatchReport)_host.Engine.Reports.New(ReportTypes.BatchReport);
			batch.Name = "Monday batch";
			batch.BatchReportTasks.Add(batch.NewTask(customers));
			_host.Engine.Reports.Add(batch);

			batch = _host.SaveAndReload(batch);
			Assert.Null(Assert.Single(batch.BatchReportTasks).Report);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}
}
