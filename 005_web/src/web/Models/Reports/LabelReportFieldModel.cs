using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraReports.UI;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using System;
using System.Drawing;

namespace DrasaLio.Web
{
    /// <summary>
    /// A field of a label report for the label editor: the control that shows it and, for a barcode, its barcode settings
    /// </summary>
    public class LabelReportFieldModel : WrapperBase<LabelField>
    {
        #region "Constructors"

        public LabelReportFieldModel(LabelField underlyingmodel, IReportEngine reportengine, DrasaLio.Security.ISecurity security, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportFieldCommon = new ReportFieldCommonModel(underlyingmodel, reportengine, security, fieldFormats);
            this.ControlType = QuickReportFieldModel.GetControlType(underlyingmodel.ControlType);
            this.BarcodeShowText = underlyingmodel.BarcodeOptions.ShowText;
            this.BarcodeHeight = underlyingmodel.BarcodeOptions.Size.Height;
            this.BarcodeWidth = underlyingmodel.BarcodeOptions.Size.Width;
            this.BarcodeType = (BarCodeTypes)Enum.Parse(typeof(BarCodeTypes), underlyingmodel.BarcodeOptions.Style.GetType().Name);
        }

        public LabelReportFieldModel()
        {
            this.ReportFieldCommon = new ReportFieldCommonModel();
            var barcodeoptions = new BarcodeOptions();
            this.BarcodeShowText = barcodeoptions.ShowText;
            this.BarcodeHeight = barcodeoptions.Size.Height;
            this.BarcodeWidth = barcodeoptions.Size.Width;
            this.BarcodeType = (BarCodeTypes)Enum.Parse(typeof(BarCodeTypes), barcodeoptions.Style.GetType().Name);
        }

        #endregion

        #region "Methods"

        public override void SetModelProperties(LabelField underlyingmodel)
        {
            throw new NotSupportedException("Use SetModelProperties that takes data dictionary argument");
        }

        public void SetModelProperties(LabelField underlyingmodel, DrasaLio.DataDictionary.IDataDictionary datadictionary)
        {
            this.ReportFieldCommon.SetModelProperties(underlyingmodel, datadictionary);
            base.SetModelProperties(underlyingmodel);

            underlyingmodel.ControlType = QuickReportFieldModel.GetControlType(this.ControlType);
            underlyingmodel.BarcodeOptions.ShowText = this.BarcodeShowText;
            underlyingmodel.BarcodeOptions.Size = new SizeF(this.BarcodeWidth, this.BarcodeHeight);
            if (underlyingmodel.BarcodeOptions.Style.GetType().Name != this.BarcodeType.ToString())
            {
                var style = ObjectFunctions.GetType(typeof(BarCodeGeneratorBase).Namespace + "." + this.BarcodeType.ToString());
                if (style == null)
                {
                    throw new NotSupportedException($"The barcode type {this.BarcodeType} is not available.");
                }
                underlyingmodel.BarcodeOptions.Style = (BarCodeGeneratorBase)Activator.CreateInstance(style);
            }
        }

        #endregion

        #region "Properties"

        public ReportFieldCommonModel ReportFieldCommon { get; set; }
        public Guid ID { get; set; }
        public SQControlTypes ControlType { get; set; }
        public TextAlignment HorizontalAlignment { get; set; }
        public float Width { get; set; }
        public bool WordWrap { get; set; }
        public bool BarcodeShowText { get; set; }
        public BarCodeTypes BarcodeType { get; set; }
        public float BarcodeHeight { get; set; }
        public float BarcodeWidth { get; set; }

        #endregion
    }
}
