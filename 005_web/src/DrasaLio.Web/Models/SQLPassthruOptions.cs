using DrasaLio.ReportEngine;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// The SQL statement, report type and parameters a pass-through report is made from
    /// </summary>
    public class SQLPassthruOptions
    {
        public string sql { get; set; }

        public ReportTypes reportType { get; set; }

        public List<ParameterModel> Parameters { get; set; } = new List<ParameterModel>();
    }
}
