using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace DrasaLio.Web
{
    /// <summary>
    /// A RESTful service to provide Tag Tree models for transmission to a client.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class TagTreeController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TagTreeController" /> class.
        /// </summary>
        /// <param name="reportengine">The report engine.</param>
        /// <param name="security">The security.</param>
        /// <param name="localizer">The localizer.</param>
        /// <param name="logger">The logger.</param>
        public TagTreeController(IReportEngine reportengine, ISecurity security, ILocalizer localizer, ILogger<TagTreeController> logger)
        {
            _reportengine = reportengine;
            _security = security;
            _localizer = localizer;
            _logger = logger;
        }

        /// <summary>
        /// Retrieves the tag tree
        /// </summary>
        /// <returns>Returns the top level <see cref="TagHeaderModel" /> objects.</returns>
        /// <remarks>
        /// TagTree models are the same as tags but they contain an additional properties for access:
        /// Tags have only a list of report IDs while tag trees have specific report model objects.
        /// </remarks>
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
                {
                    //based on permissions, we may have some reports that don't have access
                    List<ReportHeaderModel> models = new List<ReportHeaderModel>();
                    foreach (IReportBase r in reportsquery)
                    {
                        try
                        {
                            models.Add(new ReportHeaderModel(r, _localizer, _security));
                        }
                        catch (Exception e)
                        {
                            _logger.Error("There was a problem loading report", e);
                        }
                    }
                    model.ReportObjectsForThisTag = models.Where(x => x.UserHasReadAccess).ToList();
                }
                else if (!string.IsNullOrWhiteSpace(tag.Expression))
                {
                    //get the reports for this tag
                    var reportsfortag = _reportengine.Reports.GetReportsForTag(tag);
                    List<ReportHeaderModel> models = new List<ReportHeaderModel>();
                    foreach (var r in reportsfortag)
                    {
                        try
                        {
                            models.Add(new ReportHeaderModel(r, _localizer, _security));
                        }
                        catch (Exception e)
                        {
                            _logger.Error("There was a problem loading report", e);
                        }
                    }
                    model.ReportObjectsForThisTag = models.Where(x => x.UserHasReadAccess).ToList();
                }
            }

            foreach (IReportBase report in reportsquery)
            {
                foreach (ITag tag in report.Tags)
                {
                    if (tag != null)
                    {
                        if (tagdict.ContainsKey(tag.ID))
                        {
                            //only add the report if the user has permission
                            try
                            {
                                var reporttoadd = new ReportHeaderModel(report, _localizer, _security);
                                if (reporttoadd.UserHasReadAccess)
                                    tagdict[tag.ID].AddReportToTag(new ReportHeaderModel(report, _localizer, _security));
                            }
                            catch (Exception e)
                            {
                                _logger.Error("There was a problem loading report", e);
                            }
                        }
                    }
                }
            }
            foreach (Tag tag in Tags)
            {
                //add to our parent tag if exists
                if (tag.ParentTag != null && tagdict.ContainsKey(tag.ParentTag.ID))
                    tagdict[tag.ParentTag.ID].AddChildTagToTag(tagdict[tag.ID]);
                tagdict[tag.ID].ReportObjectsForThisTag = tagdict[tag.ID].ReportObjectsForThisTag.OrderBy(x=>x.Name).ToList();
            }
            return tagdict.Values.Where(y => y.ParentTag == null || !tagdict.ContainsKey(Guid.Parse(y.ParentTag))).OrderBy(x=>x.Name).ToList();
        }
    }
}
