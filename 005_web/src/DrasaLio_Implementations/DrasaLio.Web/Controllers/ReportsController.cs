/*
 * Web API over report headers and the current report. Every action first sets the request context
 * from the caller's identity. The GET actions build a header for each non-null report and return
 * only those the user can read; one returns all reports and one returns reports modified within
 * the last N seconds. POST makes a report the current one for the caller, taking it from the
 * session cache or else cloning it from the engine and caching the clone.
 */
using DrasaLio.Collections;
using DrasaLio.EFModels;
using DrasaLio.ReportEngine;
using DrasaLio.Web.Models;
using System;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web
{
    /// <summary>
    /// ResponseCache with NoStore stops clients and proxies from keeping report lists that depend
    /// on the user.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ReportsController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly ISecurity _security;
        private readonly ILogger _logger;

        public ReportsController(IReportEngine reportengine,
                                 ILocalizer localizer,
                                 ISecurity security,
                                 ILogger<ReportsController> logger)
        {
            _reportengine = reportengine;
            _localizer = localizer;
            _security = security;
            _logger = logger;
        }

        // GET: api/<controller>
        [HttpGet]
        public IEnumerable<ReportHeaderModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            var reports = _reportengine.Reports.Where(x => x != null);
            var reportHeaders = new List<ReportHeaderModel>();
            foreach (var report in reports)
            {
                // A report whose header cannot be built is logged and skipped, so one bad report
                // does not fail the whole list.
                try
                {
                    reportHeaders.Add(new ReportHeaderModel(report, _localizer, _security));
                }
                catch (Exception e)
                {
                    _logger.Error("There was a problem loading report", e);
                }
            }

            // Access is filtered after the headers are built, using each header's
            // UserHasReadAccess.
            return reportHeaders.Where(x=>x.UserHasReadAccess).ToList();
        }

        // GET: api/<controller>/{seconds}
        [HttpGet("{id}")]
        public IEnumerable<ReportHeaderModel> Get(string id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            // The id is read as a number of seconds. For example, "60" at 10:00:00 local time
            // gives a cutoff of 09:59:00, and reports with ModifiedAt at or after it are returned.
            // A non-numeric id returns the full list from Get().
            if (int.TryParse(id, out int seconds))
            {
                var modifiedCutoff = DateTime.Now.AddSeconds(-1 * seconds);
                var reports = _reportengine.Reports.Where(x => x != null && x.ModifiedAt >= modifiedCutoff);
                
                var reportHeaders = new List<ReportHeaderModel>();
                foreach (var report in reports)
                {
                    try
                    {
                        reportHeaders.Add(new ReportHeaderModel(report, _localizer, _security));
                    }
                    catch (Exception e)
                    {
                        _logger.Error("There was a problem loading report", e);
                    }
                }
                return reportHeaders.Where(x => x.UserHasReadAccess).ToList();
            }
            else
            {
                return Get();
            }
        }

        //POST: api/<controller>
        [HttpPost("{id}")]
        public IActionResult Post([FromRoute]Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            try
            {
                //first check the context
                IReportBase report = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, id);

                //Then check the report engine and store it for the report session
                if (report == null)
                {
                    // Not found in the session context, so the engine's collection is used. An
                    // unknown id returns 400.
                    report = _reportengine.Reports[id];
                    if (report == null)
                    {
                        _logger.Error("The post failed for the report with ID: " + id.ToString());
                        _logger.Error("The report was not found in the cache or the report collection");
                        return BadRequest();
                    }
                    // The read check runs only on this engine path; a report already in the
                    // session context is used as found.
                    if (!new ReportHeaderModel(report, _localizer, _security).UserHasReadAccess)
                    {
                        _logger.Error("The post failed for the report with ID: " + id.ToString());
                        return BadRequest();
                    }
                    // The clone is stored for this identity, so a later POST with the same id
                    // finds it in the first lookup.
                    report = report.Clone();
                    RequestHelper.StoreReportForContext(SessionCache, this.User.Identity, report);

                }
                RequestHelper.SetContextPropertyValue(SessionCache, this.User.Identity, report.ID, ContextPropertyTypes.CurrentReport);

                // Returns 201 pointing at Get with the same id, and the report id as the body.
                return CreatedAtAction(nameof(Get), new { id = id }, id);

            }
            catch (Exception e)
            {
                // Any exception is logged in full and answered with 400.
                _logger.Error(e.ToString());
                return BadRequest();
            }
        }

    }
}
