using System.IO;
using System.ComponentModel;

namespace DrasaLio
{
	public interface IDrasaLioAppService
    {
		DrasaLio.ConfigurationManager.IApplicationSettings ApplicationSettings { get; }
		DrasaLio.ConfigurationManager.IProjectSettings ProjectSettings { get; }

		DrasaLio.ConnectionManagement.IConnectionManager ConnectionManager { [Description("The manager of database connection objects.")] get; }
		DrasaLio.ExpressionEvaluator.IContextFactory ContextFactory { [Description("The context factory used to create expression evaluators.")] get; }
		DrasaLio.DataDictionary.IDataDictionary DataDictionary { [Description("The data dictionary for the application.")] get; }
		DrasaLio.Localization.ILocalizer Localizer { [Description("The localizer for the application.")] get; }
		DrasaLio.Plugins.IPluginRepository Plugins { [Description("The plugin manager.")] get; }
		DrasaLio.ReportEngine.IReportEngine ReportEngine { [Description("The reporting manager for the application.")] get; }
		DrasaLio.Scheduling.IScheduler Scheduler { [Description("The scheduled task manager.")] get; }
		Microsoft.Extensions.Logging.ILogger Logger { get; }
		DrasaLio.Security.ISecurity Security { [Description("The security manager for the application.")] get; }
		DrasaLio.Licensing.ILicenseManager LicenseManager { [Description("The license manager for the application.")] get; }
		DrasaLio.DataEngine.IDataEngineManager DataEngineManager { [Description("The data engine manager for the application.")] get; }
		string[] Parameters { [Description("Parameters passed to the application.")] get; }
		[Description("Creates a package of metadata, application data, and reports for support purposes.")]
		Stream CreateSupportPackage(Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioContext> projectContextFactory = null, Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioAppContext> appContextFactory = null);
		[Description("Creates a package of metadata, application data, and reports for support purposes.")]
		void CreateSupportPackage(Stream stream, Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioContext> projectContextFactory = null, Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioAppContext> appContextFactory = null);
	}
}
