/*
 * Runs an ASP.NET Core web host in a loop, building a new host each time the previous one stops on
 * its own, until SIGTERM or SIGINT is received. NLog is configured once before the loop, and every
 * host logs through it. Each host reads its configuration in layers: in-memory defaults,
 * options.json, hrsettings.json, environment variables, then a database source, with later layers
 * overriding earlier ones. Any exception that escapes is written to the console and to a crash
 * dump file.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Extensions.Logging;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.IO;
using DrasaLio;
using DrasaLio.ConfigurationManager;
using DrasaLio.Scheduling;

namespace DrasaLio.Web
{
	public class Program
    {

        public static void Main(string[] args)
        {
            // Exceptions from NLog setup or from any host run end the loop and are handled by the
            // catch below.
            try
            {
                // the program restarts itself when it stops its own host (setup, reload); a stop signal ends it
                bool stopSignalled = false;
                // The handlers only set the flag, so the loop ends once the current RunAsync
                // returns; the using declarations keep both registrations alive for the whole
                // loop.
                using var sigterm = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, _ => stopSignalled = true);
                using var sigint = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGINT, _ => stopSignalled = true);
                ConfigureNLog();
                while (!stopSignalled)
                {
                    // Each pass builds a fresh host from CreateHostBuilder, so configuration and
                    // services are rebuilt; the call blocks until that host stops.
                    CreateHostBuilder(args).Build().RunAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // The dump goes under the application base directory and replaces any earlier
                // dump, since WriteAllText overwrites.
                string exceptionLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "crashdump.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(exceptionLogPath));
                File.WriteAllText(exceptionLogPath, ex.ToString());
            }
		}

		/// <summary>
		/// Sets NLog up, once for all the hosts of the restart loop
		/// </summary>
		private static void ConfigureNLog()
		{
			//Configure NLog
			Logger logger = LogManager.Setup()
				.LoadConfiguration(builder =>
				{
					var logConfig = builder.Configuration;
					// The CurrentUser item comes from the scope property pushed in
					// CreateHostBuilder.
					const string logLayout = "${longdate}|${level}|${threadid}|${mdlc:item=CurrentUser}|${logger} - ${message} ${all-event-properties} ${exception:format=tostring}";

					// The main log is archived daily, and only the three newest archives are kept.
					var logfile = new FileTarget("logfile")
					{
						FileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "applog.txt"),
						Layout = logLayout,
						ArchiveFileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "applog.{#}.txt"),
						ArchiveNumbering = "Date",
						ArchiveEvery = FileArchivePeriod.Day,
						ArchiveDateFormat = "yyyyMMdd",
						MaxArchiveFiles = 3
					};

					// Size-based rolling at 5,000,000 bytes with one archive, so this log uses
					// roughly 10 MB at most; the report and server logs below work the same way.
					var scheduleLogfile = new FileTarget("schedulelogfile")
					{
						FileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "schedulelog.txt"),
						Layout = logLayout,
						ArchiveFileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "schedulelog.{#}.txt"),
						ArchiveNumbering = "Rolling",
						ArchiveAboveSize = 5000000L,
						MaxArchiveFiles = 1
					};

					var reportLogfile = new FileTarget("reportlogfile")
					{
						FileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "reportlog.txt"),
						Layout = logLayout,
						ArchiveFileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "reportlog.{#}.txt"),
						ArchiveNumbering = "Rolling",
						ArchiveAboveSize = 5000000L,
						MaxArchiveFiles = 1
					};

					var serverLogfile = new FileTarget("serverlogfile")
					{
						FileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "serverlog.txt"),
						Layout = logLayout,
						ArchiveFileName = Path.Combine("${var:aspnet-appbasepath}", "Logs", "serverlog.{#}.txt"),
						ArchiveNumbering = "Rolling",
						ArchiveAboveSize = 5000000L,
						MaxArchiveFiles = 1
					};

					var logconsole = new ConsoleTarget("logconsole");
					var blackhole = new NullTarget();

					// Rule order matters. The console rule is not final, so console gets every
					// Info+ entry. The final rules then stop matching, which keeps ASP.NET Core,
					// scheduling, Quartz and EF Core entries out of applog. EF Core entries are
					// dropped apart from the console. The ReportEngine rule is not final, so its
					// entries land in both reportlog and applog.
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, logconsole, "*");
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, serverLogfile, "Microsoft.AspNetCore.*", true);
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, scheduleLogfile, "DrasaLio.Scheduling", true);
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, scheduleLogfile, "Quartz.*", true);
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, reportLogfile, "DrasaLio.ReportEngine.ReportEngine");
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, blackhole, "Microsoft.EntityFrameworkCore.*", true);
					logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, logfile, "*");
				})
				.GetCurrentClassLogger();
		}

		public static IHostBuilder CreateHostBuilder(string[] args)
		{
			// Sets CurrentUser to SYSTEM in NLog's scope context, so entries logged from this flow
			// show SYSTEM in the layout.
			ScopeContext.PushProperty("CurrentUser", "SYSTEM");

			return Host.CreateDefaultBuilder(args)
				.ConfigureAppConfiguration((hostingContext, config) =>
				{
					// Defaults are added first so any later source with the same key replaces
					// them.
					config.AddInMemoryCollection(GetDefaultConfig(hostingContext));
					config.AddJsonFile("options.json", optional: true, reloadOnChange: false);
					// A copy under Project_Data takes precedence when it exists; either copy
					// reloads on change, unlike options.json.
					if(File.Exists(Path.Combine(hostingContext.HostingEnvironment.ContentRootPath, "Project_Data", "hrsettings.json")))
					{
						config.AddJsonFile(Path.Combine(hostingContext.HostingEnvironment.ContentRootPath, "Project_Data", "hrsettings.json"), optional: true, reloadOnChange: true);
					}
					else
					{
						config.AddJsonFile("hrsettings.json", optional: true, reloadOnChange: true);
					}
					config.AddEnvironmentVariables();
					// The database source is added last, so its values override files and
					// environment variables.
					config.AddDbConfiguration();
				})
				.ConfigureWebHostDefaults(webBuilder =>
					{
						webBuilder.UseStartup<Startup>();
					})
				.ConfigureServices((s) =>
				{
					s.AddHostedService<SchedulerService>();
				})
				.ConfigureLogging(logBuilder =>
				{
					logBuilder.ClearProviders();
					logBuilder.AddNLog();
				})
				.UseDefaultServiceProvider((options) =>
				{
					// With scope validation off, resolving scoped services from the root provider
					// does not throw.
					options.ValidateScopes = false;
				});
		}

		private static Dictionary<string, string> GetDefaultConfig(HostBuilderContext context)
		{
			// For example, logintimeout stays 20 unless a later configuration source sets it.
			var ret = new Dictionary<string, string>
			{
				{ "logintimeout", "20" },
				{ "forcehttps", "false" },
				{ Defaults.ApplicationRootParameter, context.HostingEnvironment.ContentRootPath },
				{ "CurrentProject", new DefaultConnectionSettings().CurrentProject.ToString() },
			};

			return ret;
		}
	}
}
