using System;
using System.Globalization;
using System.Xml;

namespace DrasaLio.Scheduling
{
	///<summary>
	///	A trigger that will execute a job monthly
	///</summary>
	public class ScheduleMonthlyTrigger : ScheduleTrigger, IScheduleMonthlyTrigger
	{
		int _interval; // interval of months

		///<summary>
		///	Gets the day of the month this job will execute on
		///</summary>
		public int DayOfMonth { get; private set; }

		///<summary>
		///	Gets a value indicate whether or not to run on the last day of the month
		///</summary>
		public bool RunOnLastDayOfMonth { get; private set; }

		///<summary>
		///	Gets the months of the year this job will execute on
		///</summary>
		public ScheduleMonthsOfYear MonthsOfYear { get; private set; }

		///<summary>
		///	Gets the week of the month this job will execute on
		///</summary>
		public ScheduleWeeksOfMonth WeekOfMonth { get; private set; }

		///<summary>
		///	Gets the days of the week this job will execute on
		///</summary>
		public ScheduleDaysOfWeek DaysOfWeek { get; private set; }

		///<summary>
		///  The recurrence from 1 month, to 12 months
		///</summary>
		public int Interval
		{
			get => _interval;
            set
			{
				_interval = value;
				int months = 0;
                for(int i = StartDate.Month; i <= StartDate.Month + 12; i+= value)
				{
					var month = (i - 1) % 12 + 1;
					int one = 1;
					months |= one << (month - 1);

                }
				MonthsOfYear = (ScheduleMonthsOfYear)months;
			}
		}
		/// <summary>
		/// Initializes a new instance of the ScheduleMonthlyTrigger class
		/// </summary>
		public ScheduleMonthlyTrigger(int dayofmonth, TimeSpan starttime, DateTime startdate, DateTime enddate, ScheduleMonthsOfYear months, bool runOnLastDay)
			: base(starttime, startdate, enddate)
		{
			this.DayOfMonth = dayofmonth;
			this.MonthsOfYear = months;
			this.WeekOfMonth = ScheduleWeeksOfMonth.None;
			this.DaysOfWeek = ScheduleDaysOfWeek.None;
			this.RunOnLastDayOfMonth = runOnLastDay;
		}

		///<summary>
		///	Initializes a new instance of the ScheduleMonthlyTrigger class
		///</summary>
		public ScheduleMonthlyTrigger(ScheduleWeeksOfMonth week, ScheduleDaysOfWeek days, TimeSpan starttime, DateTime startdate, DateTime enddate, ScheduleMonthsOfYear months)
			: base(starttime, startdate, enddate)
		{
			this.DayOfMonth = 0;
			this.MonthsOfYear = months;
			this.WeekOfMonth = week;
			this.DaysOfWeek = days;
		}

		public override void Serialize(XmlNode root)
		{
			base.Serialize(root);

			XmlElement elmnt = root.OwnerDocument.CreateElement("DayOfMonth");
			elmnt.InnerText = DayOfMonth.ToString();
			root.AppendChild(elmnt);

			elmnt = root.OwnerDocument.CreateElement("MonthsOfYear");
			elmnt.InnerText = MonthsOfYear.ToString();
			root.AppendChild(elmnt);

			elmnt = root.OwnerDocument.CreateElement("WeekOfMonth");
			elmnt.InnerText = WeekOfMonth.ToString();
			root.AppendChild(elmnt);

			elmnt = root.OwnerDocument.CreateElement("DaysOfWeek");
			elmnt.InnerText = DaysOfWeek.ToString();
			root.AppendChild(elmnt);

            elmnt = root.OwnerDocument.CreateElement("Interval");
            elmnt.InnerText = Interval.ToString();
            root.AppendChild(elmnt);

            elmnt = root.OwnerDocument.CreateElement("RunOnLastDayOfMonth");
            elmnt.InnerText = RunOnLastDayOfMonth.ToString();
            root.AppendChild(elmnt);
        }

		public static ScheduleMonthlyTrigger Deserialize(XmlNode root)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;

			DateTime start = DateTime.Parse(root.SelectSingleNode("StartDate").InnerText, inv);
			DateTime end = DateTime.Parse(root.SelectSingleNode("EndDate").InnerText, inv);
			TimeSpan ts = TimeSpan.Parse(root.SelectSingleNode("TriggerTime").InnerText);

			int day = int.Parse(root.SelectSingleNode("DayOfMonth").InnerText);

			ScheduleMonthsOfYear months = (ScheduleMonthsOfYear)Enum.Parse(typeof(ScheduleMonthsOfYear), root.SelectSingleNode("MonthsOfYear").InnerText);

			ScheduleWeeksOfMonth week = (ScheduleWeeksOfMonth)Enum.Parse(typeof(ScheduleWeeksOfMonth), root.SelectSingleNode("WeekOfMonth").InnerText);

			ScheduleDaysOfWeek days = (ScheduleDaysOfWeek)Enum.Parse(typeof(ScheduleDaysOfWeek), root.SelectSingleNode("DaysOfWeek").InnerText);

            int interval = int.Parse(root.SelectSingleNode("Interval").InnerText);

            ScheduleMonthlyTrigger mt;

            bool runonlastday = false;
            XmlNode nd = root.SelectSingleNode("RunOnLastDayOfMonth");
            if (nd != null)
            {
                runonlastday = bool.Parse(nd.InnerText);
            }

            if (week != ScheduleWeeksOfMonth.None)
            {
				mt = new(week, days, ts, start, end, months);
			}
            else
            {
                mt = new(day, ts, start, end, months, runonlastday);
            }
            mt._interval = interval;
            return mt;
		}
	}
}
