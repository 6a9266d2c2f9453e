using DrasaLio.ReportEngine;
using System;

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
        }

        public LinkedReportModel(LinkedReport underlyingmodel)
        {
            this.ReportID = underlyingmodel.Report.ID.ToString();
            this.ReportName = underlyingmodel.Report.Name;
            this.FieldID = underlyingmodel.Field?.ID.ToString();
            this.Location = underlyingmodel.Location;
            this.Type = underlyingmodel.Type;
        }

        public string ReportID { get; set; }

        public string ReportName { get; set; }

        public string FieldID { get; set; }

        public LinkedReportLocation Location { get; set; }

        public LinkedReportTypes Type { get; set; }
    }
}
