/*
 * Cancels the report that the session marks as current. It reads the CurrentReport ID from the
 * session context, resolves that report, and asks the report monitor to cancel the run under the
 * user's name. It then resets CurrentReport so later requests see no current report.
 */
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class CancelReportController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly IReportMonitor _reportMonitor;

        public CancelReportController(IReportEngine reportengine, IReportMonitor reportMonitor)
        {
            _reportengine = reportengine;
            _reportMonitor = reportMonitor;
        }

        [HttpPost()]
        public IActionResult Post()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            var id = RequestHelper.GetContextPropertyValue<Guid>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport);
            var report = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, id) as IReport;
            _reportMonitor.CancelRunningReport(report.ID, User.Identity.Name);

            // Guid.Empty is the value this controller writes to mean that no report is current.
            RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, Guid.Empty, ContextPropertyTypes.CurrentReport);

            return CreatedAtAction(nameof(Post), new { id = report?.ID ?? Guid.Empty }, report);
        }
    }
}
