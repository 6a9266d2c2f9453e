using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// Model specifically for dealing with dragging fields between various controls
    /// </summary>
    /// <remarks> Fields added within the requests JSON object are stored here for processing</remarks>
    public class ReportFieldsModel
    {
        public ReportFieldsModel()
        {
            Fields = new List<Guid>();
            SubReports = new List<Guid>();
        }

        public List<Guid> Fields { get; set; }
        public List<Guid> SubReports { get; set; }
        public Guid MainReport { get; set; }
    }
}
