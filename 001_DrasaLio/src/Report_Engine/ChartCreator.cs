/*
 * Turns a chart report definition into a printable report layout with an XtraCharts chart, and
 * into a summary-only data layout. CreateLayout builds a page and a detail band holding one chart.
 * It then calls SetDataBinding to fill SummaryResults, the aggregated table that every series
 * reads from. Next it adds series according to how many data fields there are and whether a series
 * field splits the data. Finally it copies titles, legend, fill and axis styling from the report
 * through SetChartProperties, SetSeriesLabelProperties and SetYAxisProperties. SetDataBinding can
 * also be called on an existing layout to rebind its chart to fresh data.
 */
using DevExpress.Charts.Native;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.PivotGrid;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.Security;
using PdfSharpCore.Pdf.Content.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// This class generates chart reports
    /// </summary>
    class ChartCreator : IReportCreator
    {
        private ILocalizer _localizer;
        /// <summary>
        /// Set by CreateLayout and by SetDataBinding; the label helpers check it for null and fall
        /// back to library defaults when neither has run yet.
        /// </summary>
        private ChartReport _report;
        /// <summary>
        /// Only read for style sheet lookups in SetChartProperties, through a null-conditional
        /// access, so that method also works on a creator that never built a layout.
        /// </summary>
        private ReportLayout _reportLayout;
        private LayoutHelper _layoutHelper;
        /// <summary>
        /// When set, SetDataBinding binds this chart directly instead of searching the layout's
        /// bands for one.
        /// </summary>
        private XRChart _chart;
        private IApplicationSettings _appsettings;
        private IUserSettingsCollection _users;
        private ISecurity _security;
        private IReportEngine _reportEngine;
        private ExpressionEvaluator.IContextFactory _contextFactory;
        private DataDictionary.IDataDictionary _dataDictionary;

        public bool Subreport { get; set; }

        /// <summary>
        /// Aggregated chart data produced by the report's data engine in SetDataBinding; series in
        /// CreateLayout and CreateChartSeries bind to it or to filtered copies of it, so it must be
        /// filled before any series is built.
        /// </summary>
        public DataTable SummaryResults { get; set; }

        /// <summary>
        /// Passed to LayoutHelper so it knows which layout class to instantiate.
        /// </summary>
        public Type ReportLayoutType { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartCreator(ILocalizer localizer, IApplicationSettings appsettings, IUserSettingsCollection users, ISecurity security, IReportEngine reportEngine, ExpressionEvaluator.IContextFactory contextFactory, DataDictionary.IDataDictionary dataDictionary)
        {
            _dataDictionary = dataDictionary;
            this._localizer = localizer;
            // Defaults to the plain layout class until a caller sets another type.
            this.ReportLayoutType = typeof(ReportLayout);
            _appsettings = appsettings;
            _users = users;
            _security = security;
            _reportEngine = reportEngine;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Creates a data only layout based on the current report
        /// </summary>
        public object CreateDataOnlyLayout(IReport report, System.Threading.CancellationToken ct)
        {
            // Rebuilds the chart's fields as a summary QuickReport so the same data can be
            // produced without a chart.
            ChartReport chartReport = (ChartReport)report;

            QuickReport quickReport = new QuickReport();
            quickReport.SetReferences(_security, _localizer, null, null, null, null, _contextFactory, null, _dataDictionary, null, _appsettings, null, _reportEngine, _users);
            // Summary mode makes the quick report aggregate rather than list detail rows.
            quickReport.Summary = true;
            quickReport.DataEngine = chartReport.DataEngine;
            quickReport.Name = chartReport.Name;
            quickReport.AllowEmptyResultSet = report.AllowEmptyResultSet;

            // Data already aggregated by an earlier SetDataBinding is reused and handed to the
            // quick report's creator; otherwise the raw result set is given and the quick report
            // summarizes it itself.
            if (SummaryResults != null)
            {
                quickReport.ResultSet = this.SummaryResults;
                quickReport.Creator.SummaryResults = this.SummaryResults;
            }
            else
            {
                quickReport.ResultSet = chartReport.ResultSet;
            }

            QuickReportField quickReportField;
            // The series field, when present, becomes the outer grouping level (1), with the
            // category as the inner level (2), mirroring how the chart splits series and then
            // arguments.
            if (chartReport.SeriesField != null)
            {
                quickReportField = new QuickReportField(chartReport.SeriesField.Field);
                quickReportField.Group = 1;
                quickReportField.UseDefaultFormat = chartReport.SeriesField.UseDefaultFormat;
                quickReportField.Format = chartReport.SeriesField.Format;
                quickReportField.ResultSetFieldName = chartReport.SeriesField.ResultSetFieldName;
                quickReport.Fields.Add(quickReportField);
            }

            // The category field carries its sort settings; the series field above does not.
            quickReportField = new QuickReportField(chartReport.CategoryField.Field);
            quickReportField.Group = 2;
            quickReportField.UseDefaultFormat = chartReport.CategoryField.UseDefaultFormat;
            quickReportField.Format = chartReport.CategoryField.Format;
            quickReportField.SortOrder = chartReport.CategoryField.SortOrder;
            quickReportField.SortDirection = chartReport.CategoryField.SortDirection;
            quickReportField.ResultSetFieldName = chartReport.CategoryField.ResultSetFieldName;
            quickReport.Fields.Add(quickReportField);

            // Each data field becomes a summarized value column using its summary type, for
            // example Sum or Count.
            for (int i = 0; i < chartReport.DataFields.Count; i++)
            {
                ChartField dataField = chartReport.DataFields[i];
                quickReportField = new QuickReportField(dataField.Field);
                quickReportField.SummaryType = dataField.SummaryType;
                quickReportField.UseDefaultFormat = dataField.UseDefaultFormat;
                quickReportField.Format = dataField.Format;
                quickReportField.SortOrder = dataField.SortOrder;
                quickReportField.SortDirection = dataField.SortDirection;
                quickReportField.ResultSetFieldName = dataField.ResultSetFieldName;
                quickReport.Fields.Add(quickReportField);
            }

            // The quick report must build its layout before ReportLayoutDataOnly holds anything to
            // return.
            quickReport.CreateDataOnlyLayout(ct);
            return quickReport.ReportLayoutDataOnly;
        }

        /// <summary>
        /// Creates a layout based on the current report
        /// </summary>
        public object CreateLayout(IReport report, System.Threading.CancellationToken ct)
        {
            // Stored in a field because the label and axis helpers read report options through
            // _report.
            _report = (ChartReport)report;
            _layoutHelper = new LayoutHelper(_localizer, _appsettings, _users, _security, _reportEngine);
            _layoutHelper.ReportLayoutType = this.ReportLayoutType;

            ReportLayout reportLayout = _layoutHelper.CreateReport(report, true);
            _reportLayout = reportLayout;

            // Report width is scaled by 100 before comparing with the page width; for example a
            // width of 10 gives 1000, which exceeds a page width of 850 and switches the page to
            // landscape.
            if (_report.Width * 100 > reportLayout.PageWidth)
            {
                reportLayout.Landscape = true;
            }

            DetailBand detailBand = (DetailBand)LayoutHelper.CreateBand(reportLayout, BandKind.Detail);
            _chart = new XRChart();
            _chart.Name = "chart";

            // The chart has to be in _chart and in the band before SetDataBinding, so that method
            // binds this chart instead of searching the layout.
            detailBand.Controls.Add(_chart);
            // This fills SummaryResults, which every series added below uses as its data source.
            SetDataBinding(_report, _report.ResultSet, reportLayout);
            // Holds the last computed value format; after the branches it is passed to
            // SetChartProperties, where it becomes the primary Y axis label pattern.
            string format = "";

            SecondaryAxisY rightYAxis = null;
            string categoryFieldName = _report.CategoryField.ResultSetFieldName;

            // With several data fields, each field gets its own series over the whole summary
            // table, sharing the category as argument.
            if (_report.DataFields.Count > 1)
            {
                for (int i = 0; i < _report.DataFields.Count; i++)
                {
                    ChartField dataField = _report.DataFields[i];
                    ViewType chartType;
                    // Chart types are matched to series by position; missing entries reuse the
                    // last type. For example ChartTypes [Line, Bar] with four fields yields Line,
                    // Bar, Bar, Bar, and an empty list yields Bar for all.
                    if (_report.ChartTypes.Count == 0)
                    {
                        chartType = ViewType.Bar;
                    }
                    else if (_report.ChartTypes.Count >= i + 1)
                    {
                        chartType = _report.ChartTypes[i];
                    }
                    else
                    {
                        chartType = _report.ChartTypes[_report.ChartTypes.Count - 1];
                    }

                    Series series = new Series(dataField.Field.DisplayCaption, chartType);
                    _chart.Series.Add(series);
                    series.DataSource = this.SummaryResults;
                    series.ArgumentDataMember = categoryFieldName;
                    series.ValueDataMembers.AddRange(new[] { dataField.ResultSetFieldName });

                    if (_report.PointLabelsVisible)
                    {
                        series.LabelsVisibility = DefaultBoolean.True;
                    }
                    else
                    {
                        series.LabelsVisibility = DefaultBoolean.False;
                    }

                    // Applies the report's overlap mode; SetSeriesLabelProperties below applies it
                    // again together with the other label settings.
                    SetResolveOverlappingMode(series);

                    format = ChartCreator.GetDataFieldFormat(dataField);

                    // All right-axis fields share one secondary Y axis, created on the first such
                    // field and styled from RightYAxis using that first field's format; later
                    // right-axis fields are only attached to it.
                    if (dataField.Axis == AxisLocation.Right)
                    {
                        if (rightYAxis == null)
                        {
                            rightYAxis = new SecondaryAxisY("Secondary Y-Axis");
                            ((XYDiagram)_chart.Diagram).SecondaryAxesY.Add(rightYAxis);
                            SetYAxisProperties(series, rightYAxis, _report.RightYAxis, format, _report.RightYAxis.Title.Text, _report);
                        }
                        ((XYDiagramSeriesViewBase)series.View).AxisY = rightYAxis;
                    }

                    SetSeriesLabelProperties(series, format);

                    // The legend shows the value pattern, the argument placeholder, or both joined
                    // by " - "; any other display type leaves the series' default legend text.
                    switch (_report.LegendDisplayType)
                    {
                        case LegendDisplayTypes.Value:
                            series.LegendTextPattern = format;
                            break;
                        case LegendDisplayTypes.Category:
                            series.LegendTextPattern = "{A}"; // This is a string not the categoryField name becasue
                            // that is the way it gets converted on the original legend item.
                            break;
                        case LegendDisplayTypes.Both:
                            series.LegendTextPattern = "{A} - " + format;
                            break;
                    }  
                }
            }
            else
            {
                //only one data field
                DevExpress.XtraCharts.Series series;
                // Only the first data field is charted here; the series field, if any, splits its
                // values into several series.
                ChartField dataField = _report.DataFields[0];
                string dataFieldName = dataField.ResultSetFieldName;
                format = ChartCreator.GetDataFieldFormat(dataField);

                if (_report.SeriesField != null)
                {
                    string seriesFieldName = _report.SeriesField.ResultSetFieldName;
                    // ToTable with distinct set to true keeps one row per distinct series value,
                    // so each value yields exactly one series.
                    DataTable seriesValuesTable = this.SummaryResults.DefaultView.ToTable(true, new[] { seriesFieldName });
                    for (int i = 0; i < seriesValuesTable.Rows.Count; i++)
                    {
                        object value = seriesValuesTable.Rows[i][seriesFieldName];
                        ViewType chartType;
                        if (_report.ChartTypes.Count == 0)
                        {
                            chartType = ViewType.Bar;
                        }
                        else if (_report.ChartTypes.Count >= i + 1)
                        {
                           chartType = _report.ChartTypes[i];
                        }
                        else
                        {
                            chartType = _report.ChartTypes[_report.ChartTypes.Count - 1];
                        }

                        // Each series gets only the summary rows for its own value, see
                        // CreateChartSeries.
                        series = CreateChartSeries(value, chartType, seriesFieldName, categoryFieldName, dataFieldName, format);
                        _chart.Series.Add(series);
                    }
                }
                else
                {
                    // Without a series field there is a single series named Series1 with the first
                    // chart type, or Bar when none is configured.
                    series = new Series("Series1", _report.ChartTypes.Count == 0 ? ViewType.Bar : _report.ChartTypes[0]);
                    _chart.Series.Add(series);
                    series.DataSource = this.SummaryResults;
                    series.ArgumentDataMember = categoryFieldName;
                    // Replaces the first value member instead of adding one, so the series holds
                    // exactly this one value column.
                    series.ValueDataMembers[0] = dataFieldName;
                    
                    if (_report.PointLabelsVisible)
                    {
                        series.LabelsVisibility = DefaultBoolean.True;
                    }
                    else
                    {
                        series.LabelsVisibility = DefaultBoolean.False;
                    }

                    SetResolveOverlappingMode(series);

                    // Places a different color on each bar in a single series, and a different color on each pie slice
                    if (series.View is SeriesViewColorEachSupportBase)
                    {
                        ((SeriesViewColorEachSupportBase)series.View).ColorEach = true;
                    }
                    else if (series.View is SeriesView3DColorEachSupportBase)
                    {
                        ((SeriesView3DColorEachSupportBase)series.View).ColorEach = true;
                    }

                    // Shadows are only switched on for XY views; pie and other views keep their
                    // default.
                    if (_report.Shadow && series.View is XYDiagramSeriesViewBase)
                    {
                        ((XYDiagramSeriesViewBase)series.View).Shadow.Visible = true;
                    }

                    SetSeriesLabelProperties(series, format);
                    series.ShowInLegend = true;

                    switch (_report.LegendDisplayType)
                    {
                        case LegendDisplayTypes.Value:
                            series.LegendTextPattern = format;
                            break;
                        case LegendDisplayTypes.Category:
                            series.LegendTextPattern = "{A}"; // This is a string not the categoryField name becasue
                            // that is the way it gets converted on the original legend item.
                            break;
                        case LegendDisplayTypes.Both:
                            series.LegendTextPattern = "{A} - " + format;
                            break;
                    }
                }
            }

            // A default 18 point Tahoma title font is needed before SetChartProperties, which
            // derives the smaller filter title fonts from it.
            if (_report.ChartTitle.DXFont == null)
            {
                this._report.ChartTitle.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 18);
            }

            // Chart size is the report size scaled by 100 but clipped to the printable area; for
            // example width 10 gives 1000, while a page of 850 with margins of 100 on each side
            // allows 650, so the chart is 650 wide.
            float chartWidth = Math.Min(_report.Width * 100, reportLayout.PageWidth - reportLayout.Margins.Left - reportLayout.Margins.Right);
            float chartHeight = Math.Min(_report.Height * 100, reportLayout.PageHeight - reportLayout.Margins.Top - reportLayout.Margins.Bottom);
            SetChartProperties(_chart, _report, chartHeight, chartWidth, format);

            // Printing on an empty data source lets the page print even when no rows come back.
            reportLayout.ReportPrintOptions.PrintOnEmptyDataSource = true;
            // Exposes the built chart on the report object for later use.
            _report.Chart = _chart;
            return reportLayout;
        }

        private DevExpress.XtraCharts.Series CreateChartSeries(object value, ViewType chartType, string seriesFieldName, string categoryFieldName, string dataFieldName, string format)
        {
            // The series name is the series field value as text, which is also what the legend
            // shows in Category mode.
            DevExpress.XtraCharts.Series series = new DevExpress.XtraCharts.Series(value.ToString(), chartType);
            DataView seriesResultSet = GetResultSetForCurrentSeries(seriesFieldName, value);
            // ToTable copies the filtered rows so the series keeps its own fixed subset of the
            // summary table.
            series.DataSource = seriesResultSet.ToTable();
            series.ArgumentDataMember = categoryFieldName;
            series.ValueDataMembers.AddRange(new[] { dataFieldName });

            if (_report.PointLabelsVisible)
            {
                series.LabelsVisibility = DefaultBoolean.True;
            }
            else
            {
                series.LabelsVisibility = DefaultBoolean.False;
            }

            SetResolveOverlappingMode(series);

            SetSeriesLabelProperties(series, format);
            series.ShowInLegend = true;

            var relatedDataFieldTotal = 0.0;
            // Sums the data field over the rows matching the same row filter, giving this series'
            // total for the legend; any failure, such as an empty sum that returns a blank value
            // and fails to parse, leaves the total at 0.
            try { relatedDataFieldTotal = double.Parse(seriesResultSet.Table.Compute("sum(" + dataFieldName + ")", seriesResultSet.RowFilter).ToString()); } catch (Exception) { }
            switch (_report.LegendDisplayType)
            {
                //case LegendDisplayTypes.Value and LegendDisplayTypes.Both need to be evaluated because the format of the legend is coming through without replacing the
                //V token, and fails to substitute in the related total
                case LegendDisplayTypes.Value:
                    // Turns the chart placeholder into a composite format item; for example
                    // "{V:N2}" becomes "{0:N2}" and a total of 1234.5 is formatted with N2 under
                    // the current culture.
                    series.LegendTextPattern = string.Format(format.Replace("{V", "{0"), relatedDataFieldTotal);
                    break;
                case LegendDisplayTypes.Category:
                    series.LegendTextPattern = value.ToString();
                    break;
                case LegendDisplayTypes.Both:
                    string formattedLegendTextPattern = string.Format(format.Replace("{V", "{0"), relatedDataFieldTotal);
                    // Joins the series value and the formatted total with " - ".
                    series.LegendTextPattern = string.Format("{0} - ", value) + formattedLegendTextPattern;
                    break;
            }
            return series;
        }

        /// <summary>
        /// Starts from the library default and then applies the report's mode; if assigning throws,
        /// the default is restored unless the report asked for no overlap handling.
        /// </summary>
        private void SetResolveOverlappingMode(DevExpress.XtraCharts.Series series)
        {
            try
            {
                series.Label.ResolveOverlappingMode = ResolveOverlappingMode.Default;
                if (this._report != null)
                {
                    series.Label.ResolveOverlappingMode = this._report.PointLabelsResolveOverlappingMode;
                }
            }
            catch
            {
                if (this._report.PointLabelsResolveOverlappingMode != ResolveOverlappingMode.None)
                {
                    series.Label.ResolveOverlappingMode = ResolveOverlappingMode.Default;
                }
            }
        }

        /// <summary>
        /// Builds a view over SummaryResults restricted to rows whose series column equals the
        /// given value.
        /// </summary>
        private DataView GetResultSetForCurrentSeries(string seriesFieldName, object value)
        {
            // Filters the result set for the right series
            DataView dataView = new DataView(this.SummaryResults);

            // Set the filter for the data view
            Type dataType = this.SummaryResults.Columns[seriesFieldName].DataType;
            // Text and date values are quoted, with embedded single quotes doubled; for example
            // O'Brien gives Name='O''Brien'.
            if (dataType == typeof(string) || dataType == typeof(DateTime))
            {
                dataView.RowFilter = seriesFieldName + "='" + value.ToString().Replace("'", "''") + "'";
            }
            else
            {
                // Other types are compared unquoted, for example Qty=42; a null or DBNull value
                // converts to an empty string and becomes an IS NULL test.
                dataView.RowFilter = string.IsNullOrEmpty(Convert.ToString(value)) ? seriesFieldName + " IS NULL" : seriesFieldName + "=" + value.ToString();
            }

            return dataView;
        }

        /// <summary>
        /// Copies size, palette, background, titles, fill, legend and axis settings from the report
        /// onto the chart; format is the value pattern used for the primary Y axis labels.
        /// </summary>
        public void SetChartProperties(DevExpress.XtraReports.UI.XRChart chart, ChartReport report, float height, float width, string format)
        {
            chart.WidthF = width;
            chart.HeightF = height;
            chart.AppearanceName = report.AppearanceName;

            if (!string.IsNullOrWhiteSpace(report.PaletteName))
            {
                chart.PaletteName = report.PaletteName;
            }

            // Assignment exceptions are ignored so that a base color number the palette rejects
            // does not stop the layout.
            try
            {
                chart.PaletteBaseColorNumber = report.PaletteBaseColorNumber;
            }
            catch { }

            // A ChartBackgroundColorStyle style sheet entry overrides the report's own background
            // color.
            var styleSheetEntry = _reportLayout?.StyleSheet["ChartBackgroundColorStyle"];
            if (styleSheetEntry != null)
            {
                chart.BackColor = styleSheetEntry.BackColor;
            }
            else
            {
                chart.BackColor = report.BackColor;
            }

            chart.AutoLayout = true;

            if (!string.IsNullOrWhiteSpace(report.DisplayTitle))
            {
                ChartTitle title = report.ChartTitle;
                title.Text = report.DisplayTitle;

                // Word wrap is only turned on when the title allows more than one line.
                if (title.MaxLineCount > 0)
                {
                    title.WordWrap = true;
                }

                chart.Titles.Add(title);
            }

            var description = report.FilterConditions.GetDescription();
            // Filter titles default to the main title font 4 points smaller, or the
            // ChartTitleFontStyle style sheet font when one exists; for example an 18 point title
            // gives 14 for the filter line.
            var titleFont = new DevExpress.Drawing.DXFont(report.ChartTitle.DXFont.Name, report.ChartTitle.DXFont.Size - 4, report.ChartTitle.DXFont.Style);
            styleSheetEntry = _reportLayout?.StyleSheet["ChartTitleFontStyle"];
            if (styleSheetEntry != null)
            {
                titleFont = styleSheetEntry.Font;
            }

            if (!String.IsNullOrWhiteSpace(description))
            {
                var title = new ChartTitle();
                title.Text = description;
                title.DXFont = titleFont;
                title.WordWrap = true;

                chart.Titles.Add(title);
            }

            // The exclusion line uses the localized Excluding prefix and a further 4 points
            // smaller font, so 14 becomes 10 in the example above.
            description = report.ExcludeConditions.GetDescription();
            if (!string.IsNullOrWhiteSpace(description))
            {
                var title = new ChartTitle();
                title.Text = this._localizer.LanguageResources["Excluding"] + " " + description;
                title.DXFont = new DevExpress.Drawing.DXFont(titleFont.Name, titleFont.Size - 4, titleFont.Style);
                title.WordWrap = true;

                chart.Titles.Add(title);
            }
            
            chart.FillStyle.FillMode = report.FillStyle.FillMode;

            // Gradient and hatch fills need their second color and mode copied from the report's
            // fill options; other fill modes carry no extra options here.
            if (chart.FillStyle.FillMode == FillMode.Gradient)
            {
                ((RectangleGradientFillOptions)chart.FillStyle.Options).Color2 = ((RectangleGradientFillOptions)report.FillStyle.Options).Color2;
                ((RectangleGradientFillOptions)chart.FillStyle.Options).GradientMode = ((RectangleGradientFillOptions)report.FillStyle.Options).GradientMode;
            }
            else if (chart.FillStyle.FillMode == FillMode.Hatch)
            {
                ((HatchFillOptions)chart.FillStyle.Options).Color2 = ((HatchFillOptions)report.FillStyle.Options).Color2;
                ((HatchFillOptions)chart.FillStyle.Options).HatchStyle = ((HatchFillOptions)report.FillStyle.Options).HatchStyle;
            }

            // The text shown when the chart is too small for its points is localized only when a
            // localizer exists.
            if (this._localizer != null)
            {
                chart.SmallChartText.Text = this._localizer.LanguageResources["tooManyDataPoints"];
            }

            chart.Legend.Visibility = report.Legend.Visibility;
            chart.Legend.Shadow.Visible = report.Legend.Shadow.Visible;

            var legendFont = report.Legend.DXFont;
            chart.Legend.DXFont = legendFont;
            var horizontalAlignment = report.Legend.AlignmentHorizontal;
            var verticalAlignment = report.Legend.AlignmentVertical;
            chart.Legend.AlignmentHorizontal = horizontalAlignment;
            chart.Legend.AlignmentVertical = verticalAlignment;
            chart.Legend.EnableAntialiasing = DefaultBoolean.False;

            // Axis settings only apply to diagrams with X and Y axes; pie and similar diagrams
            // skip this whole block.
            var xydiagram = chart.Diagram as DevExpress.Charts.Native.IXYDiagram;

            if (xydiagram != null)
            {
                // Turning off automatic grid on the qualitative X scale puts a tick on every
                // category; diagrams without that scale throw and are skipped.
                try
                {
                    //This will fail for bubble charts and that's ok.
                    ((XYDiagram)chart.Diagram).AxisX.QualitativeScaleOptions.AutoGrid = false; // Makes very month or week have a tick (without this you only occasionally got ticks)
                }
                catch (Exception)
                {
                    // Eat this exception
                }

                AxisBase axisX = xydiagram.AxisX as AxisBase;
                Axis2D layoutAxisX = report.XAxis as Axis2D;
                Axis2D layoutAxisY = report.YAxis as Axis2D;

                axisX.Label.EnableAntialiasing = DefaultBoolean.False;
                axisX.Label.Angle = report.XAxis.Label.Angle;
                axisX.Label.Visible = report.XAxis.Label.Visible;
                axisX.Label.DXFont = report.XAxis.Label.DXFont;
                axisX.Label.Staggered = report.XAxis.Label.Staggered;
                axisX.Label.TextColor = report.XAxis.Label.TextColor;

                axisX.GridLines.Visible = report.XAxis.GridLines.Visible;
                axisX.GridLines.Color = report.XAxis.GridLines.Color;
                axisX.GridLines.LineStyle.DashStyle = report.XAxis.GridLines.LineStyle.DashStyle;

                axisX.GridLines.MinorVisible = report.XAxis.GridLines.MinorVisible;
                axisX.GridLines.MinorColor = report.XAxis.GridLines.MinorColor;
                axisX.GridLines.MinorLineStyle.DashStyle = report.XAxis.GridLines.MinorLineStyle.DashStyle;

                axisX.MinorCount = report.XAxis.MinorCount;
                axisX.Interlaced = report.XAxis.Interlaced;
                axisX.InterlacedColor = report.XAxis.InterlacedColor;

                // Axis Title
                string title = "";
                // Title and tickmark settings exist only on 2D axes; for other axes the title
                // passed on to the Y axis stays empty.
                if (xydiagram.AxisX is Axis2D)
                {
                    Axis2D axis = xydiagram.AxisX as Axis2D;

                    axis.Title.Visibility = layoutAxisX.Title.Visibility;
                    axis.Title.Alignment = layoutAxisX.Title.Alignment;
                    axis.Title.DXFont = layoutAxisX.Title.DXFont;
                    axis.Title.TextColor = layoutAxisX.Title.TextColor;
                    axis.Title.Text = layoutAxisX.Title.Text;
                    axis.Title.EnableAntialiasing = DefaultBoolean.False;
                    // When the report is localizable, the stored title text is used as a key into
                    // the language resources.
                    if (report.Localizable)
                    {
                        axis.Title.Text = this._localizer.LanguageResources[layoutAxisX.Title.Text];
                    }
                    else
                    {
                        axis.Title.Text = layoutAxisX.Title.Text;
                    }

                    axis.Tickmarks.Visible = layoutAxisX.Tickmarks.Visible;
                    axis.Tickmarks.Length = layoutAxisX.Tickmarks.Length;
                    axis.Tickmarks.MinorVisible = layoutAxisX.Tickmarks.MinorVisible;
                    axis.Tickmarks.MinorLength = layoutAxisX.Tickmarks.MinorLength;

                    axis.Color = layoutAxisX.Color;
                    // The Y axis title is taken here so SetYAxisProperties can apply it to the
                    // primary Y axis.
                    title = layoutAxisY.Title.Text;
                }

                // A null series means the percent pattern is never used for the primary Y axis; it
                // always gets the value format.
                SetYAxisProperties(null, xydiagram.AxisY, report.YAxis, format, title, report);
            }
        }

        /// <summary>
        /// Builds a chart value pattern from the field's format. Count and distinct count always
        /// get a thousands-separated integer; an empty format gives the plain value placeholder.
        /// </summary>
        public static string GetDataFieldFormat(ChartField dataField)
        {
            string format;
            if (dataField.SummaryType == SummaryTypes.Count || dataField.SummaryType == SummaryTypes.CountDistinct)
            {
                format = "{V:#,##0}";
            }
            else if (string.IsNullOrWhiteSpace(dataField.EffectiveFormat))
            {
                format = "{V}";
            }
            else
            {
                // Drops the first two characters of the effective format and prefixes the chart's
                // value placeholder; for example "{0:N2}" becomes "{V:N2}".
                format = "{V" + dataField.EffectiveFormat.Substring(2);
            }
            return format;
        }

        /// <summary>
        /// Applies label position, text, crosshair and tooltip patterns and overlap mode to a
        /// series; every setting that depends on report options is skipped when no report has been
        /// set.
        /// </summary>
        public void SetSeriesLabelProperties(DevExpress.XtraCharts.SeriesBase series, string format)
        {
            if (series.Label != null)
            {

                if (_report != null)
                {
                    // The report stores the position as a name; it is parsed into the enum of
                    // whichever label kind the series uses, and a name that does not parse leaves
                    // the position unchanged.
                    if (series.Label is BarSeriesLabel && Enum.TryParse<BarSeriesLabelPosition>(this._report.SeriesLabelPosition, out var barPosition))
                    {
                        (series.Label as BarSeriesLabel).Position = barPosition;
                    }

                    if (series.Label is PointSeriesLabel && Enum.TryParse<PointLabelPosition>(this._report.SeriesLabelPosition, out var pointPosition))
                    {
                        (series.Label as PointSeriesLabel).Position = pointPosition;
                    }

                    if (series.Label is PieSeriesLabel && Enum.TryParse<PieSeriesLabelPosition>(this._report.SeriesLabelPosition, out var piePosition))
                    {
                        (series.Label as PieSeriesLabel).Position = piePosition;
                    }
                }

                // Percent display wins over the value format and shows each point's share of the
                // total with no decimals.
                if (series != null && this._report != null && this._report.PointLabelsDisplayPercent)
                {
                    series.Label.TextPattern = "{VP:P0}";
                }
                else if (String.IsNullOrEmpty(format))
                {
                    series.Label.TextPattern = "{V}";
                }
                else
                {
                    series.Label.TextPattern = format;
                }
                // With a series field, the crosshair and tooltip lead with the series name (the
                // series value) instead of the argument.
                if (_report == null || _report.SeriesField == null)
                {
                    series.CrosshairLabelPattern = "{A} - " + format;
                    series.ToolTipPointPattern = "{A} - " + format;
                }
                else
                {
                    series.CrosshairLabelPattern = "{S} - " + format;
                    series.ToolTipPointPattern = "{S} - " + format;
                }
                series.Label.EnableAntialiasing = DefaultBoolean.False;
                // Assigning the overlap mode can throw for some label kinds; the nested fallback
                // tries the default and ignores a second failure.
                try
                {
                    series.Label.ResolveOverlappingMode = ResolveOverlappingMode.Default;
                    if (this._report != null)
                    {
                        series.Label.ResolveOverlappingMode = this._report.PointLabelsResolveOverlappingMode;
                    }
                }
                catch
                {
                    try
                    {
                        series.Label.ResolveOverlappingMode = ResolveOverlappingMode.Default;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Copies styling from a source axis onto a target axis; the title text comes from the
        /// title argument rather than from the source axis.
        /// </summary>
        public void SetYAxisProperties(DevExpress.XtraCharts.SeriesBase series, IAxisData axis, IAxisData source, string format, string title, ChartReport report)
        {
            AxisBase targetAxis = axis as AxisBase;
            AxisBase sourceAxis = source as AxisBase;
            Axis2D sourceAxis2D = source as Axis2D;

            // Percent labels are only used when a series is given, which holds for the secondary
            // axis built in CreateLayout but not for the primary axis.
            if (series != null && this._report != null && this._report.PointLabelsDisplayPercent)
            {
                targetAxis.Label.TextPattern = "{VP:P0}";
            }
            else
            {
                targetAxis.Label.TextPattern = format;
            }

            targetAxis.Label.EnableAntialiasing = DefaultBoolean.False;
            targetAxis.Label.Angle = sourceAxis.Label.Angle;
            targetAxis.Label.Visible = sourceAxis.Label.Visible;
            targetAxis.Label.DXFont = sourceAxis.Label.DXFont;
            targetAxis.Label.Staggered = sourceAxis.Label.Staggered;
            targetAxis.Label.TextColor = sourceAxis.Label.TextColor;
            targetAxis.Label.EnableAntialiasing = DefaultBoolean.False;

            targetAxis.GridLines.Visible = sourceAxis.GridLines.Visible;
            targetAxis.GridLines.Color = sourceAxis.GridLines.Color;
            targetAxis.GridLines.LineStyle.DashStyle = sourceAxis.GridLines.LineStyle.DashStyle;

            targetAxis.GridLines.MinorVisible = sourceAxis.GridLines.MinorVisible;
            targetAxis.GridLines.MinorColor = sourceAxis.GridLines.MinorColor;
            targetAxis.GridLines.MinorLineStyle.DashStyle = sourceAxis.GridLines.MinorLineStyle.DashStyle;

            targetAxis.MinorCount = sourceAxis.MinorCount;
            targetAxis.Interlaced = sourceAxis.Interlaced;
            targetAxis.InterlacedColor = sourceAxis.InterlacedColor;

            if (axis is Axis2D)
            {
                Axis2D axis2D = axis as Axis2D;
                axis2D.Title.Visibility = sourceAxis2D.Title.Visibility;
                axis2D.Title.Alignment = sourceAxis2D.Title.Alignment;
                axis2D.Title.DXFont = sourceAxis2D.Title.DXFont;
                axis2D.Title.TextColor = sourceAxis2D.Title.TextColor;
                axis2D.Title.EnableAntialiasing = DefaultBoolean.False;

                // A localizable report looks up the title as a language resource key.
                if (report.Localizable)
                {
                    axis2D.Title.Text = this._localizer.LanguageResources[title];
                }
                else
                {
                    axis2D.Title.Text = title;
                }

                axis2D.Tickmarks.Visible = sourceAxis2D.Tickmarks.Visible;
                axis2D.Tickmarks.Length = sourceAxis2D.Tickmarks.Length;
                axis2D.Tickmarks.MinorVisible = sourceAxis2D.Tickmarks.MinorVisible;
                axis2D.Tickmarks.MinorLength = sourceAxis2D.Tickmarks.MinorLength;

                axis2D.Color = sourceAxis2D.Color;
            }

            // The axis range is copied only when the source fixes it; an automatic range leaves
            // limits and side margins to the chart.
            targetAxis.WholeRange.Auto = sourceAxis.WholeRange.Auto;
            if (!sourceAxis.WholeRange.Auto)
            {
                targetAxis.WholeRange.MaxValue = sourceAxis.WholeRange.MaxValue;
                targetAxis.WholeRange.MinValue = sourceAxis.WholeRange.MinValue;
                targetAxis.WholeRange.SideMarginsValue = sourceAxis.WholeRange.SideMarginsValue;
            }
        }

        /// <summary>
        /// Binds a chart to freshly summarized data. It uses _chart when set, otherwise it searches
        /// the layout's bands for an XRChart placed in a band or one level down inside a panel.
        /// </summary>
        public void SetDataBinding(IReport report, DataTable table, object reportLayout)
        {
            XRChart chart = null;

            if (this._chart != null)
            {
                chart = this._chart;
            }
            else
            {
                foreach (Band band in ((ReportLayout)reportLayout).Bands)
                {
                    foreach (XRControl control in band.Controls)
                    {
                        if (control is XRPanel)
                        {
                            foreach (XRControl innerControl in control.Controls)
                            {
                                if (innerControl is XRChart c)
                                {
                                    chart = c;
                                    break;
                                }
                            }
                        }
                        else if (control is XRChart c)
                        {
                            chart = c;
                            break;
                        }
                    }
                    // The band loop stops after the first band in which a chart was found.
                    if (chart != null)
                    {
                        break;
                    }
                }
            }

            if (chart != null)
            {
                // The data engine aggregates the raw table for the chart, and the result is kept
                // in SummaryResults for the series built afterwards.
                this.SummaryResults = report.DataEngine.CreateSummaryDataForChart(table, report);
                chart.DataSource = this.SummaryResults;

                // Series are only rebound when the report has a layout; otherwise only the chart's
                // own data source changes.
                if (report.Layout != null)
                {
                    this._report = (ChartReport)report;

                    // Without a series field every existing series simply points at the new
                    // summary table.
                    if (this._report.SeriesField == null)
                    {
                        foreach (Series series in chart.Series.Cast<Series>())
                        {
                            series.DataSource = this.SummaryResults;
                        }
                    }
                    else
                    {
                        // Series
                        ChartField dataField = this._report.DataFields[0];
                        string dataFieldName = dataField.ResultSetFieldName;
                        string categoryFieldName = this._report.CategoryField.ResultSetFieldName;
                        string format = GetDataFieldFormat(dataField);

                        string seriesFieldName = this._report.SeriesField.ResultSetFieldName;
                        // With a series field the series set depends on the data, so the chart's
                        // series are cleared and rebuilt, one per distinct series value.
                        DataTable seriesValuesTable = this.SummaryResults.DefaultView.ToTable(true, new[] { seriesFieldName });
                        chart.Series.Clear();
                        for (int i = 0; i < seriesValuesTable.Rows.Count; i++)
                        {
                            object value = seriesValuesTable.Rows[i][seriesFieldName];

                            if (chart.Series.Count < i + 1)
                            {
                                ViewType chartType;
                                // Same positional chart type rule as in CreateLayout: empty list
                                // gives Bar, missing entries reuse the last type.
                                if (this._report.ChartTypes.Count == 0)
                                {
                                    chartType = ViewType.Bar;
                                }
                                else if (this._report.ChartTypes.Count >= i + 1)
                                {
                                    chartType = this._report.ChartTypes[i];
                                }
                                else
                                {
                                    chartType = this._report.ChartTypes[this._report.ChartTypes.Count - 1];
                                }

                                var series = CreateChartSeries(value.ToString(), chartType, seriesFieldName, categoryFieldName, dataFieldName, format);
                                chart.Series.Add(series);
                            }

                            // Each series is then bound to a copy of the summary rows filtered to
                            // its own series value.
                            chart.Series[i].DataSource = this.GetResultSetForCurrentSeries(seriesFieldName, value).ToTable();
                        }
                    }
                }
            }
        }
    }
}
