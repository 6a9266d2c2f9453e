using System;
using System.Threading.Tasks;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;
using Quartz;

namespace DrasaLio.Scheduling
{
    public class SQScheduleJob : IJob
    {
        private readonly Guid _id;
        private readonly ILogger _logger;
        private readonly IKeyedCollection<ISchedule> _schedules;
        private readonly ISecurity _security;

        public SQScheduleJob(Guid id, ILogger logger, IKeyedCollection<ISchedule> schedules, ISecurity security)
        {
            _logger = logger;
            _schedules = schedules;
            _id = id;
            _security = security;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            var sched = _schedules[_id];
            _logger.InfoFormat("Schedule {0} ({1}) started for user {2}", sched.Name, sched.ID, sched.User);

            ContextHelper.SetContextValue("CurrentUser", sched.User);
            var user = _security?.Users[sched.User.ToUpper()];
            if (user == null || !_security.HandleBeforeLogin(user.Name) || !_security.HandleAfterLogin(user))
            {
                _logger.InfoFormat("Security plugin failed for user {0}", sched.User);
                context.Result = ReportResult.UserNotLoggedIn;
                return;
            }

            var result = await sched.RunSchedule();
            context.Result = result;

            if (!string.IsNullOrEmpty(sched.ErrorMessage))
            {
                _logger.Error(sched.ErrorMessage);
                throw new JobExecutionException(sched.ErrorMessage);
            }

            _logger.InfoFormat("Schedule {0} finished", sched.Name);
        }
    }
}
