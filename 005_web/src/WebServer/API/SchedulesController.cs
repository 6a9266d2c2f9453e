/*
 * Lists, reads and saves scheduler entries over HTTP, limiting each user to the schedules
 * CanAccessSchedule allows. Every action sets the request context first. The list and single-item
 * reads then filter through CanAccessSchedule, which compares the current user with the schedule's
 * owning user name, either directly or through their first tenants. Reading one schedule also
 * resolves the reports its tasks run through the report engine, so the model carries them. Saving
 * requires the scheduler security resource, fills an existing or newly created schedule from the
 * posted model and hands it back to the scheduler's collection.
 */
using DrasaLio.ConnectionManagement;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// Used to manage schedules.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class SchedulesController : SQBaseApiController
    {
        private readonly IScheduler _scheduler;
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly IConnectionManager _connectionmanager;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private Microsoft.AspNetCore.SignalR.IHubContext<MessageHub> _hubContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulesController"/> class.
        /// </summary>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="reportengine">The reportengine.</param>
        /// <param name="security">The security.</param>
        /// <param name="connectionmanager">The connectionmanager.</param>
        /// <param name="hubcontext">The hubcontext.</param>
        /// <param name="logger">The logger.</param>
        public SchedulesController(IScheduler scheduler, IReportEngine reportengine, ISecurity security, IConnectionManager connectionmanager, Microsoft.AspNetCore.SignalR.IHubContext<MessageHub> hubcontext, Microsoft.Extensions.Logging.ILogger<SchedulesController> logger)
        {
            _scheduler = scheduler;
            _reportengine = reportengine;
            _security = security;
            _connectionmanager = connectionmanager;
            _hubContext = hubcontext;
            _logger = logger;
        }

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <returns>The schedules.</returns>
        public IEnumerable<ScheduleHeaderModel> Get()
        {
            try
            {
                RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this); });
                

                var models = new List<ScheduleHeaderModel>();
                // ToList before Where takes a snapshot of the schedules, and CanAccessSchedule is
                // then applied to each one.
                List<ISchedule> items = this._scheduler.Schedules.ToList().Where(CanAccessSchedule).ToList();

                foreach (var schedule in items)
                {
                    // A schedule whose header model fails to build is logged by name and skipped,
                    // so one bad entry does not empty the whole list.
                    try
                    {
                        models.Add(new ScheduleHeaderModel(schedule));
                    }
                    catch (Exception exSched)
                    {
                        this._logger.Error("There was a problem loading schedule: " + schedule.Name, exSched);
                    }
                }
                return models;
            }
            catch (Exception ex)
            {
                // Failures outside the per-schedule loop, such as in the access checks, are logged
                // and answered with an empty list.
                this._logger.Error("There was a problem loading the schedules", ex);
                return new List<ScheduleHeaderModel>();
            }
        }

        private string GetTenantForUser(string username)
        {
            // Returns the name of the user's first tenant, or an empty string when the lookup
            // returns null or the user has no tenants.
            var user = this._security.Users[username];
            if(user != null && user.Tenants.Count > 0)
            {
                return user.Tenants[0].Name;
            }

            return string.Empty;
        }

        private bool CanAccessSchedule(ISchedule schedule)
        {
            var user = this._security.CurrentUser;
            // Administrators can access every schedule.
            if (user.IsInRole(this._security.AdministratorRole))
            {
                return true;
            }
            // A tenant administrator with tenants enabled and at least one tenant gets access when
            // the schedule owner's first tenant has the same name as their own first tenant. For
            // example, a user whose first tenant is North can open a schedule owned by another
            // user whose first tenant is North.
            if (ProjectSettings.SupportTenants && user.IsInRole(this._security.TenantAdministratorRole) && user.Tenants.Count > 0)
            {
                return user.Tenants[0].Name == GetTenantForUser(schedule.User);
            }
            // Everyone else gets access only to schedules whose User equals their own name.
            return user.Name == schedule.User;
        }

        /// <summary>
        /// Gets a schedule by ID.
        /// </summary>
        /// <param name="id">The schedule id.</param>
        /// <returns>A ScheduleModel object.</returns>
        [HttpGet("{id}")]
        public ActionResult<ScheduleModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this); });
            var schedule = _scheduler.Schedules[id];
            // A missing schedule gives 404 before the access check, and an inaccessible one gives
            // 403.
            if (schedule == null)
            {
                return NotFound();
            }
            if (!CanAccessSchedule(schedule))
            {
                return Forbid();
            }

            // Grab only the reports the schedule has.
            var reportids = new List<Guid>();
            // Collects the report id of each task and looks each one up in the report engine, so
            // the model gets only this schedule's reports, one entry per task.
            foreach (IReportTask reporttask in schedule.ReportTasks)
            {
                reportids.Add(reporttask.ReportToRun);
            }
            var foundreports = reportids.Select(x => this._reportengine.Reports[x]).ToList();

            var returnschedule = new ScheduleModel(schedule, foundreports, this._security);
            return returnschedule;
        }

        /// <summary>
        /// Creates a new schedule from a schedule model.
        /// </summary>

        [HttpPost]

        /// <param name="schedulemodel">A ScheduleModel object.</param>
        /// <returns>Indication of completion.</returns>
        public IActionResult Post(ScheduleModel schedulemodel)
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this); });
            // The scheduler resource check runs before the lookup, so a user without it gets 403
            // even for schedules they own.
            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.SchedulerResourceName, this._security, ProjectSettings))
            {
                return Forbid();
            }
            try
            {
                var schedule = this._scheduler.Schedules[schedulemodel.ID];

                if (schedule != null)
                {
                    if (!CanAccessSchedule(schedule))
                    {
                        return Forbid();
                    }
                    schedulemodel.SetModelProperties(schedule, this._connectionmanager, this._security);
                }
                else
                {
                    // New() supplies a fresh schedule instance, which the model then fills the
                    // same way as an existing one.
                    schedule = this._scheduler.Schedules.New(); // Get new schedule item
                    schedulemodel.SetModelProperties(schedule, this._connectionmanager, this._security);
                }

                // The 201 response points at Get using the schedule's own ID rather than the
                // posted one.
                this._scheduler.Schedules.Add(schedule); //Add or update schedule.
                return this.CreatedAtAction("Get", new { id = schedule.ID }, schedule.ID);
            }
            catch (Exception ex)
            {

                // The error is logged, and the same message is returned in the 400 body.
                this._logger.Error("There was a problem saving the schedule " + schedulemodel.Name, ex);
                return BadRequest("There was a problem saving the schedule " + schedulemodel.Name);
            }
            
        }
    }
}
