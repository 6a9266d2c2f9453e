/*
 * Opens a child report from a parent report's drillthrough. It clones the child definition and
 * sets its filter values from the posted options, then stores the clone as this user's report for
 * that id. Non-chart reports are also run right away and become the current report. Charts are
 * only stored here.
 */
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class DrillthroughController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;

        public DrillthroughController(IReportEngine reportengine)
        {
            _reportengine = reportengine;
        }

        // POST: api/Drillthrough
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] DrillthroughOptions options)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));
            IReportBase baseReport = _reportengine.Reports[options.ChildID];
            Report report = baseReport as Report;
            // Only full Report instances can be drilled into; any other report type, or an unknown
            // ChildID, gives 400.
            if (report == null)
            {
                return BadRequest();
            }
            // Filters are changed on a clone, so the shared definition in the report engine keeps
            // its own values.
            report = report.Clone() as Report;
            foreach (Guid filterID in options.ParsedValues.Keys)
            {
                IFilterCondition filter = report.FilterConditions[filterID];
                System.Collections.Generic.List<string> values = options.ParsedValues[filterID];
                // An empty value list switches the filter off through Ignore instead of filtering
                // on nothing. A non-empty list replaces every earlier value.
                if (values.Count == 0)
                {
                    filter.Ignore = true;
                } else
                {
                    filter.Values.Clear();
                    foreach (string value in values)
                    {
                        string fieldType = filter.Field.EffectiveDataType.ToString();
                        // DateTime fields have their text parsed with DateTime.Parse, which uses
                        // the current culture and throws on text it cannot read. All other field
                        // types keep the raw string.
                        switch(fieldType)
                        {
                            case "System.DateTime":
                                filter.Values.Add(System.DateTime.Parse(value.ToString()));
                                break;
                            default:
                                filter.Values.Add(value);
                                break;
                        }
                    }
                }

            }
            // The clone is stored under its id, so later export and email calls for this user pick
            // up the drilled-through filters.
            RequestHelper.StoreReportForContext(SessionCache, this.User.Identity, report);
            if (!(report is ChartReport))
            {
                report.RenderOnPlatform = RenderPlatforms.Live;
                bool result = await _reportengine.RunReportAsync(report);
                // The current-report marker, which the email endpoint reads, is set only for
                // reports that were run here, and it expires after 300 seconds.
                RequestHelper.SetContextPropertyValue<Guid>(SessionCache, User.Identity, report.ID, ContextPropertyTypes.CurrentReport, expiryseconds: 300);
            }
            return CreatedAtAction("Post", new { id = options.ParentID }, options);
        }
    }
}
