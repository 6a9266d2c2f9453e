using System;
using System.ComponentModel;

namespace DrasaLio.Scheduling
{
  [Flags]
  public enum ScheduleDaysOfWeek
  {
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_NONE")]
    None = 0,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_SUNDAY")]
    Sunday = 1,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_MONDAY")]
    Monday = 2,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_TUESDAY")]
    Tuesday = 4,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_WEDNESDAY")]
    Wednesday = 8,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_THURSDAY")]
    Thursday = 16,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_FRIDAY")]
    Friday = 32,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_SATURDAY")]
    Saturday = 64,
    [Description("ENUM_CAP_SCHEDULEDAYOFWEEK_ALLDAYS")]
    AllDays = 127,
    All = AllDays
  }

  [Flags]
  public enum ScheduleMonthsOfYear
  {
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_NONE")]
    None = 0,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_JANUARY")]
    January = 1,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_FEBRUARY")]
    February = 2,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_MARCH")]
    March = 4,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_APRIL")]
    April = 8,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_MAY")]
    May = 16,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_JUNE")]
    June = 32,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_JULY")]
    July = 64,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_AUGUST")]
    August = 128,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_SEPTEMBER")]
    September = 256,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_OCTOBER")]
    October = 512,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_NOVEMBER")]
    November = 1024,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_DECEMBER")]
    December = 2048,
    [Description("ENUM_CAP_SCHEDULEMONTHOFYEAR_ALLMONTHS")]
    AllMonths = 4095,
    All = AllMonths
  }

  public enum ScheduleTriggerType
  {
    [Description("ENUM_CAP_TRIGGERTYPE_DAILY")]
    Daily,
    [Description("ENUM_CAP_TRIGGERTYPE_WEEKLY")]
    Weekly,
    [Description("ENUM_CAP_TRIGGERTYPE_MONTHLY")]
    Monthly,
    [Description("ENUM_CAP_TRIGGERTYPE_MONTHLYDAYOFMONTH")]
    MonthlyDayOfMonth,
    [Description("ENUM_CAP_TRIGGERTYPE_CRON")]
    Cron
  }

  public enum ScheduleWeeksOfMonth
  {
    [Description("ENUM_CAP_SCHEDULEWEEKOFMONTH_NONE")]
    None = 0,
    [Description("ENUM_CAP_SCHEDULEWEEKOFMONTH_FIRST")]
    First = 1,
    [Description("ENUM_CAP_SCHEDULEWEEKOFMONTH_SECOND")]
    Second = 2,
    [Description("ENUM_CAP_SCHEDULEWEEKOFMONTH_THIRD")]
    Third = 4,
    [Description("ENUM_CAP_SCHEDULEWEEKOFMONTH_FOURTH")]
    Fourth = 8,
    [Description("ENUM_CAP_SCHEDULEWEEKOFMONTH_LAST")]
    Last = 15
  }
}
