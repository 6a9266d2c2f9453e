/*
 * Subclasses the DevExpress report barcode control, adding no behavior of its own.
 */
namespace DrasaLio.ReportEngine
{
    public class SQBarCode : DevExpress.XtraReports.UI.XRBarCode
    {
        public SQBarCode()
        {
        }
    }
}
