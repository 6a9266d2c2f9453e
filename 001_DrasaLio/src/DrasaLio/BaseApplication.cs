using System;
using System.IO;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DrasaLio
{
    /// <summary>
    /// The application service that plugins import: hands out the application's services.
    /// The services are looked up when first asked for, since some of them (the plugin repository)
    /// are made with the help of this one.
    /// </summary>
    public abstract class BaseApplication : IDrasaLioAppService
    {
        protected readonly IServiceProvider _services;

        protected BaseApplication(IServiceProvider services)
        {
            _services = services;
        }

        public IApplicationSettings ApplicationSettings => _services.GetService<IApplicationSettings>();
        public IProjectSettings ProjectSettings => _services.GetService<IProjectSettings>();
        public IConnectionManager ConnectionManager => _services.GetService<IConnectionManager>();
        public IContextFactory ContextFactory => _services.GetService<IContextFactory>();
        public IDataDictionary DataDictionary => _services.GetService<IDataDictionary>();
        public ILocalizer Localizer => _services.GetService<ILocalizer>();
        public IPluginRepository Plugins => _services.GetService<IPluginRepository>();
        public IReportEngine ReportEngine => _services.GetService<IReportEngine>();
        public IScheduler Scheduler => _services.GetService<IScheduler>();
        public ILogger Logger => _services.GetService<ILogger<BaseApplication>>();
        public ISecurity Security => _services.GetService<ISecurity>();
        public ILicenseManager LicenseManager => _services.GetService<ILicenseManager>();
        public IDataEngineManager DataEngineManager => _services.GetService<IDataEngineManager>();

        /// <summary>
        /// The parameters the application was started with, as name=value.
        /// </summary>
        public string[] Parameters
        {
            get
            {
                var environment = _services.GetService<IEnvironmentSettings>();
                if (environment == null || environment.Parameters == null)
                {
                    return [];
                }
                return environment.Parameters.Select(x => x.Key + "=" + x.Value).ToArray();
            }
        }

        public abstract Stream CreateSupportPackage(IDbContextFactory<DrasaLioContext> projectContextFactory = null, IDbContextFactory<DrasaLioAppContext> appContextFactory = null);

        public abstract void CreateSupportPackage(Stream stream, IDbContextFactory<DrasaLioContext> projectContextFactory = null, IDbContextFactory<DrasaLioAppContext> appContextFactory = null);
    }
}
