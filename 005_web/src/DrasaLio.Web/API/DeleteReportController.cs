/*
 * Deletes one report by ID in response to a POST. It first binds the request context, then looks
 * the report up in the report engine and requires full access to it. After the report is removed,
 * it strips any tasks that run that report from each schedule. A missing report answers 404 and
 * lacking rights answers 400.
 */
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.Extensions.Caching.Distributed;

using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Licensing;
using DrasaLio.ConnectionManagement;
using DrasaLio.Scheduling;
using DrasaLio.Security;

namespace DrasaLio.Web
{
	[Route("api/[controller]")]
	[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
	public class DeleteReportController : SQBaseApiController
	{
		private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly ISecurity _security;
        private readonly IScheduler _scheduler;

        public DeleteReportController(IReportEngine reportengine, ILocalizer localizer, ISecurity security, IScheduler scheduler)
		{
			_reportengine = reportengine;
            _localizer = localizer;
            _security = security;
            _scheduler = scheduler;
        }

        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            // Binds the session cache, security service and caller identity to this request before
            // the lookup and permission check; the callback it passes signs this controller's user
            // out.
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            var report = _reportengine.Reports[id];
            if (report == null)
				return NotFound();

            // The returned right is compared for equality with FullAccess, so any lesser right is
            // rejected before anything is removed.
            if (_security.GetCurrentUserAccess(report.Permissions, AccessRights.FullAccess) != AccessRights.FullAccess)
                return BadRequest("The current user doesn't have full permissions for this report.");

            var removed = _reportengine.Reports.Remove(report);
            // Schedules are only cleaned when Remove reports that the report was actually removed.
            if (removed)
            {
                // Also remove any schedules
                foreach (var schedule in _scheduler.Schedules)
                {
                    // Only schedules with at least one task pointing at this report's ID are
                    // modified and re-added.
                    if (schedule.ReportTasks.Exists(x => x.ReportToRun == report.ID))
                    {
						// We use this, because in case of using File Storage for the schedule, this will update it.
                        schedule.ReportTasks.RemoveAll(x => x.ReportToRun == report.ID); 
						_scheduler.Schedules.Add(schedule);
                    }
                }
            }

            // The reply is 201 Created, pointing back at this action, with the ID as body.
            return CreatedAtAction(nameof(Post), new { id }, id);
		}
	}
}
