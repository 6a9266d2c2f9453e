using System;
using DrasaLio.Library;

namespace DrasaLio.ReportEngine
{
	public class DashboardReport : IDashboardReport
	{
		public DashboardReport()
		{
			ReportName = string.Empty;
			Row = 1;
			Column = 1;
			RefreshInterval = 30;
		}

		public DashboardReport(IReport report)
		{
			this.ReportName = report.Name;
			this.Report = report.ID;
			this.Row = 1;
			this.Column = 1;
			this.RefreshInterval = 30;
		}

		public Guid Report { get; set; }
		public string ReportName { get; set; }
		public int Row { get; set; }
		public int Column { get; set; }
		public int Height { get; set; }
		public int Width { get; set; }

		public int RefreshInterval { get; set; }
	}
}
