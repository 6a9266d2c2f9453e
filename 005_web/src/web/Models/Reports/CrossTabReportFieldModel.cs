using DrasaLio.ReportEngine;
using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// A field of a cross-tab report for the cross-tab editor
    /// </summary>
    public class CrossTabReportFieldModel : WrapperBase<CrossTabField>
    {
        #region "Constructors"

        public CrossTabReportFieldModel(CrossTabField underlyingmodel, IReportEngine reportengine, DrasaLio.Security.ISecurity security, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportFieldCommon = new ReportFieldCommonModel(underlyingmodel, reportengine, security, fieldFormats);
        }

        public CrossTabReportFieldModel()
        {
            this.ReportFieldCommon = new ReportFieldCommonModel();
            this.AutoFit = true;
            this.HorizontalAlignment = TextAlignment.Center;
            this.SuppressRepeatingValues = true;
        }

        #endregion

        #region "Methods"

        public override void SetModelProperties(CrossTabField underlyingmodel)
        {
            throw new NotSupportedException("Use SetModelProperties that takes data dictionary argument");
        }

        public void SetModelProperties(CrossTabField underlyingmodel, DrasaLio.DataDictionary.IDataDictionary datadictionary)
        {
            this.ReportFieldCommon.SetModelProperties(underlyingmodel, datadictionary);
            base.SetModelProperties(underlyingmodel);
        }

        #endregion

        #region "Properties"

        public ReportFieldCommonModel ReportFieldCommon { get; set; }
        public Guid ID { get; set; }
        public bool AutoFit { get; set; }
        public DateFormatsCrossTab DateFormat { get; set; }
        public TextAlignment HorizontalAlignment { get; set; }
        public bool ShowChangeAmount { get; set; }
        public bool ShowChangePercent { get; set; }
        public PercentOfTotalTypes ShowPercentOfTotal { get; set; }
        public bool StartOnNewPage { get; set; }
        public bool MoveToPageHeader { get; set; }
        public bool SuppressRepeatingValues { get; set; }
        public float Width { get; set; }

        #endregion
    }
}
