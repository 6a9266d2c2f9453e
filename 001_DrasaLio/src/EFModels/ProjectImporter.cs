using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFData;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace DrasaLio.EFModels
{
    /// <summary>
    /// Brings a project kept in files (settings.xml and ApplicationSettings.xml) into the project and app databases.
    /// </summary>
    public static class ProjectImporter
    {
        public static ProjectInstance ImportProject(string appSettingsFile, string projectFile, DrasaLioContext context, IDbContextFactory<DrasaLioAppContext> appContextFactory)
        {
            // the project settings become a project of the project database
            if (!File.Exists(projectFile))
            {
                throw new FileNotFoundException("The project file was not found.", projectFile);
            }
            ProjectSettings settings = new ProjectSettings(projectFile);
            ProjectInstance project = ProjectInstance.FromOldSettings(new ServiceCollection().BuildServiceProvider(), settings);
            project.EndUserHelpURL = settings.EndUserHelpURL;
            project.MaxLoginAttempts = settings.MaxLoginAttempts;
            project.DisplaySourceDatabaseField = settings.DisplaySourceDatabaseField;
            project.DisableSlideToggles = settings.DisableSlideToggles;
            foreach (IConnectionSetting connection in settings.MetaDataConnectionSettings)
            {
                project.AddConnection(new ConnectionSetting(connection.Name, connection.ConnectionString, connection.ProviderName, connection.Encrypt));
            }
            context.Projects.Add(project);
            context.SaveChanges();

            // the application settings become the settings row of the app database
            EnvironmentSettings environment = new EnvironmentSettings(new[] { Defaults.ApplicationSettingsParameter + "=" + appSettingsFile });
            ApplicationSettings application = new ApplicationSettings(environment);
            using (DrasaLioAppContext appContext = appContextFactory.CreateDbContext())
            {
                StoredAppSettings stored = appContext.AppSettings.FirstOrDefault() ?? appContext.AppSettings.Add(new StoredAppSettings()).Entity;
                stored.ResourcePath = application.MainResourceSettings.ResourcePath;
                stored.ResourcePrefix = application.MainResourceSettings.ResourcePrefix;
                stored.ResourceMainCulture = application.MainResourceSettings.ResourceMainCulture;
                stored.LocaleMainCulture = application.MainResourceSettings.LocaleMainCulture;
                stored.ReportsDataFolder = application.ReportsDataFolder;
                stored.TemplatesDataFolder = application.TemplatesDataFolder;
                stored.SchedulerDataFolder = application.SchedulerDataFolder;
                stored.SendSummaryQueries = application.SendSummaryQueries;
                stored.ConfigurationValue = application.ConfigurationValue;
                stored.LogoPath = application.LogoPath;
                stored.UseCachedReportData = application.UseCachedReportData;
                stored.UseActiveDirectoryAuthentication = application.UseActiveDirectoryAuthentication;
                stored.ActiveDirectoryDomain = application.ActiveDirectoryDomain;
                stored.SplitQueryMemoryLimit = application.SplitQueryMemoryLimit;
                stored.EnableUsageTracking = application.EnableUsageTracking;
                appContext.SaveChanges();
            }

            return project;
        }
    }
}
