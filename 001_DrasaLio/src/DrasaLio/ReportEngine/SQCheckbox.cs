/*
 * Subclasses the DevExpress report checkbox control without changing any of its behavior.
 */
namespace DrasaLio.ReportEngine
{
    public class SQCheckbox : DevExpress.XtraReports.UI.XRCheckBox
    {
        public SQCheckbox()
        {
        }
    }
}
