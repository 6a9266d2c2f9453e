using DevExpress.XtraPrinting;

namespace DrasaLio.ReportEngine
{
    internal class SubreportLayout : ReportLayout
    {
        public SubreportLayout() : base() { 
        }

    }
}
