using DrasaLio.ConnectionManagement;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// The full model for a schedule for interactions with the server
    /// </summary>
    public class ScheduleModel : WrapperBase<ISchedule>
    {
        public ScheduleModel()
        {
            this.ReportTasks = new List<ReportTaskModel>();
        }

        public ScheduleModel(ISchedule underlyingmodel, List<IReportBase> reportsInSchedule, ISecurity security) : base(underlyingmodel)
        {
            this.ReportTasks = underlyingmodel.ReportTasks.Select(x => new ReportTaskModel(x, reportsInSchedule, security)).ToList();

            IScheduleTrigger trigger = underlyingmodel.Trigger;
            this.TriggerType = trigger.GetTriggerType();
            this.TriggerTime = trigger.TriggerTime;
            this.StartDate = trigger.StartDate;
            this.EndDate = trigger.EndDate;
            switch (trigger)
            {
                case ScheduleDailyTrigger daily:
                    this.Interval = daily.Interval;
                    this.HasRepeat = daily.HasRepeat;
                    this.RepeatInterval = daily.RepeatInterval;
                    this.RepeatDuration = daily.RepeatDuration;
                    break;
                case ScheduleWeeklyTrigger weekly:
                    this.Interval = weekly.Interval;
                    this.DaysOfWeek = weekly.DaysOfWeek;
                    break;
                case ScheduleMonthlyTrigger monthly:
                    this.DayOfMonth = monthly.DayOfMonth;
                    this.MonthsOfYear = monthly.MonthsOfYear;
                    this.RunOnLastDayOfMonth = monthly.RunOnLastDayOfMonth;
                    this.WeekOfMonth = monthly.WeekOfMonth;
                    this.DaysOfWeek = monthly.DaysOfWeek;
                    break;
                case ScheduleCronTrigger cron:
                    this.CronExpression = cron.CronExpression;
                    break;
            }
        }

        /// <summary>
        /// Writes the model into the schedule: its own properties, its user, its data source, its trigger and its report tasks
        /// </summary>
        public void SetModelProperties(ISchedule underlyingmodel, IConnectionManager connectionmanager, ISecurity security)
        {
            if (this.ID == Guid.Empty)
            {
                this.ID = underlyingmodel.ID; // a new schedule keeps the ID it was made with
            }
            base.SetModelProperties(underlyingmodel);

            if (string.IsNullOrEmpty(this.User) || !security.Users.Any(x => x.Name == this.User))
            {
                underlyingmodel.User = security.CurrentUser?.Name;
            }
            underlyingmodel.Datasource = connectionmanager.GetCurrentDatasourceForUser(underlyingmodel.User, this.Datasource);

            underlyingmodel.Trigger = this.TriggerType switch
            {
                ScheduleTriggerType.Daily => new ScheduleDailyTrigger(this.Interval, this.TriggerTime, this.StartDate, this.EndDate, this.HasRepeat, this.RepeatInterval, this.RepeatDuration),
                ScheduleTriggerType.Weekly => new ScheduleWeeklyTrigger(this.Interval, this.TriggerTime, this.StartDate, this.EndDate, this.DaysOfWeek),
                ScheduleTriggerType.Monthly => new ScheduleMonthlyTrigger(this.WeekOfMonth, this.DaysOfWeek, this.TriggerTime, this.StartDate, this.EndDate, this.MonthsOfYear),
                ScheduleTriggerType.MonthlyDayOfMonth => new ScheduleMonthlyTrigger(this.DayOfMonth, this.TriggerTime, this.StartDate, this.EndDate, this.MonthsOfYear, this.RunOnLastDayOfMonth),
                _ => new ScheduleCronTrigger(this.CronExpression, this.TriggerTime, this.StartDate, this.EndDate)
            };

            underlyingmodel.ReportTasks.Clear();
            foreach (ReportTaskModel taskmodel in this.ReportTasks)
            {
                var task = new ReportTask();
                taskmodel.SetModelProperties(task);
                underlyingmodel.ReportTasks.Add(task);
            }
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string User { get; set; }

        public string Datasource { get; set; }

        public bool SendBatchEmails { get; set; }

        public List<ReportTaskModel> ReportTasks { get; set; }

        /// <summary>
        /// The kind of the trigger; the settings below are those its kind's trigger is made with
        /// </summary>
        public ScheduleTriggerType TriggerType { get; set; }

        public TimeSpan TriggerTime { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Every how many days (daily) or weeks (weekly) the schedule runs
        /// </summary>
        public short Interval { get; set; }

        public bool HasRepeat { get; set; }

        public int RepeatInterval { get; set; }

        public int RepeatDuration { get; set; }

        public ScheduleDaysOfWeek DaysOfWeek { get; set; }

        public int DayOfMonth { get; set; }

        public ScheduleMonthsOfYear MonthsOfYear { get; set; }

        public bool RunOnLastDayOfMonth { get; set; }

        public ScheduleWeeksOfMonth WeekOfMonth { get; set; }

        public string CronExpression { get; set; }
    }
}
