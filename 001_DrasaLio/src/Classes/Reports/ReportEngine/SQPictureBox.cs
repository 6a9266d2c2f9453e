using DevExpress.XtraReports.UI;

namespace DrasaLio.ReportEngine {
    public class SQPictureBox : XRPictureBox {


        #region Constructors and Destructors

        public SQPictureBox() {
        }

        #endregion

    }

}
