using System;
using System.Xml;

namespace DrasaLio.Scheduling
{
  public interface IScheduleTrigger
  {
    DateTime EndDate { get; set; }
    DateTime StartDate { get; }
    TimeSpan TriggerTime { get; }
    void Serialize(XmlNode root);
  }

  public interface IScheduleCronTrigger : IScheduleTrigger
  {
    string CronExpression { get; }
  }

  public interface IScheduleDailyTrigger : IScheduleTrigger
  {
    short Interval { get; }
    bool HasRepeat { get; set; }
    int RepeatInterval { get; set; }
    int RepeatDuration { get; set; }
    bool WeekdaysOnly { get; set; }
  }

  public interface IScheduleWeeklyTrigger : IScheduleTrigger
  {
    ScheduleDaysOfWeek DaysOfWeek { get; }
    short Interval { get; }
  }

  public interface IScheduleMonthlyTrigger : IScheduleTrigger
  {
    int DayOfMonth { get; }
    bool RunOnLastDayOfMonth { get; }
    ScheduleDaysOfWeek DaysOfWeek { get; }
    int Interval { get; set; }
    ScheduleMonthsOfYear MonthsOfYear { get; }
    ScheduleWeeksOfMonth WeekOfMonth { get; }
  }
}
