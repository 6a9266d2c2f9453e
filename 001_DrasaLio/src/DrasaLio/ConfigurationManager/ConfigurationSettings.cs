using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// All settings as the program finds them at start: environment, application, project and users.
    /// </summary>
    public class ConfigurationSettings : IConfigurationSettings
    {
        private readonly IEnvironmentSettings _environment;
        private readonly IApplicationSettings _application;
        private readonly IProjectSettings _project;
        private readonly IUserSettingsCollection _users;
        private readonly Dictionary<string, Object> _customProperties = new Dictionary<string, Object>();

        public ConfigurationSettings(string[] args, IHostEnvironment hostEnvironment, IDbContextFactory<DrasaLioAppContext> appContextFactory)
        {
            _environment = new EnvironmentSettings(args, hostEnvironment);
            _application = new ApplicationSettings(_environment);
            _project = new ProjectSettings(_environment);
            _users = new UserSettingsCollection(appContextFactory, _project, _application);
        }

        public IApplicationSettings Application => _application;

        public Dictionary<string, Object> CustomProperties => _customProperties;

        public IEnvironmentSettings Environment => _environment;

        public IProjectSettings Project => _project;

        public IUserSettingsCollection Users => _users;
    }
}
