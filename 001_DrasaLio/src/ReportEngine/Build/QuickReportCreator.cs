/*
 * Builds DevExpress XtraReports layouts from a QuickReport definition, in one of two ways. The
 * first is a bare data-only layout with one bound label per displayed field. The second is a full
 * layout driven by named templates that the layout helper supplies. CreateLayout runs the full
 * path in a fixed order: bind data, read style templates, create group header and footer bands,
 * then lay out detail columns with headings, group and report totals and percent-of-total columns,
 * and finally tidy footer captions, heading alignment and band heights. These steps share state
 * held in fields (current report, layout, detail band, heading container, styles, left-most total
 * position), so they only work in that order within one call. For summary reports, Count summaries
 * are switched to Sum while the layout is built and restored at the end.
 */
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.Expressions;
using DevExpress.XtraReports.UI;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataEngine;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using static DrasaLio.ReportEngine.QuickReportLayoutHelper;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    ///     This class creates quick reports using the DevExpress Report Library.
    /// </summary>
    /// <remarks>
    ///     Some of the layouts that are not related to the body of the report, such as first page headings
    ///     and the Row Count label im the last page footer are placed in the report using Report Bands
    ///     instead of the Control Containers. This means that they are not placed relative to the Top Left corner of
    ///     the report, but instead to the Top Left corner of their specific Band.
    /// </remarks>
    public class QuickReportCreator : IReportCreator
    {
        /// <summary>
        /// Style names for detail-band field objects and for report-footer totals. CreateLayout
        /// fills them from the DETAILBANDFIELDTEMPLATE and SUMMARYFIELDTEMPLATE templates when they
        /// exist, and otherwise falls back to fixed default names. Odd and even row styles come
        /// only from the detail template.
        /// </summary>
        private readonly Styles _fieldStyles = new Styles();
        private readonly Styles _summaryStyles = new Styles();

        /// <summary>
        /// Records the original summary type of each field whose Count or CountDistinct was
        /// switched to Sum while a summary report is laid out. RestoreSummaryTypes writes these
        /// values back and clears the map at the end of CreateLayout. Adding the same field twice
        /// would throw, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        private readonly Dictionary<QuickReportField, SummaryTypes> SwappedToSum =
            new Dictionary<QuickReportField, SummaryTypes>();

        private readonly DrasaLio.Localization.ILocalizer _localizer;

        /// <summary>
        /// The report definition and the layout under construction. Both are set at the start of
        /// CreateLayout or CreateDataOnlyLayout, and every private step reads them afterwards.
        /// </summary>
        private QuickReport _report;
        private ReportLayout _reportLayout;
        private readonly QuickReportLayoutHelper _layoutHelper;


        /// <summary>
        /// Container for the column headings. In the data-only layout it is a new report header
        /// band. In CreateLayout it is whatever container the helper finds in the layout. Headings
        /// inside it are found by the field's ResultSetFieldName plus the _Heading suffix.
        /// </summary>
        private XRControl _columnHeaderContainer;

        /// <summary>
        /// Style given to generated column headings. BottomAlignColumnHeadings and
        /// AdjustColumnHeadingObjects compare against it to tell headings apart from other controls
        /// in the heading container.
        /// </summary>
        private string _colHeadingStyleName;

        public bool Subreport { get; set; }
        /// <summary>
        /// Cached summary table for summary reports. SetDataBinding computes it through the data
        /// engine while it is null and reuses it after that. Setting it back to null makes the next
        /// binding compute it again.
        /// </summary>
        public DataTable SummaryResults { get; set; }
        private DetailBand _detailBand;


        /// <summary>
        /// Report footer band created by CreateLayout. AdjustBandHeights shrinks it to fit its
        /// controls.
        /// </summary>
        private ReportFooterBand _footerBand;

        /// <summary>
        /// Set by CreateGroupHeader when a group starts on a new page with page numbering reset.
        /// CreateLayout then ties the page number control to a group band.
        /// </summary>
        private bool _resetPageNumber;

        /// <summary>
        /// Smallest X of any report or group total placed so far. CreateLayout starts it at 99999
        /// so the first real total lowers it. AdjustGroupFooterLabels trims or moves footer
        /// captions that reach this X.
        /// </summary>
        private float _leftMostTotal;

        /// <summary>
        /// The first constant is the gap MoveToNextPosition adds after each column. The second is
        /// the vertical gap used when fields or headings stack. The third is added to the page
        /// header and to non-empty group bands after they shrink to their content.
        /// AdjustGroupFooterLabels also uses it as a width threshold, removing any trimmed caption
        /// narrower than it.
        /// </summary>
        private const float HORIZONTAL_COLUMN_SPACING = 5;
        private const float VERTICAL_ROW_SPACING = 0;
        private const float BAND_HEIGHT_PADDING = 10;
        private List<IReportField> _reportFields;
        /// <summary>
        /// Evaluator from the report's EvaluatorFactory, handed to the layout helper and used when
        /// measuring content. It is only assigned when the report has a factory.
        /// </summary>
        private IEvaluator<string> _evaluator;
        /// <summary>
        /// Set to true in CreateLayout when there is no column heading template, and then passed to
        /// the helper whenever a heading is created. CreateDataOnlyLayout reads it to decide
        /// whether to build a header band. Nothing in this class sets it back to false, so the
        /// value carries over to later calls on the same instance.
        /// </summary>
        private bool _hideColumnHeadings = false;

        /// <summary>
        /// Layout class to instantiate. CreateDataOnlyLayout creates it through Activator, so it
        /// needs a public parameterless constructor. CreateLayout passes it to the layout helper
        /// instead.
        /// </summary>
        public Type ReportLayoutType { get; set; }


        /// <summary>
        /// Keeps the localizer and builds the layout helper from the injected services. The layout
        /// type defaults to MainReportLayout until a caller changes it.
        /// </summary>
        public QuickReportCreator(DrasaLio.Localization.ILocalizer localizer, IApplicationSettings appsettings, IUserSettingsCollection users, ISecurity security, IReportEngine reportEngine)
        {
            _localizer = localizer;
            _layoutHelper = new QuickReportLayoutHelper(_localizer, appsettings, users, security, reportEngine);
            ReportLayoutType = typeof(MainReportLayout);
        }

        /// <summary>
        /// Builds a plain tabular layout: a detail band with one bound label per displayed field,
        /// placed side by side from X = 0 with no gap. Unless headings are hidden, a report header
        /// band holds a heading of matching width above each label. No templates, group bands or
        /// totals are created. For summary reports only grouped fields, summarised fields and
        /// fields shown in a group header are included. Returns the ReportLayout as object.
        /// </summary>
        public object CreateDataOnlyLayout(IReport report, CancellationToken ct)
        {
            _report = (QuickReport)report;
            _reportFields = report.GetFields();
            if (_report.EvaluatorFactory != null)
            {
                _evaluator = _report.EvaluatorFactory.GetEvaluator(_layoutHelper);
            }
            _layoutHelper.Evaluator = _evaluator;
            // A fresh layout of ReportLayoutType. The report name goes through CleanName, and a
            // null or empty name becomes "report".
            _reportLayout = (ReportLayout)Activator.CreateInstance(ReportLayoutType);
            if (String.IsNullOrEmpty(report.Name))
                _reportLayout.Name = "report";
            else
                _reportLayout.Name = DrasaLio.Library.StringFunctions.CleanName(report.Name);
            _reportLayout.ReportPrintOptions.PrintOnEmptyDataSource = _report.AllowEmptyResultSet;
            IEnumerable<IReportField> fields;

            if (_report.Summary)
            {
                fields = _reportFields.Where(f => f.Display && (f.Group > 0 || f.SummaryType != SummaryTypes.None || ((QuickReportField)f).InGroupHeader != null));
            }
            else
            {
                fields = _reportFields.Where(f => f.Display);
            }
            // Binding happens before any labels are sized, because the AutoFit measurement below
            // reads the layout's DataSource and is skipped when binding leaves it null.
            SetDataBinding(_report, _report.ResultSet, _reportLayout);

            // The detail band always exists. The header band for headings is only created when
            // headings are not hidden, so later heading steps check the same flag.
            _detailBand = (DetailBand)LayoutHelper.CreateBand(_reportLayout, BandKind.Detail);
            if (!_hideColumnHeadings)
            {
                // No page headers if there are no column headings
                _columnHeaderContainer = LayoutHelper.CreateBand(_reportLayout, BandKind.ReportHeader);
            }

            // Establish report header/footer banding for use by linked reports
            if (_report.LinkedReports.All(x => x.Type == LinkedReportTypes.HeaderOrFooter && (x.Location == LinkedReportLocation.ReportFooter || x.Location == LinkedReportLocation.ReportHeader)))
            {
                // All is true for an empty list, so a report without linked reports also reaches
                // HandleLinkedReports. A report footer band is only added when some linked report
                // targets it.
                if (_report.LinkedReports.Any(x => x.Location == LinkedReportLocation.ReportFooter))
                {
                    LayoutHelper.CreateBand(_reportLayout, BandKind.ReportFooter);
                }
                _layoutHelper.HandleLinkedReports(_report, _reportLayout, true, ct);
            }

            PointF rowPosition = new PointF
            {
                X = 0
            };
            foreach (QuickReportField repField in fields)
            {
                // Each field gets a detail label named after its result-set column, made unique
                // within the layout, and a heading with the same name plus _Heading.
                var label = new XRLabel { Name = LayoutHelper.GetUniqueName(repField.ResultSetFieldName, _reportLayout) };

                var columnHeading = (XRLabel)Activator.CreateInstance(typeof(SQLabel));
                columnHeading.Name = label.Name + "_Heading";

                // Localizable reports show DisplayHeading and others show the raw Heading. The
                // heading is then sized to its text before the column width is decided.
                if (report.Localizable)
                    columnHeading.Text = repField.DisplayHeading;
                else
                    columnHeading.Text = repField.Heading;

                var headingSize = LayoutHelper.GetObjectSizeFromText(columnHeading);

                columnHeading.WidthF = headingSize.Width;
                columnHeading.LeftF = rowPosition.X;

                if (!_hideColumnHeadings)
                {
                    _columnHeaderContainer.Controls.Add(columnHeading);
                }

                // With AutoFit and a data source, the width comes from the measured content,
                // unless the measured height is zero, in which case the fixed rule is used
                // instead. The fixed rule is Width times 100 with a floor of 1, so Width 0 or 1
                // gives 100 and Width 3 gives 300. Wrapping is only configured on the fixed-width
                // path.
                if (repField.AutoFit && _reportLayout.DataSource != null)
                {
                    var dt = (DataTable)_reportLayout.DataSource;
                    var size = _layoutHelper.GetObjectSizeFromContent(label, dt, repField, _evaluator);
                    if (size.Height == 0)
                    {
                        label.WidthF = Math.Max(repField.Width, 1) * 100;
                    }
                    else
                    {
                        label.WidthF = size.Width;
                    }
                }
                else
                {
                    label.WidthF = Math.Max(repField.Width, 1) * 100;
                    _layoutHelper.SetWrapping(repField, label);
                }

                _detailBand.Controls.Add(label);

                // The label is bound to the field's column through the shared helper, then placed
                // at the running X.
                var lastField = LayoutHelper.GetField(repField);
                LayoutHelper.SetDataBinding(repField, label, lastField);
                label.LeftF = rowPosition.X;

                // Heading and label end up the same width, the wider of the two, so columns line
                // up. The next column starts at this column's right edge with no spacing, unlike
                // the full layout.
                if (columnHeading.WidthF > label.WidthF)
                    label.WidthF = columnHeading.WidthF;
                else
                    columnHeading.WidthF = label.WidthF;

                rowPosition.X += label.WidthF;
            }

            // Both bands shrink to the least height their controls need.
            _layoutHelper.SetContainerHeightToMinimum(_detailBand);
            if (!_hideColumnHeadings)
            {
                _layoutHelper.SetContainerHeightToMinimum(_columnHeaderContainer);
            }
            return _reportLayout;
        }

        /// <summary>
        /// Builds the full layout from the layout the helper creates, and the order of steps
        /// matters. Data is bound first so content can be measured. Group bands exist before detail
        /// fields are added, because totals are placed into each group band. The detail pass sets
        /// _leftMostTotal, which AdjustGroupFooterLabels needs. Template objects are removed before
        /// band heights shrink, and summary types switched to Sum are restored last.
        /// </summary>
        public object CreateLayout(IReport report, CancellationToken ct)
        {
            _report = (QuickReport)report;
            _reportFields = report.GetFields();
            if (_report.EvaluatorFactory != null)
            {
                _evaluator = _report.EvaluatorFactory.GetEvaluator(_layoutHelper);
            }
            _layoutHelper.ReportLayoutType = ReportLayoutType;
            _layoutHelper.Evaluator = _evaluator;
            _reportLayout = _layoutHelper.CreateReport(report, true);
            // Starting high means the first real total position always replaces this value.
            _leftMostTotal = 99999;

            _reportLayout.ReportPrintOptions.PrintOnEmptyDataSource = _report.AllowEmptyResultSet;
            SetDataBinding(_report, _report.ResultSet, _reportLayout);

            _detailBand = (DetailBand)LayoutHelper.CreateBand(_reportLayout, BandKind.Detail);
            // Headings go into the container the helper locates in the layout, not into a new
            // band.
            _columnHeaderContainer = _layoutHelper.FindColumnHeadingContainer(_reportLayout);


            // When a template exists it supplies the style names; otherwise the fixed default
            // names stay. The template variable is reused for the three template lookups below.
            XRControl fieldTemplate = _layoutHelper.GetTemplate("DETAILBANDFIELDTEMPLATE");


            _fieldStyles.StyleName = "DetailBandFieldStyle";
            if (fieldTemplate != null)
            {
                _fieldStyles.StyleName = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.Style);
                _fieldStyles.OddStyleName = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.OddStyle);
                _fieldStyles.EvenStyleName = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.EvenStyle);
            }
            _summaryStyles.StyleName = "SummaryFieldStyle";
            fieldTemplate = _layoutHelper.GetTemplate("SUMMARYFIELDTEMPLATE");
            if (fieldTemplate != null)
            {
                _summaryStyles.StyleName = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.Style);
            }


            // A missing column heading template hides column headings for the rest of this build
            // and for later builds on this instance.
            fieldTemplate = _layoutHelper.GetTemplate("COLUMNHEADINGTEMPLATE");
            _colHeadingStyleName = "ColumnHeadingStyle";
            if (fieldTemplate != null)
            {
                _colHeadingStyleName = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.Style);
            }
            else
            {
                // No page headers if there are no column headings
                _hideColumnHeadings = true;
            }

            // The footer band must exist before AddFieldsToDetailBand, which looks it up by
            // BandKind.ReportFooter to place report totals.
            _footerBand = (ReportFooterBand)LayoutHelper.CreateBand(_reportLayout, BandKind.ReportFooter);

            // Sorts are added after the group bands. AddFieldsToDetailBand returns the next free
            // row position, which AdjustTemplateObjects uses to shift the remaining template
            // objects. Only after that are the group footer captions adjusted against the
            // left-most total.
            CreateGroupBands();
            LayoutHelper.AddSortsToReport(_report, _reportLayout);
            PointF detailRowPosition = AddFieldsToDetailBand();
            LayoutHelper.AdjustTemplateObjects(_reportLayout, detailRowPosition);
            AdjustGroupFooterLabels();

            if (_report.EnableHyperlinks)
                _layoutHelper.HandleLinkedReports(_report, _reportLayout, false, ct);

            if (report.Localizable)
                _layoutHelper.LocalizeReport(_reportLayout);

            // This makes the page number restart at 1 when the last (bottom-most) group field changes
            if (_resetPageNumber)
            {
                // GetBandByType returns one band, and enumerating it walks that band's controls.
                // The first page number control showing Number or NumberOfTotal gets the group
                // header with the highest Level as its running band, so its count restarts for
                // each instance of that group.
                foreach (object b in _reportLayout.Bands.GetBandByType(typeof(PageHeaderBand)))
                {
                    if (b is XRPageInfo pageInfo)
                    {
                        if (pageInfo.PageInfo == PageInfo.NumberOfTotal || pageInfo.PageInfo == PageInfo.Number)
                        {
                            pageInfo.RunningBand = GetTopMostGroupHeaderBand();
                            break;
                        }
                    }
                }
            }

            // Headings are aligned first. The bottom of the last heading row then decides how far
            // the other objects in the heading area grow or move.
            float bottomHeading = BottomAlignColumnHeadings();
            AdjustColumnHeadingObjects(bottomHeading);

            // Templates are removed before the heights shrink, so band sizes follow only the
            // generated controls.
            _layoutHelper.RemoveTemplateObjects(_reportLayout);
            AdjustBandHeights();
            // Summary types changed for the layout pass are put back on the report fields, leaving
            // the definition as it was before the call.
            RestoreSummaryTypes();
            return _reportLayout;
        }

        /// <summary>
        /// Creates a header band, and when needed a footer band, for each grouped field, taking the
        /// highest Group number first. The first field handled gets level 1, which becomes band
        /// Level 0, the group DevExpress prints nearest the detail rows. Summary reports leave out
        /// the field with the highest Group number, which AddFieldsToDetailBand shows as a detail
        /// column instead. Such reports need at least one grouped field, because Max on an empty
        /// sequence throws.
        /// </summary>
        private void CreateGroupBands()
        {
            int level = 1;
            PointF groupHeadingPosition = new PointF();

            // Every group gets a footer when any field has a summary and totals go after values.
            // Otherwise only groups whose field asks for a count in its footer get one.
            bool oneGroupHasCount = _reportFields.Any(f => f.SummaryType != SummaryTypes.None) && _report.ShowGroupTotals == TotalLocations.AfterValues;

            IEnumerable<IReportField> fields;

            if (_report.Summary)
            {
                int lastGroup = _reportFields.Where(f => f.Group > 0).Max(f => f.Group);
                fields = _reportFields.Where(f => f.Group > 0 && f.Group < lastGroup).OrderByDescending(f => f.Group);
            }
            else
            {
                fields = _reportFields.Where(f => f.Group > 0).OrderByDescending(f => f.Group);
            }


            if (fields.Any())
            {
                foreach (QuickReportField repField in fields.Cast<QuickReportField>())
                {
                    _layoutHelper.GetTemplate("GROUPHEADINGTEMPLATE", level);
                    _layoutHelper.GetTemplate("GROUPFIELDTEMPLATE", level);
                    // The heading position starts at the level's template position and is advanced
                    // by each field added to this header.
                    groupHeadingPosition = _layoutHelper.GetPositionFromTemplate("GROUPHEADINGTEMPLATE", level);
                    var groupHeaderBand = CreateGroupHeader(level, repField);
                    HandleGroupSorting(groupHeaderBand);
                    if (repField.Display)
                        AddFieldToGroupHeader(level, repField, groupHeaderBand, ref groupHeadingPosition, repField.StackFieldsInGroupHeader);

                    // The count label goes right after the footer's totals caption, at the
                    // caption's top.
                    if (oneGroupHasCount || repField.IncludeCountInGroupFooter)
                    {
                        var groupFooterBand = CreateGroupFooter(level, repField);
                        var groupFooterLabel = AddGroupFooterObject(level, repField, groupFooterBand);
                        if (repField.IncludeCountInGroupFooter)
                        {
                            groupHeadingPosition.X = groupFooterLabel.LeftF + groupFooterLabel.WidthF;
                            groupHeadingPosition.Y = groupFooterLabel.TopF;
                            AddGroupCountToGroupFooter(level, repField, groupFooterBand, groupHeadingPosition);
                        }
                    }
                    // Fields marked InGroupHeader for this group field follow it in the same
                    // header, continuing from the shared position, and use the group field's
                    // stacking setting.
                    foreach (QuickReportField inGroupHeaderField in _reportFields.Where(f => (f as QuickReportField).InGroupHeader == repField && f.Display))
                    {
                        AddFieldToGroupHeader(level, inGroupHeaderField, groupHeaderBand, ref groupHeadingPosition, repField.StackFieldsInGroupHeader);
                    }

                    // The level rises with each field, so bands created later get a higher Level
                    // and print further out from the detail rows.
                    level++;
                }
            }
        }

        /// <summary>
        /// When the report defines group sorting, each group header sorts its groups by a summary
        /// of the chosen field. Ascending direction, and any summary type not listed in the switch,
        /// leave the band's existing sort order or function in place.
        /// </summary>
        private void HandleGroupSorting(GroupHeaderBand groupHeaderBand)
        {
            if (_report.GroupSorting != null)
            {
                groupHeaderBand.SortingSummary.Enabled = true;
                groupHeaderBand.SortingSummary.FieldName = _report.GroupSorting.Field.ResultSetFieldName;
                if (_report.GroupSorting.Direction == SortDirection.Descending)
                    groupHeaderBand.SortingSummary.SortOrder = XRColumnSortOrder.Descending;

                switch (_report.GroupSorting.SummaryType)
                {
                    case SummaryTypes.Count:
                        groupHeaderBand.SortingSummary.Function = SortingSummaryFunction.Count;
                        break;

                    case SummaryTypes.CountDistinct:
                        groupHeaderBand.SortingSummary.Function = SortingSummaryFunction.DCount;
                        break;

                    case SummaryTypes.Sum:
                        groupHeaderBand.SortingSummary.Function = SortingSummaryFunction.Sum;
                        break;

                    case SummaryTypes.Max:
                        groupHeaderBand.SortingSummary.Function = SortingSummaryFunction.Max;
                        break;

                    case SummaryTypes.Min:
                        groupHeaderBand.SortingSummary.Function = SortingSummaryFunction.Min;
                        break;

                    case SummaryTypes.Average:
                        groupHeaderBand.SortingSummary.Function = SortingSummaryFunction.Avg;
                        break;
                }
            }
        }

        /// <summary>
        /// Wraps band creation with paging behaviour. Every group header repeats on each page.
        /// StartOnNewPage breaks the page after the header and keeps the header with its first
        /// detail row. FitOnWholePage keeps the whole group together. StartOnNewPageResetPageNumber
        /// does both the page break and the whole-group union, and flags _resetPageNumber for
        /// CreateLayout. The level's template objects are added to the band afterwards.
        /// </summary>
        private GroupHeaderBand CreateGroupHeader(int order, QuickReportField repField)
        {
            GroupHeaderBand groupHeaderBand = CreateGroupHeaderBand(repField, order);
            groupHeaderBand.RepeatEveryPage = true;

            switch (repField.GroupStart)
            {
                case GroupStartTypes.ContinueOnSamePage:
                    groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.None;
                    break;

                case GroupStartTypes.StartOnNewPage:
                    groupHeaderBand.PageBreak = DevExpress.XtraReports.UI.PageBreak.AfterBand;
                    groupHeaderBand.GroupUnion = DevExpress.XtraReports.UI.GroupUnion.WithFirstDetail;
                    break;

                case GroupStartTypes.FitOnWholePage:
                    groupHeaderBand.GroupUnion = GroupUnion.WholePage;
                    break;

                case GroupStartTypes.StartOnNewPageResetPageNumber:
                    groupHeaderBand.PageBreak = PageBreak.AfterBand;
                    groupHeaderBand.GroupUnion = GroupUnion.WholePage;
                    _resetPageNumber = true;
                    break;
            }

            _layoutHelper.AddTemplateObjectsToBand(groupHeaderBand);

            return groupHeaderBand;
        }

        /// <summary>
        /// Creates the header band named GroupHeader plus the field's Group number, at Level =
        /// level - 1, groups it by one field and adds it to the layout. The sort follows
        /// GroupDirection, except in summary reports, where the group field is added unsorted.
        /// </summary>
        private GroupHeaderBand CreateGroupHeaderBand(QuickReportField repField, int level)
        {
            var groupHeaderBand = new GroupHeaderBand
            {
                Name = "GroupHeader" + repField.Group,
                Level = level - 1
            };
            GroupHeaderBand reverseBand = groupHeaderBand;

            XRColumnSortOrder sort;
            if (repField.GroupDirection == SortDirection.Descending)
                sort = XRColumnSortOrder.Descending;
            else
                sort = XRColumnSortOrder.Ascending;
            if (_report.Summary)
                sort = XRColumnSortOrder.None;


            string field;
            // A DateTime field with a DateFormat is grouped on a calculated field that the helper
            // builds for that format. Summary reports and other fields group on the plain field
            // name.
            if (!_report.Summary && repField.DateFormat != DateFormats.None && repField.Field.EffectiveDataType == typeof(DateTime))
            {
                field = LayoutHelper.CreateDateFormatCalcField(repField, _reportLayout);
            }
            else
            {
                field = StringFunctions.GetFieldName(LayoutHelper.GetField(repField));
            }

            reverseBand.GroupFields.Add(new GroupField(field, sort));

            _reportLayout.Bands.Add(reverseBand);
            return reverseBand;
        }

        /// <summary>
        /// Adds a heading label (heading text plus a colon) and a bound field object to a group
        /// header, or to the level's heading panel, starting at position. Position is passed by
        /// reference so the next field continues from it. Stacked fields move position.Y below the
        /// object. Otherwise position.X moves right, the page may switch to landscape, and with
        /// RespectPageWidth an overflowing pair wraps to a new line. Returns the field object.
        /// </summary>
        private XRControl AddFieldToGroupHeader(int order, QuickReportField repField, GroupHeaderBand groupHeaderBand, ref PointF position, bool stackFields)
        {
            // Fields go into the level's heading panel when one exists, and otherwise straight
            // into the band.
            XRControl container = groupHeaderBand;
            var groupHeadingContainer = GetGroupHeadingContainer(order);
            if (groupHeadingContainer != null)
            {
                container = groupHeadingContainer;
            }
            XRControl fieldTemplate = _layoutHelper.GetTemplate("GROUPHEADINGTEMPLATE", order);
            string style = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupHeadingStyle", order, "");
            if (fieldTemplate != null)
            {
                style = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.Style);
            }
            // The heading style comes from the level's heading template when present, or else from
            // the level-specific GroupHeadingStyle name.
            var heading = (XRLabel)LayoutHelper.CreateLabel(container, repField.ResultSetFieldName + "_Heading", position, style);


            if (_report.Localizable)
                heading.Text = repField.DisplayHeading + ":";
            else
                heading.Text = repField.Heading + ":";

            SizeF headingSize = LayoutHelper.GetObjectSizeFromText(heading);

            // The heading is sized to its own text; Multiline lets longer text break inside that
            // size.
            heading.Multiline = true;

            heading.WidthF = headingSize.Width;
            heading.HeightF = headingSize.Height;

            // The field object starts one column gap to the right of the heading.
            float x = MoveToNextPosition(heading.LeftF, heading.WidthF);
            fieldTemplate = _layoutHelper.GetTemplate("GROUPFIELDTEMPLATE", order);
            Styles styles = new Styles() { StyleName = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupFieldStyle", order, "") };
            if (fieldTemplate != null)
            {
                styles.StyleName = LayoutHelper.GetStyleFromTemplate(fieldTemplate, LayoutHelper.StyleType.Style);
            }
            // Field objects use the level's field template style or the GroupFieldStyle for that
            // level, and are named after the result-set column.
            XRControl reportObject = _layoutHelper.CreateReportObject(repField, repField.ControlType, styles, _reportLayout, container, repField.ResultSetFieldName);
            reportObject.LeftF = x;
            reportObject.TopF = position.Y;
            if (stackFields)
            {
                position.Y = reportObject.TopF + reportObject.HeightF + VERTICAL_ROW_SPACING;
            }
            else
            {
                // Example: a page 850 wide with 50 margins on each side gives 750. An object at X
                // 700 and 100 wide ends at 800, so a portrait report whose layout is still
                // portrait switches to landscape, and the usable width is recomputed from the new
                // page width.
                position.X = MoveToNextPosition(reportObject.LeftF, reportObject.WidthF);
                int reportWidth = Convert.ToInt32(_reportLayout.PageWidth - _reportLayout.Margins.Left - _reportLayout.Margins.Right);
                bool changedToLandscape = false;
                int initialWidth = reportWidth;
                if (reportObject.LeftF + reportObject.WidthF > reportWidth && _report.Orientation == OrientationType.Portrait && !_reportLayout.Landscape)
                {
                    _reportLayout.Landscape = true;
                    reportWidth = Convert.ToInt32(_reportLayout.PageWidth - _reportLayout.Margins.Left - _reportLayout.Margins.Right);
                    changedToLandscape = true;
                }

                // If the object still overflows and the report respects page width, heading and
                // object move to a new line. The new line starts at the template's X, just below
                // the object's old bottom, and position.X moves past the object. If landscape was
                // switched on above and the object now ends within the original width, the layout
                // goes back to portrait.
                if (reportObject.LeftF + reportObject.WidthF > reportWidth && _report.RespectPageWidth)
                {
                    PointF headingPosition = _layoutHelper.GetPositionFromTemplate("GROUPHEADINGTEMPLATE", order);
                    position.X = headingPosition.X;
                    position.Y = reportObject.TopF + reportObject.HeightF + VERTICAL_ROW_SPACING;
                    heading.LeftF = position.X;
                    heading.TopF = position.Y;
                    position.X = MoveToNextPosition(heading.LeftF, heading.WidthF);
                    reportObject.LeftF = position.X;
                    reportObject.TopF = position.Y;
                    position.X = MoveToNextPosition(reportObject.LeftF, reportObject.WidthF);
                    if (changedToLandscape && reportObject.LeftF + reportObject.WidthF < initialWidth)
                        _reportLayout.Landscape = false;
                }
            }
            return reportObject;
        }

        /// <summary>
        /// Returns the level's GROUPHEADINGPANEL when that level's heading template sits inside an
        /// XRPanel; otherwise null, and callers use the band itself.
        /// </summary>
        private XRControl GetGroupHeadingContainer(int order)
        {
            XRControl field = _layoutHelper.GetTemplate("GROUPHEADINGTEMPLATE", order);
            XRControl container = null;
            if (field != null && field.Parent is XRPanel)
            {
                container = _layoutHelper.GetPanel("GROUPHEADINGPANEL", order);
            }
            return container;
        }

        private GroupFooterBand CreateGroupFooter(int order, QuickReportField repField)
        {
            GroupFooterBand groupFooterBand = CreateGroupFooterBand(repField, order);
            _layoutHelper.AddTemplateObjectsToBand(groupFooterBand);
            return groupFooterBand;
        }

        /// <summary>
        /// Footer band named GroupFooter plus the Group number, at the same Level as its header.
        /// The shared number lets other methods find a header's footer by swapping Header and
        /// Footer in the name. It starts at height zero, and AdjustBandHeights sizes it later.
        /// </summary>
        private GroupFooterBand CreateGroupFooterBand(QuickReportField repField, int level)
        {
            var groupFooterBand = new GroupFooterBand
            {
                Name = "GroupFooter" + repField.Group,
                Level = level - 1,
                HeightF = 0
            };
            _reportLayout.Bands.Add(groupFooterBand);
            return groupFooterBand;
        }

        /// <summary>
        /// Creates the totals caption for a group footer at the footer template position, tagged
        /// GroupFooterLabel so AdjustGroupFooterLabels can find it. For a displayed group field,
        /// the localized groupTotals text becomes an expression over the field's value, with {0}
        /// replaced by the field's format when that format is static. For a hidden field the
        /// caption is plain localized Totals: text.
        /// </summary>
        private XRLabel AddGroupFooterObject(int order, QuickReportField repField, GroupFooterBand groupFooterBand)
        {
            PointF position = _layoutHelper.GetPositionFromTemplate("GROUPFOOTERTEMPLATE");

            XRControl template = _layoutHelper.GetTemplate("GROUPFOOTERTEMPLATE", order);
            string footerStyle = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupFooterStyle", order, "");

            if (template != null)
            {
                footerStyle = LayoutHelper.GetStyleFromTemplate(template, LayoutHelper.StyleType.Style);
            }
            var footer = LayoutHelper.CreateLabel(groupFooterBand, repField.ResultSetFieldName + "_Footer", position,
                footerStyle);
            footer.Tag = "GroupFooterLabel";

            string label;
            string totalsStr;
            SizeF dataSummarySize;

            if (repField.Display)
            {
                ReportLayout reportLayout = ((ReportLayout)groupFooterBand.Report);
                label = _localizer.LanguageResources["groupTotals"];
                totalsStr = label;
                var format = repField.EffectiveFormat;
                if (!string.IsNullOrEmpty(format) && !repField.DynamicFormat)
                {
                    label = label.Replace("{0}", format);
                }
                LayoutHelper.SetExpressionBinding(repField.ResultSetFieldName, label, footer, nameof(XRControl.Text));
                var dt = (DataTable)reportLayout.DataSource;
                // The data width is measured from the actual rows in the layout's DataSource.
                dataSummarySize = _layoutHelper.GetObjectSizeFromContent(footer, dt, repField, _evaluator);
            }
            else
            {
                label = _localizer.LanguageResources["Totals:"];
                totalsStr = label;
                footer.Text = label;
                dataSummarySize = new SizeF(0, 0);
            }
            // The caption's width is the measured data width plus the width of the caption text
            // with {0} removed, so both fit. Its height is that of the caption text alone. A
            // hidden field contributes no data width.
            label = totalsStr.Replace("{0}", "");
            var summarySize = LayoutHelper.GetObjectSizeFromString(footer, label);
            footer.WidthF = dataSummarySize.Width + summarySize.Width;
            footer.HeightF = summarySize.Height;

            return footer;
        }

        /// <summary>
        /// Places the group's row count at the given position, normally right after the totals
        /// caption. The label is tagged GroupCount for AdjustGroupFooterLabels. Its X also feeds
        /// _leftMostTotal, so captions are trimmed against counts as well as totals.
        /// </summary>
        private void AddGroupCountToGroupFooter(int order, QuickReportField repField, GroupFooterBand groupFooterBand, PointF position)
        {
            var style = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupCountStyle", order, "");
            var totalCountFooter = LayoutHelper.CreateLabel(groupFooterBand, repField.ResultSetFieldName + "_Count", position, style);
            // Existing bindings are replaced by a sumCount over the field, running per group, so
            // each group footer shows that group's row count.
            totalCountFooter.ExpressionBindings.Clear();
            totalCountFooter.Summary.Running = SummaryRunning.Group;
            string resultsetfieldname = "[" + repField.ResultSetFieldName + "]";
            string countExpression = "sumCount( " + resultsetfieldname + " )";
            var countExpressionBinding = new ExpressionBinding("BeforePrint", "Text", countExpression);
            totalCountFooter.ExpressionBindings.Add(countExpressionBinding);

            var recordsStr = _localizer.LanguageResources["records"];
            totalCountFooter.Summary.FormatString = "{0} " + recordsStr;
            totalCountFooter.Tag = "GroupCount";
            // The label is sized for the text 99999 followed by the localized records word, which
            // leaves room for counts up to five digits.
            var countSize = LayoutHelper.GetObjectSizeFromString(groupFooterBand, string.Format(totalCountFooter.Summary.FormatString, 99999));
            totalCountFooter.WidthF = countSize.Width;
            totalCountFooter.HeightF = countSize.Height;

            if (position.X < _leftMostTotal)
                _leftMostTotal = position.X;
        }

        /// <summary>
        /// Lays out the detail columns left to right from the detail template position, each with a
        /// column heading. A summarised field also gets a total in each group band and in the
        /// report footer, and some fields get a percent-of-total column. Columns wrap to new rows
        /// when RespectPageWidth is set and the printable width is exceeded. Returns the position
        /// after the last column, which CreateLayout passes to AdjustTemplateObjects.
        /// </summary>
        private PointF AddFieldsToDetailBand()
        {
            XRLabel summaryObject = null;
            QuickReportField previousField = new QuickReportField();
            // We need to keep track of the last position so the next column can be placed next to it
            var rowPosition = _layoutHelper.GetPositionFromTemplate("DETAILBANDFIELDTEMPLATE");
            PointF firstColumnLeftPosition = new PointF(rowPosition.X, rowPosition.Y);
            PointF columnHeadingPosition = _layoutHelper.GetPositionFromTemplate("COLUMNHEADINGTEMPLATE");
            PointF summaryPosition = _layoutHelper.GetPositionFromTemplate("SUMMARYFIELDTEMPLATE");
            PointF groupFooterSummaryPosition = _layoutHelper.GetPositionFromTemplate("GROUPFOOTERSUMMARYFIELDTEMPLATE");
            PointF percentPosition = new PointF();
            // rowTop and columnTop track the lowest bottom of any detail object and heading so
            // far, and rowBottom the lowest report total. A wrapped column starts at these values.
            float rowTop = 0;
            float columnTop = 0;
            float rowBottom = 0;


            // The report footer band created earlier in CreateLayout; report totals for each
            // column go here.
            ReportFooterBand reportFooterBand = (ReportFooterBand)_reportLayout.Bands[BandKind.ReportFooter];

            List<XRControl> reportObjects = new List<XRControl>();

            IEnumerable<IReportField> columnFields;
            // Summary reports show as columns the field with the highest Group number, summarised
            // fields, and fields placed in that field's group header. Detail reports show
            // displayed fields that are neither grouped nor placed in a group header.
            if (_report.Summary)
            {
                IReportField lastGroup = _reportFields.Where(f => f.Group > 0).OrderByDescending(f => f.Group).First();
                columnFields = _reportFields.Where(f => f.Display && (f == lastGroup || f.SummaryType != SummaryTypes.None || (f as QuickReportField).InGroupHeader == lastGroup));
            }
            else
            {
                columnFields = _reportFields.Where(f => f.Display && f.Group == 0 && ((QuickReportField)f).InGroupHeader == null);
            }

            var reportWidth = Convert.ToInt32(_reportLayout.PageWidth - _reportLayout.Margins.Left - _reportLayout.Margins.Right);

            // Add detail band fields
            foreach (QuickReportField repField in columnFields.Cast<QuickReportField>())
            {
                // While a summary report is laid out, Count and CountDistinct fields total with
                // Sum. The original type is kept in SwappedToSum and restored at the end of
                // CreateLayout.
                if (_report.Summary)
                {
                    if (repField.SummaryType == SummaryTypes.Count || repField.SummaryType == SummaryTypes.CountDistinct)
                    {
                        SwappedToSum.Add(repField, repField.SummaryType);
                        repField.SummaryType = SummaryTypes.Sum;
                    }
                }
                var reportObject = _layoutHelper.CreateReportObject(repField, repField.ControlType, _fieldStyles, _reportLayout, _detailBand, repField.ResultSetFieldName);

                _layoutHelper.SetConditionalFormatting(repField.ConditionalFormats, repField.ResultSetFieldName, reportObject, _reportLayout);
                float width = reportObject.WidthF;
                reportObject.TopF = rowPosition.Y;
                // A field with a HorizontalPosition is placed at the left of the detail control
                // tagged with that field. If that field is the one just placed, the running X goes
                // back to its left and the width becomes the wider of the two, so the next column
                // continues after both. Otherwise only the left edge is copied.
                if (repField.HorizontalPosition != null)
                {
                    foreach (XRControl sibling in _detailBand)
                        if (sibling.Tag == repField.HorizontalPosition)
                        {
                            reportObject.LeftF = sibling.LeftF;
                            if (repField.HorizontalPosition != previousField)
                            {
                                break; // get the left position and then quit looking.
                            }
                            rowPosition.X = reportObject.LeftF;
                            width = Math.Max(width, sibling.WidthF);
                            break;
                        }
                }
                else
                {
                    reportObject.LeftF = rowPosition.X;
                }

                // A fixed-width field with Width 0, or any object wider than 500, stretches to the
                // right edge of the printable width and is recorded as wide.
                if ((!repField.AutoFit && repField.Width == 0) || reportObject.WidthF > 500)
                {
                    var w = reportWidth - reportObject.LeftF;
                    reportObject.WidthF = w;
                    // a way to keep track of wide fields
                    reportObjects.Add(reportObject);
                }
                // When a column overflows and wide fields exist, the overflow is split evenly
                // among the wide fields on its row. Example: printable width 750 and a column at X
                // 600, 300 wide, overflows by 150. With two wide fields each shrinks by 75,
                // provided it stays at least 50 wide. Controls to its right on that row, and their
                // headings, shift left by 75.
                if ((reportObject.LeftF + reportObject.WidthF > reportWidth) && reportObjects.Count > 0)
                {
                    var diff = reportWidth - reportObject.LeftF - reportObject.WidthF;
                    float shareDiff = diff / reportObjects.Count;
                    foreach (var wide in reportObjects.Where(x => x.TopF == reportObject.TopF))
                    {
                        var w = wide.WidthF + shareDiff;
                        if (w >= 50)
                        {
                            wide.WidthF = w;
                            var hdr = _columnHeaderContainer.FindControl(((QuickReportField)wide.Tag).ResultSetFieldName + "_Heading", true);
                            if (hdr != null)
                            {
                                hdr.WidthF += shareDiff;
                            }
                            foreach (XRControl c in _detailBand.Controls)
                            {
                                if (c.LeftF > wide.LeftF && c.TopF == reportObject.TopF)
                                {
                                    c.LeftF += shareDiff;
                                    hdr = _columnHeaderContainer.FindControl(((QuickReportField)c.Tag).ResultSetFieldName + "_Heading", true);
                                    if (hdr != null)
                                    {
                                        hdr.LeftF += shareDiff;
                                    }

                                }
                            }
                        }
                        // The running X follows the current column's left edge, which may just
                        // have moved.
                        rowPosition.X = reportObject.LeftF;
                    }
                }
                float headingTop = columnHeadingPosition.Y;
                string heading = repField.Heading;
                if (_report.Localizable)
                    heading = repField.DisplayHeading;

                // The heading sits at the heading template's top, is sized against the field
                // object, and is told whether the column has a fixed width.
                bool reportHasColWidth = !repField.AutoFit && (repField.Width != 0);
                XRLabel label = LayoutHelper.CreateColumnHeadingForField(heading,
                    repField.ResultSetFieldName + "_Heading", _colHeadingStyleName, headingTop, reportObject,
                    _columnHeaderContainer, reportHasColWidth, _hideColumnHeadings);

                // A summarised field gets totals in the group bands. When totals go after values,
                // each group footer gets one; when they go before values, each group header gets
                // one. Each total is aligned with the column's X. A report total then goes into
                // the report footer.
                if (repField.SummaryType != SummaryTypes.None)
                {
                    Styles summaryStyles = new Styles();
                    foreach (Band band in _reportLayout.Bands.Cast<Band>().Where(x => x is GroupFooterBand && _report.ShowGroupTotals == TotalLocations.AfterValues || x is GroupHeaderBand && _report.ShowGroupTotals == TotalLocations.BeforeValues))
                    {
                        groupFooterSummaryPosition.X = rowPosition.X;
                        int arg = ((GroupBand)band).Level + 1;
                        XRControl parentBand = band;
                        string style;
                        // In a group header the total uses the group field style and the level's
                        // heading panel, if there is one, and starts at the group field template's
                        // top. When controls already reach past the column's X, it drops to the
                        // bottom of the last control in the container, and a panel grows by the
                        // same amount.
                        if (band is GroupHeaderBand)
                        {
                            XRControl groupTemplate = _layoutHelper.GetTemplate("GROUPFIELDTEMPLATE", arg);
                            style = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupFieldStyle", arg, "");
                            if (groupTemplate != null)
                            {
                                style = LayoutHelper.GetStyleFromTemplate(groupTemplate, LayoutHelper.StyleType.Style);
                            }
                            XRControl container = GetGroupHeadingContainer(arg);
                            if (container != null)
                            {
                                parentBand = container;
                            }
                            float templateTop = groupTemplate?.TopF ?? 0;
                            groupFooterSummaryPosition.Y = templateTop;
                            // Find bottom most object and adjust group footer summary position accordingly
                            PointF rightMostPosition = FindRightMostObjectInContainer(parentBand);
                            if (rightMostPosition.X > groupFooterSummaryPosition.X)
                            {
                                groupFooterSummaryPosition.Y = rightMostPosition.Y;
                                if (parentBand is XRPanel)
                                    parentBand.HeightF += groupFooterSummaryPosition.Y - templateTop;
                            }
                        }
                        else
                        {
                            XRControl groupTemplate = _layoutHelper.GetTemplate("GROUPFOOTERSUMMARYFIELDTEMPLATE", arg);
                            style = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupFooterSummaryFieldStyle", arg, "");
                            if (groupTemplate != null)
                            {
                                style = LayoutHelper.GetStyleFromTemplate(groupTemplate, LayoutHelper.StyleType.Style);
                            }
                        }
                        summaryStyles.StyleName = style;
                        // With a summary type template for the level, a label naming the summary
                        // type is added at the template's Y and the column's X.
                        XRControl summaryTypeTemplate = _layoutHelper.GetTemplate("GROUPFOOTERSUMMARYTYPETEMPLATE", arg);
                        if (summaryTypeTemplate != null)
                        {
                            var locTemplateStyle = LayoutHelper.GetStyleFromTemplate(summaryTypeTemplate, LayoutHelper.StyleType.Style);
                            PointF summarytypePosition = _layoutHelper.GetPositionFromTemplate("GROUPFOOTERSUMMARYTYPETEMPLATE", arg);
                            summarytypePosition.X = groupFooterSummaryPosition.X;
                            AddSummaryTypeToBand(repField, reportObject, parentBand, summaryStyles, summarytypePosition);
                        }
                        // Group totals run per group. A dynamic format on an XRLabel field and any
                        // conditional formats are copied onto the total.
                        summaryObject = AddSummaryFieldToBand(repField, reportObject, parentBand, summaryStyles, groupFooterSummaryPosition, SummaryRunning.Group);
                        if (repField.DynamicFormat && reportObject is XRLabel)
                        {
                            CreateFormatBindingForSummaryObject(repField, summaryObject);
                        }
                        if (repField.ConditionalFormats.Count > 0)
                        {
                            CreateConditionalFormatsForSummaryObject(summaryObject, repField);
                        }
                    }

                    // The report total sits at the summary template position, moved to the
                    // column's X. The summary type label uses the last group style built above.
                    summaryPosition.X = rowPosition.X;
                    XRControl summaryTemplate = _layoutHelper.GetTemplate("SUMMARYFIELDTYPETEMPLATE");
                    if (summaryTemplate != null)
                    {
                        var locTemplateStyle = LayoutHelper.GetStyleFromTemplate(summaryTemplate, LayoutHelper.StyleType.Style);
                        var summarytypePosition = _layoutHelper.GetPositionFromTemplate("SUMMARYFIELDTYPETEMPLATE");
                        summarytypePosition.X = summaryPosition.X;
                        AddSummaryTypeToBand(repField, reportObject, reportFooterBand, summaryStyles, summarytypePosition);
                    }
                    summaryObject = AddSummaryFieldToBand(repField, reportObject, reportFooterBand, _summaryStyles, summaryPosition, SummaryRunning.Report);
                    if (_report.Summary)
                    {
                        // In summary reports a count total is rewritten from sumCount to sumSum,
                        // adding up the count values held in the bound rows.
                        if (repField.SummaryType == SummaryTypes.Count || repField.SummaryType == SummaryTypes.CountDistinct)
                        {
                            string s = summaryObject.ExpressionBindings[0].Expression;
                            summaryObject.ExpressionBindings[0].Expression = s.Replace("sumCount", "sumSum");
                        }
                    }
                    if (repField.DynamicFormat && reportObject is XRLabel)
                    {
                        CreateFormatBindingForSummaryObject(repField, summaryObject);
                    }
                    if (repField.ConditionalFormats.Count > 0)
                    {
                        CreateConditionalFormatsForSummaryObject(summaryObject, repField);
                    }
                    // Report totals also feed _leftMostTotal, and rowBottom tracks the lowest
                    // total so a wrapped column's total goes below it.
                    if (summaryPosition.X < _leftMostTotal)
                        _leftMostTotal = summaryPosition.X;

                    rowBottom = Math.Max(rowBottom, summaryObject.BottomF);
                }

                var changedToLandscape = false;
                var initialWidth = reportWidth;
                // The same landscape switch as in group headers: a portrait report whose layout is
                // still portrait switches once a column ends past the printable width, and the
                // width is recomputed.
                if (reportObject.LeftF + reportObject.WidthF > reportWidth && _report.Orientation == OrientationType.Portrait && !_reportLayout.Landscape)
                {
                    _reportLayout.Landscape = true;
                    reportWidth = Convert.ToInt32(_reportLayout.PageWidth - _reportLayout.Margins.Left - _reportLayout.Margins.Right);
                    changedToLandscape = true;
                }
                // Wrapping puts the column at the first column's X, below the lowest detail object
                // so far, with its heading below the lowest heading and its report total below the
                // lowest total. As in group headers, landscape is undone when the column now fits
                // the original width.
                if (reportObject.LeftF + reportObject.WidthF > reportWidth && _report.RespectPageWidth)
                {
                    rowPosition.X = firstColumnLeftPosition.X;
                    rowPosition.Y = rowTop;
                    columnHeadingPosition.Y = columnTop;

                    summaryPosition.X = firstColumnLeftPosition.X;
                    summaryPosition.Y = rowBottom;

                    reportObject.LeftF = rowPosition.X;
                    reportObject.TopF = rowPosition.Y;

                    label.LeftF = rowPosition.X;
                    label.TopF = columnHeadingPosition.Y;

                    if (summaryObject != null)
                    {
                        summaryObject.LeftF = summaryPosition.X;
                        summaryObject.TopF = summaryPosition.Y;
                    }
                    if (changedToLandscape && reportObject.LeftF + reportObject.WidthF < initialWidth)
                    {
                        _reportLayout.Landscape = false;
                        reportWidth = initialWidth;
                    }
                }

                // The next column starts one gap after the wider of this object and any sibling it
                // was aligned with. Once that passes the printable width, the next row starts at
                // the first column's X, one object height lower.
                width = Math.Max(width, reportObject.WidthF);
                rowPosition.X = MoveToNextPosition(rowPosition.X, width);

                if (rowPosition.X > reportWidth && _report.RespectPageWidth)
                {
                    rowPosition.X = firstColumnLeftPosition.X;
                    rowPosition.Y += reportObject.HeightF;
                    columnHeadingPosition.Y = columnTop;
                }
                // A percent-of-total column goes right after this column, and the running X moves
                // past it.
                if (repField.ShowPercentOfTotal)
                {
                    percentPosition.X = rowPosition.X;
                    percentPosition.Y = columnHeadingPosition.Y;
                    rowPosition.X = HandlePercentageOfTotal(repField, rowPosition, percentPosition, groupFooterSummaryPosition, _fieldStyles);
                }


                // The bottoms are updated after any move, so a later wrap lands below this column
                // too.
                previousField = repField;
                rowTop = Math.Max(rowTop, reportObject.BottomF);
                columnTop = Math.Max(columnTop, label.BottomF);
            }

            // For summary reports whose last group field asks for a count, a Count column is added
            // at the current position, bound to the field's column name with the _GroupCount
            // suffix. The field's Format and ResultSetFieldName are changed only while the object
            // and heading are created, then put back.
            if (_report.Summary)
            {
                var repField = _reportFields.Where(f => f.Group > 0).OrderByDescending(f => f.Group).First() as QuickReportField;
                if (repField.IncludeCountInGroupFooter)
                {
                    var name = repField.ResultSetFieldName;
                    var format = repField.Format;
                    repField.Format = string.Empty;
                    repField.ResultSetFieldName = repField.ResultSetFieldName + "_GroupCount";

                    var reportObject = _layoutHelper.CreateReportObject(repField, typeof(XRLabel), _fieldStyles, _reportLayout, _detailBand, repField.ResultSetFieldName) as XRLabel;
                    reportObject.TopF = rowPosition.Y;
                    reportObject.LeftF = rowPosition.X;
                    reportObject.FormattingRules.Clear();
                    LayoutHelper.CreateColumnHeadingForField(_localizer.LanguageResources["Count"], repField.ResultSetFieldName + "_Heading", _colHeadingStyleName, columnHeadingPosition.Y, reportObject, _columnHeaderContainer, false, _hideColumnHeadings);
                    repField.ResultSetFieldName = name;
                    repField.Format = format;
                }
            }



            // MoveControlsToDesiredRow calls Max on the fields, which throws on an empty sequence,
            // so it only runs when there is at least one column.
            if (columnFields.Any())
            {
                MoveControlsToDesiredRow(columnFields, _detailBand, _columnHeaderContainer);
            }
            return rowPosition;
        }


        /// <summary>
        /// Adds a label showing the localized name of the field's summary type, placed at the given
        /// position in the band and aligned like the field object. The label's name joins the
        /// result-set column, _totaltype_ and the band name, so each band gets its own label. The
        /// localized name is bound as a quoted string literal, replacing any bindings or formatting
        /// rules the helper created.
        /// </summary>
        private void AddSummaryTypeToBand(QuickReportField repField, XRControl reportObject, XRControl band, Styles styles, PointF summaryTypePosition)
        {
            var summaryObject = _layoutHelper.CreateReportObject(repField, typeof(XRLabel), styles, _reportLayout, band, repField.ResultSetFieldName + "_totaltype_" + band.Name);
            summaryObject.LeftF = summaryTypePosition.X;
            summaryObject.TopF = summaryTypePosition.Y;
            summaryObject.StylePriority.UseTextAlignment = false;
            summaryObject.FormattingRules.Clear();
            summaryObject.ExpressionBindings.Clear();
            summaryObject.TextAlignment = reportObject.TextAlignment;
            var name = "'" + _localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value == repField.SummaryType).SingleOrDefault().LocalizedString + "'";

            summaryObject.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", name));
        }

        /// <summary>
        /// Binds a total's text through DynamicFormatString, using the field's effective format and
        /// value.
        /// </summary>
        private static void CreateFormatBindingForSummaryObject(IReportField repField, XRLabel summaryObject)
        {
            string format;
            string resultsetfieldname = "[" + repField.ResultSetFieldName + "]";
            // The format drops its first and last characters; for example "[abc]" leaves abc.
            // Single quotes are then doubled so the text fits inside a quoted expression literal,
            // turning it's into it''s.
            format = repField.EffectiveFormat.Substring(1, repField.EffectiveFormat.Length - 2);
            format = format.Replace("'", "''");

            string binding = "DynamicFormatString('" + format + "'," + resultsetfieldname + ")";

            var eb = new ExpressionBinding("BeforePrint", "Text", binding);
            summaryObject.ExpressionBindings.Add(eb);
        }

        /// <summary>
        /// For each conditional format of the field, clones the total's current style into a new
        /// style named after the total with _Style plus an index. It then binds StyleName to an Iif
        /// that picks the new style when the condition holds and the previous style when it does
        /// not. Only ForeColor, BackColor and Font properties are copied to the new style; others
        /// are ignored.
        /// </summary>
        private void CreateConditionalFormatsForSummaryObject(XRLabel summaryObject, QuickReportField repField)
        {
            int c = 0;

            foreach (ConditionalFormat format in repField.ConditionalFormats)
            {
                var styleName = summaryObject.Name + "_Style" + c;

                // Get current style and create a new style to use if the criteria is met.
                var originalStyleName = summaryObject.StyleName;
                XRControlStyle controlStyle = new XRControlStyle(_reportLayout.StyleSheet[originalStyleName])
                {
                    Name = styleName
                };
                string condition = format.Condition;
                string resultsetfieldname = "[" + repField.ResultSetFieldName + "]";
                // In a group footer the field in the condition becomes the sum over rows sharing
                // the group value, found through the matching header's first group field. Example:
                // condition Amount > 100 AND Qty < 5 under a Region group becomes ([][[Region] ==
                // [^.Region]].Sum( [Amount] )) > 100 && Qty < 5. Only the field's own name is
                // replaced, matched without regard to case.
                var groupHeaderBand = _reportLayout.Bands.OfType<GroupHeaderBand>().Where(x => x.Name == summaryObject.Band.Name.Replace("Footer", "Header")).SingleOrDefault();
                if (groupHeaderBand != null)
                {
                    var groupFieldName = groupHeaderBand.GroupFields[0].FieldName;
                    resultsetfieldname = $"([][[GroupFieldName] == [^.GroupFieldName]].Sum( {resultsetfieldname} ))".Replace("GroupFieldName", groupFieldName);
                }
                condition = condition.Replace(repField.Field.FieldName, resultsetfieldname, StringComparison.InvariantCultureIgnoreCase);
                condition = condition.Replace(" AND ", " && ", StringComparison.InvariantCultureIgnoreCase);
                condition = condition.Replace(" OR ", " || ", StringComparison.InvariantCultureIgnoreCase);
                // The condition is wrapped into Iif(condition, 'new style', 'previous style'), so
                // the style switches when the report prints.
                condition = "Iif(" + condition + ", style1, style2)";
                condition = condition.Replace("style1", "'" + styleName + "'");
                condition = condition.Replace("style2", "'" + originalStyleName + "'");

                summaryObject.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "StyleName", condition));

                foreach (PropertyValue property in format.Properties)
                {
                    switch (property.PropertyName)
                    {
                        case "ForeColor":
                            controlStyle.ForeColor = (Color)property.Value;
                            break;

                        case "BackColor":
                            controlStyle.BackColor = (Color)property.Value;
                            break;

                        case "Font":
                            var font = (DevExpress.Drawing.DXFont)property.Value;
                            controlStyle.Font = font;
                            break;
                    }
                }
                // Each new style must be in the style sheet for the StyleName expression to find
                // it by name.
                _reportLayout.StyleSheet.Add(controlStyle);
                c++;
            }
        }

        /// <summary>
        /// Arranges fields into rows by VerticalPosition. For each row it records the lowest bottom
        /// of that row's detail controls and of their headings, then turns these into running sums.
        /// Each control on row n (n not -1), and its heading, is set to the sum for the rows before
        /// it. Example: row 0 bottoms at 20 and row 1 at 25 give sums 20 and 45, so a row-1 control
        /// gets TopF 20. Nothing moves when every field has VerticalPosition -1.
        /// </summary>
        private static void MoveControlsToDesiredRow(IEnumerable<IReportField> fields, Band band, XRControl columnHeaderContainer)
        {
            List<float> fieldTops = new List<float>();
            List<float> columnTops = new List<float>();
            int maxRow = fields.Max(f => (f as QuickReportField).VerticalPosition);
            if (maxRow > -1)
            {
                for (int j = 0; j <= maxRow; j++)
                {
                    fieldTops.Add(0);
                    columnTops.Add(0);
                }
                // A control with VerticalPosition -1 counts toward row 0. Controls whose Tag is
                // not a QuickReportField are ignored.
                foreach (XRControl c in band.Controls)
                {
                    if (c.Tag is QuickReportField repField)
                    {
                        int row = 0;
                        if (repField.VerticalPosition != -1)
                        {
                            row = repField.VerticalPosition;
                        }
                        fieldTops[row] = Math.Max(fieldTops[row], c.BottomF);
                        var hdr = columnHeaderContainer.FindControl(((QuickReportField)c.Tag).ResultSetFieldName + "_Heading", true);
                        if (hdr != null)
                        {
                            columnTops[row] = Math.Max(columnTops[row], hdr.BottomF);
                        }


                    }
                }
                // Prefix sums: after this loop each entry holds the total of its own row's bottom
                // and all rows above it.
                for (int j = 0; j < fieldTops.Count - 1; j++)
                {
                    fieldTops[j + 1] += fieldTops[j];
                    columnTops[j + 1] += columnTops[j];
                }
                foreach (XRControl c in band.Controls)
                {
                    var fc = c.Tag as QuickReportField;
                    if (fc != null && fc.VerticalPosition != -1)
                    {
                        c.TopF = fieldTops[fc.VerticalPosition - 1];
                        var hdr = columnHeaderContainer.FindControl(((QuickReportField)c.Tag).ResultSetFieldName + "_Heading", true);
                        if (hdr != null)
                        {
                            hdr.TopF = columnTops[fc.VerticalPosition - 1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the largest right edge among the container's controls, paired with the bottom of
        /// the last control enumerated (not the lowest bottom). An empty container gives (0, 0).
        /// </summary>
        private static PointF FindRightMostObjectInContainer(XRControl container)
        {
            var right = 0f;
            var bottom = 0f;
            foreach (var c in container.Controls)
            {
                right = Math.Max(right, ((XRControl)c).RightF);
                bottom = ((XRControl)c).BottomF;
            }
            return new PointF(right, bottom);
        }

        /// <summary>
        /// Creates a total for the field in the given band at position, running per group or per
        /// report as asked. On a VerticalPosition row it is pushed down by the row number times the
        /// total's height plus its top and bottom padding. Example: row 2, height 20, padding 2 and
        /// 2 gives 48. The total and the field object are then given the same width, the larger of
        /// the two.
        /// </summary>
        private XRLabel AddSummaryFieldToBand(QuickReportField repField, XRControl reportObject, XRControl band, Styles styles, PointF position, SummaryRunning level)
        {
            var summaryObject = _layoutHelper.CreateSummaryObject(repField, _reportLayout, band, styles, repField.ResultSetFieldName + "_total_" + band.Name);
            summaryObject.Summary.Running = level;
            summaryObject.LeftF = position.X;
            summaryObject.TopF = position.Y;

            if (repField.VerticalPosition != -1)
            {
                float h = repField.VerticalPosition * (summaryObject.HeightF+summaryObject.GetEffectivePadding().Top + summaryObject.GetEffectivePadding().Bottom);
                summaryObject.TopF = summaryObject.TopF + h;
            }

            if (reportObject.WidthF < summaryObject.WidthF)
                reportObject.WidthF = summaryObject.WidthF;
            else
                summaryObject.WidthF = reportObject.WidthF;

            summaryObject.StylePriority.UseTextAlignment = false;
            summaryObject.FormattingRules.Clear();

            return summaryObject;
        }

        /// <summary>
        /// Adds a percent-of-total column to the detail band at fieldPosition, with its own
        /// heading. The column shows sumPercentage of the field, running per group when any field
        /// is grouped and per report otherwise. Each group header that has a matching footer then
        /// gets a percentage in that footer. Returns the X for the next column.
        /// </summary>
        private float HandlePercentageOfTotal(QuickReportField repField, PointF fieldPosition, PointF headingPosition, PointF groupSummaryPosition, Styles styles)
        {
            // If there is at least one group...
            bool oneGroup = _reportFields.Any(f => f.Group > 0);
            XRLabel percentOfTotal;
            // Create the percent of total column and add it in to the Detail band...
            int maxGroup = (_reportFields.Max(x => x.Group));
            string name = "[" + repField.ResultSetFieldName + "]";
            percentOfTotal = (XRLabel)_layoutHelper.CreateReportObject(repField, typeof(XRLabel), styles, _reportLayout,
                 _detailBand, repField.ResultSetFieldName + "_PercentOfTotal");
            percentOfTotal.ExpressionBindings.Clear();
            percentOfTotal.TextFormatString = "{0:P}";
            if (oneGroup)
                percentOfTotal.Summary.Running = SummaryRunning.Group;
            else
                percentOfTotal.Summary.Running = SummaryRunning.Report;
            string ex = "sumPercentage( " + name + " )";
            var eb = new ExpressionBinding("BeforePrint", "Text", ex);
            percentOfTotal.ExpressionBindings.Add(eb);
            // The column is sized to fit the text 9,999.99% in its style, with the heading matched
            // to that width.
            var size = LayoutHelper.GetObjectSizeFromString(percentOfTotal, "9,999.99%");

            percentOfTotal.WidthF = size.Width;
            percentOfTotal.HeightF = size.Height;



            percentOfTotal.LeftF = fieldPosition.X;
            percentOfTotal.TopF = fieldPosition.Y;

            percentOfTotal.FormattingRules.Clear();
            percentOfTotal.Tag = null;

            // Create the column heading
            var heading = _localizer.LanguageResources["% of Total"];

            var percentLabel = LayoutHelper.CreateColumnHeadingForField(heading,
                percentOfTotal.Name + "_Heading", _colHeadingStyleName, headingPosition.Y, percentOfTotal, _columnHeaderContainer, true, _hideColumnHeadings);
            percentLabel.WidthF = percentOfTotal.WidthF;

            // Now set the percentages in the group bands..
            // If there's no grouping, then only the main footer gets a percentage
            // If there is grouping, then the grouping footers gets a percentage.
            var grps = _reportLayout.Bands.OfType<GroupHeaderBand>();

            // If no groups, this is right
            if (!grps.Any())
            {
                percentOfTotal.Summary.Running = SummaryRunning.Report;
            }
            // Get the group footers
            foreach (Band band in grps.OrderBy(x => x.Level))
            {
                // Each footer total uses the level's summary template style, or the level-specific
                // GroupFooterSummaryFieldStyle when there is no template. Headers without a footer
                // are skipped.
                int arg = ((GroupBand)band).Level + 1;
                var summaryStyles = new Styles();

                summaryStyles.StyleName = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupFooterSummaryFieldStyle", arg, "");

                XRControl groupTemplate = _layoutHelper.GetTemplate("GROUPFOOTERSUMMARYFIELDTEMPLATE", arg);
                if (groupTemplate != null)
                {
                    summaryStyles.StyleName = LayoutHelper.GetStyleFromTemplate(groupTemplate, LayoutHelper.StyleType.Style);
                }
                GroupFooterBand foot = _reportLayout.Bands.OfType<GroupFooterBand>().Where(x => x.Name == band.Name.Replace("Header", "Footer")).SingleOrDefault();
                if (foot == null)
                    continue;
                XRLabel percentOfTotalPerGroup = _layoutHelper.CreateSummaryObject(repField, _reportLayout, foot, summaryStyles, repField.ResultSetFieldName + "_PercentOfTotal_" + foot.Name);
                percentOfTotalPerGroup.ExpressionBindings.Clear();
                percentOfTotalPerGroup.TextFormatString = "{0:P}";
                if (arg == maxGroup)   // Avoid divideByZero error!  There is one less group footer than grp bands
                {
                    ex = "sumPercentage( " + name + " )";
                    percentOfTotalPerGroup.Summary.Running = SummaryRunning.Report;
                }
                else
                {
                    // The parent band name replaces the digits of arg + 1 with arg in this band's
                    // name; for example GroupHeader3 at arg 2 becomes GroupHeader2. The footer
                    // then shows this group's sum divided by the sum over rows that share the
                    // parent group's value.
                    string parentbandname = band.Name.Replace((arg + 1).ToString(), arg.ToString());
                    GroupHeaderBand parent = grps.OfType<GroupHeaderBand>().Where(x => x.Name == parentbandname).SingleOrDefault();
                    if (parent != null)
                    {
                        string groupFieldName = parent.GroupFields[0].FieldName;
                        string total = ("([][[GroupFieldName] == [^.GroupFieldName]].Sum( " + name + " ))").Replace("GroupFieldName", groupFieldName);
                        ex = "sumSum( " + name + " )";
                        ex = ex + " / " + total;
                    }
                    percentOfTotalPerGroup.Summary.Running = SummaryRunning.Group;
                }
                eb = new ExpressionBinding("BeforePrint", "Text", ex);
                percentOfTotalPerGroup.ExpressionBindings.Add(eb);

                // Footer percentages line up under the detail column, at the group summary Y, with
                // the same size. CanGrow is off so they keep that size.
                percentOfTotalPerGroup.LeftF = fieldPosition.X;
                percentOfTotalPerGroup.TopF = groupSummaryPosition.Y;

                percentOfTotalPerGroup.HeightF = percentOfTotal.HeightF;
                percentOfTotalPerGroup.WidthF = percentOfTotal.WidthF;

                percentOfTotalPerGroup.CanGrow = false;
                percentOfTotalPerGroup.FormattingRules.Clear();
                percentOfTotalPerGroup.Tag = null;
            }

            // Move the x to the next position
            return MoveToNextPosition(fieldPosition.X, percentOfTotal.WidthF);
        }

        /// <summary>
        /// Example: a column at X 100 that is 80 wide gives the next column X 185, after the 5-unit
        /// gap.
        /// </summary>
        private static float MoveToNextPosition(float currentLeft, float width)
        {
            return currentLeft + width + HORIZONTAL_COLUMN_SPACING;
        }

        /// <summary>
        /// Shrinks the page header, detail and report footer bands to their content. The page
        /// header, and each group band that still has controls, then gets 10 units of extra height.
        /// </summary>
        private void AdjustBandHeights()
        {
            // Resize Page Header
            var pageBand = _reportLayout.Bands.GetBandByType(typeof(PageHeaderBand));
            _layoutHelper.SetContainerHeightToMinimum(pageBand);
            pageBand.HeightF += BAND_HEIGHT_PADDING;

            // Resize Detail Band
            _layoutHelper.SetContainerHeightToMinimum(_detailBand);

            // Resize Page Footer
            _layoutHelper.SetContainerHeightToMinimum(_footerBand);

            foreach (Band band in _reportLayout.Bands.Cast<Band>())
            {
                if (band is GroupHeaderBand || band is GroupFooterBand)
                {
                    _layoutHelper.SetContainerHeightToMinimum(band);
                    if (band.Controls.Count > 0)
                        band.HeightF += BAND_HEIGHT_PADDING;
                }
            }
        }

        /// <summary>
        /// Keeps group footer and report footer captions from running into the totals, using
        /// _leftMostTotal. When MoveSubtotalsToNewRow is set, the other controls move down to make
        /// room. Otherwise the caption is trimmed to end at _leftMostTotal, and in group footers
        /// the row count takes the caption's place when it too reaches the totals.
        /// </summary>
        private void AdjustGroupFooterLabels()
        {
            var moveSubTotalsDown = false;
            float newtop = 0;

            if (_report.ShowGroupTotals == TotalLocations.AfterValues)
            {
                foreach (GroupFooterBand band in _reportLayout.Bands.OfType<GroupFooterBand>())
                {
                    // Find the RecordCount control and save the object for moving later.
                    XRControl rc = null;
                    // The row count created by AddGroupCountToGroupFooter is found by its
                    // GroupCount tag.
                    foreach (XRControl xc in band.Controls)
                    {
                        if (xc.Tag != null && xc.Tag.ToString() == "GroupCount")
                        {
                            rc = xc;
                            break;
                        }
                    }
                    // Loop through only the summary totals fields.
                    for (int j = band.Controls.Count - 1; j >= 0; j--)
                    {
                        // Only the first GroupFooterLabel found from the end of the control list
                        // is handled; the loop stops after it.
                        XRControl xc = band.Controls[j];
                        if (xc.Tag != null && (xc.Tag.ToString() == "GroupFooterLabel"))
                        {
                            // Example: with _leftMostTotal at 300, a caption at X 20 that is 320
                            // wide ends at 340 and overlaps the first total.
                            if (xc.LeftF + xc.WidthF >= _leftMostTotal) // past the percent of total?
                            {
                                if (_report.MoveSubtotalsToNewRow)
                                {
                                    newtop = xc.HeightF;
                                    moveSubTotalsDown = true;
                                    break; // get outta here
                                }
                                else
                                {
                                    // Trimming makes that caption 280 wide so it ends at 300. A
                                    // caption left narrower than 10 is removed.
                                    xc.WidthF = _leftMostTotal - xc.LeftF;
                                    if (xc.WidthF < BAND_HEIGHT_PADDING)
                                        band.Controls.Remove(xc);
                                }
                            }
                            // A count that reaches the totals takes the caption's left edge and
                            // width, at the caption's top plus newtop.
                            if (!_report.MoveSubtotalsToNewRow && rc != null && rc.LeftF + rc.WidthF >= _leftMostTotal)
                            {
                                rc.LeftF = xc.LeftF;
                                rc.TopF = xc.TopF + newtop;
                                rc.WidthF = xc.WidthF;
                            }
                            break; // Get out if it's a grouptotalslabel -- you've already done the move, if necessary, and we don't want to bother any more.
                        }
                    }
                    // When subtotals move to a new row, every control other than the caption and
                    // the count moves down by its own height.
                    if (moveSubTotalsDown)
                    {
                        //Move the GroupFooter fields down. This will only happen if there wasn't enough room to show the count.
                        for (int j = band.Controls.Count - 1; j >= 0; j--)
                        {
                            //move all but the FooterLabel and GroupTotals labels
                            if (band.Controls[j].Tag == null || (band.Controls[j].Tag.ToString() != "GroupFooterLabel" && band.Controls[j].Tag.ToString() != "GroupCount"))
                                band.Controls[j].TopF += band.Controls[j].HeightF;
                        }
                    }
                }
            }

            //Now for the ReportTotals.
            moveSubTotalsDown = false;
            // In the report footer only the control named RecordCount is checked. Here the test
            // uses its width, not its right edge.
            Band reportFooterband = _reportLayout.Bands.GetBandByType(typeof(ReportFooterBand));
            for (int j = reportFooterband.Controls.Count - 1; j >= 0; j--)
            {
                if (reportFooterband.Controls[j].Name == "RecordCount")
                {
                    if (reportFooterband.Controls[j].WidthF >= _leftMostTotal)
                    {
                        if (_report.MoveSubtotalsToNewRow)
                        {
                            newtop = reportFooterband.Controls[j].HeightF;
                            moveSubTotalsDown = true;
                            break;
                        }
                        else
                        {
                            // Without moving, RecordCount is narrowed to _leftMostTotal and made
                            // three times as tall. It is removed when narrower than 10.
                            reportFooterband.Controls[j].WidthF = _leftMostTotal;
                            reportFooterband.Controls[j].HeightF *= 3;
                            if (reportFooterband.Controls[j].WidthF < BAND_HEIGHT_PADDING)
                            {
                                reportFooterband.Controls.Remove(reportFooterband.Controls[j]);
                                break;
                            }
                        }
                    }
                    break; // don't check for any more items -- only move recordcountitems
                }
            }
            // When moving, every other label in the report footer moves down by the RecordCount
            // label's height.
            if (moveSubTotalsDown)
            {
                for (int j = reportFooterband.Controls.Count - 1; j >= 0; j--)
                {
                    //Don't move the record count -- that's already been taken care of.
                    if (reportFooterband.Controls[j] is XRLabel && reportFooterband.Controls[j].Name != "RecordCount")
                        reportFooterband.Controls[j].TopF += newtop;
                }
            }
        }


        /// <summary>
        /// Binds the result table to the layout and to every data-bound element inside it. Summary
        /// reports bind the summary table instead, built once through the data engine from the
        /// given table and cached in SummaryResults, then reused. Other reports bind the table as
        /// given.
        /// </summary>
        public void SetDataBinding(IReport report, DataTable table, object reportLayout)
        {
            DataTable resultSet = table;
            if (((QuickReport)report).Summary)
            {
                if (SummaryResults == null)
                {
                    // Whenever the ResultSet is Bound, the Summary Results need to be recalculated -- we're in a one time situation here.
                    resultSet = report.DataEngine.CreateSummaryDataForReport(table, report);
                    SummaryResults = resultSet;
                }
                else
                {
                    resultSet = SummaryResults;
                }
            }
            // The layout's own DataSource is replaced only when it already has one; a layout
            // without one keeps none. Detail report bands, charts, pivot grids, cross tabs and
            // sparklines all get the same table. Exceptions from a chart are caught, so the
            // remaining elements are still bound.
            var layout = reportLayout as ReportLayout;
            ((XtraReport)reportLayout).DataSource = ((XtraReport)reportLayout).DataSource == null ? null : resultSet;
            layout.AllControls<DetailReportBand>().ToList().ForEach(detail => detail.DataSource = resultSet);
            layout.AllControls<XRChart>().ToList().ForEach(chart => { try { chart.DataSource = resultSet; } catch (Exception) { } });
            layout.AllControls<XRPivotGrid>().ToList().ForEach(pivot => pivot.DataSource = resultSet);
            layout.AllControls<XRCrossTab>().ToList().ForEach(xtab => xtab.DataSource = resultSet);
            layout.AllControls<XRSparkline>().ToList().ForEach(sl => sl.DataSource = resultSet);
            // The helper applies the table to any remaining report-level bindings.
            LayoutHelper.SetReportDataBinding(layout, resultSet);

        }

        /// <summary>
        /// Gives every column heading in a row the height of the tallest heading in that row. Rows
        /// are the distinct TopF values of labels with the heading style whose Tag does not contain
        /// TEMPLATE, handled from top to bottom. Example: headings at top 0 with heights 20 and 35
        /// both become 35. Returns the lowest bottom of the last row handled, 35 here, or 0 when
        /// there are no headings.
        /// </summary>
        private float BottomAlignColumnHeadings()
        {
            float max = 0;
            float maxBottom = 0;
            float maxTop = 0;
            List<float> tops = new List<float>();
            // Build the list of tops
            foreach (var c in _columnHeaderContainer.Controls)
            {
                var lab = c as XRLabel;
                if (lab != null && lab.StyleName == _colHeadingStyleName)
                {
                    if (lab.Tag == null || !lab.Tag.ToString().ToUpper().Contains("TEMPLATE"))
                    {
                        if (!tops.Contains(lab.TopF))
                            tops.Add(lab.TopF);
                    }
                }
            }
            tops = tops.OrderBy(x => x).ToList();

            // Within one row, the first pass finds the tallest height and the lowest bottom, and
            // the second pass stretches shorter headings to that height.
            foreach (var top in tops)
            {
                max = 0;
                maxBottom = 0;
                maxTop = 0;
                foreach (var c in _columnHeaderContainer.Controls)
                {
                    var lab = c as XRLabel;
                    if (lab != null && lab.StyleName == _colHeadingStyleName)
                    {
                        if (lab.Tag == null || !lab.Tag.ToString().ToUpper().Contains("TEMPLATE"))
                        {
                            if (lab.TopF == top)
                            {
                                if (lab.HeightF > max)
                                    maxTop = lab.TopF;

                                max = Math.Max(max, lab.HeightF);
                                maxBottom = Math.Max(maxBottom, lab.BottomF);
                            }
                        }
                    }
                }
                foreach (var c in _columnHeaderContainer.Controls)
                {
                    var lab = c as XRLabel;
                    if (lab != null && lab.StyleName == _colHeadingStyleName)
                    {
                        if (lab.Tag == null || !lab.Tag.ToString().ToUpper().Contains("TEMPLATE"))
                        {
                            if (lab.TopF == top)
                            {
                                if (lab.TopF > maxTop && lab.TopF < maxTop + max)
                                {
                                    lab.TopF = maxTop + max + VERTICAL_ROW_SPACING;
                                }
                                else if (lab.HeightF < max)
                                {
                                    lab.HeightF = max;
                                }
                            }
                        }
                    }
                }
            }
            return maxBottom;
        }

        /// <summary>
        /// Moves other heading-area objects to suit the final heading height. The difference is the
        /// last heading row's bottom minus the template's bottom. Objects spanning the template
        /// vertically grow by it, and objects whose bottom reaches the template's top move down by
        /// it. Example: template from 10 to 30 with headings ending at 45 gives 15, so a box from 0
        /// to 40 ends at 55 and a line from 35 to 40 moves to 50. Nothing changes without a column
        /// heading template.
        /// </summary>
        private void AdjustColumnHeadingObjects(float bottomHeading)
        {
            XRControl columnHeaderTemplate = _layoutHelper.GetTemplate("COLUMNHEADINGTEMPLATE");

            if (columnHeaderTemplate != null)
            {
                float heightDiff = bottomHeading - columnHeaderTemplate.BottomF;

                foreach (var c in _columnHeaderContainer.Controls)
                {
                    var lab = c as XRLabel;
                    if (lab == null || lab.StyleName != _colHeadingStyleName)
                    {
                        if (((XRControl)c).TopF <= columnHeaderTemplate.TopF && ((XRControl)c).BottomF >= columnHeaderTemplate.BottomF)
                            ((XRControl)c).HeightF += heightDiff;
                        else if (((XRControl)c).BottomF >= columnHeaderTemplate.TopF)
                            ((XRControl)c).TopF += heightDiff;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the group header with the highest Level, which DevExpress prints outermost, or
        /// null when there are no group headers.
        /// </summary>
        private Band GetTopMostGroupHeaderBand()
        {
            var bands = _reportLayout.Bands.OfType<GroupHeaderBand>();
            GroupHeaderBand topMostBand = bands.Where(b => b.Level == bands.Max(ba => ba.Level)).FirstOrDefault();
            return topMostBand;
        }

        /// <summary>
        /// Puts back the summary types recorded while laying out a summary report, and empties the
        /// map so the next build starts clean.
        /// </summary>
        private void RestoreSummaryTypes()
        {
            foreach (var f in SwappedToSum.Keys)
            {
                f.SummaryType = SwappedToSum[f];
            }
            SwappedToSum.Clear();
        }
    }

}
