using DevExpress.XtraReports.UI;
using DrasaLio.ReportEngine;
using System;
using System.Linq;

namespace DrasaLio.Web
{
    public class QuickReportFieldModel : WrapperBase<QuickReportField>
    {
        #region "Constructors"

        public QuickReportFieldModel(QuickReportField underlyingmodel, IReportEngine reportengine, DrasaLio.Security.ISecurity security, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportFieldCommon = new ReportFieldCommonModel(underlyingmodel, reportengine, security, fieldFormats);

            this.ControlType = GetControlType(underlyingmodel.ControlType);
            this.EmailField = underlyingmodel.EmailField?.ID ?? Guid.Empty;
            this.URLField = underlyingmodel.URLField?.ID ?? Guid.Empty;
            this.LinkActionField = underlyingmodel.LinkActionField?.ID ?? Guid.Empty;
            this.HorizontalPosition = underlyingmodel.HorizontalPosition?.ID ?? Guid.Empty;
            this.InGroupHeader = underlyingmodel.InGroupHeader?.ID ?? Guid.Empty;
        }

        public QuickReportFieldModel()
        {
            this.ReportFieldCommon = new ReportFieldCommonModel();
            //as a new field of the core starts
            this.AutoFit = true;
            this.VerticalPosition = -1;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Writes the model into the field; the fields it refers to (e-mail, URL, link action, position, group header) are set by the report model once all fields are in place
        /// </summary>
        public void SetModelProperties(QuickReportField underlyingmodel, DrasaLio.DataDictionary.IDataDictionary datadictionary)
        {
            if (this.ID == Guid.Empty)
            {
                this.ID = underlyingmodel.ID;
            }
            this.ReportFieldCommon.SetModelProperties(underlyingmodel, datadictionary);
            base.SetModelProperties(underlyingmodel);
            underlyingmodel.ControlType = GetControlType(this.ControlType);
        }

        /// <summary>
        /// Points the field at the other fields of the report it refers to
        /// </summary>
        public void SetFieldReferences(QuickReportField underlyingmodel, QuickReportFieldCollection fields)
        {
            underlyingmodel.EmailField = FindField(fields, this.EmailField);
            underlyingmodel.URLField = FindField(fields, this.URLField);
            underlyingmodel.LinkActionField = FindField(fields, this.LinkActionField);
            underlyingmodel.InGroupHeader = FindField(fields, this.InGroupHeader);
            underlyingmodel.HorizontalPosition = FindField(fields, this.HorizontalPosition);
            underlyingmodel.VerticalPosition = this.VerticalPosition;
        }

        private static QuickReportField FindField(QuickReportFieldCollection fields, Guid id)
        {
            return id == Guid.Empty ? null : fields.FirstOrDefault(x => x.ID == id);
        }

        internal static SQControlTypes GetControlType(Type controlType)
        {
            if (controlType == typeof(XRBarCode)) return SQControlTypes.BarCode;
            if (controlType == typeof(XRCheckBox)) return SQControlTypes.CheckBox;
            if (controlType == typeof(XRPictureBox)) return SQControlTypes.PictureBox;
            if (controlType == typeof(XRRichText)) return SQControlTypes.RichText;
            if (controlType == typeof(XRZipCode)) return SQControlTypes.ZipCode;
            return SQControlTypes.Label;
        }

        internal static Type GetControlType(SQControlTypes controlType)
        {
            switch (controlType)
            {
                case SQControlTypes.BarCode:
                    return typeof(XRBarCode);
                case SQControlTypes.CheckBox:
                    return typeof(XRCheckBox);
                case SQControlTypes.PictureBox:
                    return typeof(XRPictureBox);
                case SQControlTypes.RichText:
                    return typeof(XRRichText);
                case SQControlTypes.ZipCode:
                    return typeof(XRZipCode);
                default:
                    return typeof(XRLabel);
            }
        }

        #endregion

        #region "Properties"

        public ReportFieldCommonModel ReportFieldCommon { get; set; }
        public Guid ID { get; set; }
        public bool AutoFit { get; set; }
        public bool Bookmark { get; set; }
        public SQControlTypes ControlType { get; set; }
        public DateFormats DateFormat { get; set; }
        public SortDirection GroupDirection { get; set; }
        public GroupStartTypes GroupStart { get; set; }
        public TextAlignment HorizontalAlignment { get; set; }
        public bool IncludeCountInGroupFooter { get; set; }
        public bool ShowPercentOfTotal { get; set; }
        public bool StackFieldsInGroupHeader { get; set; }
        public bool SuppressRepeatingValues { get; set; }
        public Guid LinkActionPlugin { get; set; }
        public int VerticalPosition { get; set; }
        public float Width { get; set; }
        public bool WordWrap { get; set; }

        /// <summary>
        /// The ID of the report field that holds the e-mail address to link to
        /// </summary>
        public Guid EmailField { get; set; }

        /// <summary>
        /// The ID of the report field that holds the URL to link to
        /// </summary>
        public Guid URLField { get; set; }

        /// <summary>
        /// The ID of the report field whose value is passed to the link action
        /// </summary>
        public Guid LinkActionField { get; set; }

        /// <summary>
        /// The ID of the report field this one is placed beside
        /// </summary>
        public Guid HorizontalPosition { get; set; }

        /// <summary>
        /// The ID of the group field in whose header this one is shown
        /// </summary>
        public Guid InGroupHeader { get; set; }

        #endregion
    }
}
