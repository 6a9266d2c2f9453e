namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// The layout of a report run on its own (not as a subreport of another report).
    /// </summary>
    public class MainReportLayout : ReportLayout
    {
        public MainReportLayout() : base()
        {
        }
    }
}
