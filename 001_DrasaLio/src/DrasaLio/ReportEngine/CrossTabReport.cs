/*
 * Defines a cross-tab report that keeps every field in one master collection plus three area
 * collections for rows, columns and data. A change in any area collection raises the matching
 * property-change notification and copies new members into the master list. The report saves its
 * totals options and area membership to XML, storing each area as field IDs that loading resolves
 * back against the master collection. Layout and pivot export both require at least one field in
 * each area. The result set can be written either to a two-sheet Excel workbook holding a native
 * pivot table, or to a flat spreadsheet whose column widths come from measured text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Xml;

using OfficeOpenXml;
using OfficeOpenXml.Table.PivotTable;

using DevExpress.XtraCharts;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.Export.Xl;
using DevExpress.Drawing;

using DrasaLio.Localization;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Security;

using Microsoft.Extensions.Logging;
using Microsoft.Data.Sqlite;

namespace DrasaLio.ReportEngine
{
    public class CrossTabReport : ReportWithLinkedReport
    {
        /// <summary>
        /// Built lazily on first access to Creator and then reused, so every caller gets the same
        /// creator instance.
        /// </summary>
        private IReportCreator _creator;
        public override IReportCreator Creator
        {
            get
            {
                // Uses the services stored on the report, so reading Creator before SetReferences
                // has run passes whatever those fields hold at that moment.
                if (_creator == null) { _creator = new CrossTabCreator(_localizer, _appsettings, _users, _security, _reportEngine); }
                return _creator;
            }
        }
        [Library.DontAutomaticallyTest]
        public CrossTabFieldCollection Fields { get; private set; }
        [Library.DontAutomaticallyTest]
        public CrossTabFieldCollection RowFields { get; private set; }
        [Library.DontAutomaticallyTest]
        public CrossTabFieldCollection ColumnFields { get; private set; }
        [Library.DontAutomaticallyTest]
        public CrossTabFieldCollection DataFields { get; private set; }

        /// <summary>
        /// Each option below raises OnPropertyChanged only when the new value differs from the
        /// current one, so setting the same value twice sends one notification.
        /// </summary>
        private bool _displayNullAsZero;
        public bool DisplayNullAsZero
        {
            get { return _displayNullAsZero; }
            set
            {
                if (_displayNullAsZero != value)
                {
                    _displayNullAsZero = value;
                    OnPropertyChanged("DisplayNullAsZero");
                }
            }
        }

        /// <summary>
        /// The totals and table options start out true and the total locations start out
        /// AfterValues; loading older XML that lacks an optional element leaves these defaults in
        /// place.
        /// </summary>
        private bool _showColumnTotals = true;
        public bool ShowColumnTotals
        {
            get
            {
                return _showColumnTotals;
            }
            set
            {
                if (_showColumnTotals != value)
                {
                    _showColumnTotals = value;
                    OnPropertyChanged("ShowColumnTotals");
                }
            }
        }
        private bool _showColumnGrandTotals = true;
        public bool ShowColumnGrandTotals
        {
            get
            {
                return _showColumnGrandTotals;
            }
            set
            {
                if (_showColumnGrandTotals != value)
                {
                    _showColumnGrandTotals = value;
                    OnPropertyChanged("ShowColumnGrandTotals");
                }
            }
        }
        private TotalLocations _columnTotalLocation = TotalLocations.AfterValues;
        public TotalLocations ColumnTotalLocation
        {
            get
            {
                return _columnTotalLocation;
            }
            set
            {
                if (_columnTotalLocation != value)
                {
                    _columnTotalLocation = value;
                    OnPropertyChanged("ColumnTotalLocation");
                }
            }

        }
        private bool _showRowTotals = true;
        public bool ShowRowTotals
        {
            get
            {
                return _showRowTotals;
            }
            set
            {
                if (_showRowTotals != value)
                {
                    _showRowTotals = value;
                    OnPropertyChanged("ShowRowTotals");
                }
            }
        }
        private bool _showRowGrandTotals = true;
        public bool ShowRowGrandTotals
        {
            get
            {
                return _showRowGrandTotals;
            }
            set
            {
                if (_showRowGrandTotals != value)
                {
                    _showRowGrandTotals = value;
                    OnPropertyChanged("ShowRowGrandTotals");
                }
            }
        }
        private TotalLocations _rowTotalLocation = TotalLocations.AfterValues;
        public TotalLocations RowTotalLocation
        {
            get
            {
                return _rowTotalLocation;
            }
            set
            {
                if (_rowTotalLocation != value)
                {
                    _rowTotalLocation = value;
                    OnPropertyChanged("RowTotalLocation");
                }
            }
        }
        private bool _useTables = true;
        public bool UseTables
        {
            get
            {
                return _useTables;
            }
            set
            {
                if (_useTables != value)
                {
                    _useTables = value;
                    OnPropertyChanged("UseTables");
                }
            }
        }
        /// <summary>
        /// Plain auto-property: unlike the options above, changing it raises no property-change
        /// notification.
        /// </summary>
        public bool EqualColumnWidths { get; set; }

        public CrossTabReport()
        {
            SetPropertiesToDefault();
        }

        /// <summary>
        /// Fields gets no Area, while the three area collections are tagged with theirs.
        /// CollectionChanged uses that tag to decide which property name to announce. All four
        /// collections share the same handler.
        /// </summary>
        protected void SetPropertiesToDefault()
        {
            Fields = new CrossTabFieldCollection();
            Fields.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
            RowFields = new CrossTabFieldCollection { Area = PivotArea.RowArea };
            RowFields.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
            ColumnFields = new CrossTabFieldCollection { Area = PivotArea.ColumnArea };
            ColumnFields.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
            DataFields = new CrossTabFieldCollection { Area = PivotArea.DataArea };
            DataFields.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
        }

        public override void SetReferences(
            ISecurity security, ILocalizer localizer, IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags,
            IContextFactory context, ILogger logger, IDataDictionary dataDictionary, DrasaLio.ConfigurationManager.IProjectSettings projsettings,
            DrasaLio.ConfigurationManager.IApplicationSettings appsettings, Licensing.ILicenseManager licenseManager, IReportEngine reportEngine
            , DrasaLio.ConfigurationManager.IUserSettingsCollection users)
        {
            // The base call runs first so that EvaluatorFactory, _dataDictionary and _localizer
            // are already stored when they are handed on to the four field collections.
            base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);
            Fields.SetReferences(EvaluatorFactory, _dataDictionary, _localizer);
            RowFields.SetReferences(EvaluatorFactory, _dataDictionary, _localizer);
            ColumnFields.SetReferences(EvaluatorFactory, _dataDictionary, _localizer);
            DataFields.SetReferences(EvaluatorFactory, _dataDictionary, _localizer);
        }

        /// <summary>
        /// Handles changes from all four field collections; events from any other sender go to the
        /// base handler.
        /// </summary>
        protected override void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CrossTabFieldCollection field = sender as CrossTabFieldCollection;
            if (field != null)
            {
                // Fields has no Area, so a change there raises no area property notification and
                // only the add handling below applies.
                if (field.Area != null)
                {
                    switch (field.Area)
                    {
                        case PivotArea.ColumnArea:
                            OnPropertyChanged("ColumnFields");
                            break;
                        case PivotArea.DataArea:
                            OnPropertyChanged("DataFields");
                            break;
                        case PivotArea.RowArea:
                            OnPropertyChanged("RowFields");
                            break;
                    }
                }

                // Parameter set-up is skipped while Loading is true. Fields restored from XML
                // therefore do not trigger it again.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    if (!Loading)
                    {
                        // Only the first new item of the event is passed on; an Add event carrying
                        // several items sets up parameters for just that one.
                        List<IReportField> fields = new List<IReportField> { (IReportField)e.NewItems[0] };
                        AddParametersForVirtualTables(fields);
                        AddParametersForGetParameterFunction(fields);
                    }
                }

                // Keeps Fields a superset of the areas: a field added to RowFields, ColumnFields
                // or DataFields is added to Fields as well. When Fields itself raises the event,
                // its new items are already contained, so the loop adds nothing and does not
                // recurse.
                if (e.NewItems != null && e.NewItems.Count > 0)
                {
                    foreach (CrossTabField f in e.NewItems)
                    {
                        if (!Fields.Contains(f))
                        {
                            Fields.Add(f);
                        }
                    }
                }
            }
            else
            {
                base.CollectionChanged(sender, e);
            }
        }

        /// <summary>
        /// Only the master collection is written in full; the areas are saved separately as ID
        /// references in SaveOtherProperties.
        /// </summary>
        protected override void SaveFields(XmlElement root)
        {
            Fields.SaveCollection(root);
        }

        /// <summary>
        /// Booleans are written as lower-case text, except DisplayNullAsZero and EqualColumnWidths,
        /// which keep the default "True"/"False" casing. Convert.ToBoolean reads either form back.
        /// </summary>
        protected override void SaveOtherProperties(System.Xml.XmlElement root)
        {
            XmlDocument doc = root.OwnerDocument;
            XmlElement node = doc.CreateElement("showcoltotals");
            node.InnerText = ShowColumnTotals.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("showrowtotals");
            node.InnerText = ShowRowTotals.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("showcolgrandtotals");
            node.InnerText = ShowColumnGrandTotals.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("showrowgrandtotals");
            node.InnerText = ShowRowGrandTotals.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("coltotallocation");
            node.InnerText = ColumnTotalLocation.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("rowtotallocation");
            node.InnerText = RowTotalLocation.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("usetablelayout");
            node.InnerText = UseTableLayout.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("displaynullaszero");
            node.InnerText = DisplayNullAsZero.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("equalcolumnwidths");
            node.InnerText = EqualColumnWidths.ToString();
            root.AppendChild(node);

            // Each area is saved as alternating sibling "field" (ID) and "fieldname" elements
            // under one parent. Loading reads only the "field" elements, so the name is
            // informational.
            XmlElement nodes = doc.CreateElement("rowfields");
            root.AppendChild(nodes);
            // Reads field.Field.Name, so every area member needs a non-null Field when saving.
            foreach (CrossTabField field in RowFields)
            {
                node = doc.CreateElement("field");
                nodes.AppendChild(node);
                node.InnerText = field.ID.ToString();
                node = doc.CreateElement("fieldname");
                nodes.AppendChild(node);
                node.InnerText = field.Field.Name;
            }
            nodes = doc.CreateElement("colfields");
            root.AppendChild(nodes);
            foreach (CrossTabField field in ColumnFields)
            {
                node = doc.CreateElement("field");
                nodes.AppendChild(node);
                node.InnerText = field.ID.ToString();
                node = doc.CreateElement("fieldname");
                nodes.AppendChild(node);
                node.InnerText = field.Field.Name;
            }
            nodes = doc.CreateElement("datafields");
            root.AppendChild(nodes);
            foreach (CrossTabField field in DataFields)
            {
                node = doc.CreateElement("field");
                nodes.AppendChild(node);
                node.InnerText = field.ID.ToString();
                node = doc.CreateElement("fieldname");
                nodes.AppendChild(node);
                node.InnerText = field.Field.Name;
            }
            // The base properties are appended after the cross-tab elements, inside the same root.
            base.SaveOtherProperties(root);
        }
        protected override void LoadFields(System.Xml.XmlNode root)
        {
            // Restores the master collection from which LoadOtherProperties later resolves area
            // members by ID.
            Fields.LoadCollection(root);
        }

        protected override void LoadOtherProperties(System.Xml.XmlNode root)
        {
            // The six totals elements are required: SelectSingleNode returns null when one is
            // missing, and reading InnerText then throws. Enum.Parse throws on text that is not a
            // TotalLocations name.
            ColumnTotalLocation = (TotalLocations)Enum.Parse(typeof(TotalLocations), root.SelectSingleNode("coltotallocation").InnerText);
            RowTotalLocation = (TotalLocations)Enum.Parse(typeof(TotalLocations), root.SelectSingleNode("rowtotallocation").InnerText);
            ShowColumnGrandTotals = Convert.ToBoolean(root.SelectSingleNode("showcolgrandtotals").InnerText);
            ShowRowGrandTotals = Convert.ToBoolean(root.SelectSingleNode("showrowgrandtotals").InnerText);
            ShowColumnTotals = Convert.ToBoolean(root.SelectSingleNode("showcoltotals").InnerText);
            ShowRowTotals = Convert.ToBoolean(root.SelectSingleNode("showrowtotals").InnerText);
            CrossTabField cr;
            // The three elements from here on are optional, and a missing one leaves the current
            // value unchanged.
            XmlNode v = root.SelectSingleNode("usetablelayout");
            if (v != null)
            {
                UseTableLayout = Convert.ToBoolean(v.InnerText);
            }


            v = root.SelectSingleNode("displaynullaszero");
            if (v != null)
            {
                DisplayNullAsZero = Convert.ToBoolean(v.InnerText);
            }
            v = root.SelectSingleNode("equalcolumnwidths");
            if (v != null)
            {
                EqualColumnWidths = Convert.ToBoolean(v.InnerText);
            }

            // Each area is cleared before being rebuilt, so loading into an existing report does
            // not append duplicates.
            RowFields.Clear();
            foreach (System.Xml.XmlNode node in root.SelectNodes("rowfields/field"))
            {
                // Guid.Parse throws on malformed text, and First throws InvalidOperationException
                // when no field in Fields has that ID. Fields must therefore already hold the
                // loaded fields before this runs.
                Guid ID = Guid.Parse(((System.Xml.XmlNode)node).InnerText);
                cr = Fields.Where(f => f.ID == ID).First();
                // Adding to an area raises CollectionChanged; the field is already in Fields, so
                // it is not added again there.
                RowFields.Add(cr);
            }
            ColumnFields.Clear();
            foreach (System.Xml.XmlNode node in root.SelectNodes("colfields/field"))
            {
                Guid ID = Guid.Parse(((System.Xml.XmlNode)node).InnerText);
                cr = Fields.Where(f => f.ID == ID).First();
                ColumnFields.Add(cr);
            }
            DataFields.Clear();
            foreach (System.Xml.XmlNode node in root.SelectNodes("datafields/field"))
            {
                Guid ID = Guid.Parse(((System.Xml.XmlNode)node).InnerText);
                cr = Fields.Where(f => f.ID == ID).First();
                DataFields.Add(cr);
            }

            // Base properties are loaded last, after the area membership is in place.
            base.LoadOtherProperties(root);
        }
        /// <summary>
        /// The checks run in a fixed order and the first failure wins. For example, a report with
        /// no row fields and no data fields returns NoRowFields, not NoDataFields.
        /// </summary>
        protected override ReportResult CanCreateLayout()
        {
            if (RowFields.Count == 0)
            {
                return ReportResult.NoRowFields;
            }
            else if (ColumnFields.Count == 0)
            {
                return ReportResult.NoColumnFields;
            }
            else if (DataFields.Count == 0)
            {
                return ReportResult.NoDataFields;
            }
            else
            {
                return base.CanCreateLayout();
            }
        }
        /// <summary>
        /// Returns true only for full-format XLSX, after the pivot workbook has been written to the
        /// stream; every other export type returns false.
        /// </summary>
        protected override bool ReportSpecificExport(ExportOptions options, System.IO.Stream stream)
        {
            if (ExportOptions.Type == FileTypes.XLSXFullFormat)
            {
                CreatePivotTable(stream);
                return true;
            }
            return false;
        }
        /// <summary>
        /// New fields go only into the master collection; placing one in an area is a separate
        /// step.
        /// </summary>
        public override IReportField AddField(Field field)
        {
            return Fields.New(field);
        }

        /// <summary>
        /// The role check applies only outside loading and only when the project allows reports to
        /// open without field access. It then drops fields whose field or table the data dictionary
        /// no longer returns.
        /// </summary>
        public override List<IReportField> GetFields()
        {
            if (!Loading && _projsettings.AllowAccessToReportsWhenNoAccessToFields)
            {
                if (_dataDictionary.Fields.UsingRoles || _dataDictionary.Tables.UsingRoles)
                {
                    return Fields.Where(f => f.Field != null && f.Field.Reportable && _dataDictionary.Fields[f.Field.ID] != null && f.Field.Table != null && _dataDictionary.Tables[f.Field.Table.ID] != null).ToList<IReportField>();
                }
            }
            // Otherwise every field that has a Field and is marked Reportable is returned.
            return Fields.Where(f => f.Field != null && f.Field.Reportable).ToList<IReportField>();
        }

        /// <summary>
        /// Counts the whole master collection, including fields that GetFields would filter out.
        /// </summary>
        protected override int GetFieldCount()
        {
            return Fields.Count;
        }

        /// <summary>
        /// Returns the layout check's failure code without touching the stream when any area is
        /// empty.
        /// </summary>
        public ReportResult CreatePivotTable(System.IO.Stream stream)
        {
            ReportResult result = CanCreateLayout();
            if (result != ReportResult.Success)
            {
                return result;
            }

            // Maps each result-set column to its display heading. When several fields share a
            // column, the first field's heading wins. Data fields are later found in the pivot by
            // these headings, so the data sheet's header row has to use them.
            Dictionary<string, string> displayLookup = new Dictionary<string, string>();
            foreach (CrossTabField field in Fields)
            {
                if (!displayLookup.ContainsKey(field.ResultSetFieldName))
                {
                    displayLookup.Add(field.ResultSetFieldName, field.DisplayHeading);
                }
            }

            //Create pivot
            ExcelPackage package = new ExcelPackage(stream);
            // The pivot sheet is added before the data sheet, so it comes first in the workbook.
            ExcelWorksheet pivotSheet = package.Workbook.Worksheets.Add("Pivot");
            ExcelWorksheet dataSheet = package.Workbook.Worksheets.Add("Data");
            Library.ExcelFunctions.ExportDataTableToExcelPackage(dataSheet, ResultSet, displayLookup);
            // Dimension spans the used cells of the data sheet, so the pivot source covers the
            // header row and every exported row.
            ExcelRange resultRange = dataSheet.Cells[dataSheet.Dimension.Address.ToString()];
            resultRange.AutoFitColumns();

            //Create pivot table over the data range
            ExcelPivotTable pivot = pivotSheet.PivotTables.Add(pivotSheet.Cells["A1"], resultRange, "Pivot");
            pivot.MultipleFieldFilters = true;
            pivot.RowGrandTotals = ShowRowGrandTotals;
            pivot.ColumnGrandTotals = ShowColumnGrandTotals;
            // Compact and outline are turned off both for the table and for each field below,
            // giving a tabular layout with one column per row field.
            pivot.Compact = false;
            pivot.CompactData = false;
            pivot.Outline = false;
            pivot.OutlineData = false;
            pivot.GridDropZones = false;
            pivot.ShowError = true;
            pivot.ErrorCaption = "[error]";
            pivot.ShowHeaders = true;
            pivot.UseAutoFormatting = true;
            pivot.ApplyWidthHeightFormats = true;
            pivot.ShowDrill = true;
            pivot.ShowDataTips = true;
            // Keeps multiple data fields side by side in columns rather than stacked on rows.
            pivot.DataOnRows = false;
            pivot.FirstHeaderRow = 1;
            pivot.FirstDataCol = 1;
            pivot.FirstDataRow = 2;
            pivot.Fields.ToList().ForEach(f =>
            {
                f.Compact = false;
                f.Outline = false;
            });

            // A result-set column can be placed on only one pivot axis. Row fields are processed
            // first, so a column used both as a row field and as a column field ends up only on
            // rows. A second field on the same column within one area is also skipped; HandleField
            // folds its date grouping into the first.
            List<string> seen = new List<string>();
            foreach (CrossTabField field in RowFields)
            {
                if (!seen.Contains(field.ResultSetFieldName))
                {
                    HandleField(field, pivot, pivot.RowFields);
                    seen.Add(field.ResultSetFieldName);
                }
            }
            foreach (CrossTabField field in ColumnFields)
            {
                if (!seen.Contains(field.ResultSetFieldName))
                {
                    HandleField(field, pivot, pivot.ColumnFields);
                    seen.Add(field.ResultSetFieldName);
                }
            }
            // Data fields are added one by one even when they share a source column. For example,
            // Sum and Average of the same amount column become two value fields.
            foreach (CrossTabField field in DataFields)
            {
                //Each data field instance is added separately, even if it uses the same source field
                ExcelPivotTableDataField dataField = pivot.DataFields.Add(pivot.Fields[displayLookup[field.ResultSetFieldName]]);
                dataField.Name = field.DisplayHeading;
                if (!string.IsNullOrWhiteSpace(field.EffectiveFormat))
                {
                    // The .NET format string is converted to an Excel number format; an empty or
                    // whitespace format leaves Excel's default in place.
                    dataField.Format = Library.ExcelFunctions.ConvertNETFormatToExcelFormat(field.EffectiveFormat);
                }
                // Maps the report's summary type onto the pivot function; any SummaryTypes value
                // without a case keeps the data field's default function.
                switch (field.SummaryType)
                {
                    case SummaryTypes.None:
                        dataField.Function = DataFieldFunctions.None;
                        break;
                    case SummaryTypes.Count:
                        dataField.Function = DataFieldFunctions.Count;
                        break;
                    case SummaryTypes.CountDistinct:
                        dataField.Function = DataFieldFunctions.CountNums;
                        break;
                    case SummaryTypes.Sum:
                        dataField.Function = DataFieldFunctions.Sum;
                        break;
                    case SummaryTypes.Max:
                        dataField.Function = DataFieldFunctions.Max;
                        break;
                    case SummaryTypes.Min:
                        dataField.Function = DataFieldFunctions.Min;
                        break;
                    case SummaryTypes.Average:
                        dataField.Function = DataFieldFunctions.Average;
                        break;
                }
            }

            package.Save();
            return ReportResult.Success;
        }

        /// <summary>
        /// Adds one source column to the given pivot axis and combines the date grouping of every
        /// column field that reads the same result-set column.
        /// </summary>
        private void HandleField(CrossTabField field, ExcelPivotTable pivotTable, ExcelPivotTableRowColumnFieldCollection fields)
        {
            // Only ColumnFields is searched for the other fields on the same column, whichever
            // axis is being filled, and the field itself is excluded by ID.
            IEnumerable<CrossTabField> otherFields = ColumnFields.Where(f => f.ResultSetFieldName == field.ResultSetFieldName && f.ID != field.ID);
            // Looks the pivot field up first by result-set name and then by display heading.
            ExcelPivotTableField sourceField = (pivotTable.Fields[field.ResultSetFieldName] ?? pivotTable.Fields[field.DisplayHeading]);
            ExcelPivotTableField axisField = fields.Add(sourceField);
            axisField.Name = field.DisplayHeading;
            axisField.Sort = eSortType.Ascending;
            //Minutes marks a field that has no date grouping
            eDateGroupBy dateGroup = eDateGroupBy.Minutes;

            // Formats without a case, such as non-date fields, leave the Minutes marker in place.
            switch (field.DateFormat)
            {
                case DateFormatsCrossTab.DayOfWeek:
                case DateFormatsCrossTab.Day:
                    dateGroup = eDateGroupBy.Days;
                    break;
                case DateFormatsCrossTab.Month:
                case DateFormatsCrossTab.AbbreviatedMonth:
                    dateGroup = eDateGroupBy.Months;
                    break;
                case DateFormatsCrossTab.AbbreviatedMonthYear:
                case DateFormatsCrossTab.MonthYear:
                    dateGroup = eDateGroupBy.Months | eDateGroupBy.Years;
                    break;
                case DateFormatsCrossTab.Year:
                    dateGroup = eDateGroupBy.Years;
                    break;
                case DateFormatsCrossTab.Hour:
                    dateGroup = eDateGroupBy.Hours;
                    break;
                case DateFormatsCrossTab.Quarter:
                    dateGroup = eDateGroupBy.Quarters;
                    break;
                case DateFormatsCrossTab.QuarterYear:
                    dateGroup = eDateGroupBy.Quarters | eDateGroupBy.Years;
                    break;
            }
            // Merges the groupings of the other fields with a bitwise OR. For example, this field
            // is Year and another column field on the same column is MonthYear: Years | (Months |
            // Years) gives Months | Years, so the pivot groups by year and then by month.
            foreach (CrossTabField otherfield in otherFields)
            {
                switch (otherfield.DateFormat)
                {
                    case DateFormatsCrossTab.DayOfWeek:
                    case DateFormatsCrossTab.Day:
                        dateGroup |= eDateGroupBy.Days;
                        break;
                    case DateFormatsCrossTab.Month:
                    case DateFormatsCrossTab.AbbreviatedMonth:
                        dateGroup |= eDateGroupBy.Months;
                        break;
                    case DateFormatsCrossTab.AbbreviatedMonthYear:
                    case DateFormatsCrossTab.MonthYear:
                        dateGroup |= eDateGroupBy.Months | eDateGroupBy.Years;
                        break;
                    case DateFormatsCrossTab.Year:
                        dateGroup |= eDateGroupBy.Years;
                        break;
                    case DateFormatsCrossTab.Hour:
                        dateGroup |= eDateGroupBy.Hours;
                        break;
                    case DateFormatsCrossTab.Quarter:
                        dateGroup |= eDateGroupBy.Quarters;
                        break;
                    case DateFormatsCrossTab.QuarterYear:
                        dateGroup |= eDateGroupBy.Quarters | eDateGroupBy.Years;
                        break;
                }
            }
            // Date grouping is added only when some date format changed the value from the Minutes
            // marker.
            if (dateGroup != eDateGroupBy.Minutes)
            {
                axisField.AddDateGrouping(dateGroup);
            }

        }


        /// <summary>
        /// Writes the result set as a flat sheet: one column per result-set column, an optional
        /// heading row, then one row per data row, with no pivoting.
        /// </summary>
        public void CreateDataOnlyExportStream(IXlExporter exporter, Stream stream, DataTable resultSet)
        {
            QuickReportLayoutHelper helper = new QuickReportLayoutHelper(_localizer, _appsettings, _users, _security, _reportEngine)
            {
                ReportLayoutType = typeof(ReportLayout)
            };
            // The report layout is built first so that the template lookups below can find the
            // heading and detail templates.
            helper.CreateReport(this, true);
            Dictionary<string, SpreadSheetColumn> columns = new Dictionary<string, SpreadSheetColumn>();
            foreach (DataColumn column in resultSet.Columns)
            {
                // SingleOrDefault throws when more than one field shares the column name. Columns
                // with no matching field borrow the first data field's font and format.
                ReportField f = Fields.Where(x => x.ResultSetFieldName == column.ColumnName).SingleOrDefault();
                if (f == null)
                {
                    f = DataFields[0]; //There will always be at least one data field
                }
                // Font fallback order: the field's own font, then the detail band template's
                // effective font, then Arial 10.
                DXFont font = null;
                if (f.Font != null)
                {
                    font = f.Font;
                }
                else
                {
                    XRControl templateField = helper.GetTemplate("DETAILBANDFIELDTEMPLATE");
                    if (templateField != null)
                    {
                        font = templateField.GetEffectiveFont();
                    }
                    else
                    {
                        font = new DXFont("Arial", 10);
                    }
                }
                SpreadSheetColumn c = new SpreadSheetColumn()
                {
                    ColumnName = column.ColumnName,
                    HeadingText = column.Caption,
                };
                Library.TextMeasurer textMeasurer = new Library.TextMeasurer(font, DXGraphicsUnit.Pixel);
                System.Drawing.SizeF sizeCol = textMeasurer.MeasureString(c.HeadingText);

                // Width is the larger of the heading width and the widest formatted value plus 2
                // pixels. For example, a heading of 80 px and a widest value of 120.4 px give
                // Convert.ToInt32(120.4) + 2 = 122 px.
                c.PixelWidth = Convert.ToInt32(sizeCol.Width);
                DrasaLio.Library.TextSize largest = Library.StringFunctions.FindWidestValueInField(resultSet, column.ColumnName, font, DXGraphicsUnit.Pixel, f.EffectiveFormat);
                if (largest.Size.Width > c.PixelWidth)
                {
                    c.PixelWidth = Convert.ToInt32(largest.Size.Width) + 2;
                }
                c.Format = f.EffectiveFormat;
                c.Font = XlFont.CustomFont(font.Name, font.Size);
                // Keyed by column name, so the same key looks up a column's settings when the
                // width, heading and data loops run.
                columns.Add(c.ColumnName, c);
            }
            using (IXlDocument doc = exporter.CreateDocument(stream))
            {
                // Cells are written using the localizer's current culture, and the document title
                // and author come from the export options.
                doc.Options.Culture = _localizer.CurrentCulture;
                doc.Properties.Title = ExportOptions.Title;
                doc.Properties.Author = ExportOptions.Author;
                using (IXlSheet sheet = doc.CreateSheet())
                {
                    // An empty report name gives the sheet the name "report". Otherwise the
                    // cleaned name is cut to its first 30 characters, so a 45-character name keeps
                    // only its first 30.
                    if (string.IsNullOrEmpty(Name))
                    {
                        sheet.Name = "report";
                    }
                    else
                    {
                        string name = Library.StringFunctions.CleanName(Name);
                        if (name.Length > 30)
                        {
                            name = name.Substring(0, 30);
                        }
                        sheet.Name = name;
                    }
                    foreach (string name in columns.Keys)
                    {
                        SpreadSheetColumn c = columns[name];
                        // One sheet column is created per entry, in the same key order the row
                        // loops below use for cells, so widths line up with values.
                        using (IXlColumn col = sheet.CreateColumn())
                        {
                            col.WidthInPixels = Convert.ToInt32(c.PixelWidth);
                        }
                    }
                    // The heading row is written only when the layout has a column heading
                    // template; without one the sheet starts directly with data.
                    if (helper.GetTemplate("COLUMNHEADINGTEMPLATE") != null)
                    {
                        using (IXlRow row = sheet.CreateRow())
                        {
                            foreach (string name in columns.Keys)
                            {
                                SpreadSheetColumn sc = columns[name];
                                using (IXlCell cell = row.CreateCell())
                                {
                                    cell.Value = sc.HeadingText;
                                    // Headings get the same number format and font as their
                                    // column's data cells.
                                    XlCellFormatting f = XlCellFormatting.FromNetFormat(sc.Format, false);
                                    f.Font = sc.Font;
                                    cell.ApplyFormatting(f);
                                }
                            }
                        }
                    }
                    foreach (DataRow row in resultSet.Rows)
                    {
                        using (IXlRow excelrow = sheet.CreateRow())
                        {
                            foreach (string name in columns.Keys)
                            {
                                SpreadSheetColumn sc = columns[name];
                                using (IXlCell cell = excelrow.CreateCell())
                                {
                                    object v = row[name];
                                    // When a companion column named with a "_Display" suffix
                                    // exists, its value replaces the raw value in the cell.
                                    if (resultSet.Columns.Contains(name + "_Display"))
                                    {
                                        v = row[name + "_Display"];
                                    }
                                    // FromObject keeps the value's own type, so numbers and dates
                                    // stay typed in the sheet and the column's format then applies
                                    // to them.
                                    cell.Value = XlVariantValue.FromObject(v);
                                    XlCellFormatting f = XlCellFormatting.FromNetFormat(sc.Format, false);
                                    f.Font = sc.Font;
                                    cell.ApplyFormatting(f);
                                }
                            }
                        }
                    }


                }
            }
        }
    }
}
