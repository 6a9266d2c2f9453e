using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System.Collections.Generic;
using DrasaLio.DataDictionary;
using System;

namespace DrasaLio.Web
{
    [Serializable()]
    public class QuickReportModel : ReportModelBase
    {
        public QuickReportModel(QuickReport underlyingmodel, IReportEngine reportengine, ISecurity security, IUserSettings config, IPluginRepository plugins, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportCommon = new ReportCommonModel(underlyingmodel, config, plugins);

            this.Fields = new List<QuickReportFieldModel>();
            foreach (var field in underlyingmodel.Fields.Where(x => x.Field != null))
            {
                this.Fields.Add(new QuickReportFieldModel(field, reportengine, security, fieldFormats));
            }

            if (underlyingmodel.GroupSorting != null && underlyingmodel.GroupSorting.Field != null)
            {
                this.GroupSorting = new GroupSortModel(underlyingmodel.GroupSorting);
            }

            this.LinkedReports = new List<LinkedReportModel>();
            foreach (LinkedReport linkedreport in underlyingmodel.LinkedReports.Where(x => x.Report != null))
            {
                this.LinkedReports.Add(new LinkedReportModel(linkedreport));
            }

            this.Summary = underlyingmodel.Summary;
            this.ShowGroupTotals = underlyingmodel.ShowGroupTotals;
            this.RespectPageWidth = underlyingmodel.RespectPageWidth;
            this.MoveSubtotalsToNewRow = underlyingmodel.MoveSubtotalsToNewRow;

            this.TopType = underlyingmodel.TopOptions.Type;
            this.TopValue = underlyingmodel.TopOptions.Value;

            this.AddDistinct = underlyingmodel.AddDistinct;

            this.ModelType = this.GetType().Name;
        }

        public QuickReportModel()
        {
            this.Fields = new List<QuickReportFieldModel>();
            this.LinkedReports = new List<LinkedReportModel>();
        }

        public override void SetModelProperties(Report underlyingmodelbase, List<Permission> permissions, List<Tag> tags, List<ITemplate> templates, IDataDictionary dataDictionary, ISecurity security, IUserSettings config)
        {
            var underlyingmodel = (QuickReport)underlyingmodelbase;

            this.ReportCommon.SetModelProperties(underlyingmodel, templates, dataDictionary, permissions, tags, security, config);

            var existingfields = underlyingmodel.Fields.ToList();

            underlyingmodel.Fields.Clear();

            var fieldsinreport = new List<KeyValuePair<QuickReportFieldModel, QuickReportField>>();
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

                field.SetModelProperties(reportField, dataDictionary);
                fieldsinreport.Add(new KeyValuePair<QuickReportFieldModel, QuickReportField>(field, reportField));
            }

            //The fields refer to each other, so they are pointed at each other once all of them are in the report
            foreach (var field in fieldsinreport)
            {
                field.Key.SetFieldReferences(field.Value, underlyingmodel.Fields);
            }

            LinkedReportModel.SetModelProperties(this.LinkedReports, underlyingmodel.LinkedReports, underlyingmodel.Fields.Select(x => x as IReportField).ToList());

            if (this.GroupSorting != null && this.GroupSorting.Field != Guid.Empty)
            {
                var groupsortfield = underlyingmodel.Fields.Where(x => x.ID == this.GroupSorting.Field).SingleOrDefault();
                underlyingmodel.GroupSorting = groupsortfield == null ? null : new GroupSort(groupsortfield, this.GroupSorting.Direction, this.GroupSorting.SummaryType);
            }
            else
            {
                underlyingmodel.GroupSorting = null;
            }

            underlyingmodel.Summary = this.Summary;
            underlyingmodel.ShowGroupTotals = this.ShowGroupTotals;
            underlyingmodel.RespectPageWidth = this.RespectPageWidth;
            underlyingmodel.MoveSubtotalsToNewRow = this.MoveSubtotalsToNewRow;

            underlyingmodel.TopOptions.Type = this.TopType;
            underlyingmodel.TopOptions.Value = this.TopValue;

            underlyingmodel.AddDistinct = this.AddDistinct;
        }

        public List<QuickReportFieldModel> Fields { get; set; }
        public bool Summary { get; set; }
        public GroupSortModel GroupSorting { get; set; }
        public TotalLocations ShowGroupTotals { get; set; }
        public bool RespectPageWidth { get; set; }
        public bool MoveSubtotalsToNewRow { get; set; }
        public List<LinkedReportModel> LinkedReports { get; set; }
        public TopTypes TopType { get; set; }
        public int TopValue { get; set; }
        public AddDistinctType AddDistinct { get; set; }
        public string ModelType { get; set; }
    }
}
