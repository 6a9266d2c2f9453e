/*
 * Builds DevExpress label layouts from a LabelReport. CreateLayout makes a multi-column detail
 * band in which each column is one label: fields are stacked top to bottom inside a label, and the
 * band repeats across and then down the page. CreateDataOnlyLayout instead lays the displayed
 * fields side by side in one row, sized to their data. Both entry points store the report, its
 * fields, the evaluator, the layout and the detail band in instance fields. The private helpers
 * read that state, so they rely on an entry point having set it first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Security;

namespace DrasaLio.ReportEngine;

public class LabelCreator : IReportCreator
{
    /// <summary>
    /// Extra gap added between stacked or adjacent controls. At zero, each control starts exactly
    /// where the previous one ends.
    /// </summary>
    private const float SPACING_BETWEEN_ROWS = 0;
    private readonly ILocalizer _localizer;
    private LabelReport _report;
    private ReportLayout _reportLayout;
    public LayoutHelper LayoutHelper;
    private DetailBand _detailBand;
    private IEvaluator<string> _evaluator;
    private List<IReportField> _reportFields;

    public LabelCreator(ILocalizer localizer, IApplicationSettings appsettings, IUserSettingsCollection users,
        ISecurity security, IReportEngine reportEngine)
    {
        _localizer = localizer;
        ReportLayoutType = typeof(ReportLayout);
        LayoutHelper = new LayoutHelper(_localizer, appsettings, users, security, reportEngine);
    }

    public bool Subreport { get; set; }
    public DataTable SummaryResults { get; set; }
    public System.Type ReportLayoutType { get; set; }

    public object CreateDataOnlyLayout(IReport report, CancellationToken ct)
    {
        _report = (LabelReport) report;
        _reportFields = report.GetFields();
        // The evaluator is only replaced when the report has a factory. Otherwise any evaluator
        // left from an earlier call on this instance stays in use.
        if (_report.EvaluatorFactory != null) _evaluator = _report.EvaluatorFactory.GetEvaluator(LayoutHelper);
        // Unlike CreateLayout, this path creates the layout directly from ReportLayoutType,
        // without going through LayoutHelper.CreateReport.
        _reportLayout = (ReportLayout) Activator.CreateInstance(ReportLayoutType);
        _reportLayout.ReportPrintOptions.PrintOnEmptyDataSource = _report.AllowEmptyResultSet;
        SetDataBinding(_report, _report.ResultSet, _reportLayout);
        _detailBand = (DetailBand) LayoutHelper.CreateBand(_reportLayout, BandKind.Detail);
        var currentPosition = new PointF();
        // Fields are placed left to right in one row, and each field's LeftF comes from the
        // running X position.
        foreach (var repField in _reportFields.Where(f => f.Display).Cast<LabelField>())
        {
            var reportObject = new XRLabel
                {Name = LayoutHelper.GetUniqueName(repField.ResultSetFieldName, _reportLayout)};
            if (_reportLayout.DataSource != null)
            {
                var dt = (DataTable) _reportLayout.DataSource;
                var size = LayoutHelper.GetObjectSizeFromContent(reportObject, dt, repField, _evaluator);
                // A measured height of zero is treated as "could not measure". The width then
                // falls back to the field's Width scaled by 100, with a floor of 1, so Width 0.5
                // gives 100 and Width 2 gives 200.
                if (size.Height == 0)
                    reportObject.WidthF = Math.Max(repField.Width, 1) * 100;
                else
                    reportObject.WidthF = size.Width;
            }
            else
            {
                reportObject.WidthF = Math.Max(repField.Width, 1) * 100;
            }

            _detailBand.Controls.Add(reportObject);

            var field = LayoutHelper.GetField(repField);
            LayoutHelper.SetDataBinding(repField, reportObject, field);

            reportObject.LeftF = currentPosition.X;
            currentPosition.X = MoveToNextPosition(currentPosition.X, reportObject.WidthF);
        }

        LayoutHelper.SetContainerHeightToMinimum(_detailBand);
        return _reportLayout;
    }

    public object CreateLayout(IReport report, CancellationToken ct)
    {
        _report = (LabelReport) report;
        _reportFields = report.GetFields();
        if (_report.EvaluatorFactory != null) _evaluator = _report.EvaluatorFactory.GetEvaluator(LayoutHelper);
        // The helper must know the layout type before CreateReport runs, because CreateReport
        // builds the layout object.
        LayoutHelper.ReportLayoutType = ReportLayoutType;
        _reportLayout = LayoutHelper.CreateReport(report, false);
        _reportLayout.ReportPrintOptions.PrintOnEmptyDataSource = _report.AllowEmptyResultSet;
        // Binding happens before the records check below, because HaveRecords inspects the bound
        // layout.
        SetDataBinding(_report, _report.ResultSet, _reportLayout);
        _detailBand = (DetailBand) LayoutHelper.CreateBand(_reportLayout, BandKind.Detail);
        SetReportDimensions();
        // With no records, the layout keeps its band and dimensions but gets no sorts and no field
        // controls.
        if (LayoutHelper.HaveRecords(_reportLayout))
        {
            LayoutHelper.AddSortsToReport(_report, _reportLayout);
            AddFieldsToDetailBand();
        }

        return _reportLayout;
    }

    public void SetDataBinding(IReport report, DataTable table, object reportLayout)
    {
        LayoutHelper.SetReportDataBinding((ReportLayout) reportLayout, table);
    }

    private void SetReportDimensions()
    {
        // Report dimensions are scaled by 100 into layout units. Each band instance is one label
        // row tall (the vertical pitch), and each column is one label wide.
        _detailBand.HeightF = _report.VerticalPitch * 100;
        _detailBand.MultiColumn.Layout = ColumnLayout.AcrossThenDown;
        _detailBand.MultiColumn.Mode = MultiColumnMode.UseColumnWidth;
        _detailBand.MultiColumn.ColumnWidth = _report.LabelWidth * 100;
        // The gap between columns is the pitch minus the label width, truncated to int. For
        // example, pitch 2.75 and width 2.625 give 0.125 * 100 = 12.5, which becomes 12.
        _detailBand.MultiColumn.ColumnSpacing = (int) ((_report.HorizontalPitch - _report.LabelWidth) * 100);
        _detailBand.KeepTogether = true;

        // Margins of zero or less are not copied, so the layout keeps its own top and left margins
        // in that case.
        if (_report.Margins.Top > 0)
        {
            var topMargin = _report.Margins.Top * 100;
            _reportLayout.Margins.Top = (int) topMargin;
        }

        if (_report.Margins.Left > 0)
        {
            var left = Math.Max(_report.Margins.Left * 100, 0);
            _reportLayout.Margins.Left = (int) left;
        }

        // Bottom and right margins are forced to zero, so the label grid alone decides where
        // columns and rows end.
        _reportLayout.Margins.Bottom = 0;
        _reportLayout.Margins.Right = 0;
    }

    private void AddFieldsToDetailBand()
    {
        var currentPosition = new PointF();
        foreach (var repField in _reportFields.Where(f => f.Display).Cast<LabelField>())
        {
            // Fields without a font get Arial 8 before the control is created, because
            // CreateReportObject reads the field's settings.
            if (repField.Font == null!) repField.Font = new("Arial", 8);

            var styles = new Styles();
            XRControl reportObject = LayoutHelper.CreateReportObject(repField, repField.ControlType, styles, _reportLayout, _detailBand, repField.ResultSetFieldName);
            reportObject.TopF = currentPosition.Y;
            // Barcode height is applied before the overflow check below, so the check sees the
            // barcode's real height.
            HandleBarcodeOptions(repField, reportObject);
            // A control that would extend past the label height is removed from the band, and the
            // loop ends. That field and every field after it are left out of the label.
            if (reportObject.TopF + reportObject.HeightF > _report.LabelHeight * 100)
            {
                _detailBand.Controls.Remove(reportObject);
                return;
            }

            LayoutHelper.SetAlignment(repField, reportObject);
            LayoutHelper.SetWrapping(repField, reportObject);
            LayoutHelper.SetConditionalFormatting(repField.ConditionalFormats, repField.ResultSetFieldName,
                reportObject, _reportLayout);

            reportObject.CanShrink = true;
            // Every control spans the full column width, which is the label width.
            reportObject.WidthF = _detailBand.MultiColumn.ColumnWidth;
            if (reportObject is XRLabel)
            {
                // A label's height is set to the measured height of the single character "X",
                // which gives it one line of text. Other control types keep the height set when
                // they were created or by HandleBarcodeOptions.
                var size = LayoutHelper.GetObjectSizeFromString(reportObject, "X");
                reportObject.HeightF = size.Height;
            }

            currentPosition.Y = MoveToNextPosition(currentPosition.Y, reportObject.HeightF);
        }
    }

    private static void HandleBarcodeOptions(LabelField repField, XRControl reportObject)
    {
        // Only barcode controls are changed. The symbology, height (scaled by 100) and text
        // visibility come from the field's BarcodeOptions.
        if (reportObject is XRBarCode barcode)
        {
            barcode.Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            barcode.Symbology = repField.BarcodeOptions.Style;
            barcode.HeightF = repField.BarcodeOptions.Size.Height * 100;
            barcode.ShowText = repField.BarcodeOptions.ShowText;
        }
    }

    /// <summary>
    /// Returns the coordinate where the next control starts. The same helper serves X in the
    /// data-only row and Y in the stacked label.
    /// </summary>
    private static float MoveToNextPosition(float currentTop, float height)
    {
        return currentTop + height + SPACING_BETWEEN_ROWS;
    }
}
