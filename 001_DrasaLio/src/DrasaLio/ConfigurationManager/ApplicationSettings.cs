using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// The settings of the installation, kept in ApplicationSettings.xml under the application data folder.
    /// The file is a configuration file: its connectionStrings section is what Storage.Provider reads
    /// for the security, formulas and tags connections, its appSettings section holds the other values.
    /// </summary>
    public class ApplicationSettings : IApplicationSettings
    {
        private static readonly string _xmlKeyConfiguration     = "configuration";
        private static readonly string _xmlKeyConnectionStrings = "connectionStrings";
        private static readonly string _xmlKeyAppSettings       = "appSettings";
        private static readonly string _xmlKeyAdd               = "add";
        private static readonly string _xmlKeyKey               = "key";
        private static readonly string _xmlKeyValue             = "value";
        private static readonly string _schedulerJobStoreFileName = "jobstore.dat";

        private readonly IEnvironmentSettings _environment;
        private readonly string _applicationSettingsFile;
        private readonly ResourceSettings _mainResourceSettings;
        private readonly List<IConnectionSetting> _connectionSettings = new List<IConnectionSetting>();

        public ApplicationSettings(IEnvironmentSettings environment)
        {
            _environment = environment;

            string file = null;
            if (environment.Parameters == null || !environment.Parameters.TryGetValue(Defaults.ApplicationSettingsParameter, out file) || string.IsNullOrWhiteSpace(file))
            {
                file = Path.Combine(environment.ApplicationDirectory, Defaults.ApplicationDataFolder, Defaults.ApplicationSettingsFileName);
            }
            _applicationSettingsFile = file;
            _mainResourceSettings = new ResourceSettings(environment.ResourcesDirectory);

            LoadSettings();
        }

        #region Properties

        public string ApplicationSettingsFile => _applicationSettingsFile;

        public string ApplicationDataDirectory => Path.GetDirectoryName(_applicationSettingsFile);

        public bool NeedSetup => !File.Exists(_applicationSettingsFile);

        public IResourceSettings MainResourceSettings => _mainResourceSettings;

        public string ReportsDataFolder => Path.Combine(ApplicationDataDirectory, Defaults.ReportsDataFolder);

        public string TemplatesDataFolder => Path.Combine(ApplicationDataDirectory, Defaults.TemplatesDataFolder);

        public string SchedulerDataFolder => Path.Combine(ApplicationDataDirectory, Defaults.SchedulesDataFolder);

        public string SchedulerSettingsFile => Path.Combine(SchedulerDataFolder, Defaults.SchedulesFileName);

        public string SchedulerJobStore => Path.Combine(SchedulerDataFolder, _schedulerJobStoreFileName);

        public string SecurityProviderFile => _applicationSettingsFile;

        public string FormulasProviderFile => _applicationSettingsFile;

        public string TagsProviderFile => _applicationSettingsFile;

        public string SecurityConnectionName => Defaults.SecurityConnectionName;

        public string FormulasConnectionName => Defaults.FormulasConnectionName;

        public string TagsConnectionName => Defaults.TagsConnectionName;

        public string PluginsFolder => Path.Combine(_environment.ApplicationDirectory, Defaults.PluginsFolder);

        public string FunctionsFolder => Path.Combine(_environment.ApplicationDirectory, Defaults.FunctionsFolder);

        public string LicensesDirectory => Path.Combine(ApplicationDataDirectory, Defaults.LicensesFolder);

        public IList<IConnectionSetting> ConnectionSettings => _connectionSettings;

        public string Version => typeof(ApplicationSettings).Assembly.GetName().Version.ToString();

        public bool SendSummaryQueries { get; set; } = true;

        public string ConfigurationValue { get; set; } = string.Empty;

        public string LogoPath { get; set; } = string.Empty;

        public bool UseCachedReportData { get; set; }

        public bool UseActiveDirectoryAuthentication { get; set; }

        public string ActiveDirectoryDomain { get; set; } = string.Empty;

        public int SplitQueryMemoryLimit { get; set; }

        public bool EnableUsageTracking { get; set; }

        #endregion

        #region Load / Store

        public bool LoadSettings()
        {
            _connectionSettings.Clear();
            if (!File.Exists(_applicationSettingsFile))
            {
                return false;
            }

            XmlDocument document = new XmlDocument();
            document.Load(_applicationSettingsFile);

            foreach (XmlElement node in document.SelectNodes(_xmlKeyConfiguration + "/" + _xmlKeyConnectionStrings + "/" + _xmlKeyAdd))
            {
                ConnectionSetting setting = new ConnectionSetting();
                setting.Deserialize(node);
                _connectionSettings.Add(setting);
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (XmlElement node in document.SelectNodes(_xmlKeyConfiguration + "/" + _xmlKeyAppSettings + "/" + _xmlKeyAdd))
            {
                values[node.GetAttribute(_xmlKeyKey)] = node.GetAttribute(_xmlKeyValue);
            }

            SendSummaryQueries = GetBool(values, nameof(SendSummaryQueries), SendSummaryQueries);
            ConfigurationValue = GetString(values, nameof(ConfigurationValue), ConfigurationValue);
            LogoPath = GetString(values, nameof(LogoPath), LogoPath);
            UseCachedReportData = GetBool(values, nameof(UseCachedReportData), UseCachedReportData);
            UseActiveDirectoryAuthentication = GetBool(values, nameof(UseActiveDirectoryAuthentication), UseActiveDirectoryAuthentication);
            ActiveDirectoryDomain = GetString(values, nameof(ActiveDirectoryDomain), ActiveDirectoryDomain);
            SplitQueryMemoryLimit = int.TryParse(GetString(values, nameof(SplitQueryMemoryLimit), null), out int limit) ? limit : SplitQueryMemoryLimit;
            EnableUsageTracking = GetBool(values, nameof(EnableUsageTracking), EnableUsageTracking);
            _mainResourceSettings.ResourcePrefix = GetString(values, nameof(IResourceSettings.ResourcePrefix), _mainResourceSettings.ResourcePrefix);
            _mainResourceSettings.ResourceMainCulture = GetString(values, nameof(IResourceSettings.ResourceMainCulture), _mainResourceSettings.ResourceMainCulture);
            _mainResourceSettings.LocaleMainCulture = GetString(values, nameof(IResourceSettings.LocaleMainCulture), _mainResourceSettings.LocaleMainCulture);
            return true;
        }

        public bool StoreSettings()
        {
            XElement connections = new XElement(_xmlKeyConnectionStrings);
            foreach (IConnectionSetting setting in _connectionSettings)
            {
                connections.Add(setting.Serialize());
            }

            XElement values = new XElement(_xmlKeyAppSettings,
                AddValue(nameof(SendSummaryQueries), SendSummaryQueries),
                AddValue(nameof(ConfigurationValue), ConfigurationValue),
                AddValue(nameof(LogoPath), LogoPath),
                AddValue(nameof(UseCachedReportData), UseCachedReportData),
                AddValue(nameof(UseActiveDirectoryAuthentication), UseActiveDirectoryAuthentication),
                AddValue(nameof(ActiveDirectoryDomain), ActiveDirectoryDomain),
                AddValue(nameof(SplitQueryMemoryLimit), SplitQueryMemoryLimit),
                AddValue(nameof(EnableUsageTracking), EnableUsageTracking),
                AddValue(nameof(IResourceSettings.ResourcePrefix), _mainResourceSettings.ResourcePrefix),
                AddValue(nameof(IResourceSettings.ResourceMainCulture), _mainResourceSettings.ResourceMainCulture),
                AddValue(nameof(IResourceSettings.LocaleMainCulture), _mainResourceSettings.LocaleMainCulture));

            Directory.CreateDirectory(ApplicationDataDirectory);
            new XDocument(new XElement(_xmlKeyConfiguration, connections, values)).Save(_applicationSettingsFile);
            return true;
        }

        private static XElement AddValue(string key, object value)
        {
            return new XElement(_xmlKeyAdd, new XAttribute(_xmlKeyKey, key), new XAttribute(_xmlKeyValue, value?.ToString() ?? string.Empty));
        }

        private static string GetString(Dictionary<string, string> values, string key, string defaultValue)
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        private static bool GetBool(Dictionary<string, string> values, string key, bool defaultValue)
        {
            return values.TryGetValue(key, out string value) && bool.TryParse(value, out bool result) ? result : defaultValue;
        }

        #endregion
    }
}
