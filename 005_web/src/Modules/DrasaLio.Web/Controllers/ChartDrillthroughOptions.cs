using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// The chart drilled from, the report drilled into and the series, category and data values of the clicked point
    /// </summary>
    public class ChartDrillthroughOptions
    {
        public Guid ParentID { get; set; }

        public Guid ChildID { get; set; }

        public string Series { get; set; }

        public string Category { get; set; }

        public string Data { get; set; }
    }
}
