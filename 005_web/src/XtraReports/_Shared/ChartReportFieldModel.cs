using System;

namespace DrasaLio.Web
{
    public class ChartReportFieldModel : WrapperBase<ReportEngine.ChartField>
    {
        #region "Constructors"

        public ChartReportFieldModel(ReportEngine.ChartField underlyingmodel, DrasaLio.ReportEngine.IReportEngine reportengine, DrasaLio.Security.ISecurity security, DrasaLio.ReportEngine.FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportFieldCommon = new ReportFieldCommonModel(underlyingmodel, reportengine , security, fieldFormats);
        }

        public ChartReportFieldModel()
        {
            this.ReportFieldCommon = new ReportFieldCommonModel();
        }

        #endregion

        #region "Methods"

        public override void SetModelProperties(ReportEngine.ChartField underlyingmodel)
        {
            throw new NotSupportedException("Use SetModelProperties that takes data dictionary argument");
        }

		public void SetModelProperties(ReportEngine.ChartField underlyingmodel, DrasaLio.DataDictionary.IDataDictionary datadictionary)
        {
            this.ReportFieldCommon.SetModelProperties(underlyingmodel, datadictionary);
            base.SetModelProperties(underlyingmodel);
        }

        #endregion

        #region "Properties"

		public ReportFieldCommonModel ReportFieldCommon { get; set; }
        public Guid ID { get; set; }
        public DrasaLio.ReportEngine.AxisLocation Axis { get; set; }

        #endregion
    }
}
