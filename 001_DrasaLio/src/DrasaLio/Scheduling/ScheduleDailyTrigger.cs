using System;
using System.Globalization;
using System.Xml;

namespace DrasaLio.Scheduling
{
	///<summary>
	///	A trigger that will execute a job daily
	///</summary>
	public class ScheduleDailyTrigger : ScheduleTrigger, IScheduleDailyTrigger
	{
		///<summary>
		///	Gets the interval for this schedule to run
		///</summary>
		public short Interval { get; private set; }

		///<summary>
		///  Gets whether or not the trigger has a repeating interval
		///</summary>
		public bool HasRepeat { get; set; }

		///<summary>
		///  Gets the repeat interval, if the trigger has one.
		///</summary>
		public int RepeatInterval { get; set; }

		///<summary>
		///  Gets the repeat duration, if the trigger has one.
		///</summary>
		public int RepeatDuration { get; set; }

        ///<summary>
        ///  Gets whether or not the trigger runs on weekdays only
        ///</summary>
        public bool WeekdaysOnly { get; set; }

		/// <summary>
		/// Initializes a new instance of the ScheduleDailyTrigger class
		/// </summary>
		public ScheduleDailyTrigger(short dayinterval, TimeSpan starttime, DateTime startdate, DateTime enddate, bool hasrepeat, int repeatinterval, int repeatduration)
			: base(starttime, startdate, enddate)
		{
			this.Interval = dayinterval;
			this.HasRepeat = hasrepeat;
			this.RepeatInterval = repeatinterval;
			this.RepeatDuration = repeatduration;
		}

		public override void Serialize(XmlNode root)
		{
			base.Serialize(root);

			XmlElement elmnt = root.OwnerDocument.CreateElement("DayInterval");
			elmnt.InnerText = Interval.ToString();
			root.AppendChild(elmnt);

			elmnt = root.OwnerDocument.CreateElement("HasRepeat");
			elmnt.InnerText = HasRepeat.ToString();
			root.AppendChild(elmnt);

			elmnt = root.OwnerDocument.CreateElement("RepeatInterval");
			elmnt.InnerText = RepeatInterval.ToString();
			root.AppendChild(elmnt);

			elmnt = root.OwnerDocument.CreateElement("RepeatDuration");
			elmnt.InnerText = RepeatDuration.ToString();
			root.AppendChild(elmnt);

            elmnt = root.OwnerDocument.CreateElement("WeekdaysOnly");
            elmnt.InnerText = WeekdaysOnly.ToString();
            root.AppendChild(elmnt);
        }

		public static ScheduleDailyTrigger Deserialize(XmlNode root)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;

			short interval = short.Parse(root.SelectSingleNode("DayInterval").InnerText);
			DateTime start = DateTime.Parse(root.SelectSingleNode("StartDate").InnerText, inv);
			DateTime end = DateTime.Parse(root.SelectSingleNode("EndDate").InnerText, inv);
			TimeSpan ts = TimeSpan.Parse(root.SelectSingleNode("TriggerTime").InnerText);

			bool hasrepeat = false;
			int repeatinterval = 0;
			XmlNode nd = root.SelectSingleNode("HasRepeat");
			if (nd != null)
			{
                hasrepeat = bool.Parse(nd.InnerText);
                nd = root.SelectSingleNode("RepeatInterval");
                repeatinterval = int.Parse(nd.InnerText);
            }

			int repeatduration = 0;
			nd = root.SelectSingleNode("RepeatDuration");
			if (nd != null)
			{
                repeatduration = int.Parse(nd.InnerText);
            }

            bool weekdaysonly = false;
            nd = root.SelectSingleNode("WeekdaysOnly");
            if (nd != null)
            {
                weekdaysonly = bool.Parse(nd.InnerText);
            }

            return new ScheduleDailyTrigger(interval, ts, start, end, hasrepeat, repeatinterval, repeatduration){WeekdaysOnly = weekdaysonly };
		}
	}
}
