/*
 * Registers the reporting application's services with the dependency-injection container and
 * prepares the startup parameters it reads. AddDrasaLio adds nearly every service as a singleton.
 * A flag chooses between file-based project and data-dictionary classes and Entity Framework ones.
 * It then sets global report-designer and scripting options that affect the whole process.
 * GetParams turns host configuration into "name=value" strings, the same shape as the args array
 * AddDrasaLio hands to EnvironmentSettings.
 */
using DevExpress.AspNetCore;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Security;
using DevExpress.XtraReports.UI;
using DrasaLio;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.ConnectionManagement;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Licensing;
using DrasaLio.DataEngine;
using System.ComponentModel.Composition.Hosting;
using DrasaLio.Scheduling;
using Microsoft.Extensions.Hosting;

namespace Microsoft.Extensions.DependencyInjection
{
	public static class ApplicationExtensions
	{
		/// <summary>
		/// All registrations are singletons, so one instance of each service is shared across every
		/// request for the life of the host.
		/// </summary>
		public static IServiceCollection AddDrasaLio(this IServiceCollection services, string[] args, IUserContextSettings usercontext, bool useEFContext = false)
		{
			// The caller's object is registered as-is, so its CurrentUser and CurrentDatasource
			// delegates are the ones every consumer calls.
			services.AddSingleton(usercontext);
			// Without Entity Framework, only the project settings and data dictionary are
			// replaced; in the EF branch the dictionary's individual collections are registered as
			// separate services too.
			if (!useEFContext)
			{
				services.AddSingleton<IProjectSettings, ProjectSettings>();
				services.AddSingleton<IDataDictionary, DataDictionary>();
			}
			else
			{
				services.AddSingleton<IProjectSettings, DrasaLio.EFModels.ProjectInstance>();
				services.AddSingleton<IDataDictionary, DataDictionaryEF>();
				services.AddSingleton<IDatabaseCollection, DatabaseCollectionEF>();
				services.AddSingleton<IDataGroupCollection, DataGroupCollectionEF>();
				services.AddSingleton<IFieldCollection, FieldCollectionEF>();
				services.AddSingleton<IJoinCollection, JoinCollectionEF>();
				services.AddSingleton<IJoinTreeCollection, JoinTreeCollectionEF>();
				services.AddSingleton<IMetaDataRoleCollection, MetaDataRoleCollectionEF>();
				services.AddSingleton<IStoredProcedureCollection, StoredProcedureCollectionEF>();
				services.AddSingleton<ITableCollection, TableCollectionEF>();
			}
			// A factory is used because EnvironmentSettings needs the raw args, which the
			// container cannot supply, alongside the resolved IHostEnvironment.
			services.AddSingleton<IEnvironmentSettings>(x => new EnvironmentSettings(args, x.GetRequiredService<IHostEnvironment>()));
			services.AddSingleton<IApplicationSettings, ApplicationSettings>();
			services.AddSingleton<IUserSettingsCollection, UserSettingsCollection>();
			// Builds a license locker backed by the distributed cache, so an IDistributedCache
			// registration must exist before this service is resolved.
			services.AddSingleton<ILicenseLockProvider>(x => {return new WebLicenseLocker(x.GetRequiredService<Microsoft.Extensions.Caching.Distributed.IDistributedCache>(), "");});
			services.AddSingleton<IContextFactory, ContextFactory>();
			services.AddSingleton<IConnectionManager, ConnectionManager>();
			services.AddSingleton<IEvaluatorFactory<string>, EvaluatorFactory<string>>();
			// The localizer starts with one resource stream named from the default prefix; a
			// prefix of "Main" would give "DrasaLio.Resources.Main.resx".
			services.AddSingleton<ILocalizer>(x => { Localizer localizer = new Localizer(); localizer.AddResourcePath(new ResourcePath(new ResourceFile(Defaults.MainCulture, "DrasaLio.Resources." + Defaults.ResourcePrefix + ".resx", ResourceFileSource.Stream))); return localizer; });
			services.AddSingleton<IDataEngineManager, DataEngineManager>();
			services.AddSingleton<IPluginRepository, PluginRepository>();
			services.AddSingleton<FieldFormats, FieldFormats>();
			services.AddSingleton<UsageTracker, UsageTracker>();
			services.AddSingleton<IReportEngine, DrasaLio.ReportEngine.ReportEngine>();
			services.AddSingleton<IScheduler, Scheduler>();
			services.AddSingleton<IUserCollection, UserCollection>();
			services.AddSingleton<IRoleCollection, RoleCollection>();
			services.AddSingleton<ITenantCollection, TenantCollection>();
			services.AddSingleton<ISecurity, DrasaLio.Security.Security>();
			// This is the second ILicenseLockProvider registration; resolving a single instance
			// returns this later one, while resolving IEnumerable<ILicenseLockProvider> returns
			// both.
			services.AddSingleton<ILicenseLockProvider, LicenseFileLocker>();
			services.AddSingleton<ISubreportProvider, DictionarySubreportStorage>();
			services.AddSingleton<ILicenseManager, DrasaLio.Licensing.LicenseManager>();
			services.AddSingleton<ExportProvider, MEFExportProvider>();
			services.AddSingleton<IDrasaLioAppService, HRApplication>();

			services.AddDevExpressControls(options => { options.Resources = ResourcesType.ThirdParty | ResourcesType.DevExtreme; });

			// Registers a named serializer with the report engine so report data of this kind can
			// be saved and reloaded.
			DevExpress.XtraReports.Native.SerializationService.RegisterSerializer("UntypedDataTableSerializer", new UntypedDataTableSerializer());

			// Replaces the process-wide script permission manager with one created in Deny mode.
			ScriptPermissionManager.GlobalInstance = new ScriptPermissionManager(ExecutionMode.Deny);
			// A global designer setting, so every designer created afterwards uses the advanced
			// expression binding mode.
			DevExpress.XtraReports.Configuration.Settings.Default.UserDesignerOptions.DataBindingMode = DataBindingMode.ExpressionsAdvanced;
			return services;
		}
		/// <summary>
		/// Each value found becomes "name=value". The application root is added even when missing,
		/// giving "name=" with an empty value, while the project, settings file, scheduler
		/// connection string and app-data connection type are added only when non-empty.
		/// </summary>
		public static string[] GetParams(this IConfiguration config)
		{
			List<string> parameters = new List<string>();
			var apppath = ConfigurationBinder.GetValue<string>(config, Defaults.ApplicationRootParameter);
			parameters.Add(Defaults.ApplicationRootParameter + "=" + apppath);
			var project = ConfigurationBinder.GetValue<string>(config, Defaults.ProjectParameter);
			if (!string.IsNullOrEmpty(project))
			{
				parameters.Add(Defaults.ProjectParameter + "=" + project);
			}
			var appSettings = ConfigurationBinder.GetValue<string>(config, Defaults.ApplicationSettingsParameter);
			if (!string.IsNullOrEmpty(appSettings))
			{
				parameters.Add(Defaults.ApplicationSettingsParameter + "=" + appSettings);
			}
			var schedulerConnectionString = ConfigurationBinder.GetValue<string>(config, Defaults.SchedulerConnectionStringParameter);
			if (!string.IsNullOrEmpty(schedulerConnectionString))
			{
				parameters.Add(Defaults.SchedulerConnectionStringParameter + "=" + schedulerConnectionString);
			}
			var appDataConnectionType = ConfigurationBinder.GetValue<string>(config, Defaults.AppDataConnectionType);
			if (!string.IsNullOrEmpty(appDataConnectionType))
			{ 
				parameters.Add(Defaults.AppDataConnectionType + "=" + appDataConnectionType);
			}
			// The executable name entry is always added with a fixed value, so the output holds at
			// least two entries.
			parameters.Add(Defaults.CommandLineExe + "=HR.exe");
			return parameters.ToArray();
		}
	}
}
