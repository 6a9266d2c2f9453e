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
        }

        public LinkedReportModel(LinkedReport underlyingmodel)
        {
            this.ReportID = underlyingmodel.Report.ID.ToString();
            this.ReportName = underlyingmodel.Report.Name;
            this.FieldID = underlyingmodel.Field?.ID.ToString();
            this.Location = underlyingmodel.Location;
            this.Type = underlyingmodel.Type;
        }

        /// <summary>
        /// Writes the model into the linked report: the report it links to and the field of the parent report it is offered on
        /// </summary>
        public void SetModelProperties(LinkedReport underlyingmodel, List<IReportField> fields)
        {
            underlyingmodel.SetReportID(Guid.Parse(this.ReportID));
            underlyingmodel.Field = string.IsNullOrEmpty(this.FieldID) ? null : fields.SingleOrDefault(x => x.ID.ToString() == this.FieldID);
            underlyingmodel.Location = this.Location;
            underlyingmodel.Type = this.Type;
        }

        public string ReportID { get; set; }

        public string ReportName { get; set; }

        public string FieldID { get; set; }

        public LinkedReportLocation Location { get; set; }

        public LinkedReportTypes Type { get; set; }
    }
}
