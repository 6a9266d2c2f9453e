using DrasaLio.ReportEngine;
using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// A parameter of a linked report: the filter condition of the linked report and where its value comes from in the parent report
    /// </summary>
    [Serializable()]
    public class LinkedReportParameterModel
    {
        public LinkedReportParameterModel()
        {
        }

        public LinkedReportParameterModel(ILinkedReportParameter underlyingmodel)
        {
            this.Condition = underlyingmodel.Condition.ID;
            this.Value = underlyingmodel.Value;
            this.Type = underlyingmodel.Type;
        }

        /// <summary>
        /// The ID of the filter condition of the linked report
        /// </summary>
        public Guid Condition { get; set; }

        /// <summary>
        /// The ID of the parent report's field or filter condition that gives the value
        /// </summary>
        public Guid Value { get; set; }

        public LinkedReportParameterTypes Type { get; set; }
    }
}
