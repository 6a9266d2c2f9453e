using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A cross-tab report for the cross-tab editor: its fields, which of them are row, column and data fields, and its totals.
    /// Lengths are in the length units of the user.
    /// </summary>
    [Serializable()]
    public class CrossTabReportModel : ReportModelBase
    {
        public CrossTabReportModel(CrossTabReport underlyingmodel, IReportEngine reportengine, ISecurity security, IUserSettings config, IPluginRepository plugins, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportCommon = new ReportCommonModel(underlyingmodel, config, plugins);

            this.Fields = new List<CrossTabReportFieldModel>();
            foreach (var field in underlyingmodel.GetFields().Where(x => x.Field != null))
            {
                var fieldmodel = new CrossTabReportFieldModel(field as CrossTabField, reportengine, security, fieldFormats);
                if (config.LengthUnits == LengthUnit.Centimeters)
                {
                    fieldmodel.Width = fieldmodel.Width.InchesToCentimeters();
                }
                this.Fields.Add(fieldmodel);
            }

            this.RowFields = GetFieldIDs(underlyingmodel.RowFields);
            this.ColumnFields = GetFieldIDs(underlyingmodel.ColumnFields);
            this.DataFields = GetFieldIDs(underlyingmodel.DataFields);

            this.LinkedReports = new List<LinkedReportModel>();
            foreach (LinkedReport linkedreport in underlyingmodel.LinkedReports.Where(x => x.Report != null))
            {
                this.LinkedReports.Add(new LinkedReportModel(linkedreport));
            }

            this.TopType = underlyingmodel.TopOptions.Type;
            this.TopValue = underlyingmodel.TopOptions.Value;
            this.AddDistinct = underlyingmodel.AddDistinct;

            this.DisplayNullAsZero = underlyingmodel.DisplayNullAsZero;
            this.ShowColumnTotals = underlyingmodel.ShowColumnTotals;
            this.ShowColumnGrandTotals = underlyingmodel.ShowColumnGrandTotals;
            this.ColumnTotalLocation = underlyingmodel.ColumnTotalLocation;
            this.ShowRowTotals = underlyingmodel.ShowRowTotals;
            this.ShowRowGrandTotals = underlyingmodel.ShowRowGrandTotals;
            this.RowTotalLocation = underlyingmodel.RowTotalLocation;
            this.UseTables = underlyingmodel.UseTables;
            this.EqualColumnWidths = underlyingmodel.EqualColumnWidths;

            this.ModelType = this.GetType().Name;
        }

        public CrossTabReportModel()
        {
            this.Fields = new List<CrossTabReportFieldModel>();
            this.RowFields = new List<string>();
            this.ColumnFields = new List<string>();
            this.DataFields = new List<string>();
            this.LinkedReports = new List<LinkedReportModel>();

            this.ShowColumnTotals = true;
            this.ShowColumnGrandTotals = true;
            this.ColumnTotalLocation = TotalLocations.AfterValues;
            this.ShowRowTotals = true;
            this.ShowRowGrandTotals = true;
            this.RowTotalLocation = TotalLocations.AfterValues;
            this.UseTables = true;
        }

        public override void SetModelProperties(Report underlyingmodelbase, List<Permission> permissions, List<Tag> tags, List<ITemplate> templates, IDataDictionary dataDictionary, ISecurity security, IUserSettings config)
        {
            var underlyingmodel = (CrossTabReport)underlyingmodelbase;

            this.ReportCommon.SetModelProperties(underlyingmodel, templates, dataDictionary, permissions, tags, security, config);

            var existingfields = underlyingmodel.Fields.ToList();

            underlyingmodel.RowFields.Clear();
            underlyingmodel.ColumnFields.Clear();
            underlyingmodel.DataFields.Clear();
            underlyingmodel.Fields.Clear();

            var fields = new Dictionary<string, CrossTabField>();
            foreach (var field in this.Fields)
            {
                var reportField = existingfields.Where(x => x.ID == field.ID).SingleOrDefault();
                if (reportField == null)
                {
                    reportField = underlyingmodel.Fields.New(dataDictionary.Fields[field.ReportFieldCommon.Field]);
                }
                else
                {
                    underlyingmodel.Fields.Add(reportField);
                }

                if (config.LengthUnits == LengthUnit.Centimeters)
                {
                    field.Width = field.Width.CentimetersToInches();
                }
                field.SetModelProperties(reportField, dataDictionary);
                fields[reportField.ID.ToString()] = reportField;
            }

            // the order of the IDs is the order of the fields in each area
            AddFields(underlyingmodel.RowFields, this.RowFields, fields);
            AddFields(underlyingmodel.ColumnFields, this.ColumnFields, fields);
            AddFields(underlyingmodel.DataFields, this.DataFields, fields);

            LinkedReportModel.SetModelProperties(this.LinkedReports, underlyingmodel.LinkedReports, underlyingmodel.Fields.Select(x => x as IReportField).ToList());

            underlyingmodel.TopOptions.Type = this.TopType;
            underlyingmodel.TopOptions.Value = this.TopValue;
            underlyingmodel.AddDistinct = this.AddDistinct;

            underlyingmodel.DisplayNullAsZero = this.DisplayNullAsZero;
            underlyingmodel.ShowColumnTotals = this.ShowColumnTotals;
            underlyingmodel.ShowColumnGrandTotals = this.ShowColumnGrandTotals;
            underlyingmodel.ColumnTotalLocation = this.ColumnTotalLocation;
            underlyingmodel.ShowRowTotals = this.ShowRowTotals;
            underlyingmodel.ShowRowGrandTotals = this.ShowRowGrandTotals;
            underlyingmodel.RowTotalLocation = this.RowTotalLocation;
            underlyingmodel.UseTables = this.UseTables;
            underlyingmodel.EqualColumnWidths = this.EqualColumnWidths;
        }

        private static List<string> GetFieldIDs(CrossTabFieldCollection area)
        {
            return area.Where(x => x.Field != null && x.Field.Reportable).Select(x => x.ID.ToString()).ToList();
        }

        private static void AddFields(CrossTabFieldCollection area, List<string> ids, Dictionary<string, CrossTabField> fields)
        {
            foreach (var id in ids)
            {
                if (fields.TryGetValue(id, out CrossTabField field))
                {
                    area.Add(field);
                }
            }
        }

        public List<CrossTabReportFieldModel> Fields { get; set; }
        public List<string> RowFields { get; set; }
        public List<string> ColumnFields { get; set; }
        public List<string> DataFields { get; set; }
        public bool DisplayNullAsZero { get; set; }
        public bool ShowColumnTotals { get; set; }
        public bool ShowColumnGrandTotals { get; set; }
        public TotalLocations ColumnTotalLocation { get; set; }
        public bool ShowRowTotals { get; set; }
        public bool ShowRowGrandTotals { get; set; }
        public TotalLocations RowTotalLocation { get; set; }
        public bool UseTables { get; set; }
        public bool EqualColumnWidths { get; set; }
        public AddDistinctType AddDistinct { get; set; }
        public TopTypes TopType { get; set; }
        public int TopValue { get; set; }
        public List<LinkedReportModel> LinkedReports { get; set; }
        public string ModelType { get; set; }
    }
}
