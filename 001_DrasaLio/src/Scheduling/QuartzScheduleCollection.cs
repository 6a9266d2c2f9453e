using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.ConfigurationManager;
using Quartz;
using Quartz.Impl.Matchers;

namespace DrasaLio.Scheduling
{
    ///<summary>
    ///	The schedules kept in an older Quartz job store, read back to migrate them into the ScheduleCollection
    ///</summary>
    public class QuartzScheduleCollection : IEnumerable<ISchedule>
    {
        private readonly IServiceProvider _services;
        private readonly IUserContextSettings _context;
        public readonly global::Quartz.IScheduler Quartz;

        public QuartzScheduleCollection(IServiceProvider services, IUserContextSettings context, global::Quartz.IScheduler quartz)
        {
            _services = services;
            _context = context;
            Quartz = quartz;
        }

        private List<JobKey> GetJobKeys()
        {
            return Quartz.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(Scheduler.ScheduleGroup)).Result.ToList();
        }

        ///<summary>
        ///	Gets the number of schedules in the job store
        ///</summary>
        public int Count => GetJobKeys().Count;

        ///<summary>
        ///	Retrieves an enumerator to iterate through the schedules in the job store
        ///</summary>
        public IEnumerator<ISchedule> GetEnumerator()
        {
            List<ISchedule> schedules = [];
            foreach (JobKey jobkey in GetJobKeys())
            {
                Schedule s = new(_services, _context, Quartz);
                s.Deserialize(Quartz.GetJobDetail(jobkey).Result.JobDataMap);
                schedules.Add(s);
            }
            return schedules.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
