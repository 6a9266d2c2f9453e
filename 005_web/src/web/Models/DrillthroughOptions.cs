using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// The report drilled from, the report drilled into and the filter values to run it with, keyed by filter condition ID
    /// </summary>
    public class DrillthroughOptions
    {
        public Guid ParentID { get; set; }

        public Guid ChildID { get; set; }

        public Dictionary<Guid, List<string>> ParsedValues { get; set; } = new Dictionary<Guid, List<string>>();
    }
}
