using System;
using DrasaLio.Scheduling;

namespace DrasaLio.Web
{
	/// <summary>
	/// A row of the schedule management grid
	/// </summary>
	public class ManageScheduleModel
	{
		public ManageScheduleModel(ISchedule schedule)
		{
			if (schedule == null)
				return;
			id = schedule.ID;
			name = schedule.Name;
			user = schedule.User;
		}

		public Guid id { get; set; }
		public string name { get; set; }
		/// <summary>
		/// The user the schedule runs as
		/// </summary>
		public string user { get; set; }
	}
}
