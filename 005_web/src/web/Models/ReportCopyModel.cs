using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// The request to copy a report or a template under a new name
    /// </summary>
    public class ReportCopyModel
    {
        /// <summary>
        /// The ID of the report or template to copy
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// The name of the copy
        /// </summary>
        public string NewName { get; set; }
    }
}
