using Microsoft.Extensions.Logging;
using DrasaLio.Collections;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using DrasaLio.Scheduling;
using Microsoft.Extensions.DependencyInjection;
using DrasaLio.ConfigurationManager;

namespace DrasaLio.Scheduling
{
	///<summary>
	///	A collection of all the schedules in the system
	///</summary>
	public class ScheduleCollection : IKeyedCollection<ISchedule>
	{
		private readonly IServiceProvider _services;
		private readonly IUserContextSettings _context;
		public readonly global::Quartz.IScheduler Quartz;
		private readonly IDbContextFactory<DrasaLioAppContext> _dbContextFactory;

		public ScheduleCollection(IServiceProvider services, IUserContextSettings context, IDbContextFactory<DrasaLioAppContext> dbContextFactory)
		{
			_services = services;
			_context = context;
			_dbContextFactory = dbContextFactory;

			StdSchedulerFactory schedulerfactory = new StdSchedulerFactory(GetJobStoreProperties());
			Quartz = schedulerfactory.GetScheduler().Result;
			Quartz.JobFactory = new SQJobFactory(_services);

			using (DrasaLioAppContext dbContext = _dbContextFactory.CreateDbContext())
			{
				foreach (StoredSchedule storedsched in dbContext.Schedules)
				{
					Schedule schedule = this.New() as Schedule;
                    schedule.DeserializeXml(storedsched.ScheduleXml);
                    this.Add(schedule, false);
				}
			}
		}

		private NameValueCollection GetJobStoreProperties()
		{
			return new NameValueCollection
					   {
						   {"quartz.scheduler.instanceName", Scheduler.HRSchedulerName},
						   {"quartz.scheduler.instanceId", "AUTO"},
						   {"quartz.threadPool.type", "Quartz.Simpl.DefaultThreadPool, Quartz"},
						   {"quartz.threadPool.threadCount", "25"},
						   {"quartz.threadPool.threadPriority", "5"},
						   {"quartz.jobStore.type", "Quartz.Simpl.RAMJobStore, Quartz"},
						   {"quartz.serializer.type", "json"}
					   };
		}

		private void QuartzScheduleCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		#region IKeyedCollection<ISchedule> Members

		///<summary>
		///	Gets the schedule specified by the ID
		///</summary>
		public ISchedule this[Guid id]
		{
			get
			{
				JobKey jobkey = GetJobKey(id);
				return GetSchedule(jobkey);
			}
		}

		private static JobKey GetJobKey(Guid id)
		{
			return new JobKey(id.ToString(), Scheduler.ScheduleGroup);
		}

		private List<JobKey> GetJobKeys()
		{
			return Quartz.GetJobKeys(global::Quartz.Impl.Matchers.GroupMatcher<JobKey>.AnyGroup()).Result.ToList();
		}

		private ISchedule GetSchedule(JobKey jobkey)
		{
			if (Quartz.CheckExists(jobkey).Result)
			{
				JobDataMap jdm = Quartz.GetJobDetail(jobkey).Result.JobDataMap;
				Schedule s = new(_services, _context, Quartz);
				s.Deserialize(jdm);
				return s;
			}
			else
			{
				return null;
			}
		}

		///<summary>
		///	Retrieves the first schedule with the specified name
		///</summary>
		public ISchedule this[string name]
		{
			get
			{
				var jobkeys = GetJobKeys();
				foreach (JobKey jobkey in jobkeys)
				{
					ISchedule s = GetSchedule(jobkey);
					if (s.Name == name)
						return s;
				}
				return null;
			}
		}

		///<summary>
		///	Retrieves a schedule at the specific index
		///</summary>
		public ISchedule this[int index]
		{
			get
			{
				var jobkeys = GetJobKeys();
				if (index < 0 || index >= jobkeys.Count)
					return null;
				return GetSchedule(jobkeys[index]);
			}
		}

		///<summary>
		///	Gets the number of items in this collection
		///</summary>
		public int Count => GetJobKeys().Count;

		///<summary>
		///	Gets a boolean indicating whether or not this collection is read-only
		///</summary>
		public bool IsReadOnly => false;

		///<summary>
		///	Raised when the collection changes
		///</summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { throw new NotSupportedException(); }
			remove { }
		}

		#endregion

		#region ICollection<ISchedule> Members

		private static readonly object _lockobject = new object();
		///<summary>
		///	Adds an ISchedule to the collection
		///</summary>
		public void Add(ISchedule schedule)
		{
			Add(schedule, true);
		}

		public void Add(ISchedule schedule, bool addorupdate = true)
		{
			lock (_lockobject)
			{
				ILogger<ScheduleCollection> logger = _services.GetService<ILogger<ScheduleCollection>>();

				JobKey jobkey = new JobKey(schedule.ID.ToString(), Scheduler.ScheduleGroup);
				JobDataMap jobdata = new JobDataMap();

				schedule.Serialize(jobdata);

				bool successfullyRemoved = true;

				if (Quartz.CheckExists(jobkey).Result)
				{
					successfullyRemoved = Quartz.DeleteJob(jobkey).Result;
				}

				if (successfullyRemoved)
				{
					var SqJob = JobBuilder.Create<SQScheduleJob>()
								   .WithIdentity(jobkey)
								   .UsingJobData(jobdata)
								   .StoreDurably()
								   .Build();
					var triggers = schedule.Trigger.ToQuartzTrigger()
											.WithIdentity(schedule.ID.ToString(), Scheduler.StandardTriggerGroup)
											.ForJob(SqJob)
											.WithDescription(schedule.Trigger.ToString())
											.Build();

					var scheduledTime = Quartz.ScheduleJob(SqJob, triggers).Result;

					logger.InfoFormat("Created schedule {0} with UTC trigger time {1}, offset {2}", schedule.Name, triggers.GetNextFireTimeUtc(), scheduledTime);
					logger.InfoFormat("Trigger description: {0}", schedule.Trigger.ToString());
				}

				if(addorupdate)
                {
					using (DrasaLioAppContext dbContext = _dbContextFactory.CreateDbContext())
					{
						StoredSchedule stored = new StoredSchedule();
						if (dbContext.Schedules.Any(x => x.ID == schedule.ID))
						{
							stored = dbContext.Schedules.First(x => x.ID == schedule.ID);
						}
						stored.Name = schedule.Name;
						stored.ID = schedule.ID;
                        stored.ScheduleXml = (schedule as Schedule)?.SerializeXml();

                        dbContext.Schedules.Update(stored);
						dbContext.SaveChanges();
					}
				}
			}
		}

		///<summary>
		///	Empties the collection
		///</summary>
		public void Clear()
		{
			using (DrasaLioAppContext dbContext = _dbContextFactory.CreateDbContext())
			{
				dbContext.Schedules.RemoveRange(dbContext.Schedules);
				dbContext.SaveChanges();
			}
			Quartz.DeleteJobs(GetJobKeys()).Wait();
		}

		///<summary>
		///	Does the collection contain the specified schedule
		///</summary>
		public bool Contains(ISchedule item)
		{
			return Quartz.CheckExists(GetJobKey(item.ID)).Result;
		}

		///<summary>
		///	Copies the schedule to the specified array
		///</summary>
		public void CopyTo(ISchedule[] array, int arrayIndex)
		{
			List<JobKey> jobkeys = GetJobKeys();

			for (int i = 0; i < jobkeys.Count; i++)
				array[i] = GetSchedule(jobkeys[i]);
		}

		///<summary>
		///	Retrieves an enumerator to iterate through the schedules in the collection
		///</summary>
		public IEnumerator<ISchedule> GetEnumerator()
		{
			List<ISchedule> schedules = [];
			foreach (JobKey jobkey in GetJobKeys())
			{
				schedules.Add(GetSchedule(jobkey));
			}
			return schedules.GetEnumerator();
		}

		///<summary>
		///	Retrieves a schedule at the specific index
		///</summary>
		public ISchedule GetItem(int index)
		{
			return this[index];
		}

		///<summary>
		///	Retrieves a schedule with the specified name
		///</summary>
		public ISchedule GetItem(string name)
		{
			return this[name];
		}

		///<summary>
		///	Creates a new schedule
		///</summary>
		public ISchedule New()
		{
			return new Schedule(_services, _context, Quartz);
		}

		///<summary>
		///	Creates a new schedule
		///</summary>
		public ISchedule New(string name)
		{
			return new Schedule(_services, _context, Quartz) { Name = name };
		}

		///<summary>
		///	Removes a schedule from the collection
		///</summary>
		public bool Remove(ISchedule item)
		{
			using (DrasaLioAppContext dbContext = _dbContextFactory.CreateDbContext())
			{
				StoredSchedule stored = dbContext.Schedules.FirstOrDefault(x => x.ID == item.ID);
				if (stored != null)
				{
					dbContext.Remove(stored);
					dbContext.SaveChanges();
				}
			}
            return Quartz.DeleteJob(GetJobKey(item.ID)).Result;
		}

		#endregion

		#region IEnumerable Members

		///<summary>
		///	Retrieves an enumerator to iterate through the schedules in the collection
		///</summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
