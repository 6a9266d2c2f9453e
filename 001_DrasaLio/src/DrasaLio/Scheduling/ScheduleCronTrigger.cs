using System;
using System.Globalization;
using System.Xml;

namespace DrasaLio.Scheduling
{
	///<summary>
	///	A trigger that will execute a job according to a cron expression
	///</summary>
	public class ScheduleCronTrigger : ScheduleTrigger, IScheduleCronTrigger
	{
		///<summary>
		///	Gets the cron expression
		///</summary>
		public string CronExpression { get; private set; }
		/// <summary>
		/// Initializes a new instance of the ScheduleCronTrigger class
		/// </summary>
		public ScheduleCronTrigger(string cronexpression, TimeSpan starttime, DateTime startdate, DateTime enddate)
			: base(starttime, startdate, enddate)
		{
			this.CronExpression = cronexpression;
		}

		public override void Serialize(XmlNode root)
		{
            base.Serialize(root);

            XmlElement elmnt = root.OwnerDocument.CreateElement("CronExpression");
            elmnt.InnerText = CronExpression;
            root.AppendChild(elmnt);
            
        }

		public static ScheduleCronTrigger Deserialize(XmlNode root)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;

			DateTime start = DateTime.Parse(root.SelectSingleNode("StartDate").InnerText, inv);
			DateTime end = DateTime.Parse(root.SelectSingleNode("EndDate").InnerText, inv);
			TimeSpan ts = TimeSpan.Parse(root.SelectSingleNode("TriggerTime").InnerText);

			string cronexp = "";
			XmlNode nd = root.SelectSingleNode("CronExpression");
			if (nd != null)
			{
                cronexp = nd.InnerText;
            }

			return new ScheduleCronTrigger(cronexp, ts, start, end);
            
		}
	}
}
