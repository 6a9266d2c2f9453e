using DevExpress.XtraPivotGrid;

namespace DrasaLio.ReportEngine
{
    public class CrossTabFieldCollection : ReportFieldCollection<CrossTabField>
    {
        internal PivotArea? Area;
    }
}
