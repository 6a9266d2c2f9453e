using DevExpress.XtraReports.UI;

namespace DrasaLio.ReportEngine
{
    public class SQRichText : XRRichText
    {
        #region Constructors and Destructors

        public SQRichText() {

        }

        #endregion
    }
}
