using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using DevExpress.Data.PivotGrid;
using DevExpress.Drawing;
using DevExpress.PivotGrid.Printing;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Expressions;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.PivotGrid;
using DrasaLio.Library;
using DrasaLio.Localization;
using Band = DevExpress.XtraReports.UI.Band;
using TextAlignment = DrasaLio.ReportEngine.TextAlignment;

namespace DrasaLio.ReportEngine
{
    class CrossTabCreator : IReportCreator
    {
        #region Variable Declarations

        private readonly ILocalizer _localizer;
        private CrossTabReport _report;
        private ReportLayout _reportLayout;
        private LayoutHelper _layoutHelper;
        private XRControl _columnHeaderContainer;
        private PointF _columnHeadingPosition;
        private List<ColumnSettings> _columnSettings;
        private List<DataFieldColumn> _dataFields;
        private readonly List<XRPivotGridField> _rowFields = new List<XRPivotGridField>();
        private XRPivotGrid _pivotGrid;
        private DetailBand _detailBand;
        private PageHeaderBand _pageHeaderBand;
        private PageFooterBand _pageFooterBand;
        private bool _haveExtraDataFields;
        private int _columnOffset;
        private bool _dataOnlyLayout;
        private int _headingHeight;
        private XRLabel _label;
        private XRControl _pageFieldHeader;
        private XRControl _pageField;
        private readonly DrasaLio.ConfigurationManager.IApplicationSettings _appsettings;
        private readonly DrasaLio.ConfigurationManager.IUserSettingsCollection _users;
        private readonly DrasaLio.Security.ISecurity _security;
        private readonly IReportEngine _reportEngine;

        #endregion Variable Declarations

        #region Properties

        public bool Subreport { get; set; }

        public DataTable SummaryResults { get; set; }

        public Type ReportLayoutType { get; set; }

        #endregion Properties

        #region Constructors

        public CrossTabCreator(ILocalizer localizer, DrasaLio.ConfigurationManager.IApplicationSettings appsettings,
            DrasaLio.ConfigurationManager.IUserSettingsCollection users,
            DrasaLio.Security.ISecurity security, IReportEngine reportEngine)
        {
            _users = users;
            _appsettings = appsettings;
            _localizer = localizer;
            ReportLayoutType = typeof(ReportLayout);
            _security = security;
            _reportEngine = reportEngine;
        }

        #endregion Constructors

        #region Public Methods

        public object CreateDataOnlyLayout(IReport report, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            _dataOnlyLayout = true;
            return CreateLayout(report, ct);
        }

        public object CreateLayout(IReport report, CancellationToken ct)
        {
            _report = (CrossTabReport)report;
            _layoutHelper = new LayoutHelper(_localizer, _appsettings, _users, _security, _reportEngine) { ReportLayoutType = ReportLayoutType };
            if (_dataOnlyLayout)
            {
                _reportLayout = (ReportLayout)Activator.CreateInstance(ReportLayoutType);
            }
            else
            {
                _reportLayout = _layoutHelper.CreateReport(report, true);
                _layoutHelper.RemoveTemplateObjects(_reportLayout);
            }
            _haveExtraDataFields = false;

            _detailBand = (DetailBand)LayoutHelper.CreateBand(_reportLayout, BandKind.Detail);
            _detailBand.KeepTogether = true;
            _pageHeaderBand = (PageHeaderBand)LayoutHelper.CreateBand(_reportLayout, BandKind.PageHeader);
            _pageFooterBand = (PageFooterBand)LayoutHelper.CreateBand(_reportLayout, BandKind.PageFooter);
            AddDummyLabel();
            _columnHeaderContainer = _layoutHelper.FindColumnHeadingContainer(_reportLayout);
            if (_columnHeaderContainer is Band)
            {
                _columnHeadingPosition = _layoutHelper.GetPositionFromTemplate("COLUMNHEADINGTEMPLATE");
            }
            else
            {
                _columnHeadingPosition = new PointF(0, 0);
            }

            _reportLayout.VerticalContentSplitting = VerticalContentSplitting.Smart;

            if (!_dataOnlyLayout)
            {
                CreatePivotGrid();

                SetStyles();
                SetDataBinding(_report, _report.ResultSet, _reportLayout);
                SetPivotGridProperties();
                CalculateColumnOffset();

                HandleColumnTotals();
                HandleRowTotals();

                FormatRowFields();
                FormatColumnFields();
                FormatDataFields();

                LayoutHelper.AdjustTemplateObjects(_reportLayout, new PointF(_pivotGrid.RightF, _pivotGrid.BottomF));
                _detailBand.Controls.Add(_pivotGrid);
            }

            if (report.Localizable)
            {
                _layoutHelper.LocalizeReport(_reportLayout);
            }

            _reportLayout.ReportPrintOptions.PrintOnEmptyDataSource = true;

            if (_report.UseTables)
            {
                CreateTables(ct);
                _pivotGrid.Visible = false;

                ct.ThrowIfCancellationRequested();
                if (!_dataOnlyLayout && _report.EnableHyperlinks)
                {
                    _layoutHelper.HandleLinkedReports(_report, _reportLayout, false, ct);
                }
            }
            RemoveDummyLabel();
            _layoutHelper.SetContainerHeightToMinimum(_detailBand);
            _layoutHelper.SetContainerHeightToMinimum(_pageHeaderBand);
            _layoutHelper.SetContainerHeightToMinimum(_pageFooterBand);
            _dataOnlyLayout = false;

            return _reportLayout;
        }

        #endregion Public Methods

        #region Private Methods

        private void AddDummyLabel()
        {
            _label = new XRLabel();
            _detailBand.Controls.Add(_label);
        }

        private void RemoveDummyLabel()
        {
            _detailBand.Controls.Remove(_label);
        }

        private void CalculateColumnOffset()
        {
            _columnOffset = _report.DataFields.Count(f => f.ShowChangeAmount);
            _columnOffset += _report.DataFields.Count(f => f.ShowChangePercent);
            _columnOffset += _report.DataFields.Count(f => f.ShowPercentOfTotal != 0);
            _haveExtraDataFields = _columnOffset > 0;
        }

        private void CreateTables(CancellationToken ct)
        {
            _reportLayout.DataSource = CreateDataTable(ct);

            ct.ThrowIfCancellationRequested();
            UpdateFormattingRules();

            ct.ThrowIfCancellationRequested();
            AddTablesToReport(ct);

            ct.ThrowIfCancellationRequested();
            if (_report.LinkedReports.Any(r => r.Location == LinkedReportLocation.ReportFooter))
            {
                MoveColumnHeadersToUnboundGroup();
            }
            if (!_dataOnlyLayout)
            {
                _pivotGrid.WidthF = 50;
                _pivotGrid.HeightF = 50;
                _pivotGrid.TopF = 0;
                _pivotGrid.LeftF = 0;
                _pivotGrid.Parent.Controls.Remove(_pivotGrid);
                _pageHeaderBand.Controls.Add(_pivotGrid);
            }
        }

        private void MoveColumnHeadersToUnboundGroup()
        {
            GroupHeaderBand band = new GroupHeaderBand { Name = "PageHeaderGroup", Level = 99, HeightF = 0, RepeatEveryPage = true };
            foreach (XRControl control in _pageHeaderBand.AllControls<XRControl>().Where(x => x.Tag.ToString().ToUpper().Contains("COLUMNHEADINGPANEL")).ToList())
            {
                band.HeightF = control.HeightF + 10;
                control.Band.Controls.Remove(control);
                control.TopF = 30;
                band.Controls.Add(control);
            }
            _reportLayout.Bands.Add(band);
        }

        private void UpdateFormattingRules()
        {
            foreach (FormattingRule rule in _reportLayout.FormattingRuleSheet)
            {
                if (rule.Condition.Contains("[ROWFIELD]"))
                {
                    string fieldName = _report.RowFields[0].ResultSetFieldName;
                    if (!fieldName.StartsWith("[") && !fieldName.StartsWith("\""))
                    {
                        fieldName = "[" + fieldName + "]";
                    }
                    rule.Condition = rule.Condition.Replace("[ROWFIELD]", fieldName);
                }
            }
        }

        private DataTable CreateDataTable(CancellationToken ct)
        {
            _columnSettings = new List<ColumnSettings>();
            DataTable dataTable = new DataTable("PivotGridData");

            // row fields first
            CreateColumnsForRowFields(dataTable);

            // now column fields and data fields
            ProcessColumns(dataTable, ct);

            ct.ThrowIfCancellationRequested();
            FillDataTableRows(dataTable, ct);

            return dataTable;
        }

        private void CreateColumnsForRowFields(DataTable dataTable)
        {
            DXFont font = new DXFont("Tahoma", 10);
            string style = "RowHeadingStyle";

            XRControlStyle style1 = _reportLayout.StyleSheet[style];

            int padding = 6;
            int width = 1;

            if (style1 == null || !LayoutHelper.DoesStyleChangeFont(style1))
            {
                string tempStyle = "DetailBandFieldStyle";
                XRControlStyle tempStyle1 = _reportLayout.StyleSheet[tempStyle];
                if (tempStyle1 != null)
                {
                    if ((style1 == null || LayoutHelper.DoesStyleChangeFont(tempStyle1)))
                    {
                        style = tempStyle;
                        style1 = tempStyle1;
                    }
                }
            }

            if (style1 != null)
            {
                _label.StyleName = style;
                font = _label.GetEffectiveFont();
                width = (int)style1.BorderWidth;
                padding = Math.Max(style1.Padding.Left, 2) + Math.Max(style1.Padding.Right, 2) + (width * 2);
            }

            FormattingRule rule = _reportLayout.FormattingRuleSheet["DetailRule"];
            bool replaceFont = false;
            bool replaceWidth = false;

            if (rule != null)
            {
                replaceFont = LayoutHelper.DoesFormattingRuleChangeFont(rule);
                DXFont tempFont = rule.Formatting.Font;
                if (replaceFont)
                {
                    if (font.Size < tempFont.Size || font.Name != tempFont.Name || (!font.Bold && tempFont.Bold))
                    {
                        font = tempFont;
                    }
                }

                replaceWidth = LayoutHelper.DoesFormattingRuleChangeBorderWidth(rule);
                if (replaceWidth && width < (int)rule.Formatting.BorderWidth)
                {
                    width = (int)rule.Formatting.BorderWidth;
                    PaddingInfo padding1 = rule.Formatting.Padding;
                    int tempPadding = Math.Max(padding1.Left, 2) + Math.Max(padding1.Right, 2) + (width * 2);
                    if (padding < tempPadding)
                    {
                        padding = tempPadding;
                    }
                }
            }

            TextMeasurer textMeasure = new TextMeasurer(font, DXGraphicsUnit.Inch);

            // get standard text so you can test for those values
            string grand = _localizer.LanguageResources["Grand total"];
            string tot = _localizer.LanguageResources["Total"];
            string none = _localizer.LanguageResources["(None)"];

            // for all row fields, calculate the max length
            // for headers in the table
            for (int i = 0; i < _report.RowFields.Count; i++)
            {
                style = "RowHeadingStyle" + (i + 1);
                XRControlStyle tempStyle = _reportLayout.StyleSheet[style];
                if (tempStyle != null)
                {
                    _label.StyleName = style;
                    font = _label.GetEffectiveFont();
                    padding = Math.Max(tempStyle.Padding.Left, 2) + Math.Max(tempStyle.Padding.Right, 2) + ((int)tempStyle.BorderWidth * 2);
                    if (replaceFont)
                    {
                        DXFont tempFont = rule.Formatting.Font;
                        if (font.Size < tempFont.Size || font.Name != tempFont.Name || (!font.Bold && tempFont.Bold))
                        {
                            font = tempFont;
                        }
                    }

                    if (replaceWidth && width < (int)rule.Formatting.BorderWidth)
                    {
                        width = (int)rule.Formatting.BorderWidth;
                        PaddingInfo padding1 = rule.Formatting.Padding;
                        int tempPadding = Math.Max(padding1.Left, 2) + Math.Max(padding1.Right, 2) + (width * 2);
                        if (padding < tempPadding)
                        {
                            padding = tempPadding;
                        }
                    }

                    textMeasure = new TextMeasurer(font, DXGraphicsUnit.Inch);
                }

                // make sure column names are unique
                CrossTabField row = _report.RowFields[i];
                DateFormatsCrossTab format = row.DateFormat;
                string columnName = row.ResultSetFieldName;
                if (format != DateFormatsCrossTab.None)
                {
                    columnName = columnName + "_" + format;
                }

                string tempName = columnName;
                int tableCount = 1;
                while (dataTable.Columns[tempName] != null)
                {
                    tempName = columnName + tableCount++;
                }

                DataColumn dataColumn = dataTable.Columns.Add(tempName, typeof(string));
                if (_report.Localizable)
                {
                    dataColumn.Caption = row.DisplayHeading;
                }
                else
                {
                    dataColumn.Caption = row.Heading;
                }

                PivotGridFieldBase pivotField = _pivotGrid.GetFieldByArea(PivotArea.RowArea, i);

                // test width of heading
                int max = (int)Math.Ceiling(textMeasure.MeasureString(dataColumn.Caption).Width * 100) + padding;

                // test the size of each bit of text
                for (int j = 0; j < _pivotGrid.RowCount; j++)
                {
                    object fieldValue = _pivotGrid.GetFieldValue(pivotField, j);
                    object text = fieldValue;
                    if (row.DateFormat != DateFormatsCrossTab.None && row.DateFormat != DateFormatsCrossTab.Year &&
                        row.DateFormat != DateFormatsCrossTab.DayOfWeek)
                    {
                        text = pivotField.GetDisplayText(fieldValue);
                    }
                    string sText;
                    PivotGridValueType type = _pivotGrid.GetFieldValueType(false, j);
                    if (type == PivotGridValueType.GrandTotal)
                    {
                        sText = grand;
                    }
                    else if (type == PivotGridValueType.Total)
                    {
                        sText = tot;
                    }
                    else if (text == null || string.IsNullOrWhiteSpace(text.ToString()))
                    {
                        sText = none;
                    }
                    else
                    {
                        sText = text.ToString();
                    }
                    int nextSize = (int)Math.Ceiling(textMeasure.MeasureString(sText).Width * 100) + padding;
                    max = Math.Max(max, nextSize);
                }

                if (row.AutoFit)
                {
                    dataColumn.MaxLength = max;
                }
                else
                {
                    dataColumn.MaxLength = Convert.ToInt32(row.Width * 100);
                }
            }
        }

        private void ProcessColumns(DataTable dataTable, CancellationToken ct)
        {
            bool multiColumnField = _report.DataFields.Count > 1;

            // this set of code gets the relational column settings
            DXFont headingFont = new DXFont("Tahoma", 10, DXFontStyle.Bold);
            XRControlStyle style = _reportLayout.StyleSheet["ColumnHeadingStyle"];

            int horizontalPadding = 6;
            int verticalPadding = 6;
            if (style != null)
            {
                _label.StyleName = "ColumnHeadingStyle";
                headingFont = _label.GetEffectiveFont();
                PaddingInfo padding = _label.GetEffectivePadding();
                int width = (int)_label.GetEffectiveBorderWidth();
                horizontalPadding = Math.Max(padding.Left, 2) + Math.Max(padding.Right, 2) + (width * 2);
                verticalPadding = Math.Max(padding.Top, 2) + Math.Max(padding.Bottom, 2) + (width * 2) + 2;
            }
            TextMeasurer headingTextMeasure = new TextMeasurer(headingFont, DXGraphicsUnit.Inch);

            DXFont cellFont = new DXFont("Tahoma", 10);
            int cellHorizontalPadding = 6;
            int cellWidth = 1;
            if (_reportLayout.StyleSheet["DetailBandFieldStyle"] != null)
            {
                _label.StyleName = "DetailBandFieldStyle";
                cellFont = _label.GetEffectiveFont();
                PaddingInfo padding = _label.GetEffectivePadding();
                cellWidth = (int)_label.GetEffectiveBorderWidth();
                cellHorizontalPadding = Math.Max(padding.Left, 2) + Math.Max(padding.Right, 2) + (cellWidth * 2);
            }

            FormattingRule rule = _reportLayout.FormattingRuleSheet["DetailRule"];
            if (rule != null)
            {
                DXFont tempFont = rule.Formatting.Font;
                if (LayoutHelper.DoesFormattingRuleChangeFont(rule))
                {
                    if (cellFont.Size < tempFont.Size || cellFont.Name != tempFont.Name || (!cellFont.Bold && tempFont.Bold))
                    {
                        cellFont = tempFont;
                    }
                }

                if (LayoutHelper.DoesFormattingRuleChangeBorderWidth(rule) && cellWidth < (int)rule.Formatting.BorderWidth)
                {
                    cellWidth = (int)rule.Formatting.BorderWidth;
                    PaddingInfo padding1 = rule.Formatting.Padding;
                    int tempPadding = Math.Max(padding1.Left, 2) + Math.Max(padding1.Right, 2) + (cellWidth * 2);
                    if (cellHorizontalPadding < tempPadding)
                    {
                        cellHorizontalPadding = tempPadding;
                    }
                }
            }

            TextMeasurer cellTextMeasure = new TextMeasurer(cellFont, DXGraphicsUnit.Inch);

            _dataFields = new List<DataFieldColumn>();
            // handle data fields
            foreach (CrossTabField field in _report.DataFields)
            {
                DataFieldColumn dataField = new DataFieldColumn();
                _dataFields.Add(dataField);
                dataField.Field = field;
                if (_report.Localizable)
                {
                    dataField.Caption = field.DisplayHeading;
                }
                else
                {
                    dataField.Caption = field.Heading;
                }
                dataField.Format = field.EffectiveFormat;
                dataField.Width = Convert.ToInt32(Math.Ceiling(headingTextMeasure.MeasureString(dataField.Caption).Width * 100)) + horizontalPadding;

                // percent of total field, if any
                if (field.ShowPercentOfTotal == PercentOfTotalTypes.Row)
                {
                    dataField = new DataFieldColumn();
                    _dataFields.Add(dataField);
                    dataField.Field = field;
                    dataField.Caption = _localizer.LanguageResources["% of Row Total"];
                    dataField.Format = "{0:##0.0%}";
                    dataField.Width = Convert.ToInt32(Math.Ceiling(headingTextMeasure.MeasureString(dataField.Caption).Width * 100)) + horizontalPadding;
                }
                else if (field.ShowPercentOfTotal == PercentOfTotalTypes.Column)
                {
                    dataField = new DataFieldColumn();
                    _dataFields.Add(dataField);
                    dataField.Field = field;
                    dataField.Caption = _localizer.LanguageResources["% of Col Total"];
                    dataField.Format = "{0:##0.0%}";
                    dataField.Width = Convert.ToInt32(Math.Ceiling(headingTextMeasure.MeasureString(dataField.Caption).Width * 100)) + horizontalPadding;
                }

                // change amount field, if any
                if (field.ShowChangeAmount)
                {
                    dataField = new DataFieldColumn();
                    _dataFields.Add(dataField);
                    dataField.Field = field;
                    dataField.Caption = _localizer.LanguageResources["Change"];
                    dataField.Format = field.EffectiveFormat;
                    dataField.Width = Convert.ToInt32(Math.Ceiling(headingTextMeasure.MeasureString(dataField.Caption).Width * 100)) + horizontalPadding;
                }

                // change percent field, if any
                if (field.ShowChangePercent)
                {
                    dataField = new DataFieldColumn();
                    _dataFields.Add(dataField);
                    dataField.Field = field;
                    dataField.Caption = _localizer.LanguageResources["% Change"];
                    dataField.Format = "{0:#,##0.0%}";
                    dataField.Width = Convert.ToInt32(Math.Ceiling(headingTextMeasure.MeasureString(dataField.Caption).Width * 100)) + horizontalPadding;
                }
            }

            string grand = _localizer.LanguageResources["Grand total"];
            string tot = _localizer.LanguageResources["Total"];
            string nullLabel = _localizer.LanguageResources["(None)"];
            for (int col = 0; col < _pivotGrid.ColumnCount; col++)
            {
                PivotGridValueType type = _pivotGrid.GetFieldValueType(true, col);

                ColumnSettings columnSetting = new ColumnSettings();
                _columnSettings.Add(columnSetting);
                columnSetting.Type = type;

                // which data field does this column have data for?
                int dataField;
                DataFieldColumn dataFieldColumn;
                if (!multiColumnField && !_haveExtraDataFields)
                {
                    dataField = 0;
                }
                else
                {
                    dataField = col % (_report.DataFields.Count + _columnOffset);
                }

                dataFieldColumn = _dataFields[dataField];
                CrossTabField field = dataFieldColumn.Field;
                string format = (string.IsNullOrWhiteSpace(dataFieldColumn.Format) ? "{0}" : dataFieldColumn.Format);
                string columnLabel = dataFieldColumn.Caption;

                columnSetting.Format = format;
                int curSize = ((multiColumnField || _haveExtraDataFields) ? dataFieldColumn.Width : 0);
                for (int row = 0; row < _pivotGrid.RowCount; row++)
                {
                    object value = _pivotGrid.GetCellValue(col, row);
                    if (value != null)
                    {
                        int size = (int)Math.Ceiling(cellTextMeasure.MeasureString(string.Format(format, value)).Width * 100) +
                                   cellHorizontalPadding;
                        curSize = Math.Max(curSize, size);
                    }
                }

                if (field.AutoFit)
                {
                    columnSetting.Width = curSize;
                }
                else
                {
                    columnSetting.Width = Convert.ToInt32(field.Width * 100);
                }

                // add column for new pivot grid
                string tempName = "Column" + col;
                DataColumn dataColumn = dataTable.Columns.Add(tempName, typeof(object));
                dataColumn.Caption = field.ResultSetFieldName;

                // handle headers
                for (int i = 0; i < _report.ColumnFields.Count; i++)
                {
                    PivotGridFieldBase pivotField = _pivotGrid.GetFieldByArea(PivotArea.ColumnArea, i);
                    object value = _pivotGrid.GetFieldValue(pivotField, col);
                    object fieldValue = value;
                    CrossTabField column = _report.ColumnFields[i];
                    if (column.DateFormat != DateFormatsCrossTab.None && column.DateFormat != DateFormatsCrossTab.Year &&
                        column.DateFormat != DateFormatsCrossTab.DayOfWeek)
                    {
                        fieldValue = pivotField.GetDisplayText(value);
                    }
                    string sValue = "";
                    ColumnCaption cc = new ColumnCaption();
                    columnSetting.Captions.Add(cc);
                    cc.StartingColumn = col;
                    cc.HorizontalAlignment = column.HorizontalAlignment;

                    if (type == PivotGridValueType.GrandTotal)
                    {
                        sValue = grand;
                        dataColumn.Caption = grand;
                    }
                    else if (type == PivotGridValueType.Total && i == _report.ColumnFields.Count - 1)
                    {
                        sValue = tot;
                        dataColumn.Caption = tot;
                    }
                    else if (fieldValue == null || string.IsNullOrWhiteSpace(fieldValue.ToString()))
                    {
                        sValue = nullLabel;
                        dataColumn.Caption = "";
                    }
                    else
                    {
                        sValue = fieldValue.ToString();
                    }

                    if (field.AutoFit && i == _report.ColumnFields.Count - 1 && !multiColumnField && !_haveExtraDataFields)
                    {
                        int testSize = (int)Math.Ceiling(headingTextMeasure.MeasureString(sValue).Width * 100) + cellHorizontalPadding;
                        string[] words = sValue.Split(new[] { ' ', '-', '/' });
                        int minSize = 0;
                        foreach (string word in words)
                        {
                            minSize = Math.Max((int)Math.Ceiling(headingTextMeasure.MeasureString(word).Width * 100) + cellHorizontalPadding,
                                minSize);
                        }
                        int tempSize = columnSetting.Width;
                        columnSetting.Width = Math.Max(Math.Max(columnSetting.Width, testSize / 3), minSize);
                        if (testSize > tempSize)
                        {
                            sValue = sValue.Replace("/", "/\n").Replace("-", "-\n");
                        }
                    }
                    cc.Caption = sValue;

                    // when appropriate, combine caption for different column fields

                    if (col > 0)
                    {
                        // if this column is same as the last one
                        if (cc.Caption == _columnSettings[col - 1].Captions[i].Caption)
                        {
                            //  then say it spans the columns of the previous one
                            cc.StartingColumn = _columnSettings[col - 1].Captions[i].StartingColumn;
                            if (col == _pivotGrid.ColumnCount - 1)
                            {
                                _columnSettings[col - 1].Captions[i].EndingColumn = col;
                            }
                        }
                        else
                        {
                            // flag that there's an ending column for the prior one
                            _columnSettings[col - 1].Captions[i].EndingColumn = col - 1;
                        }
                    }
                }

                // add a data field caption line when there are several data columns
                if (multiColumnField || _haveExtraDataFields)
                {
                    ColumnCaption labelCaption = new ColumnCaption { Caption = columnLabel };
                    columnSetting.Captions.Add(labelCaption);
                }

                ct.ThrowIfCancellationRequested();
            }

            //  end the column captions of the last column
            ct.ThrowIfCancellationRequested();
            for (int i = 0; i < _columnSettings[_columnSettings.Count - 1].Captions.Count; i++)
            {
                ColumnCaption cc = _columnSettings[_columnSettings.Count - 1].Captions[i];
                cc.EndingColumn = _columnSettings.Count - 1;
                if (i > 0 && cc.Caption == grand && _columnSettings[_columnSettings.Count - 1].Captions[i - 1].Caption == nullLabel)
                {
                    _columnSettings[_columnSettings.Count - 1].Captions[i - 1].Caption = "";
                }
            }

            // determine the height of tables' heading rows
            _headingHeight = 0;
            for (int i = 0; i < _columnSettings.Count - 1; i++)
            {
                ColumnSettings cs = _columnSettings[i];
                _headingHeight =
                    Math.Max(_headingHeight,
                        Convert.ToInt32(Math.Ceiling(headingTextMeasure.MeasureString(
                            cs.Captions[cs.Captions.Count - 1].Caption, cs.Width / 100f).Height * 100)) + verticalPadding);
            }

            if (_report.EqualColumnWidths)
            {
                int width = _columnSettings.Max(x => x.Width);
                foreach (ColumnSettings setting in _columnSettings)
                {
                    setting.Width = width;
                }
            }
        }

        private void FillDataTableRows(DataTable dataTable, CancellationToken ct)
        {
            // Prepare object row
            List<object> row = new List<object>();

            // get standard text so you can test for these values
            string grand = _localizer.LanguageResources["Grand total"];
            string tot = _localizer.LanguageResources["Total"];
            string none = _localizer.LanguageResources["(None)"];

            bool gotTot = false;

            // for all rows in the data table
            for (int rowCounter = 0; rowCounter < _pivotGrid.RowCount; rowCounter++)
            {
                // get the row type
                PivotGridValueType type = _pivotGrid.GetFieldValueType(false, rowCounter);
                row.Clear();

                // fill row field text
                for (int fieldCounter = 0; fieldCounter < _report.RowFields.Count; fieldCounter++)
                {
                    PivotGridFieldBase pivotField = _pivotGrid.GetFieldByArea(PivotArea.RowArea, fieldCounter);
                    object fieldValue = _pivotGrid.GetFieldValue(pivotField, rowCounter);
                    object text = fieldValue;
                    CrossTabField field = _report.RowFields[fieldCounter];
                    if (field.DateFormat != DateFormatsCrossTab.None && field.DateFormat != DateFormatsCrossTab.Year &&
                        field.DateFormat != DateFormatsCrossTab.DayOfWeek)
                    {
                        text = pivotField.GetDisplayText(fieldValue);
                    }
                    if (!string.IsNullOrEmpty(field.DisplayExpression))
                    {
                        text = pivotField.GetDisplayText(fieldValue);
                    }
                    if (type == PivotGridValueType.Value)
                    {
                        gotTot = false;
                    }
                    if (type == PivotGridValueType.GrandTotal && fieldCounter == 0)
                    {
                        text = grand;
                    }
                    else if (type != PivotGridValueType.GrandTotal)
                    {
                        if (type == PivotGridValueType.Total && text == null && !gotTot)
                        {
                            text = tot;
                            if (fieldCounter < _report.RowFields.Count - 1)
                            {
                                gotTot = true;
                            }
                        }
                        else if (type != PivotGridValueType.Total)
                        {
                            if (text == null || string.IsNullOrWhiteSpace(text.ToString()))
                            {
                                text = none;
                            }
                        }
                    }
                    row.Add(text);
                    ct.ThrowIfCancellationRequested();
                }

                // fill data field values
                for (int i = 0; i < _pivotGrid.ColumnCount; i++)
                {
                    object cell = _pivotGrid.GetCellValue(i, rowCounter);
                    if (_report.DisplayNullAsZero && cell == null && type == PivotGridValueType.Value)
                    {
                        cell = 0;
                    }

                    row.Add(cell);
                    ct.ThrowIfCancellationRequested();
                }
                // add row to datatable
                dataTable.Rows.Add(row.ToArray());
                ct.ThrowIfCancellationRequested();
            }
        }

        private void AddTablesToReport(CancellationToken ct)
        {
            DataTable dataTable = (DataTable)_reportLayout.DataSource;
            int processedPage = 0;

            // get usable page width
            int usablePageWidth = Convert.ToInt32(_reportLayout.PageWidth -
                (_reportLayout.Margins.Left + _reportLayout.Margins.Right));

            int remainingSpace = CreateDataTables(out XRTable tableHeader, out XRTable tableDetail,
                            new PointF(0, 0), usablePageWidth);
            if (remainingSpace < 0)
            {
                throw new NotSupportedException("This report has too many row fields, or the row field heading(s) are too wide for the page.");
            }
            int dataCell = _report.RowFields.Count;
            int startingColumn = dataCell - (_report.RowFields.Count);
            int currentColumnWidth;
            bool hasManyColumns = _report.ColumnFields.Count > 1 || _report.DataFields.Count > 1 ||
                _haveExtraDataFields;
            bool turnedLandscape = false;
            do
            {
                currentColumnWidth = _columnSettings[startingColumn].Width;
                bool pageBreakBefore = true;
                pageBreakBefore = CheckPageBreakBefore(currentColumnWidth, remainingSpace, startingColumn, hasManyColumns);
                // if the column doesn't fit on a portrait page, try landscape first
                if (pageBreakBefore && !Subreport && !_reportLayout.Landscape && _report.Orientation == OrientationType.Portrait && !turnedLandscape)
                {
                    // turn landscape
                    int temp = _reportLayout.PageWidth;
                    _reportLayout.Landscape = true;
                    temp = _reportLayout.PageWidth - temp;
                    usablePageWidth = Convert.ToInt32(_reportLayout.PageWidth -
                                                      (_reportLayout.Margins.Left + _reportLayout.Margins.Right));
                    remainingSpace += temp;
                    LayoutHelper.AdjustTemplateObjects(_reportLayout, new PointF(_pivotGrid.RightF, _pivotGrid.BottomF));
                    pageBreakBefore = CheckPageBreakBefore(currentColumnWidth, remainingSpace, startingColumn, hasManyColumns);
                    turnedLandscape = true;
                }
                if (pageBreakBefore)
                {
                    // then complete the tables, add them to the bands and then create new tables
                    FinishTable(tableHeader, true, _report);
                    FinishTable(tableDetail, false, _report);
                    HandleDataFillObjects(usablePageWidth, processedPage, tableHeader);
                    ++processedPage;
                    if (_report.Template != null)
                    {
                        // copy template objects to other pages
                        Band templateHeaderBand = ((ReportLayout)_report.Template.TemplateLayout).Bands.GetBandByType(typeof(PageHeaderBand));
                        if (templateHeaderBand != null)
                        {
                            foreach (XRControl control in templateHeaderBand.Controls)
                            {
                                string tag = control.Tag.ToString().ToUpper();
                                if (!tag.Contains("COLUMNHEADINGTEMPLATE") && !tag.Contains("PAGEFIELDTEMPLATE") &&
                                    !tag.Contains("PAGEFIELDHEADINGTEMPLATE"))
                                {
                                    XRControl control1 = LayoutHelper.CloneControl(control);
                                    control1.Name = control.Name + processedPage;
                                    control1.LeftF += usablePageWidth * processedPage;
                                    if (tag.Contains("RIGHT"))
                                    {
                                        control1.LeftF = (usablePageWidth * (processedPage + 1)) - control1.WidthF;
                                    }
                                    else if (tag.Contains("PAGEFILL"))
                                    {
                                        control1.WidthF = usablePageWidth;
                                    }

                                    if (tag.Contains("COLUMNHEADINGPANEL"))
                                    {
                                        _columnHeaderContainer = control1;
                                    }
                                    _pageHeaderBand.Controls.Add(control1);
                                }
                            }
                        }
                        for (int i = _detailBand.Controls.Count - 1; i >= 0; i--)
                        {
                            XRControl control = _detailBand.Controls[i];
                            if (!(control is XRTable) && !(control is XRPivotGrid) && !ReferenceEquals(control, _label) && control.LeftF < usablePageWidth)
                            {
                                string tag = control.Tag.ToString().ToUpper();

                                XRControl control1 = LayoutHelper.CloneControl(control);
                                control1.Name = control.Name + processedPage;
                                control1.LeftF += usablePageWidth * processedPage;
                                if (tag.Contains("RIGHT"))
                                {
                                    control1.LeftF = (usablePageWidth * (processedPage + 1)) - control1.WidthF;
                                }
                                else if (tag.Contains("PAGEFILL"))
                                {
                                    control1.WidthF = usablePageWidth;
                                }

                                _detailBand.Controls.Add(control1);
                            }
                        }
                        Band templateFooterBand = ((ReportLayout)_report.Template.TemplateLayout).Bands.GetBandByType(typeof(PageFooterBand));
                        if (templateFooterBand != null)
                        {
                            foreach (XRControl control in templateFooterBand.Controls)
                            {
                                string tag = control.Tag.ToString().ToUpper();
                                if (!tag.Contains("COLUMNHEADINGTEMPLATE"))
                                {
                                    XRControl control1 = LayoutHelper.CloneControl(control);
                                    control1.Name = control.Name + processedPage;
                                    control1.LeftF += usablePageWidth * processedPage;
                                    if (tag.Contains("RIGHT"))
                                    {
                                        control1.LeftF = (usablePageWidth * (processedPage + 1)) - control1.WidthF;
                                    }
                                    else if (tag.Contains("PAGEFILL"))
                                    {
                                        control1.WidthF = usablePageWidth;
                                    }

                                    if (tag.Contains("COLUMNHEADINGPANEL"))
                                    {
                                        _columnHeaderContainer = control1;
                                    }
                                    _pageFooterBand.Controls.Add(control1);
                                }
                            }
                        }
                    }
                    if (_pageFieldHeader != null && _pageField != null)
                    {
                        XRControl control = LayoutHelper.CloneControl(_pageFieldHeader);
                        control.Name = _pageFieldHeader.Name + processedPage;
                        control.LeftF += usablePageWidth * processedPage;
                        _pageHeaderBand.Controls.Add(control);

                        control = LayoutHelper.CloneControl(_pageField);
                        control.Name = _pageField.Name + processedPage;
                        control.LeftF += usablePageWidth * processedPage;
                        _pageHeaderBand.Controls.Add(control);
                    }

                    // create new tables
                    remainingSpace = CreateDataTables(out tableHeader, out tableDetail,
                                    new PointF(usablePageWidth * processedPage, 0), usablePageWidth);
                }
                else
                {
                    bool pageBreakAfter = !_dataOnlyLayout && hasManyColumns && CheckPageBreakAfter(remainingSpace, startingColumn);

                    // add cell to header and detail tables
                    AddColumnCellsToHeaderTable(tableHeader, startingColumn, pageBreakAfter);

                    // keep subsequent occurrences of column heading stacked if appropriate
                    if (startingColumn < _columnSettings.Count - 1)
                    {
                        ColumnSettings setting = _columnSettings[startingColumn];
                        ColumnSettings nextSetting = _columnSettings[startingColumn + 1];
                        if (pageBreakAfter)
                        {
                            setting.Captions[0].EndingColumn = startingColumn;
                            nextSetting.Captions[0].StartingColumn = startingColumn + 1;
                        }
                        else if (nextSetting.Captions[0].Caption == setting.Captions[0].Caption)
                        {
                            nextSetting.Captions[0].StartingColumn = setting.Captions[0].StartingColumn;
                        }
                    }

                    int dataField;
                    if (_report.DataFields.Count == 1 && !_haveExtraDataFields)
                    {
                        dataField = 0;
                    }
                    else
                    {
                        dataField = startingColumn % (_report.DataFields.Count + _columnOffset);
                    }

                    DataFieldColumn dataFieldColumn = _dataFields[dataField];
                    string format = "";
                    if (!_dataOnlyLayout)
                    {
                        format = _dataFields[dataField].Format;
                    }
                    AddCellsToDetailTable(tableDetail, dataTable.Columns[dataCell],
                        currentColumnWidth, false, format, 0, false, dataFieldColumn.Field.Font);
                    remainingSpace -= currentColumnWidth;

                    ++dataCell;
                    ++startingColumn;
                }
                ct.ThrowIfCancellationRequested();
            } while (startingColumn < _columnSettings.Count);
            ct.ThrowIfCancellationRequested();

            // complete last set of tables
            FinishTable(tableHeader, true, _report);
            FinishTable(tableDetail, false, _report);

            HandleDataFillObjects(usablePageWidth, processedPage, tableHeader);
        }

        private void HandleDataFillObjects(int usablePageWidth, int processedPage, XRTable table)
        {
            HandleDataFillObjectsInBand(usablePageWidth, processedPage, table, _pageHeaderBand);
            HandleDataFillObjectsInBand(usablePageWidth, processedPage, table, _detailBand);
            HandleDataFillObjectsInBand(usablePageWidth, processedPage, table, _pageFooterBand);
        }

        private static void HandleDataFillObjectsInBand(int usablePageWidth, int processedPage, XRTable table, Band band)
        {
            foreach (XRControl control in band.Controls)
            {
                string tag = control.Tag.ToString().ToUpper();
                if (control.LeftF >= usablePageWidth * processedPage && control.LeftF < (usablePageWidth * (processedPage + 1)) && tag.Contains("DATAFILL"))
                {
                    float tableLeft = table.LeftF;
                    if (table.Parent is XRPanel)
                    {
                        tableLeft = table.Parent.LeftF;
                    }
                    control.WidthF = table.WidthF - (tableLeft - control.LeftF);
                }
            }
        }

        private bool CheckPageBreakBefore(int columnWidth, int remainingSpace, int dataCol, bool checkPageBreak)
        {
            bool breakPage = columnWidth > remainingSpace && !_dataOnlyLayout;
            int colCount = _report.DataFields.Count + _columnOffset;
            if (!breakPage && checkPageBreak && dataCol < _columnSettings.Count - 1
                && dataCol % colCount == 0 && !_dataOnlyLayout)
            {
                int group = 0;
                for (int i = 0; i < colCount && dataCol + i < _columnSettings.Count; i++)
                {
                    group += _columnSettings[dataCol + i].Width;
                }

                breakPage = group > remainingSpace;
            }

            return breakPage;
        }

        private bool CheckPageBreakAfter(int remainingSpace, int dataCol)
        {
            int groupSize = 0;
            bool breakPage = false;
            int colCount = _report.DataFields.Count + _columnOffset;

            if (colCount == 1 && dataCol < _columnSettings.Count - 1)
            {
                groupSize = _columnSettings[dataCol].Width + _columnSettings[dataCol + 1].Width;
            }
            else if (dataCol % colCount == colCount - 1 && dataCol < _columnSettings.Count - 1)
            {
                for (int i = 0; i <= colCount && dataCol + i < _columnSettings.Count; i++)
                {
                    groupSize += _columnSettings[dataCol + i].Width;
                }
            }
            if (groupSize > remainingSpace)
            {
                breakPage = true;
            }
            if (breakPage && !Subreport && !_reportLayout.Landscape && _report.Orientation == OrientationType.Portrait)
            {
                int temp = _reportLayout.PageWidth;
                _reportLayout.Landscape = true;
                temp = _reportLayout.PageWidth - temp;
                remainingSpace += temp;
                breakPage = groupSize > remainingSpace;
                _reportLayout.Landscape = false;
            }

            return breakPage;
        }

        private static void FinishTable(XRTable table, bool header, CrossTabReport report)
        {
            int totWidth = 0;
            foreach (XRTableCell cell in table.Rows[table.Rows.Count - 1].Cells.Cast<XRTableCell>())
            {
                totWidth += cell.Width;
            }

            if (header)
            {
                // check row widths
                for (int i = 0; i < table.Rows.Count - 1; i++)
                {
                    int width = 0;
                    List<XRTableCell> cells = new List<XRTableCell>();
                    foreach (XRTableCell cell in table.Rows[i].Cells.Cast<XRTableCell>())
                    {
                        width += cell.Width;
                        // only count cells which have text, so that changing
                        // their size shouldn't break column boundary
                        if (!string.IsNullOrWhiteSpace(cell.Text))
                        {
                            cells.Add(cell);
                        }
                    }
                    if (width != totWidth && cells.Count > 0)
                    {
                        int adjust = (width - totWidth) / cells.Count;
                        foreach (XRTableCell cell in cells)
                        {
                            cell.Width -= adjust;
                        }
                    }
                }
            }

            table.Width = totWidth;
            table.Height = table.Rows[0].Height;
            table.EndInit();
            if (table.Parent is XRPanel)
            {
                table.Parent.Width = table.Width;
                table.Parent.Height = table.Height;
            }

            if (!header)
            {
                string[] subtotalfields = new string[0];
                if (report.RowFields.Count > 1)
                {
                    subtotalfields = report.RowFields
                        .TakeLast(report.RowFields.Count - 1).Select(x => x.ResultSetFieldName).ToArray();
                }
                AddDynamicSummaryStyle(table, subtotalfields);
            }
        }

        private static void AddDynamicSummaryStyle(XRTable table, string[] subtotalfields = null)
        {
            string subtotalConditions = "";
            if (subtotalfields == null)
            {
                subtotalfields = new string[0];
            }
            foreach (var subtotalField in subtotalfields)
            {
                subtotalConditions += " [" + subtotalField + "] = 'Total', 'GroupFooterSummaryFieldStyle',";
            }
            int rowNum = table.Rows.Count - 1;
            foreach (XRTableCell cell in table.Rows[rowNum].Cells.Cast<XRTableCell>())
            {
                ExpressionBindingCollection bindings = cell.ExpressionBindings;
                ExpressionBinding bind = new ExpressionBinding
                {
                    EventName = "BeforePrint",
                    PropertyName = "StyleName",
                    Expression = @"Iif(DataSource.CurrentRowIndex = DataSource.RowCount - 1, 'SummaryFieldStyle'," + subtotalConditions + "'')"
                };
                bindings.Add(bind);
            }
        }

        private int CreateDataTables(out XRTable tableHeader, out XRTable tableDetail,
            PointF horizontalPosition, int usablePageWidth)
        {
            PointF headingPosition;
            if (_columnHeaderContainer is Band)
            {
                headingPosition = new PointF(horizontalPosition.X, _columnHeadingPosition.Y);
            }
            else
            {
                headingPosition = new PointF(0, 0);
            }
            tableHeader = CreateNewTable(_columnSettings[0].Captions.Count, headingPosition,
                _columnHeaderContainer, "ColumnHeadingStyle");
            tableHeader.BeginInit();

            tableDetail = CreateNewTable(1, horizontalPosition, _detailBand, "DetailBandFieldStyle");
            if (_reportLayout.StyleSheet["DetailBandFieldStyleOdd"] != null)
            {
                tableDetail.OddStyleName = "DetailBandFieldStyleOdd";
            }
            FormattingRule rule = _reportLayout.FormattingRuleSheet["DetailRule"];
            if (rule != null)
            {
                tableDetail.FormattingRules.Add(rule);
            }
            tableDetail.BeginInit();

            int remainingSpace = usablePageWidth;
            DataTable table = (DataTable)_reportLayout.DataSource;
            for (int i = 0; i < _report.RowFields.Count; i++)
            {
                if (_report.RowFields[i].StartOnNewPage)
                {
                    string groupFooterName = "GroupFooter" + i;
                    if (_reportLayout.FindControl(groupFooterName, true) == null)
                    {
                        GroupHeaderBand groupHeader = new GroupHeaderBand { Name = groupFooterName, Level = i, HeightF = 0 };
                        GroupFooterBand groupFooter = new GroupFooterBand { Level = i, HeightF = 0, PageBreak = PageBreak.AfterBandExceptLastEntry };
                        GroupField groupField =
                            new GroupField(StringFunctions.GetFieldName(LayoutHelper.GetField(_report.RowFields[i]))) { SortOrder = XRColumnSortOrder.None };
                        groupHeader.GroupFields.Add(groupField);
                        _reportLayout.Bands.Add(groupHeader);
                        _reportLayout.Bands.Add(groupFooter);

                        if (_report.RowFields[i].MoveToPageHeader)
                        {
                            AddPageFieldToBand(_pageHeaderBand, _report.RowFields[i]);
                        }
                    }
                    if (_report.RowFields[i].MoveToPageHeader)
                    {
                        continue;
                    }
                }

                DataColumn column = table.Columns[i];
                // add cell to header
                AddRowCellsToHeaderTable(tableHeader, column);

                // add cell to detail
                string format = "";
                if (!_dataOnlyLayout)
                {
                    format = _report.RowFields[i].EffectiveFormat;
                }
                AddCellsToDetailTable(tableDetail, column, column.MaxLength, true, format, i, _report.RowFields[i].SuppressRepeatingValues, _report.RowFields[i].Font);
                remainingSpace -= column.MaxLength;
            }

            return remainingSpace;
        }

        private XRTable CreateNewTable(int rows, PointF location, XRControl container, string styleName)
        {
            XRTable table = new XRTable();
            DXFont font = new DXFont("Tahoma", 10);
            if (_reportLayout.StyleSheet[styleName] != null)
            {
                _label.StyleName = styleName;
                font = _label.GetEffectiveFont();
                table.StyleName = styleName;
            }
            table.Font = font;
            // height doesn't matter
            if (container is XRPanel)
            {
                table.HeightF = container.HeightF;
            }
            else
            {
                table.HeightF = 20;
            }
            table.LocationF = location;
            for (int i = 0; i < rows; i++)
            {
                XRTableRow row = new XRTableRow();
                table.Rows.Add(row);
            }

            container.Controls.Add(table);
            return table;
        }

        private void AddCellsToDetailTable(XRTable detail, DataColumn dc, int columnWidth, bool isRowField,
            string format, int fieldNum, bool suppressRepeating, DXFont font)
        {
            XRTableCell cell = new XRTableCell();
            detail.Rows[0].Cells.Add(cell);
            LayoutHelper.SetExpressionBinding(dc.ColumnName, format, cell,
                "Text");
            cell.Tag = dc.Caption;
            cell.Width = columnWidth;
            if (font != null)
            {
                cell.Font = font;
            }

            if (isRowField)
            {
                string style = "RowHeadingStyle" + (fieldNum + 1);
                if (_reportLayout.StyleSheet[style] != null)
                {
                    cell.StyleName = style;
                }
                else if (_reportLayout.StyleSheet["RowHeadingStyle"] != null)
                {
                    cell.StyleName = "RowHeadingStyle";
                }

                // make sure row fields are always left-aligned
                cell.StylePriority.UseTextAlignment = false;
                cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;

                if (suppressRepeating)
                {
                    cell.ProcessDuplicatesMode = ProcessDuplicatesMode.Merge;
                    cell.ProcessDuplicatesTarget = ProcessDuplicatesTarget.Value;
                }
            }
            else
            {
                // make sure data fields are always right-aligned
                cell.StylePriority.UseTextAlignment = false;
                cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight;

                if (_report.DisplayNullAsZero)
                {
                    string s = string.IsNullOrWhiteSpace(format) ? "{0}" : format;
                    cell.NullValueText = String.Format(s, 0);
                }
            }
        }

        private void AddRowCellsToHeaderTable(XRTable header, DataColumn dc)
        {
            bool needBorder = false;
            BorderSide borders;
            for (int i = 0; i < _columnSettings[0].Captions.Count - 1; i++)
            {
                borders = (i == 0 ? BorderSide.Left | BorderSide.Top | BorderSide.Right : BorderSide.Left | BorderSide.Right);
                AddCellToHeaderTable(header, i, "", dc.MaxLength, true, borders);
                needBorder = true;
            }
            borders = (needBorder ? BorderSide.Left | BorderSide.Right | BorderSide.Bottom :
                BorderSide.All);
            // last one is always the same
            AddCellToHeaderTable(header, header.Rows.Count - 1, dc.Caption, dc.MaxLength, true, borders);
        }

        private void AddGrandTotalColumnCellsToHeaderTable(XRTable header, int column)
        {
            ColumnSettings setting = _columnSettings[column];
            bool needBorder = false;
            BorderSide borders;

            string grandTotalLabel = _localizer.LanguageResources["Grand total"];

            for (int i = 0; i < setting.Captions.Count - 1; i++)
            {
                string caption = setting.Captions[i].Caption;
                borders = BorderSide.All;
                if (caption == grandTotalLabel)
                {
                    caption = "";
                    borders = (i == 0 ? BorderSide.Left | BorderSide.Top | BorderSide.Right : BorderSide.Left | BorderSide.Right);
                }
                AddCellToHeaderTable(header, i, caption, setting.Width, false, borders);
                needBorder = true;
            }

            string sCaption = setting.Captions[setting.Captions.Count - 1].Caption;
            borders = BorderSide.All;
            if (sCaption == grandTotalLabel && needBorder)
            {
                borders = BorderSide.Left | BorderSide.Right | BorderSide.Bottom;
            }
            // last one is always the same
            AddCellToHeaderTable(header, header.Rows.Count - 1, sCaption, setting.Width, false, borders);
        }

        private void AddColumnCellsToHeaderTable(XRTable header, int column, bool pageBreakAfter)
        {
            ColumnSettings setting = _columnSettings[column];
            if (setting.Type == PivotGridValueType.GrandTotal && _report.DataFields.Count == 1 &&
                !_haveExtraDataFields)
            {
                AddGrandTotalColumnCellsToHeaderTable(header, column);
            }
            else
            {
                bool multiLine = setting.Captions.Count > 1;
                string grandTotalLabel = _localizer.LanguageResources["Grand total"];
                for (int i = 0; i < setting.Captions.Count; i++)
                {
                    bool lastLine = i == setting.Captions.Count - 1;
                    if ((!multiLine || lastLine || setting.Captions[i].EndingColumn == column) ||
                        pageBreakAfter)
                    {
                        string caption = setting.Captions[i].Caption;
                        BorderSide borders = BorderSide.All;
                        if (caption == grandTotalLabel)
                        {
                            if (i > 0)
                            {
                                caption = "";
                                borders = BorderSide.Left | BorderSide.Right;
                            }
                            else if (i < setting.Captions.Count && setting.Captions[i + 1].Caption == grandTotalLabel)
                            {
                                borders = BorderSide.Left | BorderSide.Top | BorderSide.Right;
                            }
                        }

                        XRTableCell cell = AddCellToHeaderTable(header, i, caption, setting.Width, false, borders);

                        if (multiLine && !lastLine)
                        {
                            switch (setting.Captions[i].HorizontalAlignment)
                            {
                                case TextAlignment.Center:
                                    cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
                                    break;

                                case TextAlignment.Left:
                                    cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomLeft;
                                    break;

                                case TextAlignment.Right:
                                    cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight;
                                    break;
                            }

                            int width = 0;
                            for (int j = setting.Captions[i].StartingColumn; j <= column; j++)
                            {
                                width += _columnSettings[j].Width;
                            }
                            cell.Width = width;
                        }
                    }
                }
            }
        }

        private XRTableCell AddCellToHeaderTable(XRTable header, int row, string caption, int columnWidth,
            bool isRowField, BorderSide borders)
        {
            XRTableCell cell = new XRTableCell();
            header.Rows[row].Cells.Add(cell);
            cell.Text = caption;
            cell.Width = columnWidth;
            header.Rows[row].Height = _headingHeight;
            cell.Multiline = true;
            cell.StylePriority.UseTextAlignment = false;
            cell.Borders = borders;

            XRControlStyle style = _reportLayout.StyleSheet["ColumnHeadingStyle"];
            if (style != null)
            {
                cell.StyleName = style.Name;
            }

            if (isRowField)
            {
                cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomLeft;
            }
            else
            {
                cell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight;
            }
            // don't worry about adding bindings to headers, as they may not change cell by cell anyway

            return cell;
        }

        private void FormatRowFields()
        {
            foreach (CrossTabField field in _report.RowFields)
            {
                XRPivotGridField thisField = AddPivotGridField(field, PivotArea.RowArea);
                HandleDateFormats(field.DateFormat, thisField);

                _rowFields.Add(thisField);
            }
        }

        private XRPivotGridField AddPivotGridField(CrossTabField field, PivotArea area)
        {
            XRPivotGridField xpgField = new XRPivotGridField(field.ResultSetFieldName, area);
            _pivotGrid.Fields.Add(xpgField);

            if (!string.IsNullOrEmpty(field.DisplayExpression))
            {
                xpgField.ValueFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                xpgField.ValueFormat.FormatString = "DisplayLookup";
                xpgField.ValueFormat.Format = new DisplayLookupFormatter(_report.ResultSet, field.ResultSetFieldName, field.ResultSetFieldName + "_Display");
            }

            string name = field.ResultSetFieldName + "_Field";
            if (field.DateFormat != DateFormatsCrossTab.None)
            {
                name = name + "_" + field.DateFormat;
            }

            string tempName = name;
            bool gotName = false;
            int nameNum = 1;
            while (!gotName)
            {
                foreach (XRPivotGridField nextField in _pivotGrid.Fields)
                {
                    if (nextField.Name == tempName)
                    {
                        tempName = name + nameNum;
                    }
                    else
                    {
                        gotName = true;
                    }
                }
            }
            xpgField.Name = tempName;

            if (_report.Localizable)
            {
                xpgField.Caption = field.DisplayHeading;
            }
            else
            {
                xpgField.Caption = field.Heading;
            }

            xpgField.UnboundFieldName = tempName;

            HandleColor(field, xpgField.Appearance.FieldValue);
            HandleColor(field, xpgField.Appearance.FieldValueTotal);
            HandleFont(field, xpgField.Appearance.FieldValue);
            HandleFont(field, xpgField.Appearance.FieldValueTotal);

            return xpgField;
        }

        private static void HandleColor(CrossTabField field, XRAppearanceObject label)
        {
            if (field.BackgroundColor.HasValue)
            {
                label.BackColor = field.BackgroundColor.Value;
            }
            if (field.ForegroundColor.HasValue)
            {
                label.ForeColor = field.ForegroundColor.Value;
            }
        }

        private static void HandleFont(CrossTabField field, XRAppearanceObject label)
        {
            if (field.Font != null)
            {
                label.Font = field.Font;
            }
        }

        private void FormatColumnFields()
        {
            foreach (CrossTabField field in _report.ColumnFields)
            {
                XRPivotGridField xpgField = AddPivotGridField(field, PivotArea.ColumnArea);

                HandleDateFormats(field.DateFormat, xpgField);

                switch (field.HorizontalAlignment)
                {
                    case TextAlignment.Center:
                        xpgField.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Center;
                        break;

                    case TextAlignment.Right:
                        xpgField.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Far;
                        break;

                    case TextAlignment.Left:
                        xpgField.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Near;
                        break;

                    case TextAlignment.Justified:
                        throw new NotSupportedException("Justified alignment isn't available for crosstab fields.");
                }
            }
        }

        private void FormatDataFields()
        {
            foreach (CrossTabField field in _report.DataFields)
            {
                XRPivotGridField xpgField = AddPivotGridField(field, PivotArea.DataArea);

                // adjust summary type
                switch (field.SummaryType)
                {
                    case SummaryTypes.CountDistinct:
                        xpgField.SummaryType = PivotSummaryType.CountDistinct;
                        break;

                    case SummaryTypes.Count:
                        xpgField.SummaryType = PivotSummaryType.Count;
                        break;

                    case SummaryTypes.Sum:
                        xpgField.SummaryType = PivotSummaryType.Sum;
                        break;

                    case SummaryTypes.Max:
                        xpgField.SummaryType = PivotSummaryType.Max;
                        break;

                    case SummaryTypes.Min:
                        xpgField.SummaryType = PivotSummaryType.Min;
                        break;

                    case SummaryTypes.Average:
                        xpgField.SummaryType = PivotSummaryType.Average;
                        break;
                }

                HandleColor(field, xpgField.Appearance.Cell);
                HandleFont(field, xpgField.Appearance.Cell);

                // right-align targeted field's values
                xpgField.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Far;
                xpgField.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                if (!_dataOnlyLayout)
                {
                    xpgField.CellFormat.FormatString = field.EffectiveFormat;
                }

                HandleSorting(xpgField, field);

                HandlePercentOfTotal(field);

                HandleChangeAmount(field);

                HandleChangePercent(field);
            }
        }

        private void HandleSorting(XRPivotGridField xtabField, CrossTabField field)
        {
            if (field.SortOrder > 0)
            {
                foreach (XRPivotGridField rowField in _rowFields)
                {
                    rowField.SortBySummaryInfo.Field = xtabField;
                    if (field.SortDirection == SortDirection.Descending)
                    {
                        rowField.SortOrder = PivotSortOrder.Descending;
                    }
                }
            }
        }

        private void HandlePercentOfTotal(CrossTabField field)
        {
            if (field.ShowPercentOfTotal != PercentOfTotalTypes.None)
            {
                XRPivotGridField percentField = new XRPivotGridField(field.ResultSetFieldName, PivotArea.DataArea);
                _pivotGrid.Fields.Add(percentField);
                percentField.Name = field.ResultSetFieldName + "_PercentOfTotal";
                if (field.ShowPercentOfTotal == PercentOfTotalTypes.Row)
                {
                    percentField.Caption = _localizer.LanguageResources["% of Row Total"];
                    percentField.SummaryDisplayType = PivotSummaryDisplayType.PercentOfRow;
                }
                else
                {
                    percentField.Caption = _localizer.LanguageResources["% of Col Total"];
                    percentField.SummaryDisplayType = PivotSummaryDisplayType.PercentOfColumn;
                }
                switch (field.SummaryType)
                {
                    case SummaryTypes.Count:
                    case SummaryTypes.CountDistinct:
                        percentField.SummaryType = PivotSummaryType.Count;
                        break;

                    case SummaryTypes.Sum:
                        percentField.SummaryType = PivotSummaryType.Sum;
                        break;

                    case SummaryTypes.Max:
                        percentField.SummaryType = PivotSummaryType.Max;
                        break;

                    case SummaryTypes.Min:
                        percentField.SummaryType = PivotSummaryType.Min;
                        break;

                    case SummaryTypes.Average:
                        percentField.SummaryType = PivotSummaryType.Average;
                        break;
                    case SummaryTypes.None:
                        break;
                }

                HandleColor(field, percentField.Appearance.FieldValue);
                HandleColor(field, percentField.Appearance.FieldValueTotal);
                HandleColor(field, percentField.Appearance.Cell);
                HandleFont(field, percentField.Appearance.FieldValue);
                HandleFont(field, percentField.Appearance.FieldValueTotal);
                HandleFont(field, percentField.Appearance.Cell);

                percentField.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Far;
                _pivotGrid.OptionsDataField.ColumnValueLineCount = 2;
            }
        }

        private void HandleChangeAmount(CrossTabField field)
        {
            if (field.ShowChangeAmount)
            {
                XRPivotGridField field1 = new XRPivotGridField(field.ResultSetFieldName, PivotArea.DataArea);
                field1.Name = field.ResultSetFieldName + "_ChangeAmount";
                field1.Caption = _localizer.LanguageResources["Change"];
                field1.SummaryDisplayType = PivotSummaryDisplayType.AbsoluteVariation;
                field1.SummaryType = field.SummaryType == SummaryTypes.Count ? PivotSummaryType.Count : PivotSummaryType.Sum;
                HandleColor(field, field1.Appearance.FieldValue);
                HandleColor(field, field1.Appearance.FieldValueTotal);
                HandleColor(field, field1.Appearance.Cell);
                HandleFont(field, field1.Appearance.FieldValue);
                HandleFont(field, field1.Appearance.FieldValueTotal);
                HandleFont(field, field1.Appearance.Cell);

                field1.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Far;
                _pivotGrid.Fields.Add(field1);
            }
        }

        private void HandleChangePercent(CrossTabField field)
        {
            if (field.ShowChangePercent)
            {
                XRPivotGridField field1 = new XRPivotGridField(field.ResultSetFieldName, PivotArea.DataArea);
                field1.Name = field.ResultSetFieldName + "_ChangePercent";
                field1.Caption = _localizer.LanguageResources["% Change"];
                field1.SummaryDisplayType = PivotSummaryDisplayType.PercentVariation;
                field1.SummaryType = field.SummaryType == SummaryTypes.Count ? PivotSummaryType.Count : PivotSummaryType.Sum;
                HandleColor(field, field1.Appearance.FieldValue);
                HandleColor(field, field1.Appearance.FieldValueTotal);
                HandleColor(field, field1.Appearance.Cell);
                HandleFont(field, field1.Appearance.FieldValue);
                HandleFont(field, field1.Appearance.FieldValueTotal);
                HandleFont(field, field1.Appearance.Cell);

                field1.Appearance.FieldValue.TextHorizontalAlignment = DevExpress.Utils.HorzAlignment.Far;
                _pivotGrid.Fields.Add(field1);
            }
        }

        private void CreatePivotGrid()
        {
            _pivotGrid = new() { Name = "PivotGrid" };
        }

        private void HandleRowTotals()
        {
            _pivotGrid.OptionsView.ShowColumnGrandTotals = _report.ShowRowGrandTotals;
            _pivotGrid.OptionsView.ShowColumnTotals = _report.ShowRowTotals;
            switch (_report.RowTotalLocation)
            {
                case TotalLocations.BeforeValues:
                    _pivotGrid.OptionsView.ColumnTotalsLocation = PivotTotalsLocation.Near;
                    break;

                case TotalLocations.AfterValues:
                    _pivotGrid.OptionsView.ColumnTotalsLocation = PivotTotalsLocation.Far;
                    break;
            }
        }

        private void HandleColumnTotals()
        {
            _pivotGrid.OptionsView.ShowRowGrandTotals = _report.ShowColumnGrandTotals;
            _pivotGrid.OptionsView.ShowRowTotals = _report.ShowColumnTotals;
            switch (_report.ColumnTotalLocation)
            {
                case TotalLocations.BeforeValues:
                    _pivotGrid.OptionsView.RowTotalsLocation = PivotRowTotalsLocation.Near;
                    break;

                case TotalLocations.AfterValues:
                    _pivotGrid.OptionsView.RowTotalsLocation = PivotRowTotalsLocation.Far;
                    break;
            }
        }

        private void SetPivotGridProperties()
        {
            _pivotGrid.BestFit();

            _pivotGrid.OptionsView.ShowDataHeaders = false;
            _pivotGrid.OptionsView.ShowHorzLines = false;
            _pivotGrid.OptionsView.ShowVertLines = false;

            _pivotGrid.OptionsPrint.PrintHeadersOnEveryPage = true;
            _pivotGrid.OptionsPrint.PrintHorzLines = DevExpress.Utils.DefaultBoolean.False;
            _pivotGrid.OptionsPrint.PrintVertLines = DevExpress.Utils.DefaultBoolean.False;

            _pivotGrid.WidthF = _reportLayout.PageWidth - _reportLayout.Margins.Left - _reportLayout.Margins.Right;
            _pivotGrid.HeightF = 200;
        }

        public void SetDataBinding(IReport report, DataTable table, object reportLayout)
        {
            XRPivotGrid pivotGrid = null;
            ReportLayout reportLayout1 = (ReportLayout)reportLayout;
            if (_pivotGrid != null || report.Layout == null)
            {
                pivotGrid = _pivotGrid;
            }
            else
            {
                foreach (Band band in reportLayout1.Bands.Cast<Band>())
                {
                    foreach (XRControl control in band.Controls)
                    {
                        if (control is XRPanel)
                        {
                            foreach (XRControl child in control.Controls)
                            {
                                if (child is XRPivotGrid xrPivotGrid)
                                {
                                    pivotGrid = xrPivotGrid;
                                    break;
                                }
                            }
                            continue;
                        }

                        if (control is XRPivotGrid xrPivotGrid1)
                        {
                            pivotGrid = xrPivotGrid1;
                            break;
                        }
                    }
                    if (pivotGrid != null)
                    {
                        break;
                    }
                }
            }

            if (pivotGrid != null)
            {
                pivotGrid.DataSource = table;
                // if this crosstab has been added to a base report and not re-saved,
                // it doesn't know that it's there, so re-do it linked to the report's data,
                // as we can do here
                if (report.Layout != null)
                {
                    _report = (CrossTabReport)report;
                    _layoutHelper = new LayoutHelper(_localizer, _appsettings, _users, _security, _reportEngine) { ReportLayoutType = ReportLayoutType };
                    _reportLayout = reportLayout1;
                    _pivotGrid = pivotGrid;
                    _detailBand = (DetailBand)_reportLayout.Bands.GetBandByType(typeof(DetailBand));

                    AddDummyLabel();
                    CalculateColumnOffset();
                    _reportLayout.DataSource = CreateDataTable(CancellationToken.None);
                    RemoveDummyLabel();
                }
            }
        }

        private void SetStyles()
        {
            if (_reportLayout.StyleSheet["CellStyle"] != null)
            {
                _pivotGrid.CellStyleName = "CellStyle";
                _pivotGrid.FieldHeaderStyleName = "FieldHeaderStyle";
                _pivotGrid.FieldValueStyleName = "FieldValueStyle";
                _pivotGrid.FieldValueGrandTotalStyleName = "FieldValueGrandTotalStyle";
                _pivotGrid.FieldValueTotalStyleName = "FieldValueTotalStyle";
                _pivotGrid.GrandTotalCellStyleName = "GrandTotalCellStyle";
                _pivotGrid.TotalCellStyleName = "TotalCellStyle";
            }
            else
            {
                _pivotGrid.CellStyleName = "DetailBandFieldStyle";
                _pivotGrid.FieldHeaderStyleName = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupHeadingStyle", 1, "");
                _pivotGrid.FieldValueStyleName = LayoutHelper.GetStyleForLevel(_reportLayout, "GroupFieldStyle", 1, "");
                _pivotGrid.FieldValueGrandTotalStyleName = "SummaryFieldStyle";
                _pivotGrid.FieldValueTotalStyleName = "SummaryFieldStyle";
                _pivotGrid.GrandTotalCellStyleName = "GroupFooterSummaryFieldStyle";
                _pivotGrid.TotalCellStyleName = "SummaryFieldStyle";
            }
        }

        private static void HandleDateFormats(DateFormatsCrossTab format, XRPivotGridField xtabField)
        {
            switch (format)
            {
                case DateFormatsCrossTab.Year:
                    xtabField.GroupInterval = PivotGroupInterval.DateYear;
                    break;

                case DateFormatsCrossTab.Month:
                    xtabField.GroupInterval = PivotGroupInterval.DateMonth;
                    break;

                case DateFormatsCrossTab.AbbreviatedMonth:
                    xtabField.GroupInterval = PivotGroupInterval.DateMonth;
                    xtabField.ValueFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                    xtabField.ValueFormat.FormatString = "MMM";
                    break;

                case DateFormatsCrossTab.MonthYear:
                    xtabField.GroupInterval = PivotGroupInterval.DateMonthYear;
                    break;

                case DateFormatsCrossTab.AbbreviatedMonthYear:
                    xtabField.GroupInterval = PivotGroupInterval.DateMonthYear;
                    xtabField.ValueFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                    xtabField.ValueFormat.FormatString = "MMM yyyy";
                    break;

                case DateFormatsCrossTab.DayOfWeek:
                    xtabField.GroupInterval = PivotGroupInterval.DateDayOfWeek;
                    break;

                case DateFormatsCrossTab.Day:
                    xtabField.GroupInterval = PivotGroupInterval.DateDay;
                    break;

                case DateFormatsCrossTab.Hour:
                    xtabField.GroupInterval = PivotGroupInterval.Hour;
                    break;

                case DateFormatsCrossTab.Date:
                    xtabField.GroupInterval = PivotGroupInterval.Date;
                    break;

                case DateFormatsCrossTab.Quarter:
                    xtabField.GroupInterval = PivotGroupInterval.DateQuarter;
                    break;

                case DateFormatsCrossTab.QuarterYear:
                    xtabField.GroupInterval = PivotGroupInterval.DateQuarterYear;
                    break;
            }
        }

        private void AddPageFieldToBand(XRControl band, ReportField field)
        {
            PointF location = _layoutHelper.GetPositionFromTemplate("PAGEFIELDHEADINGTEMPLATE");
            XRControl template = _layoutHelper.GetTemplate("PAGEFIELDHEADINGTEMPLATE");
            if (template == null)
            {
                return;
            }

            string style = LayoutHelper.GetStyleFromTemplate(template, LayoutHelper.StyleType.Style);
            XRLabel label = new XRLabel { Name = field.ResultSetFieldName + "_Heading" };

            band.Controls.Add(label);
            _pageFieldHeader = label;
            label.LeftF = location.X;
            label.TopF = location.Y;
            label.BringToFront();
            label.StyleName = style;
            label.Text = field.Heading + ":";

            SizeF size = LayoutHelper.GetObjectSizeFromText(label);
            label.Multiline = true;
            label.WidthF = size.Width;
            label.HeightF = size.Height;

            float newLeft = label.LeftF + label.WidthF + 10;

            Styles templateStyles = new();
            template = _layoutHelper.GetTemplate("PAGEFIELDTEMPLATE");
            if (template == null)
            {
                return;
            }
            templateStyles.StyleName = LayoutHelper.GetStyleFromTemplate(template, LayoutHelper.StyleType.Style);

            XRControl pageField = _layoutHelper.CreateReportObject(field, typeof(XRLabel), templateStyles, _reportLayout, band, field.ResultSetFieldName);

            pageField.LeftF = newLeft;
            pageField.TopF = location.Y;
            _pageField = pageField;
        }

        #endregion Private Methods
    }
}
