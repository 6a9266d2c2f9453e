using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.Security;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// The settings of a project kept in its settings.xml (the path without the project database).
    /// The file is a configuration file: its connectionStrings section holds the data dictionary connections,
    /// which Storage.Provider reads; appSettings holds the simple settings; the projectSettings section holds
    /// the resource files, user resources, custom settings and sign-in settings.
    /// </summary>
    public class ProjectSettings : IProjectSettings
    {
        private static readonly string _xmlKeyConfiguration     = "configuration";
        private static readonly string _xmlKeyConfigSections    = "configSections";
        private static readonly string _xmlKeySection           = "section";
        private static readonly string _xmlKeyConnectionStrings = "connectionStrings";
        private static readonly string _xmlKeyAppSettings       = "appSettings";
        private static readonly string _xmlKeyProjectSettings   = "projectSettings";
        private static readonly string _xmlKeyAdd               = "add";
        private static readonly string _xmlKeyKey               = "key";
        private static readonly string _xmlKeyValue             = "value";
        private static readonly string _xmlKeyResources         = "Resources";
        private static readonly string _xmlKeyResourceFile      = "ResourceFile";
        private static readonly string _xmlKeyUserResources     = "UserResources";
        private static readonly string _xmlKeyCustomSettings    = "CustomSettings";
        private static readonly string _xmlKeyCustomSetting     = "CustomSetting";
        private static readonly string _ignoreSectionType       = "System.Configuration.IgnoreSection, System.Configuration.ConfigurationManager";

        private static readonly string[] _defaultResources = new[]
        {
            "ChangePassword", "Formulas", "ImportExport", "Options", "ReportPreviewExport", "ReportPreviewEmail",
            "ReportPreviewFTP", "ReportPreviewPrint", "ReportWizardFieldMembership", "ReportWizardFieldProperties",
            "ReportWizardFiltering", "ReportWizardGeneralOptions", "ReportWizardGroupingSorting", "ReportWizardInformation",
            "ReportWizardRoles", "Scheduler", "TagEditor", "EmailOptions"
        };

        private readonly string _projectFile;
        private readonly List<IResourceSettings> _projectResourceFiles = new List<IResourceSettings>();
        private readonly List<IConnectionSetting> _metaDataConnectionSettings = new List<IConnectionSetting>();
        private readonly Dictionary<string, IUserResource> _userResources = new Dictionary<string, IUserResource>();
        private readonly Dictionary<string, ICustomProjectSetting> _customUserSettings = new Dictionary<string, ICustomProjectSetting>();
        private readonly AuthenticationSettings _authentication = new AuthenticationSettings();

        public ProjectSettings(IEnvironmentSettings env)
            : this(LocateProjectFile(env))
        {
        }

        public ProjectSettings(string projectFile)
        {
            _projectFile = projectFile;
            LoadSettings();
        }

        private static string LocateProjectFile(IEnvironmentSettings env)
        {
            if (env.Parameters != null && env.Parameters.TryGetValue(Defaults.ProjectParameter, out string projectFile) && !string.IsNullOrWhiteSpace(projectFile))
            {
                return projectFile;
            }
            return Path.Combine(env.ApplicationDirectory, Defaults.ProjectDataFolder, Defaults.ProjectFileName);
        }

        #region Properties

        public string ProjectFile => _projectFile;
        public Guid ProjectID { get; private set; } = Guid.NewGuid();
        public Dictionary<string, ICustomProjectSetting> CustomUserSettings => _customUserSettings;
        public IList<IResourceSettings> ProjectResourceFiles => _projectResourceFiles;
        public IList<IConnectionSetting> MetaDataConnectionSettings => _metaDataConnectionSettings;
        public Dictionary<string, IUserResource> UserResources => _userResources;
        public IAuthenticationSettings Authentication => _authentication;
        public string PluginsFolder => Path.Combine(Path.GetDirectoryName(_projectFile), Defaults.PluginsFolder);
        public string FunctionsFolder => Path.Combine(Path.GetDirectoryName(_projectFile), Defaults.FunctionsFolder);
        public string ProductCode => "SQD";
        public string LicenseFile => "SFQuery.lic";
        public string RegistryKeyRoot => $@"Software\{CompanyName}\{ApplicationName}";
        public string RegistryKeyRegistration => RegistryKeyRoot + @"\Registration";
        public int DaysToCheckLicenseServer => 1;

        public string ApplicationName { get; set; } = Defaults.ApplicationName;
        public string ShortApplicationName { get; set; } = Defaults.ApplicationName;
        public string ApplicationIcon { get; set; } = string.Empty;
        public string LogoImage { get; set; } = string.Empty;
        public bool SupportMultiLanguages { get; set; }
        public string DefaultLanguage { get; set; } = Defaults.MainCulture;
        public HowToFilterUnfavoredTable DefaultHowToFilterUnfavoredTable { get; set; }
        public string SupportEmail { get; set; } = string.Empty;
        public string SalesEmail { get; set; } = string.Empty;
        public string SalesPhone { get; set; } = string.Empty;
        public string SupportURL { get; set; } = string.Empty;
        public string SupportContactInfo { get; set; } = string.Empty;
        public string KnowledgebaseURL { get; set; } = string.Empty;
        public string CompanyURL { get; set; } = string.Empty;
        public string CompanyName { get; set; } = string.Empty;
        public string NewsFeedURL { get; set; } = string.Empty;
        public int DemoVersionDays { get; set; } = 30;
        public bool AllowMultipleDataSources { get; set; }
        public string DefaultTable { get; set; } = string.Empty;
        public string DefaultDataGroup { get; set; } = string.Empty;
        public string DefaultApplicationView { get; set; } = string.Empty;
        public bool IncludeJoinsInWhereClause { get; set; }
        public bool QueryPerformsJoins { get; set; }
        public bool DefaultAutoAddDistinct { get; set; } = true;
        public bool EnableFavorites { get; set; }
        public bool DisplayAllDataGroup { get; set; } = true;
        public bool DisplaySourceDatabaseField { get; set; } = true;
        public bool DisableSlideToggles { get; set; }
        public bool UseApplicationViewsByDefault { get; set; } = true;
        public bool UseRtrimCollationForInMemoryJoins { get; set; } = true;
        public bool SupportOnlineUpdates { get; set; } = true;
        public string OnlineUpdatesURL { get; set; } = string.Empty;
        public string OnlineUpdatesUsername { get; set; } = string.Empty;
        public string OnlineUpdatesPassword { get; set; } = string.Empty;
        public string OnlineUpdatesFile { get; set; } = "files.xml";
        public bool MaintenanceReminder { get; set; } = true;
        public string FacebookID { get; set; } = string.Empty;
        public string TwitterID { get; set; } = string.Empty;
        public string EndUserHelpURL { get; set; } = string.Empty;
        public string DemoEmailFromAddress { get; set; } = string.Empty;
        public string DemoEmailFromName { get; set; } = string.Empty;
        public string DemoEmailSMTPServer { get; set; } = string.Empty;
        public int DemoEmailSMTPPort { get; set; } = 25;
        public bool DemoEmailUseSSL { get; set; }
        public string DemoEmailUserName { get; set; } = string.Empty;
        public string DemoEmailPassword { get; set; } = string.Empty;
        public bool UsersCanRegister { get; set; }
        public bool SupportTenants { get; set; }
        public string TenantIDField { get; set; } = string.Empty;
        public string TenantIDFieldType { get; set; } = string.Empty;
        public bool AllowAccessToReportsWhenNoAccessToFields { get; set; }
        public string MessagingPort { get; set; } = "1555";
        public bool SendTicketsToSupportEmail { get; set; }
        public bool EncryptConnectionStrings { get; set; }
        public string DefaultConnectionString { get; set; } = "Data Source=SQData.dat";
        public string DefaultProvider { get; set; } = "System.Data.SQLite";
        public bool ImpersonateSchedulerUser { get; set; }
        public bool AutomaticValuesQuery { get; set; } = true;
        public string CustomerPortalURL { get; set; } = string.Empty;
        public bool UseWithNoLock { get; set; }
        public bool AllowPasswordResets { get; set; }
        public bool SkipSchemaRetrieval { get; set; }
        public int MaxLoginAttempts { get; set; } = 5;

        #endregion

        #region Methods

        public void AddProjectResourceFile(string prefix, string culture)
        {
            ResourceSettings settings = new ResourceSettings(Path.GetDirectoryName(_projectFile));
            settings.ResourceMainCulture = culture;
            settings.ResourcePrefix = prefix;
            _projectResourceFiles.Add(settings);
        }

        // the settings kept in appSettings: the read/write properties of IProjectSettings of simple types
        private static IEnumerable<PropertyInfo> SimpleProperties =>
            typeof(IProjectSettings).GetProperties().Where(p => p.CanWrite && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)));

        public bool LoadSettings()
        {
            _projectResourceFiles.Clear();
            _metaDataConnectionSettings.Clear();
            _userResources.Clear();
            _customUserSettings.Clear();

            if (File.Exists(_projectFile))
            {
                XmlDocument document = new XmlDocument();
                document.Load(_projectFile);

                foreach (XmlElement node in document.SelectNodes(_xmlKeyConfiguration + "/" + _xmlKeyConnectionStrings + "/" + _xmlKeyAdd))
                {
                    ConnectionSetting setting = new ConnectionSetting();
                    setting.Deserialize(node);
                    _metaDataConnectionSettings.Add(setting);
                }

                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (XmlElement node in document.SelectNodes(_xmlKeyConfiguration + "/" + _xmlKeyAppSettings + "/" + _xmlKeyAdd))
                {
                    values[node.GetAttribute(_xmlKeyKey)] = node.GetAttribute(_xmlKeyValue);
                }
                if (values.TryGetValue(nameof(ProjectID), out string id) && Guid.TryParse(id, out Guid projectID))
                {
                    ProjectID = projectID;
                }
                foreach (PropertyInfo property in SimpleProperties)
                {
                    if (values.TryGetValue(property.Name, out string value))
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                        property.SetValue(this, converter.ConvertFromInvariantString(value));
                    }
                }

                string section = _xmlKeyConfiguration + "/" + _xmlKeyProjectSettings + "/";
                foreach (XmlElement node in document.SelectNodes(section + _xmlKeyResources + "/" + _xmlKeyResourceFile))
                {
                    ResourceSettings resource = new ResourceSettings(Path.GetDirectoryName(_projectFile));
                    resource.Deserialize(node);
                    _projectResourceFiles.Add(resource);
                }
                foreach (XmlElement node in document.SelectNodes(section + _xmlKeyUserResources + "/*"))
                {
                    UserResource resource = new UserResource();
                    resource.Deserialize(node);
                    _userResources[resource.Name] = resource;
                }
                foreach (XmlElement node in document.SelectNodes(section + _xmlKeyCustomSettings + "/" + _xmlKeyCustomSetting))
                {
                    CustomProjectSetting setting = new CustomProjectSetting
                    {
                        Name = node.GetAttribute(nameof(CustomProjectSetting.Name)),
                        Caption = node.GetAttribute(nameof(CustomProjectSetting.Caption)),
                        Type = node.GetAttribute(nameof(CustomProjectSetting.Type)),
                        DefaultValue = node.GetAttribute(nameof(CustomProjectSetting.DefaultValue))
                    };
                    _customUserSettings[setting.Name] = setting;
                }
                if (document.SelectSingleNode(_xmlKeyConfiguration + "/" + _xmlKeyProjectSettings) is XmlElement projectSection)
                {
                    _authentication.Deserialize(projectSection);
                }
            }

            foreach (string name in _defaultResources)
            {
                if (!_userResources.ContainsKey(name))
                {
                    _userResources.Add(name, new UserResource(name, AccessRights.Full));
                }
            }
            return true;
        }

        public bool StoreSettings()
        {
            XElement configSections = new XElement(_xmlKeyConfigSections,
                new XElement(_xmlKeySection, new XAttribute("name", _xmlKeyProjectSettings), new XAttribute("type", _ignoreSectionType)));

            XElement connections = new XElement(_xmlKeyConnectionStrings, _metaDataConnectionSettings.Select(x => x.Serialize()));

            XElement values = new XElement(_xmlKeyAppSettings, AddValue(nameof(ProjectID), ProjectID.ToString()));
            foreach (PropertyInfo property in SimpleProperties)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                values.Add(AddValue(property.Name, converter.ConvertToInvariantString(property.GetValue(this))));
            }

            XElement resources = new XElement(_xmlKeyResources);
            foreach (IResourceSettings resource in _projectResourceFiles)
            {
                XElement resourceFile = new XElement(_xmlKeyResourceFile);
                resource.Serialize(resourceFile);
                resources.Add(resourceFile);
            }
            XElement projectSection = new XElement(_xmlKeyProjectSettings,
                resources,
                new XElement(_xmlKeyUserResources, _userResources.Values.Select(x => x.Serialize())),
                new XElement(_xmlKeyCustomSettings, _customUserSettings.Values.Select(x => new XElement(_xmlKeyCustomSetting,
                    new XAttribute(nameof(ICustomProjectSetting.Name), x.Name ?? string.Empty),
                    new XAttribute(nameof(ICustomProjectSetting.Caption), x.Caption ?? string.Empty),
                    new XAttribute(nameof(ICustomProjectSetting.Type), x.Type ?? string.Empty),
                    new XAttribute(nameof(ICustomProjectSetting.DefaultValue), x.DefaultValue ?? string.Empty)))));
            _authentication.Serialize(projectSection);

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_projectFile)));
            new XDocument(new XElement(_xmlKeyConfiguration, configSections, connections, values, projectSection)).Save(_projectFile);
            return true;
        }

        private static XElement AddValue(string key, string value)
        {
            return new XElement(_xmlKeyAdd, new XAttribute(_xmlKeyKey, key), new XAttribute(_xmlKeyValue, value ?? string.Empty));
        }

        #endregion
    }
}
