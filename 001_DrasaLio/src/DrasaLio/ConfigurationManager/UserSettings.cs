using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.Collections;
using DrasaLio.EFData;
using Microsoft.EntityFrameworkCore;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// The settings of one user, kept as XML in the UserSettings table of the app database.
    /// </summary>
    public class UserSettings : IUserSettings
    {
        private static readonly string _xmlKeyUserSettings = "UserSettings";
        private static readonly string _xmlKeyEmail = "Email";
        private static readonly string _xmlKeyResources = "Resources";
        private static readonly string _xmlKeyCustomSettings = "CustomSettings";
        private static readonly string _xmlKeySetting = "Setting";
        private static readonly string _xmlKeyName = "name";

        private readonly IDbContextFactory<DrasaLioAppContext> _dbFactory;
        private readonly string _username;
        private readonly EmailSettings _email;
        private readonly ResourceSettings _mainResourceSettings;
        private readonly FixedElementDictionary<string, object> _customSettings;

        public UserSettings(string username, IDbContextFactory<DrasaLioAppContext> dbFactory, IProjectSettings project, IApplicationSettings application)
        {
            _username = username;
            _dbFactory = dbFactory;
            _email = new EmailSettings(project);
            _mainResourceSettings = new ResourceSettings(application?.MainResourceSettings?.ResourcePath ?? string.Empty);
            if (application?.MainResourceSettings != null)
            {
                _mainResourceSettings.ResourcePrefix = application.MainResourceSettings.ResourcePrefix;
                _mainResourceSettings.ResourceMainCulture = application.MainResourceSettings.ResourceMainCulture;
                _mainResourceSettings.LocaleMainCulture = application.MainResourceSettings.LocaleMainCulture;
            }
            IEnumerable<ICustomProjectSetting> custom = project?.CustomUserSettings?.Values ?? Enumerable.Empty<ICustomProjectSetting>();
            _customSettings = new FixedElementDictionary<string, object>(custom.Select(x => new KeyValuePair<string, object>(x.Name, x.DefaultValue)));
        }

        #region Properties

        public FixedElementDictionary<string, object> CustomSettings => _customSettings;
        public bool DisplayRealFieldNames { get; set; }
        public bool PreviewAppearsInNewWindow { get; set; }
        public bool EnableInteractiveChartPreview { get; set; } = true;
        public bool Use24HourTime { get; set; }
        public Guid? DefaultQuickTemplate { get; set; }
        public Guid? DefaultCrossTabTemplate { get; set; }
        public Guid? DefaultChartTemplate { get; set; }
        public Guid? DefaultLabelTemplate { get; set; }
        public string Theme { get; set; } = Defaults.DefaultTheme;
        public string DefaultDataSource { get; set; } = string.Empty;
        public LengthUnit LengthUnits { get; set; } = LengthUnit.Inches;
        public IEmailSettings Email => _email;
        public string Username => _username;
        public IResourceSettings MainResourceSettings => _mainResourceSettings;

        /// <summary>
        /// Where the settings are kept: the UserSettings table of the app database, under the user name.
        /// </summary>
        public string UserSettingsFile => Defaults.UserSettingsFileName;

        #endregion

        #region Load / Store

        public bool LoadSettings()
        {
            using (DrasaLioAppContext context = _dbFactory.CreateDbContext())
            {
                StoredUserSettings stored = context.UserSettings.FirstOrDefault(x => x.UserName.ToUpper() == _username.ToUpper());
                if (stored == null || string.IsNullOrWhiteSpace(stored.SettingsXml))
                {
                    return false;
                }
                XmlDocument document = new XmlDocument();
                document.LoadXml(stored.SettingsXml);
                Deserialize(document.DocumentElement);
            }
            return true;
        }

        public bool StoreSettings()
        {
            using (DrasaLioAppContext context = _dbFactory.CreateDbContext())
            {
                StoredUserSettings stored = context.UserSettings.FirstOrDefault(x => x.UserName.ToUpper() == _username.ToUpper());
                if (stored == null)
                {
                    stored = new StoredUserSettings { UserName = _username };
                    context.UserSettings.Add(stored);
                }
                stored.SettingsXml = Serialize().ToString();
                context.SaveChanges();
            }
            return true;
        }

        private XElement Serialize()
        {
            XElement email = new XElement(_xmlKeyEmail);
            _email.Serialize(email);
            XElement resources = new XElement(_xmlKeyResources);
            _mainResourceSettings.Serialize(resources);
            XElement custom = new XElement(_xmlKeyCustomSettings,
                _customSettings.Select(x => new XElement(_xmlKeySetting, new XAttribute(_xmlKeyName, x.Key), x.Value?.ToString() ?? string.Empty)));

            return new XElement(_xmlKeyUserSettings,
                new XElement(nameof(DisplayRealFieldNames), DisplayRealFieldNames),
                new XElement(nameof(PreviewAppearsInNewWindow), PreviewAppearsInNewWindow),
                new XElement(nameof(EnableInteractiveChartPreview), EnableInteractiveChartPreview),
                new XElement(nameof(Use24HourTime), Use24HourTime),
                new XElement(nameof(DefaultQuickTemplate), DefaultQuickTemplate),
                new XElement(nameof(DefaultCrossTabTemplate), DefaultCrossTabTemplate),
                new XElement(nameof(DefaultChartTemplate), DefaultChartTemplate),
                new XElement(nameof(DefaultLabelTemplate), DefaultLabelTemplate),
                new XElement(nameof(Theme), Theme),
                new XElement(nameof(DefaultDataSource), DefaultDataSource),
                new XElement(nameof(LengthUnits), LengthUnits),
                email, resources, custom);
        }

        private void Deserialize(XmlElement root)
        {
            DisplayRealFieldNames = GetBool(root, nameof(DisplayRealFieldNames), DisplayRealFieldNames);
            PreviewAppearsInNewWindow = GetBool(root, nameof(PreviewAppearsInNewWindow), PreviewAppearsInNewWindow);
            EnableInteractiveChartPreview = GetBool(root, nameof(EnableInteractiveChartPreview), EnableInteractiveChartPreview);
            Use24HourTime = GetBool(root, nameof(Use24HourTime), Use24HourTime);
            DefaultQuickTemplate = GetGuid(root, nameof(DefaultQuickTemplate));
            DefaultCrossTabTemplate = GetGuid(root, nameof(DefaultCrossTabTemplate));
            DefaultChartTemplate = GetGuid(root, nameof(DefaultChartTemplate));
            DefaultLabelTemplate = GetGuid(root, nameof(DefaultLabelTemplate));
            Theme = root.SelectSingleNode(nameof(Theme))?.InnerText ?? Theme;
            DefaultDataSource = root.SelectSingleNode(nameof(DefaultDataSource))?.InnerText ?? DefaultDataSource;
            if (Enum.TryParse(root.SelectSingleNode(nameof(LengthUnits))?.InnerText, out LengthUnit units))
            {
                LengthUnits = units;
            }

            XmlNode email = root.SelectSingleNode(_xmlKeyEmail);
            if (email != null)
            {
                _email.Deserialize(email);
            }
            XmlNode resources = root.SelectSingleNode(_xmlKeyResources);
            if (resources != null)
            {
                _mainResourceSettings.Deserialize(resources);
            }
            foreach (XmlElement setting in root.SelectNodes(_xmlKeyCustomSettings + "/" + _xmlKeySetting))
            {
                string name = setting.GetAttribute(_xmlKeyName);
                if (_customSettings.ContainsKey(name))
                {
                    _customSettings[name] = setting.InnerText;
                }
            }
        }

        private static bool GetBool(XmlElement root, string name, bool defaultValue)
        {
            return bool.TryParse(root.SelectSingleNode(name)?.InnerText, out bool value) ? value : defaultValue;
        }

        private static Guid? GetGuid(XmlElement root, string name)
        {
            return Guid.TryParse(root.SelectSingleNode(name)?.InnerText, out Guid value) ? value : null;
        }

        #endregion
    }
}
