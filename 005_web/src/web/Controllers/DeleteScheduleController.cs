/*
 * Deletes one schedule by its Guid in response to a POST. It first sets the per-request security
 * context, then checks that the caller may use the scheduler resource. It then looks the schedule
 * up in the injected scheduler's collection and removes it.
 */
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class DeleteScheduleController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly Scheduling.IScheduler _scheduler;

        public DeleteScheduleController(IReportEngine reportengine, ISecurity security, Scheduling.IScheduler scheduler)
        {
            _reportengine = reportengine;
            _security = security;
            _scheduler = scheduler;
        }

        // POST: api/DeleteSchedule/5
        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            // This must run before the access check so that the check sees this request's
            // identity; signing out is handed to the helper as a callback.
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));

            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.SchedulerResourceName, _security, this.ProjectSettings))
                return new ForbidResult();

            Scheduling.ISchedule schedule = _scheduler.Schedules[id];
            // An unknown id gives 404. The check comes after the access test, so a caller without
            // access gets 403 whether or not the id exists.
            if (schedule == null)
                return NotFound();

            _scheduler.Schedules.Remove(schedule);

            // On success it answers 201 with the deleted id as the body, with a location that
            // points back at this same action.
            return CreatedAtAction("Post", new { id }, id);
        }
    }
}
