/*
 * Ends the current session's editing of a report. After binding the request context, it calls
 * UnlockReport for the ID in the session cache and removes the AdvancedLayout context value stored
 * under that ID. Nothing checks that the report exists, and the response just echoes the ID.
 */
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;
using DrasaLio.Localization;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class CancelEditReportController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;

        public CancelEditReportController(IReportEngine reportengine, ILocalizer localizer)
        {
            _reportengine = reportengine;
            _localizer = localizer;
        }

        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            RequestHelper.UnlockReport(SessionCache, id);
            RequestHelper.RemoveContextPropertyValue(SessionCache, User.Identity, ContextPropertyTypes.AdvancedLayout, id.ToString());

            return CreatedAtAction(nameof(Post), new { id = id }, id);
        }
    }
}
