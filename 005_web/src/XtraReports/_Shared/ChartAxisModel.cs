using System;
using System.Drawing;
using DevExpress.XtraCharts;

namespace DrasaLio.Web
{
    public class ChartAxisModel: WrapperBase<AxisBase>
    {
        #region "Constructors & Destructors"

        public ChartAxisModel(AxisBase axis) : base(axis)
		{
            this.MinorCount = axis.MinorCount;
            this.Interlaced = axis.Interlaced;
            this.InterlacedColor = Library.ColorFunctions.ToHtmlHexadecimal(axis.InterlacedColor);
            
            //axis specific settings
            if(axis is AxisX)
            {
                AxisX xaxis = axis as AxisX;
                this.AxisColor = Library.ColorFunctions.ToHtmlHexadecimal(xaxis.Color);
                this.TickmarksMajorVisible = xaxis.Tickmarks.Visible;
                this.TickmarksMajorLength = xaxis.Tickmarks.Length;
                this.TickmarksMinorVisible = xaxis.Tickmarks.MinorVisible;
                this.TickmarksMinorLength = xaxis.Tickmarks.MinorLength;
                this.TitleText = xaxis.Title.Text;
                this.TitleTextColor = Library.ColorFunctions.ToHtmlHexadecimal(xaxis.Title.TextColor);
                this.TitleVisible = xaxis.Title.Visibility == DevExpress.Utils.DefaultBoolean.True;
                this.TitleFontFamily = xaxis.Title.DXFont.Name;
                this.TitleFontSize = xaxis.Title.DXFont.SizeInPoints;
                this.TitleFontStyle = (ReportEngine.ReportFontStyles)(Enum.Parse(typeof(ReportEngine.ReportFontStyles), xaxis.Title.DXFont.Style.ToString()));
                this.TitleAlignment = xaxis.Title.Alignment;
            }
            if(axis is AxisY)
            {
                AxisY yaxis = axis as AxisY;
                this.AxisColor = Library.ColorFunctions.ToHtmlHexadecimal(yaxis.Color);
                this.TickmarksMajorVisible = yaxis.Tickmarks.Visible;
                this.TickmarksMajorLength = yaxis.Tickmarks.Length;
                this.TickmarksMinorVisible = yaxis.Tickmarks.MinorVisible;
                this.TickmarksMinorLength = yaxis.Tickmarks.MinorLength;
                this.TitleText = yaxis.Title.Text;
                this.TitleTextColor = Library.ColorFunctions.ToHtmlHexadecimal(yaxis.Title.TextColor);
                this.TitleVisible = yaxis.Title.Visibility == DevExpress.Utils.DefaultBoolean.True;
                this.TitleFontFamily = yaxis.Title.DXFont.Name;
                this.TitleFontSize = yaxis.Title.DXFont.SizeInPoints;
                this.TitleFontStyle = (ReportEngine.ReportFontStyles)(Enum.Parse(typeof(ReportEngine.ReportFontStyles), yaxis.Title.DXFont.Style.ToString()));
                this.TitleAlignment = yaxis.Title.Alignment;
                if (!axis.WholeRange.Auto)
                {
                    this.AutomaticRange = false;
                    this.MinRangeValue = Convert.ToDouble(axis.WholeRange.MinValue);
                    this.MaxRangeValue = Convert.ToDouble(axis.WholeRange.MaxValue);
                    this.SideMargin = axis.WholeRange.SideMarginsValue;
                }
                else
                {
                    this.AutomaticRange = true;
                }
            }
            if(axis is SecondaryAxisY)
            {
                SecondaryAxisY yaxis = axis as SecondaryAxisY;
                this.AxisColor = Library.ColorFunctions.ToHtmlHexadecimal(yaxis.Color);
                this.TickmarksMajorVisible = yaxis.Tickmarks.Visible;
                this.TickmarksMajorLength = yaxis.Tickmarks.Length;
                this.TickmarksMinorVisible = yaxis.Tickmarks.MinorVisible;
                this.TickmarksMinorLength = yaxis.Tickmarks.MinorLength;
                this.TitleText = yaxis.Title.Text;
                this.TitleTextColor = Library.ColorFunctions.ToHtmlHexadecimal(yaxis.Title.TextColor);
                this.TitleVisible = yaxis.Title.Visibility == DevExpress.Utils.DefaultBoolean.True;
                this.TitleFontFamily = yaxis.Title.DXFont.Name;
                this.TitleFontSize = yaxis.Title.DXFont.SizeInPoints;
                this.TitleFontStyle = (ReportEngine.ReportFontStyles)(Enum.Parse(typeof(ReportEngine.ReportFontStyles), yaxis.Title.DXFont.Style.ToString()));
                this.TitleAlignment = yaxis.Title.Alignment;
            }
            
            this.LabelVisible = axis.Label.Visible;
            this.LabelAngle = axis.Label.Angle;
            this.LabelFontFamily = axis.Label.DXFont.Name;
            this.LabelFontSize = axis.Label.DXFont.SizeInPoints;
            this.LabelFontStyle = (ReportEngine.ReportFontStyles)(Enum.Parse(typeof(ReportEngine.ReportFontStyles), axis.Label.DXFont.Style.ToString()));
            this.LabelTextColor = Library.ColorFunctions.ToHtmlHexadecimal(axis.Label.TextColor);
            this.LabelStaggered = axis.Label.Staggered;
            
            this.GridlinesMajorVisible = axis.GridLines.Visible;
            this.GridlinesMajorColor = Library.ColorFunctions.ToHtmlHexadecimal(axis.GridLines.Color);
            this.GridlinesMajorDashStyle = axis.GridLines.LineStyle.DashStyle;
            
            this.GridlinesMinorVisible = axis.GridLines.MinorVisible;
            this.GridlinesMinorColor = Library.ColorFunctions.ToHtmlHexadecimal(axis.GridLines.MinorColor);
            this.GridlinesMinorDashStyle = axis.GridLines.MinorLineStyle.DashStyle;
		}

        public ChartAxisModel()
        {
        }
		
		
		#endregion
		
		#region "Methods"
		
        public override void SetModelProperties(AxisBase axis)
        {
            axis.MinorCount = this.MinorCount;
            axis.Interlaced = this.Interlaced;
            axis.InterlacedColor = Library.ColorFunctions.FromHtmlHexadecimal(InterlacedColor);
            
            if(axis is AxisX)
            {
                AxisX xaxis = axis as AxisX;
                xaxis.Color = Library.ColorFunctions.FromHtmlHexadecimal(AxisColor);
                xaxis.Tickmarks.Visible = this.TickmarksMajorVisible;
                xaxis.Tickmarks.Length = this.TickmarksMajorLength;
                xaxis.Tickmarks.MinorVisible = this.TickmarksMinorVisible;
                xaxis.Tickmarks.MinorLength = this.TickmarksMinorLength;
                xaxis.Title.Text = this.TitleText;
                xaxis.Title.TextColor = Library.ColorFunctions.FromHtmlHexadecimal(this.TitleTextColor);
                xaxis.Title.Visibility = (this.TitleVisible ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False);
                xaxis.Title.DXFont =  new DevExpress.Drawing.DXFont(TitleFontFamily, TitleFontSize, (DevExpress.Drawing.DXFontStyle)(Enum.Parse(typeof(DevExpress.Drawing.DXFontStyle), TitleFontStyle.ToString())));
                xaxis.Title.Alignment = this.TitleAlignment;
            }
            if(axis is AxisY)
            {
                AxisY yaxis = axis as AxisY;
                yaxis.Color = Library.ColorFunctions.FromHtmlHexadecimal(AxisColor);
                yaxis.Tickmarks.Visible = this.TickmarksMajorVisible;
                yaxis.Tickmarks.Length = this.TickmarksMajorLength;
                yaxis.Tickmarks.MinorVisible = this.TickmarksMinorVisible;
                yaxis.Tickmarks.MinorLength = this.TickmarksMinorLength;
                yaxis.Title.Text = this.TitleText;
                yaxis.Title.TextColor = Library.ColorFunctions.FromHtmlHexadecimal(this.TitleTextColor);
                yaxis.Title.Visibility = (this.TitleVisible ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False);
                yaxis.Title.DXFont =  new DevExpress.Drawing.DXFont(TitleFontFamily, TitleFontSize, (DevExpress.Drawing.DXFontStyle)(Enum.Parse(typeof(DevExpress.Drawing.DXFontStyle), TitleFontStyle.ToString())));
                yaxis.Title.Alignment = this.TitleAlignment;
                if (!this.AutomaticRange)
                {
                    axis.WholeRange.Auto = false;
                    axis.WholeRange.SetMinMaxValues(this.MinRangeValue, this.MaxRangeValue);
                    axis.WholeRange.SideMarginsValue = this.SideMargin;
                }
                else
                {
                    axis.WholeRange.Auto = true;
                }
            }
            if(axis is SecondaryAxisY)
            {
                SecondaryAxisY yaxis = axis as SecondaryAxisY;
                yaxis.Color = Library.ColorFunctions.FromHtmlHexadecimal(AxisColor);
                yaxis.Tickmarks.Visible = this.TickmarksMajorVisible;
                yaxis.Tickmarks.Length = this.TickmarksMajorLength;
                yaxis.Tickmarks.MinorVisible = this.TickmarksMinorVisible;
                yaxis.Tickmarks.MinorLength = this.TickmarksMinorLength;
                yaxis.Title.Text = this.TitleText;
                yaxis.Title.TextColor = Library.ColorFunctions.FromHtmlHexadecimal(this.TitleTextColor);
                yaxis.Title.Visibility = (this.TitleVisible ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False);
                yaxis.Title.DXFont =  new DevExpress.Drawing.DXFont(TitleFontFamily, TitleFontSize, (DevExpress.Drawing.DXFontStyle)(Enum.Parse(typeof(DevExpress.Drawing.DXFontStyle), TitleFontStyle.ToString())));
                yaxis.Title.Alignment = this.TitleAlignment;
            }
            
            axis.Label.Visible = this.LabelVisible;
            axis.Label.Angle = this.LabelAngle;
            axis.Label.DXFont = new DevExpress.Drawing.DXFont(LabelFontFamily, LabelFontSize, (DevExpress.Drawing.DXFontStyle)(Enum.Parse(typeof(DevExpress.Drawing.DXFontStyle), LabelFontStyle.ToString())));
            axis.Label.TextColor = DrasaLio.Library.ColorFunctions.FromHtmlHexadecimal(this.LabelTextColor);
            axis.Label.Staggered = this.LabelStaggered;
            
            axis.GridLines.Visible = this.GridlinesMajorVisible;
            axis.GridLines.Color = Library.ColorFunctions.FromHtmlHexadecimal(this.GridlinesMajorColor);
            axis.GridLines.LineStyle.DashStyle = this.GridlinesMajorDashStyle;
            
            axis.GridLines.MinorVisible = this.GridlinesMinorVisible;
            axis.GridLines.MinorColor = Library.ColorFunctions.FromHtmlHexadecimal(this.GridlinesMinorColor);
            axis.GridLines.MinorLineStyle.DashStyle = this.GridlinesMinorDashStyle;

            base.SetModelProperties(axis);
        }
		
		#endregion

		#region "Properties"

        public int MinorCount { get; set; }
        public bool Interlaced { get; set; }
        public string InterlacedColor { get; set; }
        public string AxisColor { get; set; }
        
        public bool LabelVisible { get; set; }
        public int LabelAngle { get; set; }
        public string LabelFontFamily { get; set; }
        public float LabelFontSize { get; set; }
        public ReportEngine.ReportFontStyles LabelFontStyle { get; set; }
        public string LabelTextColor { get; set; }
        public bool LabelStaggered { get; set; }
        
        public bool GridlinesMajorVisible { get; set; }
        public string GridlinesMajorColor { get; set; }
        public DevExpress.XtraCharts.DashStyle GridlinesMajorDashStyle { get; set; }
        
        public bool GridlinesMinorVisible { get; set; }
        public string GridlinesMinorColor { get; set; }
        public DevExpress.XtraCharts.DashStyle GridlinesMinorDashStyle { get; set; }
        
        public bool TickmarksMajorVisible { get; set; }
        public int TickmarksMajorLength { get; set; }
        public bool TickmarksMinorVisible { get; set; }
        public int TickmarksMinorLength { get; set; }
        
        public string TitleText { get; set; }
        public string TitleTextColor { get; set; }
        public bool TitleVisible { get; set; }
        public string TitleFontFamily { get; set; }
        public float TitleFontSize { get; set; }
        public DrasaLio.ReportEngine.ReportFontStyles TitleFontStyle { get; set; }
        public StringAlignment TitleAlignment { get; set; }

        public bool AutomaticRange { get; set; }
        public double MaxRangeValue { get; set; }
        public double MinRangeValue { get; set; }
        public double SideMargin { get; set; }

        #endregion
    }
}
