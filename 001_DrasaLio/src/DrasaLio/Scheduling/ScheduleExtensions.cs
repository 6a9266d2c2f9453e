/*
 * Turns the app's schedule triggers into Quartz cron triggers. GetTriggerType sorts a trigger by
 * its concrete class. ToStartDateTime joins the trigger's start date with its time of day.
 * ToCronExpression fills the six cron fields from these, using the ToCronString helpers to turn
 * day, week and month flag sets into cron tokens. ToQuartzTrigger wraps the result in a
 * TriggerBuilder that ScheduleCollection.Add finishes.
 */
using System;
using System.Text;
using Quartz;

namespace DrasaLio.Scheduling
{
	///<summary>
	///	Extension methods for common schedule objects
	///</summary>
	public static class ScheduleExtensions
	{

		#region ScheduleDaysOfWeek Methods

		///<summary>
		///	Converts an integer into a string suitable for cron
		///</summary>
		public static string ToCronString(this ScheduleDaysOfWeek daysofweek)
		{
			// None and AllDays both mean no restriction, so either one yields the cron wildcard.
			switch (daysofweek)
			{
				case ScheduleDaysOfWeek.None:
					return "*";
				case ScheduleDaysOfWeek.AllDays:
					return "*";
			}

			StringBuilder sb = new StringBuilder();
			// Each set flag other than the None and AllDays markers adds the first three letters
			// of its name in upper case, separated by commas, so members named Monday and Friday
			// give MON,FRI.
			foreach (ScheduleDaysOfWeek day in Enum.GetValues(typeof(ScheduleDaysOfWeek)))
			{
				if (daysofweek.HasFlag(day))
				{
					if (day != ScheduleDaysOfWeek.None && day != ScheduleDaysOfWeek.AllDays)
					{
						if (sb.Length > 0)
							sb.Append(',');
						sb.Append(day.ToString().Substring(0, 3).ToUpper());
					}
				}
			}
			return sb.ToString();
		}

		///<summary>
		///	Converts an integer into a string suitable for cron
		///</summary>
		public static string ToCronString(this ScheduleWeeksOfMonth weeksofmonth)
		{
            // The result is a suffix that ToCronExpression appends to a day-of-week token, so
            // Second with MON gives MON#2 and Last gives MONL.
            return weeksofmonth switch
            {
                ScheduleWeeksOfMonth.None => "",
                ScheduleWeeksOfMonth.First => "#1",
                ScheduleWeeksOfMonth.Second => "#2",
                ScheduleWeeksOfMonth.Third => "#3",
                ScheduleWeeksOfMonth.Fourth => "#4",
                ScheduleWeeksOfMonth.Last => "L",
                _ => throw new ArgumentException("The None type cannot be converted to a week"),
            };
        }

        ///<summary>
        ///	Converts an integer into a string suitable for cron
        ///</summary>
        public static string ToCronString(this ScheduleMonthsOfYear monthsofyear)
		{
			switch (monthsofyear)
			{
				case ScheduleMonthsOfYear.None:
					return "*";
				case ScheduleMonthsOfYear.AllMonths:
					return "*";
			}

			StringBuilder sb = new StringBuilder();
			foreach (ScheduleMonthsOfYear month in Enum.GetValues(typeof(ScheduleMonthsOfYear)))
			{
				if (monthsofyear.HasFlag(month))
				{
					if (month != ScheduleMonthsOfYear.None && month != ScheduleMonthsOfYear.AllMonths)
					{
						if (sb.Length > 0)
							sb.Append(',');
						sb.Append(month.ToString().Substring(0, 3).ToUpper());
					}
				}
			}
			return sb.ToString();
		}

		///<summary>
		///	Indicates the type of this trigger
		///</summary>
		public static ScheduleTriggerType GetTriggerType(this IScheduleTrigger scheduletrigger)
		{
			// Order matters here. A monthly trigger counts as day-of-month only when DayOfMonth is
			// above zero; otherwise it falls through to Monthly, as any unmatched trigger does.
			if (scheduletrigger as ScheduleDailyTrigger is not null)
				return ScheduleTriggerType.Daily;
			if (scheduletrigger as ScheduleWeeklyTrigger is not null)
				return ScheduleTriggerType.Weekly;
			if (scheduletrigger as ScheduleMonthlyTrigger is not null && ((ScheduleMonthlyTrigger)scheduletrigger).DayOfMonth > 0)
				return ScheduleTriggerType.MonthlyDayOfMonth;
			if (scheduletrigger as ScheduleCronTrigger is not null)
				return ScheduleTriggerType.Cron;
			return ScheduleTriggerType.Monthly;
		}

		/// <summary>
		/// The date comes from StartDate and the time from TriggerTime, whose days and milliseconds
		/// are dropped. The result has Unspecified kind, which ToUniversalTime treats as local
		/// time.
		/// </summary>
		public static DateTime ToStartDateTime(this IScheduleTrigger scheduletrigger)
		{
			DateTime startdate = new DateTime(scheduletrigger.StartDate.Year,
											  scheduletrigger.StartDate.Month,
											  scheduletrigger.StartDate.Day,
											  scheduletrigger.TriggerTime.Hours,
											  scheduletrigger.TriggerTime.Minutes,
											  scheduletrigger.TriggerTime.Seconds);
			return startdate;
		}

		public static TriggerBuilder ToQuartzTrigger(this IScheduleTrigger scheduletrigger)
		{
			// The cron runs in the local time zone, and missed firings are skipped rather than run
			// late. The builder is returned unbuilt so callers can add the identity, job and
			// description.
			var triggerBuilder = TriggerBuilder.Create()
                .StartAt(scheduletrigger.ToStartDateTime().ToUniversalTime())
				.WithSchedule(CronScheduleBuilder.CronSchedule(scheduletrigger.ToCronExpression()).InTimeZone(TimeZoneInfo.Local).WithMisfireHandlingInstructionDoNothing());

            return triggerBuilder;
        }

        ///<summary>
        ///	The Cron Expression for the schedule
        ///</summary>
        public static string ToCronExpression(this IScheduleTrigger scheduletrigger)
		{
			string CRON_EXPR = "{0} {1} {2} {3} {4} {5}";

			DateTime StartDate = scheduletrigger.ToStartDateTime();

			string seconds = StartDate.Second.ToString();
			string minutes = StartDate.Minute.ToString();
			string hours = StartDate.Hour.ToString();
			// Quartz needs one of day-of-month and day-of-week to be ?, so each case below sets at
			// most one of them.
			string DOM = "?";
			string Months = "*";
			string DOW = "?";

			switch (scheduletrigger.GetTriggerType())
			{
				case ScheduleTriggerType.Daily:
					if ((scheduletrigger as ScheduleDailyTrigger).Interval > 1)
					{
						// For an interval of 3 and a start on the 5th this gives 5/3, which means
						// days 5, 8, 11 and so on within each month.
						DOM = StartDate.Day.ToString() + "/" + (scheduletrigger as ScheduleDailyTrigger).Interval.ToString();
					}
					else
					{
						DOM = "*";
					}
					// Weekdays-only overrides the interval: an 08:30:00 trigger gives 0 30 8 ? *
					// MON-FRI.
					if ((scheduletrigger as ScheduleDailyTrigger).WeekdaysOnly)
					{
						DOM = "?";
                        DOW = "MON-FRI";
					}
					break;
				case ScheduleTriggerType.Monthly:
					if ((scheduletrigger as ScheduleMonthlyTrigger).WeekOfMonth != ScheduleWeeksOfMonth.None)
					{
						Months = ((scheduletrigger as ScheduleMonthlyTrigger).MonthsOfYear).ToCronString();
						DOW = ((scheduletrigger as ScheduleMonthlyTrigger).DaysOfWeek).ToCronString() +
							  ((scheduletrigger as ScheduleMonthlyTrigger).WeekOfMonth).ToCronString();
					}
					break;
				case ScheduleTriggerType.MonthlyDayOfMonth:
					if ((scheduletrigger as ScheduleMonthlyTrigger).RunOnLastDayOfMonth)
					{
						DOM = "L";
					}
					else
					{
						DOM = (scheduletrigger as ScheduleMonthlyTrigger).DayOfMonth.ToString();
					}
					Months = ((scheduletrigger as ScheduleMonthlyTrigger).MonthsOfYear).ToCronString();
					break;
				case ScheduleTriggerType.Weekly:
					DOW = (scheduletrigger as ScheduleWeeklyTrigger).DaysOfWeek.ToCronString();
					break;
				case ScheduleTriggerType.Cron:
					// The stored expression is returned as is, so TriggerTime plays no part in it.
					return (scheduletrigger as ScheduleCronTrigger).CronExpression;
			}

			return string.Format(CRON_EXPR, seconds, minutes, hours, DOM, Months, DOW);
		}


		#endregion
	}
}
