/*
 * Builds a read-only header summary of a saved report for display. It picks a report type from the
 * report's runtime type, flattens tags into IDs and slash-separated path names, and works out
 * whether any filter asks for a value at runtime. It also derives read and full access for the
 * current user, lists the named filter sets, and builds localized created and modified captions.
 * GetFullTagName supplies the tag paths by recursing through parent tags.
 */
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Security;

namespace DrasaLio.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ReportHeaderModel
    {
        public List<string> FilterSets { get; set; } = new List<string>();
        public ReportHeaderModel()
        {
        }

        public ReportHeaderModel(IReportBase report, ILocalizer localizer, ISecurity security)
        {
            // The type checks are not exclusive: if a report matches more than one, the last
            // matching check decides ReportType.
            if (report is QuickReport)
            {
                ReportType = ReportTypes.Quick.ToString();
            }

            if (report is LabelReport)
            {
                ReportType = ReportTypes.Label.ToString();
            }

            if (report is ChartReport)
            {
                ReportType = ReportTypes.Chart.ToString();
            }

            if (report is CrossTabReport)
            {
                ReportType = ReportTypes.CrossTab.ToString();
            }

            if (report is Dashboard)
            {
                ReportType = ReportTypes.Dashboard.ToString();
                LegacyDashboard = (report as Dashboard).Legacy;
            }

            if(report is BatchReport)
            {
                ReportType = ReportTypes.Batch.ToString();
            }

            // Tags are gathered before the unsupported-type check below, so an unknown type still
            // reads its tags before the exception is thrown.
            Tags = new List<Guid>();
            TagNames = new List<string>();
            foreach (ITag tag in report.GetTags())
            {
                Tags.Add(tag.ID);
                TagNames.Add(GetFullTagName(tag));
            }

            if (string.IsNullOrEmpty(this.ReportType))
            {
                throw new NotSupportedException();
            }
            else
            {
                if (report is IReport)
                {
                    IReport iReport = report as IReport;
                    // Runtime prompts can come from filter conditions, exclude conditions, or any
                    // named filter set in the loop below, and any one of them sets the flag.
                    HasAskAtRuntimes  = iReport.FilterConditions.Where(x => x.AskAtRuntime == true).Any() || iReport.ExcludeConditions.Where(x => x.AskAtRuntime == true).Any();

                    Report r = report as Report;
                    if (r != null)
                    {
                        foreach (KeyValuePair<string, IFilterConditions> fc in r.FilterSets)
                        {
                            if (fc.Value.Any(x => x.AskAtRuntime))
                            {
                                HasAskAtRuntimes = true;
                            }
                        }
                    }
                }

                // Ownership overrides permissions: the owner gets read and full access even when
                // the permission lookup returns None.
                var access = security.GetCurrentUserAccess(report.Permissions, AccessRights.None);
                UserHasReadAccess = access == AccessRights.FullControl || access == AccessRights.Read || security.CurrentUser.Name == report.Owner;
                UserHasFullAccess = access == AccessRights.FullControl || security.CurrentUser.Name == report.Owner;
            }

            if (report.Tenant != null)
            {
                TenantName = report.Tenant.Name;
            }

            Name = report.Name;
            Comments = report.Comments;
            CreatedAt = report.CreatedAt;
            Owner = report.Owner;
            ModifiedAt = report.ModifiedAt;
            ModifiedBy = report.ModifiedBy;
            ID = report.ID;
            ModelType = this.GetType().Name;

            Report reportAsBaseReport = report as Report;
            if(reportAsBaseReport != null && reportAsBaseReport.FilterSets.Count > 0)
            {
                // "Default" comes first only when at least one named set exists, so a report
                // without named sets gets an empty list.
                FilterSets.Add("Default");
                FilterSets.AddRange(reportAsBaseReport.FilterSets.Keys.ToArray());
            }

            // The dates are joined using DateTime's default culture-dependent ToString, after the
            // localized captions.
            CreatedDisplay = localizer.LanguageResources["createdOnCaption"] + ": " + report.CreatedAt;
            ModifiedDisplay = localizer.LanguageResources["modifiedOnCaption"] + ": " + report.ModifiedAt + " " + localizer.LanguageResources["byUserCaption"] + " " + report.ModifiedBy;
        }

        /// <summary>
        /// Recurses up to the root tag, so "Sales" under "Finance" under root "Reports" becomes
        /// "Reports/Finance/Sales".
        /// </summary>
        private string GetFullTagName(ITag tag)
        {
            if (tag.ParentTag == null)
            {
                return tag.Name;
            }

            return GetFullTagName(tag.ParentTag) + "/" + tag.Name;
        }

        public string Name { get; private set; }

        public string Comments { get; private set; }

        public DateTime CreatedAt { get; private set; }

        public string Owner { get; private set; }

        public DateTime ModifiedAt { get; private set; }

        public string ModifiedBy { get; private set; }

        public Guid ID { get; private set; }

        /// <summary>
        /// Folder is not assigned by either constructor, so it stays null.
        /// </summary>
        public string Folder { get; private set; }

        public string ReportType { get; private set; }

        public List<Guid> Tags { get; private set; }

        public List<string> TagNames { get; set; }

        public string CreatedDisplay { get; set; }

        public string ModifiedDisplay { get; set; }

        public bool HasAskAtRuntimes { get; set; }

        public bool UserHasReadAccess { get; set; }

        public bool UserHasFullAccess { get; set; }

        public string TenantName { get; set; }

        public bool LegacyDashboard { get; set; }

        /// <summary>
        /// ExportOptions is not filled by the constructor either and has to be set afterwards.
        /// </summary>
        public ReportExportOptionsModel ExportOptions { get; set; }

        /// <summary>
        /// The constructor stores the runtime type name here, which is "ReportHeaderModel" unless a
        /// subclass is built.
        /// </summary>
        public string ModelType { get; set; }

    }
}
