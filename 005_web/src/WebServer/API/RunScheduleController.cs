using DrasaLio.Scheduling;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// Run Schedule - Used to manually run a schedule.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class RunScheduleController : SQBaseApiController
    {
        private readonly IScheduler _scheduler;
        private readonly ISecurity _security;
        private readonly ILogger _logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="RunScheduleController"/> class.
        /// </summary>
        /// <param name="scheduler">An instance of the <see cref="IScheduler"/> Interface.</param>
        /// <param name="security">An instance of the <see cref="ISecurity"/> Interface.</param>
        /// <param name="logger">The logger.</param>
        public RunScheduleController(IScheduler scheduler, ISecurity security,  ILogger<RunScheduleController> logger)
        {
            _scheduler = scheduler;
            _security = security;
            _logger = logger;
        }

        /// <summary>
        /// Runs a schedule manually.
        /// </summary>
        /// <param name="id">The unique ID for the schedule.</param>
        /// <returns>200 OK or error.</returns>
        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this); });
            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.SchedulerResourceName, this._security, ProjectSettings))
            {
                return Forbid();
            }
            try
            {
                this._scheduler.RunScheduleByID(id);
                return Ok();
            }
            catch (Exception ex)
            {
                this._logger.Error("There was a problem running the schedule with id: " + id.ToString() , ex);
                return BadRequest();
            }
        }
    }
}
