using DrasaLio.ReportEngine;
using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// A report shown on a dashboard, with its place, size and refresh interval
    /// </summary>
    [Serializable()]
    public class DashboardReportModel
    {
        public DashboardReportModel()
        {
        }

        public DashboardReportModel(IDashboardReport underlyingmodel)
        {
            this.Report = underlyingmodel.Report;
            this.ReportName = underlyingmodel.ReportName;
            this.Row = underlyingmodel.Row;
            this.Column = underlyingmodel.Column;
            this.Height = underlyingmodel.Height;
            this.Width = underlyingmodel.Width;
            this.RefreshInterval = underlyingmodel.RefreshInterval;
        }

        public IDashboardReport ToDashboardReport()
        {
            return new DashboardReport
            {
                Report = this.Report,
                ReportName = this.ReportName ?? string.Empty,
                Row = this.Row,
                Column = this.Column,
                Height = this.Height,
                Width = this.Width,
                RefreshInterval = this.RefreshInterval
            };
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
