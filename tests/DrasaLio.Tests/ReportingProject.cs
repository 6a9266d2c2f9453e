using System.Collections.Concurrent;
using System.Data.SQLite;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Scheduling;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Tests
{
	/// <summary>
	/// A reporting project in a temporary folder: the app and project databases (SQLite), a SQLite reporting database
	/// (northwind.db) made by the given statements, and the services as AddDrasaLio registers them for the EF path,
	/// with the settings a web start would give. Each Start stands for a start of the program; what the services log is kept.
	/// </summary>
	public sealed class ReportingProject : IDisposable
	{
		private readonly List<ServiceProvider> _providers = new List<ServiceProvider>();

		public string Folder { get; }

		public string DataFile { get; }

		public string PluginsFolder => Path.Combine(Folder, Defaults.ProjectDataFolder, Defaults.PluginsFolder);

		private readonly LogCapture _log = new LogCapture();

		public ConcurrentQueue<string> Logged => _log.Lines;

		public ReportingProject(string statements)
		{
			Folder = Path.Combine(Path.GetTempPath(), "DrasaLioProject" + Guid.NewGuid().ToString("N"));
			DataFile = Path.Combine(Folder, "northwind.db");
			Directory.CreateDirectory(Folder);
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			using (var conn = new SQLiteConnection("Data Source=" + DataFile))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = statements;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Copies built plug-in assemblies (beside the tests) into the project's Plugins folder.
		/// </summary>
		public void InstallPlugins(params string[] assemblies)
		{
			Directory.CreateDirectory(PluginsFolder);
			foreach (string assembly in assemblies)
			{
				File.Copy(Path.Combine(AppContext.BaseDirectory, assembly), Path.Combine(PluginsFolder, assembly), true);
			}
		}

		public IServiceProvider Start()
		{
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			var services = new ServiceCollection();
			services.AddLogging(x => x.AddProvider(_log));
			services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["CurrentProject"] = "1", ["SchedulerEnabled"] = "true" }).Build());
			services.AddDistributedMemoryCache();
			services.AddDbContextFactory<DrasaLioContext, DrasaLioContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(Folder, "project.db")));
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(Folder, "app.db")));
			var usercontext = new UserContextSettings { CurrentUser = () => ContextHelper.GetContextValue(ContextHelper.CurrentUser), CurrentDatasource = () => ContextHelper.GetContextValue(ContextHelper.CurrentDatasource) };
			services.AddDrasaLio(new[] { Defaults.ApplicationRootParameter + "=" + Folder }, usercontext, true);
			services.AddSingleton<IEnvironmentSettings>(new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + Folder }));
			services.AddSingleton<IProjectSettings>(x => new ProjectInstance(x.GetRequiredService<IEnvironmentSettings>(), null, x.GetRequiredService<IDbContextFactory<DrasaLioContext>>(), null));
			var provider = services.BuildServiceProvider();
			_providers.Add(provider);

			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioContext>>().CreateDbContext())
			{
				if (ctx.Database.EnsureCreated())
				{
					ctx.Projects.Add(new ProjectInstance { ApplicationName = "Northwind reports" });
					ctx.SaveChanges();
				}
			}
			return provider;
		}

		/// <summary>
		/// Stops the scheduler of the last start, as the program's hosted service does when the program stops.
		/// </summary>
		public void StopScheduler()
		{
			_providers.Last().GetRequiredService<IScheduler>().Quartz.Shutdown().Wait();
		}

		public void Dispose()
		{
			foreach (var provider in _providers)
			{
				provider.Dispose();
			}
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			SQLiteConnection.ClearAllPools();
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
		}

		private sealed class LogCapture : ILoggerProvider, ILogger
		{
			public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();

			public ILogger CreateLogger(string categoryName) => this;

			public IDisposable BeginScope<TState>(TState state) => null;

			public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Information;

			public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
			{
				if (IsEnabled(logLevel))
				{
					Lines.Enqueue(formatter(state, exception));
				}
			}

			public void Dispose()
			{
			}
		}
	}
}
