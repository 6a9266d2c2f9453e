using System;
using DrasaLio.Collections;
using DrasaLio.Security;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Util;

namespace DrasaLio.Scheduling
{
    public class SQJobFactory : Quartz.Spi.IJobFactory
    {
        private readonly ILogger _logger;
        private readonly IServiceProvider _services;

        public SQJobFactory(IServiceProvider services)
        {
            _services = services;
            _logger = services.GetService<ILogger<SQJobFactory>>();
            _logger.Info("Started Scheduler");
        }

        public IJob NewJob(Quartz.Spi.TriggerFiredBundle bundle, Quartz.IScheduler scheduler)
        {
            try
            {
                var _sched = _services.GetService<IScheduler>();
                var _security = _services.GetService<ISecurity>();
                var _configuration = _services.GetService<IConfiguration>();


                var jobDetail = bundle.JobDetail;
                var id = Guid.Parse(jobDetail.JobDataMap.GetString("ScheduleID"));

                // check if scheduler is enabled.  If not, skip this job.
                var enabled = _configuration.GetValue<bool>("SchedulerEnabled");
                if (!enabled)
                {
                    _logger.InfoFormat("Scheduler is disabled, so skipping job with id {0}", id);
                    return new HrNoOpJob();
                }

                HandleRepeatJob(jobDetail, bundle.Trigger, id, scheduler, _sched.Schedules);
                return new SQScheduleJob(id, _logger, _sched.Schedules, _security);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                throw new SchedulerException("Problem instantiating class '" + bundle.JobDetail.JobType.FullName + "'", ex);
            }
        }

        private static void HandleRepeatJob(Quartz.IJobDetail jobDetail, Quartz.ITrigger trigger, Guid scheduleID, Quartz.IScheduler quartzScheduler, IKeyedCollection<ISchedule> schedules)
        {
            var sched = schedules[scheduleID];
            //same job can be fired two times(by different triggers), we want to schedule only one time
            //so we check that the trigger is the main trigger and not the repeat trigger
            if (sched.Trigger is ScheduleDailyTrigger && (sched.Trigger as ScheduleDailyTrigger).HasRepeat
                && (sched.Trigger as ScheduleDailyTrigger).RepeatInterval > 0 && trigger.Key.Group == Scheduler.StandardTriggerGroup)
            {
                int repeatinterval = (sched.Trigger as ScheduleDailyTrigger).RepeatInterval;
                int repeatduration = (sched.Trigger as ScheduleDailyTrigger).RepeatDuration;
                //calculate repeat duration left
                var diff = (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59).TimeOfDay - sched.Trigger.TriggerTime).TotalMinutes;
                if (repeatduration > diff)
                    repeatduration = Convert.ToInt32(diff);
                int repeats = repeatduration / repeatinterval - 1;
                if (repeats < 0)
                    return;
                var repeattrigger = TriggerBuilder.Create() 
                    .WithIdentity(scheduleID.ToString() + "rpt", Scheduler.RepeatTriggerGroup)
                    .StartAt(DateTime.Now.AddMinutes(repeatinterval))
                    .WithSimpleSchedule(z => z.WithIntervalInMinutes(repeatinterval).WithRepeatCount(repeats).WithMisfireHandlingInstructionNextWithRemainingCount())
                    .ForJob(jobDetail)
                    .Build();
                quartzScheduler.ScheduleJob(repeattrigger);
            }
        }

        

        public void ReturnJob(IJob job)
        {
            (job as IDisposable)?.Dispose();
        }
    }
}
