using DrasaLio.ReportEngine;
using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// How the groups of a quick report are ordered by a summary of one of its fields
    /// </summary>
    [Serializable()]
    public class GroupSortModel
    {
        public GroupSortModel()
        {
        }

        public GroupSortModel(GroupSort underlyingmodel)
        {
            this.Field = underlyingmodel.Field?.ID ?? Guid.Empty;
            this.Direction = underlyingmodel.Direction;
            this.SummaryType = underlyingmodel.SummaryType;
        }

        /// <summary>
        /// The ID of the report field whose summary orders the groups
        /// </summary>
        public Guid Field { get; set; }

        public SortDirection Direction { get; set; }

        public SummaryTypes SummaryType { get; set; }
    }
}
