using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A RESTful service to provide Tag Header models (which only have the name and ID) for transmission to a client.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class TagHeadersController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly Security.ISecurity _security;

        /// <summary>
        /// Initializes a new instance of the <see cref="TagHeadersController" /> class.
        /// </summary>
        /// <param name="reportengine">The report engine.</param>
        /// <param name="security">The security.</param>
        public TagHeadersController(IReportEngine reportengine, Security.ISecurity security)
        {
            _reportengine = reportengine;
            _security = security;
        }

        /// <summary>
        /// Retrieves the tag headers
        /// </summary>
        /// <returns>A collection of <see cref="TagHeaderModel" />.</returns>
        public IEnumerable<TagHeaderModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            Dictionary<Guid, TagHeaderModel> tagdict = new Dictionary<Guid, TagHeaderModel>();
            List<Tag> Tags;
            if (_security.CurrentUser.IsInRole(_security.AdministratorRole))
                Tags = _reportengine.Tags.ToList();
            else
            {
                if (!ProjectSettings.SupportTenants)
                    Tags = _reportengine.Tags.Where(x => x.CanUserAccess()).ToList();
                else
                    Tags = _reportengine.Tags.Where(x => ((x.Tenant == null) || (_security.CurrentUser.HasTenant(x.Tenant.ID)))
                        && x.CanUserAccess()).ToList();
            }
            IEnumerable<IReportBase> reportsquery = _reportengine.Reports.Where(x => x != null);
            foreach (Tag tag in Tags)
            {
                TagHeaderModel model = new TagHeaderModel(tag);
                tagdict.Add(tag.ID, model);
                if (tag == _reportengine.Tags.AllReportsTag)
                    model.ReportsInThisTag = reportsquery.Select(x => x.ID).ToList();
                else if (!string.IsNullOrWhiteSpace(tag.Expression))
                {
                    //get the reports for this tags (exclude reports that already have this tag)
                    IEnumerable<IReportBase> reportsfortag = _reportengine.Reports.GetReportsForTag(tag).Where(r => !r.Tags.Any(t => t != null && t.ID == tag.ID));
                    model.ReportsInThisTag = reportsfortag.Select(x => x.ID).ToList();

                }
            }

            foreach (IReportBase report in reportsquery)
            {
                foreach (ITag tag in report.Tags)
                {
                    if (tag != null && tagdict.TryGetValue(tag.ID, out var model))
                    {
                        model.AddReportToTag(report.ID);
                    }

                }
            }
            return tagdict.Values;
        }
    }
}
