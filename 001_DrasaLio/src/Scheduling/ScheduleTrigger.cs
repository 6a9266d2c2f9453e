using System;
using System.Globalization;
using System.Xml;

namespace DrasaLio.Scheduling
{
    public abstract class ScheduleTrigger : IScheduleTrigger
    {
        protected ScheduleTrigger(TimeSpan starttime, DateTime startdate, DateTime enddate)
        {
            TriggerTime = starttime;
            StartDate = startdate;
            EndDate = enddate;
        }

        public TimeSpan TriggerTime { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; set; }

        private string _description;

        public override string ToString()
        {
            if (string.IsNullOrEmpty(_description))
            {
                var desc = CronExpressionDescriptor.ExpressionDescriptor.GetDescription(this.ToCronExpression());
                if (this is ScheduleDailyTrigger daily && daily.HasRepeat)
                {
                    desc += string.Format(" - then repeat every {0} minutes for {1} minutes", daily.RepeatInterval, daily.RepeatDuration);
                }
                _description = desc;
            }
            return _description;
        }

       
        public virtual void Serialize(XmlNode root)
        {
            var formatprovider = CultureInfo.InvariantCulture;
            
            var node = root.OwnerDocument.CreateElement("StartDate");
            node.InnerText = StartDate.ToString(formatprovider);
            root.AppendChild(node);
            node = root.OwnerDocument.CreateElement("EndDate");
            node.InnerText = EndDate.ToString(formatprovider);
            root.AppendChild(node);
            node = root.OwnerDocument.CreateElement("TriggerTime");
            node.InnerText = TriggerTime.ToString();
            root.AppendChild(node);
            
        }

    }
}
