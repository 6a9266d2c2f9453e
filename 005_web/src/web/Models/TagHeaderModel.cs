using DrasaLio.ReportEngine;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// A tag with the reports it holds and its child tags, for the tag headers and the tag tree
    /// </summary>
    public class TagHeaderModel : WrapperBase<ITag>
    {
        public TagHeaderModel()
        {
            this.ReportsInThisTag = new List<Guid>();
            this.ReportObjectsForThisTag = new List<ReportHeaderModel>();
            this.ChildTags = new List<TagHeaderModel>();
        }

        public TagHeaderModel(ITag underlyingmodel) : base(underlyingmodel)
        {
            this.ID = underlyingmodel.ID.ToString();
            this.ParentTag = underlyingmodel.ParentTag?.ID.ToString();
            this.ReportsInThisTag = new List<Guid>();
            this.ReportObjectsForThisTag = new List<ReportHeaderModel>();
            this.ChildTags = new List<TagHeaderModel>();
        }

        public void AddReportToTag(Guid reportID)
        {
            if (!this.ReportsInThisTag.Contains(reportID))
                this.ReportsInThisTag.Add(reportID);
        }

        public void AddReportToTag(ReportHeaderModel report)
        {
            this.ReportObjectsForThisTag.Add(report);
        }

        public void AddChildTagToTag(TagHeaderModel tag)
        {
            this.ChildTags.Add(tag);
        }

        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The ID of the parent tag, empty for a top level tag
        /// </summary>
        public string ParentTag { get; set; }

        public List<Guid> ReportsInThisTag { get; set; }

        public List<ReportHeaderModel> ReportObjectsForThisTag { get; set; }

        public List<TagHeaderModel> ChildTags { get; set; }
    }
}
