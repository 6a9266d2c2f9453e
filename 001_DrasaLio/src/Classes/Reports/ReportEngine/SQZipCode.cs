using DevExpress.XtraReports.UI;

namespace DrasaLio.ReportEngine
{
    public class SQZipCode : XRZipCode
    {
        #region Constructors and Destructors

        public SQZipCode() {

        }

        #endregion
    }
}
