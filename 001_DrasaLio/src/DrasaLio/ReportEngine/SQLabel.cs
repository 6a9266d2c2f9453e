/*
 * Subclasses the DevExpress report label control without adding any behavior.
 */
namespace DrasaLio.ReportEngine
{
    public class SQLabel : DevExpress.XtraReports.UI.XRLabel
    {
        public SQLabel()
        {
        }
    }
}
