using DrasaLio.ReportEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A report linked to a report or to one of its fields
    /// </summary>
    [Serializable()]
    public class LinkedReportModel
    {
        public LinkedReportModel()
        {
            this.Parameters = new List<LinkedReportParameterModel>();
        }

        public LinkedReportModel(LinkedReport underlyingmodel)
        {
            this.ReportID = underlyingmodel.Report.ID.ToString();
            this.ReportName = underlyingmodel.Report.Name;
            this.FieldID = underlyingmodel.Field?.ID.ToString();
            this.Location = underlyingmodel.Location;
            this.Type = underlyingmodel.Type;
            this.Parameters = underlyingmodel.Parameters.Where(x => x.Condition != null).Select(x => new LinkedReportParameterModel(x)).ToList();
        }

        /// <summary>
        /// Writes the models as the linked reports of a report, in place of those it had; fields are the report's fields
        /// </summary>
        public static void SetModelProperties(List<LinkedReportModel> models, LinkedReportCollection linkedreports, List<IReportField> fields)
        {
            linkedreports.Clear();
            foreach (var model in models)
            {
                LinkedReport linkedReport = new LinkedReport();
                linkedreports.Add(linkedReport);
                model.SetModelProperties(linkedReport, fields);
            }
        }

        /// <summary>
        /// Writes the model into the linked report; the field it hangs on is one of the given fields of the parent report
        /// </summary>
        public void SetModelProperties(LinkedReport underlyingmodel, List<IReportField> fields)
        {
            var reportID = Guid.Parse(this.ReportID);
            underlyingmodel.SetReportID(reportID);
            underlyingmodel.Field = string.IsNullOrEmpty(this.FieldID) ? null : fields.FirstOrDefault(x => x.ID.ToString() == this.FieldID);
            underlyingmodel.Location = this.Location;
            underlyingmodel.Type = this.Type;

            underlyingmodel.Parameters.Clear();
            foreach (var parameter in this.Parameters ?? new List<LinkedReportParameterModel>())
            {
                underlyingmodel.AddLinkedReportParameter(parameter.Condition, reportID, parameter.Value, parameter.Type);
            }
        }

        public string ReportID { get; set; }

        public string ReportName { get; set; }

        public string FieldID { get; set; }

        public LinkedReportLocation Location { get; set; }

        public LinkedReportTypes Type { get; set; }

        /// <summary>
        /// What each filter condition of the linked report takes from the parent report
        /// </summary>
        public List<LinkedReportParameterModel> Parameters { get; set; }
    }
}
