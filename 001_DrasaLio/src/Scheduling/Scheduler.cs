/*
 * Wraps a database-backed schedule collection behind the IScheduler interface and, when the object
 * is constructed, migrates schedules once from a legacy SQLite Quartz job store. The constructor
 * builds a ScheduleCollection. If that collection is empty, LoadOldCollection checks for a flag
 * file next to the legacy store, rewrites the stored job class names, opens the store through a
 * Quartz StdSchedulerFactory and copies its schedules into the new collection. Running a schedule
 * by id and renaming a user both work through Schedules, and the Quartz property exposes the
 * collection's own Quartz scheduler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;

namespace DrasaLio.Scheduling
{
    public class Scheduler : IScheduler
    {
        public static readonly string SchedulerName = "SQScheduler";
        public static readonly string HRSchedulerName = "HRScheduler";
        public static readonly string ScheduleGroup = "SQSchedules";
        public static readonly string StandardTriggerGroup = "SQStandardTriggers";
        public static readonly string RepeatTriggerGroup = "SQRptTriggers";
        private readonly IServiceProvider _services;
        private readonly IUserContextSettings _context;
        private readonly IDbContextFactory<DrasaLioAppContext> _contextFactory;
        private readonly IApplicationSettings _appsettings;

        public int ErrorCode { get; set; }

        public Quartz.IScheduler Quartz
        {
            get
            {
                // Returns the inner scheduler only when Schedules is a ScheduleCollection with a
                // non-null Quartz instance; in every other case the property yields null.
                if (Schedules != null && Schedules is ScheduleCollection s && s.Quartz != null)
                    return s.Quartz;
                return null;
            }
        }

        public ISchedulerService Service { get; set; }

        public IKeyedCollection<ISchedule> Schedules { get; private set; }

        public Scheduler(IServiceProvider services, IUserContextSettings context, IApplicationSettings appsettings, IDbContextFactory<DrasaLioAppContext> contextFactory)
        {
            _context = context;
            _services = services;
            _contextFactory = contextFactory;
            _appsettings = appsettings;
            // Runs inside the constructor, so Schedules is assigned and any migration has been
            // attempted before the instance reaches a caller.
            ConfigureQuartz();
        }

        private void ConfigureQuartz()
        {
            var logger = _services.GetService<ILogger<Scheduler>>();

            // load db scheduler
            var newcollection = new ScheduleCollection(_services, _context, _contextFactory);
            Schedules = newcollection;

            // check if we have an older Quartz collection to migrate
            try
            {
                // Migration is tried only while the new collection has no schedules, so a
                // populated database is never merged with legacy data.
                if (newcollection.Count == 0)
                {
                    var oldschedules = LoadOldCollection();
                    if (oldschedules != null && oldschedules.Any())
                    {
                        logger.InfoFormat("Migrating {0} schedules", oldschedules.Count);
                        MigrateSchedules(oldschedules, newcollection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading or migrating is logged and swallowed, and Schedules
                // stays set to the new collection, so construction still succeeds.
                logger.Error("Error when migrating schedules ", ex);
            }
        }

        // gets the old scheduler db as a quartz IScheduler
        private Quartz.IScheduler LoadLegacyQuartzDb(IApplicationSettings appsettings)
        {
            // update the db structure

            UpdateDbStructure(appsettings);

            // The legacy file is opened as a non-clustered SQLite job store. UpdateDbStructure has
            // already rewritten the job class names before this factory reads any jobs.
            var schedulerFactory = new StdSchedulerFactory(GetJobStoreProperties("SQLite", "Data Source=" + appsettings.SchedulerJobStore, false));
            // get a reference to the scheduler
            return schedulerFactory.GetScheduler().Result;
        }

        private NameValueCollection GetJobStoreProperties(string dbType, string connectionstring, bool clustered)
        {
            // Configures an ADO transactional job store with 25 threads, the JSON serializer,
            // property-based job data and the QRTZ_ table prefix. The clustered flag is
            // lower-cased, giving "true" or "false".
            var props = new NameValueCollection()
                            {
                                { "quartz.scheduler.instanceName", SchedulerName },
                                { "quartz.scheduler.instanceId", "AUTO" },

                                { "quartz.threadPool.type", "Quartz.Simpl.DefaultThreadPool, Quartz" },
                                { "quartz.threadPool.threadCount", "25" },
                                { "quartz.threadPool.threadPriority", "5" },

                                { "quartz.jobStore.type", "Quartz.Impl.AdoJobStore.JobStoreTX, Quartz" },
                                { "quartz.serializer.type", "json" },
                                { "quartz.jobStore.useProperties", "true" },
                                { "quartz.jobStore.dataSource", "default" },
                                { "quartz.jobStore.tablePrefix", "QRTZ_" },
                                { "quartz.jobStore.clustered", clustered.ToString().ToLower() }
                            };

            if (clustered)
            {
                // The cluster check-in interval of 20000 milliseconds is added only for clustered
                // stores.
                props.Add("quartz.jobStore.clusterCheckinInterval", "20000");
            }

            // add db specific properties

            switch (dbType)
            {
                // The dbType match is exact and case-sensitive. Only "SQLite", "SQLServer" and
                // "MySql" are accepted, and any other value falls to the ArgumentException below.
                case "SQLite":
                    props.Add("quartz.jobStore.driverDelegateType", "Quartz.Impl.AdoJobStore.SQLiteDelegate, Quartz");
                    props.Add("quartz.dataSource.default.connectionString", connectionstring);
                    props.Add("quartz.dataSource.default.provider", "SQLite-Microsoft");
                    break;
                case "SQLServer":
                    props.Add("quartz.jobStore.driverDelegateType", "Quartz.Impl.AdoJobStore.SqlServerDelegate, Quartz");
                    props.Add("quartz.dataSource.default.connectionString", connectionstring);
                    props.Add("quartz.dataSource.default.provider", "SqlServer");
                    break;
                case "MySql":
                    props.Add("quartz.jobStore.driverDelegateType", "Quartz.Impl.AdoJobStore.MySQLDelegate, Quartz");
                    props.Add("quartz.dataSource.default.connectionString", connectionstring);
                    props.Add("quartz.dataSource.default.provider", "MySql");
                    break;
                default:
                    throw new ArgumentException("Invalid DB Type");
            }

            return props;
        }

        private static void UpdateDbStructure(IApplicationSettings appsettings)
        {
            // Returning early when the store file is missing means no connection is ever opened to
            // a path that holds no legacy data.
            if (!File.Exists(appsettings.SchedulerJobStore))
                return;
            using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + appsettings.SchedulerJobStore))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // Points every stored job row at the current job type in a single statement.
                // Errors such as a missing table are ignored, so the legacy load can still go
                // ahead.
                cmd.CommandText =
                    "UPDATE QRTZ_JOB_DETAILS SET JOB_CLASS_NAME = 'DrasaLio.Scheduling.SQScheduleJob, DrasaLio'";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    // ignore exception
                }
            }
        }

        private static void MigrateSchedules(List<ISchedule> oldschedules, ScheduleCollection schedules)
        {
            // Adds each legacy schedule to the new collection in list order.
            foreach (var sched in oldschedules)
            {
                schedules.Add(sched);
            }
        }

        private List<ISchedule> LoadOldCollection()
        {
            var env = _services.GetService<IEnvironmentSettings>();
            var logger = _services.GetService<ILogger<Scheduler>>();
            var appsettings = _services.GetService<IApplicationSettings>();
            // Puts the flag beside the job store by swapping in a new file name, so "data/jobs.db"
            // becomes "data/migrated.flag".
            var flagfile = appsettings.SchedulerJobStore.Replace(Path.GetFileName(appsettings.SchedulerJobStore), "migrated.flag");
            // The legacy store is read only when no flag exists yet and the store's directory is
            // present.
            if (!File.Exists(flagfile) && Directory.Exists(Path.GetDirectoryName(appsettings.SchedulerJobStore)))
            {
                var quartzScheduler = LoadLegacyQuartzDb(appsettings);
                var q = new QuartzScheduleCollection(_services, _context, quartzScheduler);
                if (q != null && q.Count > 0)
                {
                    logger.Info("Migrating quartz legacy db...");
                    // The flag is written before the schedules are handed back for adding, so
                    // later constructions skip the legacy load even if adding them then fails.
                    File.WriteAllText(flagfile, DateTime.Now.ToString());
                    return q.ToList();
                }
            }

            return null;
        }

        public void RunScheduleByID(Guid id)
        {
            // Fires the job whose key is the schedule id string in ScheduleGroup and blocks until
            // the Quartz call completes.
            Quartz.TriggerJob(new JobKey(id.ToString(), ScheduleGroup)).Wait();
        }

        public void HandleRenamedUser(string oldname, string newname)
        {
            // The matching schedules are copied into a list first, because Add is called on the
            // same collection inside the loop.
            var oldscheds = Schedules.Where(x => x.User == oldname).ToList();
            foreach (var old in oldscheds)
            {
                old.User = newname;
                // Each renamed schedule is passed back through Add so the collection receives the
                // changed User value.
                Schedules.Add(old);
            }
        }
    }
}
