/*
 * Resets the caller's saved layout for a report by writing a value into the session context;
 * nothing held by the report engine is deleted. A dashboard gets an empty string under
 * AdvancedDashboardLayout. Any other result, null included, gets RequestHelper.Nulllayout under
 * AdvancedLayout. Each value is keyed by the report ID for the current identity.
 */
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.Extensions.Caching.Distributed;
using DrasaLio.Security;
using Microsoft.Extensions.DependencyInjection;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Licensing;
using DrasaLio.ConnectionManagement;

namespace DrasaLio.Web
{
	[ApiController]
	[Route("api/[controller]")]
	[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
	public class DeleteLayoutController : SQBaseApiController
    {
		private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly ISecurity _security;

        public DeleteLayoutController(IReportEngine reportengine, ILocalizer localizer, ISecurity security)
        {
            _reportengine = reportengine;
            _localizer = localizer;
            _security = security;
        }

        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            var report = _reportengine.Reports[id];
            // The type test alone chooses which context property and which reset value are
            // written.
            if (report is IDashboard)
            {
                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, String.Empty, ContextPropertyTypes.AdvancedDashboardLayout, id.ToString());
            }
            else
            {
                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, RequestHelper.Nulllayout, ContextPropertyTypes.AdvancedLayout, id.ToString());
            }

            // Neither branch can fail here, so the reply is always 201 with the ID.
            return CreatedAtAction(nameof(Post), new { id }, id);
        }
    }
}
