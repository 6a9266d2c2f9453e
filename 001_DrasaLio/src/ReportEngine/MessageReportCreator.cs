using DevExpress.Drawing;
using DevExpress.XtraReports.UI;
using System.Drawing;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// Creates a one-page report that shows a message, e.g. the error that stopped a report from running.
    /// </summary>
    public static class MessageReportCreator
    {
        public static ReportLayout CreateMessageReport(string message, MessageReportTypes type)
        {
            var layout = new ReportLayout { Name = type == MessageReportTypes.Error ? "ErrorReport" : "MessageReport" };
            var detail = layout.Bands.GetBandByType(typeof(DetailBand)) as DetailBand;
            if (detail == null)
            {
                detail = new DetailBand();
                layout.Bands.Add(detail);
            }

            var label = new XRLabel
            {
                Name = "Message",
                Text = message,
                Multiline = true,
                WordWrap = true,
                Font = new DXFont("Arial", 12f, type == MessageReportTypes.Error ? DXFontStyle.Bold : DXFontStyle.Regular),
                ForeColor = type == MessageReportTypes.Error ? Color.DarkRed : Color.Black,
                LeftF = 0f,
                TopF = 0f,
                WidthF = layout.PageWidthF - layout.Margins.Left - layout.Margins.Right,
                HeightF = 50f
            };
            detail.Controls.Add(label);
            detail.HeightF = label.HeightF;
            return layout;
        }
    }
}
