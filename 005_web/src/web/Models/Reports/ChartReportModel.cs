/*
 * Converts a chart report into a serializable model of plain strings, numbers and enums, and
 * writes such a model back onto a chart report. The first constructor reads the report's fields,
 * field roles, legend, axes, title, fill, palette and point-label settings into the properties at
 * the bottom of the class. SetModelProperties does the reverse: it rebuilds the report's field
 * collections, reusing existing fields by ID, and copies every other setting back. It relies on
 * ReportCommon being non-null, and only the first constructor assigns it here. Colors travel as
 * HTML hex strings, and chart types and font styles travel as enum names.
 */
using DevExpress.Drawing;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System.Collections.Generic;
using DrasaLio.DataDictionary;
using DevExpress.Data;
using System.Drawing;
using System;
using Microsoft.AspNetCore.Authorization;
using DrasaLio.Library;
using System.Drawing.Drawing2D;
using FillMode = DevExpress.XtraCharts.FillMode;

namespace DrasaLio.Web
{
    /// <summary>
    /// Field roles are kept as lists of field ID strings rather than references, so category,
    /// series and data selections are matched back to Fields by ID when saving.
    /// </summary>
    [Serializable()]
    public class ChartReportModel : ReportModelBase
    {
        /// <summary>
        /// Fields whose Field is null are skipped, and fields that are not reportable are left out
        /// of the role lists.
        /// </summary>
        public ChartReportModel(ChartReport underlyingmodel, IReportEngine reportengine, ISecurity security, IUserSettings config, IPluginRepository plugins, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            // Builds the settings shared by every report type; SetModelProperties later passes
            // them back through ReportCommon.SetModelProperties.
            this.ReportCommon = new ReportCommonModel(underlyingmodel, config, plugins);

            this.ChartTypes = underlyingmodel.ChartTypes.Select(x => x.ToString()).ToList();
            // Pads ChartTypes to ten entries with "None". For example, 3 types makes i start at 7
            // and adds 7 "None" entries. With 10 or more types the loop never runs and nothing is
            // trimmed.
            for (var i = 10 - this.ChartTypes.Count(); i > 0; i--)
            {
                this.ChartTypes.Add("None");
            }

            this.Fields = new List<ChartReportFieldModel>();
            foreach (var field in underlyingmodel.GetFields().Where(x => x.Field != null))
            {
                // Each field is cast with as, so an item that is not a ChartField reaches the
                // field model constructor as null.
                this.Fields.Add(new ChartReportFieldModel(field as ChartField, reportengine, security, fieldFormats));
            }

            // Holds zero or one ID. A category field that is not reportable leaves the list empty,
            // and saving then sets the report's CategoryField to null.
            this.CategoryField = new List<string>();
            if (underlyingmodel.CategoryField != null && underlyingmodel.CategoryField.Field != null && underlyingmodel.CategoryField.Field.Reportable)
            {
                this.CategoryField.Add(underlyingmodel.CategoryField.ID.ToString());
            }

            this.SeriesField = new List<string>();
            if (underlyingmodel.SeriesField != null && underlyingmodel.SeriesField.Field != null && underlyingmodel.SeriesField.Field.Reportable)
            {
                this.SeriesField.Add(underlyingmodel.SeriesField.ID.ToString());
            }

            this.DataFields = new List<string>();
            // Keeps the IDs in the report's DataFields order, and only for reportable fields.
            foreach(var field in underlyingmodel.DataFields.Where(x => x.Field != null && x.Field.Reportable))
            {
                this.DataFields.Add(field.ID.ToString());
            }

            this.LinkedReports = new List<LinkedReportModel>();
            // Linked reports whose target report is null are dropped.
            foreach(LinkedReport linkedreport in underlyingmodel.LinkedReports.Where(x => x.Report != null))
            {
                this.LinkedReports.Add(new LinkedReportModel(linkedreport));
            }

            this.TopType = underlyingmodel.TopOptions.Type;
            this.TopValue = underlyingmodel.TopOptions.Value;

            this.BackColor = underlyingmodel.BackColor.ToHtmlHexadecimal();
            // Black is only the default second fill color; the switch below replaces it for
            // gradient and hatch fills.
            this.FillColor2 = Color.Black.ToHtmlHexadecimal();

            // Only DefaultBoolean.True counts as visible, so Default reads as false and is written
            // back as False on save.
            this.LegendVisible = underlyingmodel.Legend.Visibility == DefaultBoolean.True;
            this.LegendShadowVisible = underlyingmodel.Legend.Shadow.Visible;
            this.LegendFontFamily = underlyingmodel.Legend.DXFont.Name;
            this.LegendFontSize = underlyingmodel.Legend.DXFont.SizeInPoints;
            // The conversion goes by enum name, so every DXFontStyle name that comes up must also
            // exist in ReportFontStyles, or Enum.Parse throws.
            this.LegendFontStyle = (ReportFontStyles)Enum.Parse(typeof(ReportFontStyles), underlyingmodel.Legend.DXFont.Style.ToString());
            this.LegendAlignmentVertical = underlyingmodel.Legend.AlignmentVertical;
            this.LegendAlignmentHorizontal = underlyingmodel.Legend.AlignmentHorizontal;

            if (underlyingmodel.XAxis != null)
            {
                this.XAxis = new ChartAxisModel(underlyingmodel.XAxis);
                this.HasXAxis = true;

                // An empty X-axis title falls back to the category field's heading. The axis model
                // carries that text, so saving writes the heading into the axis title.
                if (string.IsNullOrEmpty(this.XAxis.TitleText) && underlyingmodel.CategoryField != null)
                {
                    this.XAxis.TitleText = underlyingmodel.CategoryField.DisplayHeading;
                }
            }
            else
            {
                this.HasXAxis = false;
            }

            if (underlyingmodel.YAxis != null)
            {
                this.YAxis = new ChartAxisModel(underlyingmodel.YAxis);
                this.HasYAxis = true;

                // This fallback reads the report's unfiltered DataFields, so the heading can come
                // from a data field that is not reportable.
                if (string.IsNullOrEmpty(this.YAxis.TitleText) && underlyingmodel.DataFields.Count > 0)
                {
                    this.YAxis.TitleText = underlyingmodel.DataFields[0].DisplayHeading;
                }
            }
            else
            {
                this.HasYAxis = false;
            }

            if (underlyingmodel.RightYAxis != null)
            {
                this.RightYAxis = new ChartAxisModel(underlyingmodel.RightYAxis);
                this.HasRightYAxis = true;

                if(string.IsNullOrEmpty(this.RightYAxis.TitleText))
                {
                    // An empty right-axis title uses the heading of the first data field placed on
                    // the right axis. If no data field is on the right axis, the title stays
                    // empty.
                    var rightaxisfields = underlyingmodel.DataFields.Where(x => x.Axis == AxisLocation.Right);
                    if (rightaxisfields.Any())
                    {
                        this.RightYAxis.TitleText = rightaxisfields.First().DisplayHeading;
                    }
                }
            }
            else
            {
                this.HasRightYAxis = false;
            }

            this.TitleAlignment = underlyingmodel.ChartTitle.Alignment;
            this.TitleDock = underlyingmodel.ChartTitle.Dock;
            this.TitleFontFamily = underlyingmodel.ChartTitle.DXFont.Name;
            this.TitleFontSize = underlyingmodel.ChartTitle.DXFont.SizeInPoints;
            this.TitleFontStyle = (ReportFontStyles)Enum.Parse(typeof(ReportFontStyles), underlyingmodel.ChartTitle.DXFont.Style.ToString());
            this.TitleIndent = underlyingmodel.ChartTitle.Indent;
            this.TitleTextColor = underlyingmodel.ChartTitle.TextColor.ToHtmlHexadecimal();
            this.TitleWordWrap = underlyingmodel.ChartTitle.WordWrap;
            this.TitleMaxLineCount = underlyingmodel.ChartTitle.MaxLineCount;

            this.FillMode = underlyingmodel.FillStyle.FillMode;
            // Only gradient and hatch fills have a second color to read. In other modes, or when
            // Options is not the expected type, FillGradientMode stays null and FillHatchStyle
            // keeps its default.
            switch (underlyingmodel.FillStyle.FillMode)
            {
                case FillMode.Gradient:
                    if (underlyingmodel.FillStyle.Options is RectangleGradientFillOptions)
                    {
                        var backoptions2 = underlyingmodel.FillStyle.Options as RectangleGradientFillOptions;
                        this.FillColor2 = backoptions2.Color2.ToHtmlHexadecimal();
                        this.FillGradientMode = backoptions2.GradientMode.ToString();
                    }
                    break;
                case FillMode.Hatch:
                    if (underlyingmodel.FillStyle.Options is HatchFillOptions)
                    {
                        var backoptions3 = underlyingmodel.FillStyle.Options as HatchFillOptions;
                        this.FillColor2 = backoptions3.Color2.ToHtmlHexadecimal();
                        this.FillHatchStyle = backoptions3.HatchStyle;
                    }
                    break;
            }

            this.PaletteName = underlyingmodel.PaletteName;
            this.PaletteBaseColorNumber = underlyingmodel.PaletteBaseColorNumber;
            this.AppearanceName = underlyingmodel.AppearanceName;

            this.AddDistinct = underlyingmodel.AddDistinct;

            this.LegendDisplayType = underlyingmodel.LegendDisplayType;

            this.Height = underlyingmodel.Height;
            this.Width = underlyingmodel.Width;

            this.PointLabelsVisible = underlyingmodel.PointLabelsVisible;
            this.PointLabelResolveOverlappingMode = underlyingmodel.PointLabelsResolveOverlappingMode;
            this.PointLabelsDisplayPercent = underlyingmodel.PointLabelsDisplayPercent;
            this.PointLabelPosition = underlyingmodel.SeriesLabelPosition;

            // Records the runtime class name, so a derived class would report its own name.
            this.ModelType = this.GetType().Name;
        }

        /// <summary>
        /// Starts with empty lists, a white background, a black second fill color and no axes.
        /// RightYAxis, LinkedReports and ReportCommon are left null.
        /// </summary>
        public ChartReportModel()
        {
            this.Fields = new List<ChartReportFieldModel>();
            this.CategoryField = new List<string>();
            this.SeriesField = new List<string>();
            this.DataFields = new List<string>();

            this.BackColor = Color.White.ToHtmlHexadecimal();
            this.FillColor2 = Color.Black.ToHtmlHexadecimal();

            this.HasXAxis = false;
            this.HasYAxis = false;
            this.XAxis = new ChartAxisModel();
            this.YAxis = new ChartAxisModel();

            this.ChartTypes = new List<string>();
        }

        /// <summary>
        /// Throws InvalidCastException unless the report passed in is a ChartReport.
        /// </summary>
        public override void SetModelProperties(Report underlyingmodelbase, List<Permission> permissions, List<Tag> tags, List<ITemplate> templates, IDataDictionary dataDictionary, ISecurity security, IUserSettings config)
        {
            var underlyingmodel = (ChartReport)underlyingmodelbase;

            this.ReportCommon.SetModelProperties(underlyingmodel, templates, dataDictionary, permissions, tags, security, config);

            underlyingmodel.ChartTypes.Clear();
            // Drops the "None" padding and parses the remaining names as ViewType in list order.
            // An unknown name makes Enum.Parse throw.
            underlyingmodel.ChartTypes.AddRange(this.ChartTypes.Where(x => x != "None").Select(y => (ViewType)Enum.Parse(typeof(ViewType), y)).ToList());

            // Takes a snapshot before clearing so existing field objects can be matched by ID and
            // kept. Fields missing from this.Fields are not restored.
            var existingfields = underlyingmodel.Fields.ToList();

            underlyingmodel.Fields.Clear();
            underlyingmodel.CategoryField = null;
            underlyingmodel.SeriesField = null;
            underlyingmodel.DataFields.Clear();

            foreach (var field in this.Fields)
            {

                // SingleOrDefault throws if two existing fields share an ID. When no field
                // matches, a new field is created from the data dictionary entry named by
                // ReportFieldCommon.Field, and only reused fields are re-added explicitly.
                var reportField = existingfields.Where(x => x.ID == field.ID).SingleOrDefault();
                if (reportField == null)
                {
                    reportField = underlyingmodel.Fields.New(dataDictionary.Fields[field.ReportFieldCommon.Field]);
                }
                else
                {
                    underlyingmodel.Fields.Add(reportField);
                }

                // The field's own settings are applied before its roles are assigned below.
                field.SetModelProperties(reportField, dataDictionary);

                // Roles are matched by ID string, so an ID that is in no Fields entry is ignored.
                // If several fields match CategoryField or SeriesField, the last in Fields order
                // wins.
                if(this.CategoryField.Contains(field.ID.ToString()))
                {
                    underlyingmodel.CategoryField = reportField;
                }

                 if(this.SeriesField.Contains(field.ID.ToString()))
                {
                    underlyingmodel.SeriesField = reportField;
                }

                if(this.DataFields.Contains(field.ID.ToString()))
                {
                    // Data fields are added in Fields order, not in DataFields order. For example,
                    // Fields [A, B] with DataFields ["B", "A"] gives the report A then B.
                    underlyingmodel.DataFields.Add(reportField);
                }  
            }

            // Linked reports are reconciled against the rebuilt field list, so this has to run
            // after the loop above.
            LinkedReportModel.SetModelProperties(this.LinkedReports, underlyingmodel.LinkedReports, underlyingmodel.Fields.Select(x => x as IReportField).ToList());

            underlyingmodel.TopOptions.Type = this.TopType;
            underlyingmodel.TopOptions.Value = this.TopValue;

            underlyingmodel.BackColor = this.BackColor.FromHtmlHexadecimal();
            if (this.LegendVisible)
            {
                underlyingmodel.Legend.Visibility = DefaultBoolean.True;
            }
            else
            {
                underlyingmodel.Legend.Visibility = DefaultBoolean.False;
            }

            underlyingmodel.Legend.Shadow.Visible = this.LegendShadowVisible;
            // The legend font is rebuilt by converting the style name back to DXFontStyle, which
            // mirrors the constructor's conversion.
            underlyingmodel.Legend.DXFont = new DXFont(this.LegendFontFamily, this.LegendFontSize, (DXFontStyle)Enum.Parse(typeof(DXFontStyle), this.LegendFontStyle.ToString()));
            underlyingmodel.Legend.AlignmentVertical = this.LegendAlignmentVertical;
            underlyingmodel.Legend.AlignmentHorizontal = this.LegendAlignmentHorizontal;

            // When HasXAxis is false the report's X axis is left as it is, not removed. The same
            // holds for the two Y axes below.
            if (this.HasXAxis)
            {
                this.XAxis.SetModelProperties(underlyingmodel.XAxis);
            }

            if (this.HasYAxis)
            {
                this.YAxis.SetModelProperties(underlyingmodel.YAxis);
            }

            if (this.HasRightYAxis)
            {
                this.RightYAxis.SetModelProperties(underlyingmodel.RightYAxis);
            }

            underlyingmodel.ChartTitle.Alignment = this.TitleAlignment;
            underlyingmodel.ChartTitle.Dock = this.TitleDock;
            underlyingmodel.ChartTitle.DXFont = new DXFont(this.TitleFontFamily, this.TitleFontSize, (DXFontStyle)Enum.Parse(typeof(DXFontStyle), this.TitleFontStyle.ToString()));
            underlyingmodel.ChartTitle.Indent = this.TitleIndent;
            underlyingmodel.ChartTitle.TextColor = this.TitleTextColor.FromHtmlHexadecimal();
            underlyingmodel.ChartTitle.WordWrap = this.TitleWordWrap;
            underlyingmodel.ChartTitle.MaxLineCount = this.TitleMaxLineCount;

            // The switch reads the mode that was just assigned. In gradient mode FillGradientMode
            // must hold a RectangleGradientMode name, or Enum.Parse throws.
            underlyingmodel.FillStyle.FillMode = this.FillMode;

            switch (underlyingmodel.FillStyle.FillMode)
            {
                case FillMode.Gradient:
                    var backoptions2 = underlyingmodel.FillStyle.Options as RectangleGradientFillOptions;
                    backoptions2.Color2 = this.FillColor2.FromHtmlHexadecimal();
                    backoptions2.GradientMode = (RectangleGradientMode)Enum.Parse(typeof(RectangleGradientMode), this.FillGradientMode);
                    break;
                case FillMode.Hatch:
                    var backoptions3 = underlyingmodel.FillStyle.Options as HatchFillOptions;
                    backoptions3.Color2 = this.FillColor2.FromHtmlHexadecimal();
                    backoptions3.HatchStyle = this.FillHatchStyle;
                    break;
            }

            underlyingmodel.PointLabelsResolveOverlappingMode = this.PointLabelResolveOverlappingMode;
            underlyingmodel.PointLabelsVisible = this.PointLabelsVisible;
            underlyingmodel.PointLabelsDisplayPercent = this.PointLabelsDisplayPercent;
            underlyingmodel.LegendDisplayType = LegendDisplayType;

            underlyingmodel.PaletteName = this.PaletteName;
            underlyingmodel.PaletteBaseColorNumber = this.PaletteBaseColorNumber;
            underlyingmodel.AppearanceName = this.AppearanceName;

            underlyingmodel.AddDistinct = this.AddDistinct;

            underlyingmodel.LegendDisplayType = this.LegendDisplayType;

            // Height and Width are copied unchanged, with no range check.
            underlyingmodel.Height = this.Height;
            underlyingmodel.Width = this.Width;

            underlyingmodel.PointLabelsVisible = this.PointLabelsVisible;
            underlyingmodel.PointLabelsResolveOverlappingMode = this.PointLabelResolveOverlappingMode;
            underlyingmodel.PointLabelsDisplayPercent = this.PointLabelsDisplayPercent;
            // The string PointLabelPosition is copied into SeriesLabelPosition, the same pair the
            // constructor reads.
            underlyingmodel.SeriesLabelPosition = this.PointLabelPosition;
        }

        /// <summary>
        /// One entry per chart field. Field roles refer to these entries by ID.
        /// </summary>
        public List<ChartReportFieldModel> Fields { get; set; }
        /// <summary>
        /// Zero or one category field ID.
        /// </summary>
        public List<string> CategoryField { get; set; }
        /// <summary>
        /// Zero or one series field ID.
        /// </summary>
        public List<string> SeriesField { get; set; }
        /// <summary>
        /// IDs of the fields plotted as values.
        /// </summary>
        public List<string> DataFields { get; set; }
        /// <summary>
        /// HTML hex color, converted with FromHtmlHexadecimal on save.
        /// </summary>
        public string BackColor { get; set; }
        public string PaletteName { get; set; }
        public int PaletteBaseColorNumber { get; set; }
        /// <summary>
        /// Chart type names. The constructor pads this list to ten with "None".
        /// </summary>
        public List<string> ChartTypes { get; set; }
        public string AppearanceName { get; set; }
        public FillMode FillMode { get; set; }
        /// <summary>
        /// Second fill color as HTML hex, used only for gradient and hatch fills.
        /// </summary>
        public string FillColor2 { get; set; }
        /// <summary>
        /// RectangleGradientMode name, parsed on save when the fill is a gradient.
        /// </summary>
        public string FillGradientMode { get; set; }
        public HatchStyle FillHatchStyle { get; set; }
        public AddDistinctType AddDistinct { get; set; }
        public TopTypes TopType { get; set; }
        public int TopValue { get; set; }
        /// <summary>
        /// Saved as DefaultBoolean True or False.
        /// </summary>
        public bool LegendVisible { get; set; }
        public bool LegendShadowVisible { get; set; }
        public string LegendFontFamily { get; set; }
        public float LegendFontSize { get; set; }
        public ReportFontStyles LegendFontStyle { get; set; }
        public LegendAlignmentHorizontal LegendAlignmentHorizontal { get; set; }
        public LegendAlignmentVertical LegendAlignmentVertical { get; set; }
        public LegendDisplayTypes LegendDisplayType { get; set; }
        /// <summary>
        /// Written back only when HasXAxis is true.
        /// </summary>
        public ChartAxisModel XAxis { get; set; }
        public bool HasXAxis { get; set; }
        public ChartAxisModel YAxis { get; set; }
        public bool HasYAxis { get; set; }
        /// <summary>
        /// Written back only when HasRightYAxis is true.
        /// </summary>
        public ChartAxisModel RightYAxis { get; set; }
        public bool HasRightYAxis { get; set; }
        public StringAlignment TitleAlignment { get; set; }
        public ChartTitleDockStyle TitleDock { get; set; }
        public string TitleFontFamily { get; set; }
        public float TitleFontSize { get; set; }
        public ReportFontStyles TitleFontStyle { get; set; }
        public int TitleIndent { get; set; }
        /// <summary>
        /// HTML hex color for the title text.
        /// </summary>
        public string TitleTextColor { get; set; }
        public bool TitleWordWrap { get; set; }
        public int TitleMaxLineCount { get; set; }
        public float Height { get; set; }
        public float Width { get; set; }
        public bool PointLabelsVisible { get; set; }
        public ResolveOverlappingMode PointLabelResolveOverlappingMode { get; set; }
        public bool PointLabelsDisplayPercent { get; set; }
        /// <summary>
        /// Copied to and from the report's SeriesLabelPosition.
        /// </summary>
        public string PointLabelPosition { get; set; }
        public bool Shadow { get; set; }
        /// <summary>
        /// Reconciled with the report's linked reports by LinkedReportModel.SetModelProperties.
        /// </summary>
        public List<LinkedReportModel> LinkedReports { get; set; }
        /// <summary>
        /// Set to the runtime class name by the first constructor.
        /// </summary>
        public string ModelType { get; set; }

    }
}
