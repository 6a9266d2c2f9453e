using System;
using System.Globalization;
using System.Xml;

namespace DrasaLio.Scheduling
{
    public class ScheduleWeeklyTrigger : ScheduleTrigger, IScheduleWeeklyTrigger
    {
        public short Interval { get; private set; }
        public ScheduleDaysOfWeek DaysOfWeek { get; private set; }

        public ScheduleWeeklyTrigger(short weekinterval, TimeSpan starttime, DateTime startdate, DateTime enddate, ScheduleDaysOfWeek days)
            : base(starttime, startdate, enddate)
        {
            Interval = weekinterval;
            DaysOfWeek = days;
        }

        public override void Serialize(XmlNode root)
        {
            base.Serialize(root);
            var node = root.OwnerDocument.CreateElement("WeeksInterval");
            node.InnerText = Interval.ToString();
            root.AppendChild(node);
            node = root.OwnerDocument.CreateElement("DaysOfWeek");
            node.InnerText = DaysOfWeek.ToString();
            root.AppendChild(node);
        }

        public static ScheduleWeeklyTrigger Deserialize(XmlNode root)
        {
            var formatprovider = CultureInfo.InvariantCulture;
            var startdate = DateTime.Parse(root.SelectSingleNode("StartDate").InnerText, formatprovider);
            var enddate = DateTime.Parse(root.SelectSingleNode("EndDate").InnerText, formatprovider);
            var startTime = TimeSpan.Parse(root.SelectSingleNode("TriggerTime").InnerText);
            var weekinterval = short.Parse(root.SelectSingleNode("WeeksInterval").InnerText);
            var days =
                (ScheduleDaysOfWeek)
                Enum.Parse(typeof(ScheduleDaysOfWeek), root.SelectSingleNode("DaysOfWeek").InnerText);
            return new ScheduleWeeklyTrigger(weekinterval, startTime, startdate, enddate, days);
        }
    }

}
