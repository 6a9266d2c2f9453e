using DevExpress.XtraReports.UI;
using System;
using System.Data;
using System.Drawing;
using System.Linq;

namespace DrasaLio.ReportEngine {
    class QuickReportLayoutHelper : LayoutHelper {
        public QuickReportLayoutHelper(Localization.ILocalizer localizer, ConfigurationManager.IApplicationSettings appsettings, ConfigurationManager.IUserSettingsCollection users, Security.ISecurity security, IReportEngine reportEngine) : base(localizer, appsettings, users, security, reportEngine) { }

        protected override void SetReportProperties(ReportLayout reportLayout) {
            CreateBand(reportLayout, BandKind.PageHeader);
        }

        protected override void SetObjectProperties(IReportField repField, XRControl reportObject, ReportLayout reportLayout) {
            QuickReportField qrField = (QuickReportField)repField;
            SetAlignment(qrField, reportObject);
            SetWidth(qrField, reportObject, reportLayout);
            SetWrapping(qrField, reportObject);
            SetSuppressRepeatingValues(qrField, reportObject);
            SetBookmark(qrField, reportObject);
            SetURL(qrField, reportObject);
        }

        private void SetWidth(QuickReportField repField, XRControl reportObject, ReportLayout reportLayout) {
            if (reportObject is XRCheckBox) {
                ((XRCheckBox)reportObject).WidthF = 16;
                ((XRCheckBox)reportObject).HeightF = GetObjectSizeFromString((XRCheckBox)reportObject, "x").Height;
            } else if (reportObject is XRBarCode) {
                XRBarCode bcObject = (XRBarCode)reportObject;
                bcObject.Symbology = repField.BarcodeOptions.Style;
                bcObject.HeightF = repField.BarcodeOptions.Size.Height * 100;
                bcObject.WidthF = repField.BarcodeOptions.Size.Width * 100;
                bcObject.ShowText = repField.BarcodeOptions.ShowText;
            } else if (repField.AutoFit && reportLayout.DataSource != null) {
                DataTable dt = (DataTable)reportLayout.DataSource;
                SizeF size = GetObjectSizeFromContent(reportObject, dt, repField, Evaluator);
                if (size.Height == 0) {
                    reportObject.WidthF = Math.Max(repField.Width, 1) * 100;
                } else {
                    reportObject.WidthF = size.Width;
                    reportObject.HeightF = size.Height < 10 ? reportObject.HeightF : size.Height;
                }
            } else {
                reportObject.WidthF = repField.Width * 100;
            }
        }

        private static void SetURL(QuickReportField repField, XRControl reportObject) {
            if (repField.URLField != null) {
                string expression = "[" + repField.ResultSetFieldName + "]";
                ExpressionBinding eb = new("BeforePrint", "NavigateUrl", expression);
                reportObject.ExpressionBindings.Add(eb);
                reportObject.StyleName = "HyperlinkStyle";
            } else if (repField.EmailField != null) {
                string emailExp = "[" + repField.ResultSetFieldName + "]";
                string expression = "mailto: " + emailExp;
                ExpressionBinding eb = new("BeforePrint", "NavigateUrl", expression);
                reportObject.ExpressionBindings.Add(eb);
                reportObject.StyleName = "HyperlinkStyle";
            } else if (repField.LinkActionField != null) {
                string action = "executeLinkAction";
                string expression = string.Format("'" + action + ";{0};' + [" + repField.LinkActionField.ResultSetFieldName + "]", repField.LinkActionPlugin.ToString());
                ExpressionBinding eb = new("BeforePrint", "NavigateUrl", expression);
                reportObject.ExpressionBindings.Add(eb);
                reportObject.StyleName = "HyperlinkStyle";
            }
        }

        private static void SetSuppressRepeatingValues(QuickReportField repField, XRControl reportObject) {
            if (repField.SuppressRepeatingValues) {
                reportObject.ProcessDuplicatesMode = ProcessDuplicatesMode.SuppressAndShrink;
            }
        }

        private static void SetBookmark(QuickReportField repField, XRControl reportObject) {
            if (repField.Bookmark) {
                SetExpressionBinding(repField.ResultSetFieldName, repField.EffectiveFormat, reportObject, "Bookmark");
            }
        }
    }
}
