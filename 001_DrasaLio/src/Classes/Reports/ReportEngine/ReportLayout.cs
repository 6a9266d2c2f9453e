using DevExpress.XtraReports.UI;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// The layout of a report: the DevExpress report the creators build, which knows the report it was built for.
    /// </summary>
    public class ReportLayout : XtraReport
    {
        public ReportLayout() : base()
        {
        }

        /// <summary>
        /// The report (IReport) this layout was created for.
        /// </summary>
        public object ReportObject { get; set; }
    }
}
