/*
 * Holds one project's application settings as an Entity Framework Core entity that also implements
 * IProjectSettings, so the object the application reads is the same one written to the database.
 * Every constructor runs Init. Init resolves the project file path, writes built-in defaults and,
 * only when a context factory is supplied, overwrites them with the stored project row. It then
 * tops up the user resource list with a fixed set of standard entries. StoreSettings and
 * LoadSettings later write or re-read that state through short-lived contexts, while
 * FromOldSettings copies another IProjectSettings into a fresh instance without reading the
 * database.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Runtime;
using System.Reflection.Metadata;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.EFModels
{
    /// <summary>
    /// Settings live in private backing fields, and the public properties add the few rules that
    /// exist, such as clamping or blank normalisation. DeserializeProjectFile assigns the fields
    /// directly, so those setter rules are not re-applied on load. The only shaping on load comes
    /// from getters it reads on the loaded row.
    /// </summary>
    public class ProjectInstance : IProjectSettings
    {
        /// <summary>
        /// The environment and host settings are read only by LocateMainProjectFile to choose the
        /// project path. Both may stay null, in which case the path falls back to the application's
        /// base directory.
        /// </summary>
        private IEnvironmentSettings _env = null;
        private IHostEnvironment _hostEnv = null;
        /// <summary>
        /// Init overwrites this with a new GUID each time it runs. It only holds a stable value
        /// once a stored project is loaded or ProjectID is assigned.
        /// </summary>
        private Guid _projectID = Guid.Empty;
        /// <summary>
        /// Full path of the main project file, set from LocateMainProjectFile. FunctionsFolder,
        /// PluginsFolder and AddProjectResourceFile all derive locations from its directory part.
        /// </summary>
        private string _projectFile = string.Empty;
        private bool _supportMultiLanguages = false;
        /// <summary>
        /// Not assigned in Init, so it holds the enum's zero value until a stored project or
        /// FromOldSettings supplies one.
        /// </summary>
        private HowToFilterUnfavoredTable _defaultHowToFilterUnfavoredTable;
        private bool _allowMultipleDataSources = false;
        private string _applicationName = string.Empty;
        private string _shortApplicationName = string.Empty;
        private string _applicationIcon = string.Empty;
        private string _logoImage = string.Empty;
        private string _defaultLanguage = string.Empty;
        private string _supportEmail = string.Empty;
        private string _salesEmail = string.Empty;
        private string _salesPhone = string.Empty;
        private string _supportURL = string.Empty;
        private string _supportContactInfo = string.Empty;
        private string _knowledgebaseURL = string.Empty;
        private string _companyURL = string.Empty;
        private string _companyName = string.Empty;
        private string _newsFeedURL = string.Empty;
        /// <summary>
        /// Starts at 30, which Init also assigns through the clamping setter. Values outside 1 to
        /// 60 can only enter through a database load, which bypasses the setter.
        /// </summary>
        private int _demoVersionDays = 30;
        private string _defaultTable = string.Empty;
        private string _defaultDataGroup = string.Empty;
        private string _defaultApplicationView = string.Empty;
        private string _productCode = string.Empty;
        private string _licenseFile = string.Empty;
        /// <summary>
        /// Raw stored value. Readers see it through DaysToCheckLicenseServer, which caps it at 30.
        /// Init sets it to 1.
        /// </summary>
        private int _daysToCheckLicenseServer = 0;
        private bool _defaultAutoAddDistinct = true;
        private bool _displayAllDataGroup = true;
        private bool _displaySourceDatabaseField = true;
        private bool _useApplicationViewsByDefault = true;
        private bool _useRtrimCollationForInMemoryJoins = true;
        private bool _supportOnlineUpdates = true;
        private string _onlineUpdatesURL = string.Empty;
        private string _onlineUpdatesUsername = string.Empty;
        private string _onlineUpdatesPassword = string.Empty;
        private string _onlineUpdatesFile = string.Empty;
        private bool _maintenanceReminder = true;
        private string _twitterID = string.Empty;
        private string _facebookID = string.Empty;
        private string _demoEmailFromAddress = string.Empty;
        private string _demoEmailFromName = string.Empty;
        private string _demoEmailSMTPServer = string.Empty;
        /// <summary>
        /// Init assigns 25 through the setter before any constructor returns, so this initial 80 is
        /// replaced on every constructed instance.
        /// </summary>
        private int _demoEmailSMTPPort = 80;
        private string _demoEmailUserName = string.Empty;
        private string _demoEmailPassword = string.Empty;
        private string _tenantIDField = string.Empty;
        private string _tenantIDFieldType = string.Empty;
        private string _defaultConnectionString = string.Empty;
        private string _defaultProvider = string.Empty;
        private bool _automaticValuesQuery = true;
        private string _customerPortalURL = string.Empty;
        private int _maxLoginAttempts = 5;
        private bool _includeJoinsInWhereClause = false;
        private bool _queryPerformsJoins = false;
        private bool _enableFavorites = false;
        private bool _disableSlideToggles = false;
        private bool _demoEmailUseSSL = false;
        private bool _usersCanRegister = false;
        private bool _supportTenants = false;
        private bool _allowAccessToReportsWhenNoAccessToFields = false;
        /// <summary>
        /// Has no initializer, so it is null until Init assigns the string "1555" or a load or copy
        /// replaces it.
        /// </summary>
        private string _messagingPort;
        private bool _sendTicketsToSupportEmail = false;
        private bool _encryptConnectionStrings = false;
        private bool _impersonateSchedulerUser = false;
        private bool _alwaysAddDelimitersToNames = false;
        private bool _skipSchemaRetrieval = false;
        private bool _useWithNolock = false;
        private bool _allowPasswordResets = false;
        /// <summary>
        /// Lazily built name-keyed view of _userResources. Once built, it is the copy
        /// SerializeProjectFile writes back. Later direct changes to _userResources are therefore
        /// not seen through UserResources, and the cache is not reset by Init or
        /// DeserializeProjectFile.
        /// </summary>
        private Dictionary<string, IUserResource>? _mappedResources;
        /// <summary>
        /// Null means no database is involved. Init then skips the load, and StoreSettings and
        /// LoadSettings need it set because both create their contexts from it.
        /// </summary>
        private IDbContextFactory<DrasaLioContext> _dbContextFactory = null;

        /// <summary>
        /// Database key of the project row. It stays 0 until DeserializeProjectFile copies it from
        /// the row that matches the context's CurrentProj.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public int Id {  get; set; } 

        /// <summary>
        /// Left without [NotMapped], so EF Core treats these lists as part of the model. The
        /// interface-typed wrappers further down are excluded and only project these lists.
        /// </summary>
        public List<ConnectionSetting> _metaDataConnectionSettings { get; set; } = new List<ConnectionSetting>();

        public List<ResourceSettings> _projectResourceFiles { get; set; } = new List<ResourceSettings>();

        public List<UserResource> _userResources { get; set; } = new List<UserResource>();

        /// <summary>
        /// Builds a new list on every read. Adding to or removing from the returned list does not
        /// change the stored connections; AddConnection is the way to append one.
        /// </summary>
        [NotMapped]
        public IList<IConnectionSetting> MetaDataConnectionSettings => _metaDataConnectionSettings.Select(x => ((IConnectionSetting)x)).ToList();

        [NotMapped]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreDataMember]
        public Dictionary<string, IUserResource> UserResources
        {
            get
            {
                // The dictionary is built only on the first read and reused afterwards.
                // ToDictionary throws ArgumentException if two resources share a Name. For
                // example, two entries both called Scheduler would make this getter fail.
                if (_mappedResources is null)
                {
                    _mappedResources = _userResources.ToDictionary(x => x.Name, x => (IUserResource)x);
                }
                return _mappedResources;
            }
        }

        /// <summary>
        /// Not settable from outside; Init is the only place that assigns the backing field.
        /// </summary>
        [NotMapped]
        public string ProjectFile => _projectFile;
        /// <summary>
        /// Unlike most settings, this one is writable. FromOldSettings uses that to carry the
        /// source project's identity over the fresh GUID Init created.
        /// </summary>
        public Guid ProjectID
        {
            get => _projectID;
            set => _projectID = value;
        }

        /// <summary>
        /// Read-only. Init sets SQD, and a database load replaces it with the stored value.
        /// FromOldSettings has no way to change it.
        /// </summary>
        [NotMapped]
        public string ProductCode {  get=> _productCode; }

        /// <summary>
        /// Read-only like ProductCode. Init sets SFQuery.lic, and only a database load can replace
        /// it.
        /// </summary>
        public string LicenseFile { get => _licenseFile; }

        [NotMapped]
        public int DaysToCheckLicenseServer
        {
            // Only an upper bound is applied. A stored 45 reads as 30, a stored 1 reads as 1, and
            // a negative stored value is returned unchanged.
            get => Math.Min(_daysToCheckLicenseServer, 30);
        }

        [NotMapped]
        public string RegistryKeyRoot
        {
            // Built from the current CompanyName and ApplicationName on every read. For example,
            // CompanyName MyCompany and ApplicationName DrasaLio give Software\MyCompany\DrasaLio.
            // With the empty CompanyName that Init sets, the result is Software\\DrasaLio with a
            // doubled backslash.
            get => $@"Software\{this.CompanyName}\{this.ApplicationName}";
        }

        [NotMapped]
        public string RegistryKeyRegistration
        {
            // Appends one more key level to RegistryKeyRoot, so the example above becomes
            // Software\MyCompany\DrasaLio\Registration.
            get => RegistryKeyRoot + @"\Registration";
        }

        [NotMapped]
        public string FunctionsFolder
        {
            // Resolved next to the project file, so a project file at C:\App\Data\project.db puts
            // this folder under C:\App\Data. Path.GetDirectoryName returns null for a bare root
            // path, and Path.Combine throws on a null argument.
            get => Path.Combine(Path.GetDirectoryName(_projectFile), Defaults.FunctionsFolder);
        }

        public string PluginsFolder
        {
            // Follows the same rule as FunctionsFolder but appends Defaults.PluginsFolder, so it
            // also depends on _projectFile having a directory part.
            get => Path.Combine(Path.GetDirectoryName(_projectFile), Defaults.PluginsFolder);
        }

        /// <summary>
        /// Returns a fresh list on each read, so changes to the result are not kept;
        /// AddProjectResourceFile appends to the stored list.
        /// </summary>
        public IList<IResourceSettings> ProjectResourceFiles => _projectResourceFiles.Select(x => (IResourceSettings)x).ToList();

        /// <summary>
        /// The Category, DisplayName, Description and DefaultValue attributes describe the property
        /// to property-grid style editors. DefaultValue only documents a default and never sets the
        /// field; Init is what assigns the starting values.
        /// </summary>
        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Application name")]
        [System.ComponentModel.Description("The name for the DrasaLio Query application (e.g. DrasaLio Query for MyApplication)")]
        [System.ComponentModel.DefaultValue("DrasaLio")]
        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
            set
            {
                _applicationName = value;
            }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Short application name")]
        [System.ComponentModel.Description("An abbreviated name for the DrasaLio Query application (e.g. DrasaLio Query); leave this setting blank to use the same value as Application Name")]
        [System.ComponentModel.DefaultValue("DrasaLio")]
        public string ShortApplicationName
        {
            // Stored exactly as given. A blank value is not replaced by ApplicationName anywhere
            // in this class.
            get { return _shortApplicationName; }
            set
            {
                _shortApplicationName = value;
            }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Icon file")]
        [System.ComponentModel.Description("For web, the icon file to use for the web browser favicon. For desktop, the icon file used for the DrasaLio Query window and all dialogs. In both case, leave it blank to use the DrasaLio Query icon.")]
        public string ApplicationIcon
        {
            get { return _applicationIcon; }
            set
            {
                // Through this setter, null, empty or whitespace-only input is stored as an empty
                // string, so "   " becomes "". A database load writes the field directly and skips
                // this normalisation.
                if (string.IsNullOrWhiteSpace(value))
                    _applicationIcon = "";
                else
                    _applicationIcon = value;
            }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Logo image file")]
        [System.ComponentModel.Description("The image file displayed as the application logo in various dialogs (blank to use the DrasaLio Query logo)")]
        public string LogoImage
        {
            get { return _logoImage; }
            set
            {
                // Applies the same blank normalisation as ApplicationIcon, and a load likewise
                // bypasses it.
                if (string.IsNullOrWhiteSpace(value))
                    _logoImage = "";
                else
                    _logoImage = value;
            }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Support multi-languages")]
        [System.ComponentModel.Description("Turn this option on if you want to support multi-lingual versions of DrasaLio Query")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SupportMultiLanguages
        {
            get { return _supportMultiLanguages; }
            set { _supportMultiLanguages = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Default language")]
        [System.ComponentModel.Description("The default language for the user. If the Support Multi-languages option is turned on, the user can change to a different language.")]
        [System.ComponentModel.DefaultValue("en")]
        public string DefaultLanguage
        {
            get
            {
                // Init sets Defaults.MainCulture, and a load or FromOldSettings may replace it.
                // The value is not checked against any list of cultures here.
                return _defaultLanguage;
            }
            set
            {
                _defaultLanguage = value;
            }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("How to filter unfavored tables by default")]
        [System.ComponentModel.Description("This specifies how DrasaLio Query should handle a filter condition on the unfavored table of an outer join by default.")]
        [System.ComponentModel.DefaultValue(HowToFilterUnfavoredTable.IncludeInWhere)]
        public HowToFilterUnfavoredTable DefaultHowToFilterUnfavoredTable
        {
            get { return _defaultHowToFilterUnfavoredTable; }
            set { _defaultHowToFilterUnfavoredTable = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Support email")]
        [System.ComponentModel.Description("Email address for technical support")]
        [System.ComponentModel.DefaultValue("")]
        public string SupportEmail
        {
            get { return _supportEmail; }
            set { _supportEmail = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Sales email")]
        [System.ComponentModel.Description("Email address for sales")]
        [System.ComponentModel.DefaultValue("")]
        public string SalesEmail
        {
            get { return _salesEmail; }
            set { _salesEmail = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Sales phone")]
        [System.ComponentModel.Description("Phone number for sales")]
        [System.ComponentModel.DefaultValue("")]
        public string SalesPhone
        {
            get { return _salesPhone; }
            set { _salesPhone = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("URL for technical support site")]
        [System.ComponentModel.Description("The URL for technical support on the company's web site")]
        [System.ComponentModel.DefaultValue("")]
        public string SupportURL
        {
            get { return _supportURL; }
            set { _supportURL = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Support contact information")]
        [System.ComponentModel.Description("The technical support contact information as it should appear in the Technical Support topic in the help file")]
        public string SupportContactInfo
        {
            get { return _supportContactInfo; }
            set { _supportContactInfo = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("URL for Knowledgebase")]
        [System.ComponentModel.Description("The URL for the Knowledgebase for the product")]
        [System.ComponentModel.DefaultValue("")]
        public string KnowledgebaseURL
        {
            get { return _knowledgebaseURL; }
            set { _knowledgebaseURL = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Company web site")]
        [System.ComponentModel.Description("The web site for your company")]
        [System.ComponentModel.DefaultValue("")]
        public string CompanyURL
        {
            get { return _companyURL; }
            set { _companyURL = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Company name")]
        [System.ComponentModel.Description("The name of your company")]
        [System.ComponentModel.DefaultValue("")]
        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("URL for news")]
        [System.ComponentModel.Description("The URL for a blog or news web page. Leave it blank to omit this feature.")]
        [System.ComponentModel.DefaultValue("")]
        public string NewsFeedURL
        {
            get { return _newsFeedURL; }
            set { _newsFeedURL = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Number of days for demo version")]
        [System.ComponentModel.Description("This specifies how many days a demo or unactivated version will run before it expires")]
        [System.ComponentModel.DefaultValue(30)]
        public int DemoVersionDays
        {
            get { return _demoVersionDays; }
            set 
            {
                // Accepts 1 to 60 as given, and anything else becomes 60. For example, 30 stays
                // 30, 90 becomes 60, and 0 or -5 also become 60, so an out-of-range value is
                // raised to the maximum rather than rejected.
                if (value > 0 && value <= 60)
                    _demoVersionDays = value;
                else
                    _demoVersionDays = 60;
            }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Allow multiple data sources")]
        [System.ComponentModel.Description("Allow querying on more than one data source")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AllowMultipleDataSources
        {
            get { return _allowMultipleDataSources; }
            set { _allowMultipleDataSources = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Default table for new reports")]
        [System.ComponentModel.Description("The table selected by default for new reports")]
        [System.ComponentModel.DefaultValue("")]
        public string DefaultTable
        {
            get { return _defaultTable; }
            set { _defaultTable = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Default data group for new reports")]
        [System.ComponentModel.Description("The data group selected by default for new reports")]
        [System.ComponentModel.DefaultValue("")]
        public string DefaultDataGroup
        {
            get { return _defaultDataGroup; }
            set { _defaultDataGroup = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public string DefaultApplicationView
        {
            get { return _defaultApplicationView; }
            set { _defaultApplicationView = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Include joins in the WHERE clause")]
        [System.ComponentModel.Description("Normally, joins between tables should go in JOIN clauses. However, some database engines require joins to be specified in the WHERE clause, so set this setting to True in that case.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool IncludeJoinsInWhereClause
        {
            // Plain flag storage; nothing in this class reads it to change query building.
            get { return _includeJoinsInWhereClause; }
            set { _includeJoinsInWhereClause = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("DrasaLio performs joins")]
        [System.ComponentModel.Description("While most databases perform multi-table queries quickly, some perform them slower than single table queries, so set this setting to True for better performance with those types of engines.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool QueryPerformsJoins
        {
            get { return _queryPerformsJoins; }
            set { _queryPerformsJoins = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Default for auto-adding DISTINCT")]
        [System.ComponentModel.Description("Indicates whether DrasaLio Query automatically adds DISTINCT to a SQL SELECT if the user filters on a field not displayed in a report (can be overridden for a particular report)")]
        [System.ComponentModel.DefaultValue(true)]
        public bool DefaultAutoAddDistinct
        {
            get { return _defaultAutoAddDistinct; }
            set { _defaultAutoAddDistinct = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool EnableFavorites
        {
            get { return _enableFavorites; }
            set { _enableFavorites = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Display 'Show all data groups'")]
        [System.ComponentModel.Description("Set this to True to display the 'Show all data groups' control or False if the user has to select a data group")]
        [System.ComponentModel.DefaultValue(true)]
        public bool DisplayAllDataGroup
        {
            get { return _displayAllDataGroup; }
            set { _displayAllDataGroup = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Display 'Source Database' field")]
        [System.ComponentModel.Description("Set this to True to display the 'Source Database' field in each table.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool DisplaySourceDatabaseField
        {
            get { return _displaySourceDatabaseField; }
            set { _displaySourceDatabaseField = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Disable Slide Toggles")]
        [System.ComponentModel.Description("Set this to True to hide the slide toggle style checkboxes and use standard checkboxes instead.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool DisableSlideToggles
        {
            get { return _disableSlideToggles; }
            set { _disableSlideToggles = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool UseApplicationViewsByDefault
        {
            get { return _useApplicationViewsByDefault; }
            set { _useApplicationViewsByDefault = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Trailing spaces insignificant in joins")]
        [System.ComponentModel.Description("Set this setting to true if trailing spaces in fields are insignificant when doing joins")]
        [System.ComponentModel.DefaultValue(true)]
        public bool UseRtrimCollationForInMemoryJoins
        {
            get { return _useRtrimCollationForInMemoryJoins; }
            set { _useRtrimCollationForInMemoryJoins = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Use \"with (nolock)\"")]
        [System.ComponentModel.Description("Set this to true to add \"with (nolock)\" to each table in the FROM clause. This is only supported for SQL Server.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UseWithNoLock
        {
            get { return _useWithNolock; }
            set { _useWithNolock = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Allow users to request a password reset email")]
        [System.ComponentModel.Description("Set this to true to allow a user to request a password reset email in case they forget their password.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AllowPasswordResets
        {
            // The stored flag only counts when all four email settings are non-empty. With the
            // flag true but DemoEmailPassword empty, the getter returns false. The check runs on
            // every read, so assigning the flag before or after the email fields gives the same
            // result.
            get { return !string.IsNullOrEmpty(DemoEmailFromAddress) && !string.IsNullOrEmpty(DemoEmailSMTPServer) && !string.IsNullOrEmpty(DemoEmailUserName) && !string.IsNullOrEmpty(DemoEmailPassword) && _allowPasswordResets; }
            // Stores the raw flag without looking at the email settings; the getter applies that
            // condition instead.
            set { _allowPasswordResets = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Login Failure Limit")]
        [System.ComponentModel.Description("The number of login failures a user is allowed in a 5 minute window before they are banned.")]
        [System.ComponentModel.DefaultValue(5)]
        public int MaxLoginAttempts
        {
            // No range check is applied. Zero or negative counts are stored as given.
            get { return _maxLoginAttempts; }
            set { _maxLoginAttempts = value; }
        }

        [System.ComponentModel.Category("Desktop")]
        [System.ComponentModel.DisplayName("Support online updates")]
        [System.ComponentModel.Description("Set this to True to support online updates")]
        [System.ComponentModel.DefaultValue(true)]
        public bool SupportOnlineUpdates
        {
            get { return _supportOnlineUpdates; }
            set { _supportOnlineUpdates = value; }
        }

        [System.ComponentModel.Category("Desktop")]
        [System.ComponentModel.DisplayName("URL for online updates")]
        [System.ComponentModel.Description("The URL for online updates; leave this blank to use the DrasaLio Query update site")]
        public string OnlineUpdatesURL
        {
            get { return _onlineUpdatesURL; }
            set { _onlineUpdatesURL = value; }
        }

        [System.ComponentModel.Category("Desktop")]
        [System.ComponentModel.DisplayName("Username for online updates")]
        [System.ComponentModel.Description("The user name for the online updates site; leave this blank if you are using the DrasaLio Query update site")]
        public string OnlineUpdatesUsername
        {
            get { return _onlineUpdatesUsername; }
            set { _onlineUpdatesUsername = value; }
        }

        [System.ComponentModel.Category("Desktop")]
        [System.ComponentModel.DisplayName("Password for online updates")]
        [System.ComponentModel.Description("The password for the online updates site; leave this blank if you are using the DrasaLio Query update site")]
        public string OnlineUpdatesPassword
        {
            get { return _onlineUpdatesPassword; }
            set { _onlineUpdatesPassword = value; }
        }

        [System.ComponentModel.Category("Desktop")]
        [System.ComponentModel.DisplayName("Updates file for online updates")]
        [System.ComponentModel.Description("The name of an XML file containing information about available updates; leave this blank if you are using the DrasaLio Query update site")]
        [System.ComponentModel.DefaultValue("files.xml")]
        public string OnlineUpdatesFile
        {
            get { return _onlineUpdatesFile; }
            set { _onlineUpdatesFile = value; }
        }

        [System.ComponentModel.Category("Desktop")]
        [System.ComponentModel.DisplayName("Support maintenance reminder")]
        [System.ComponentModel.Description("Set this to True to support maintenance reminders")]
        [System.ComponentModel.DefaultValue(true)]
        public bool MaintenanceReminder
        {
            get { return _maintenanceReminder; }
            set { _maintenanceReminder = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Company Twitter URL")]
        [System.ComponentModel.Description("The Twitter URL (http://twitter.com/YourTwitterID) for your company")]
        [System.ComponentModel.DefaultValue("")]
        public string TwitterID
        {
            get { return _twitterID; }
            set { _twitterID = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("Company Facebook URL")]
        [System.ComponentModel.Description("The Facebook URL (http://facebook.com/YourFacebookName) for your company")]
        [System.ComponentModel.DefaultValue("")]
        public string FacebookID
        {
            get { return _facebookID; }
            set { _facebookID = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Default email sender address")]
        [System.ComponentModel.Description("The default address to send emails from. This can be overridden per user.")]
        [System.ComponentModel.DefaultValue("")]
        public string DemoEmailFromAddress
        {
            get { return _demoEmailFromAddress; }
            set { _demoEmailFromAddress = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Default email sender name")]
        [System.ComponentModel.Description("The default name to send emails from. This can be overridden per user.")]
        [System.ComponentModel.DefaultValue("")]
        public string DemoEmailFromName
        {
            get { return _demoEmailFromName; }
            set { _demoEmailFromName = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Default email SMTP server")]
        [System.ComponentModel.Description("The default SMTP server to use for email sending. This can be overridden per user.")]
        [System.ComponentModel.DefaultValue("")]
        public string DemoEmailSMTPServer
        {
            get { return _demoEmailSMTPServer; }
            set { _demoEmailSMTPServer = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Default email SMTP port")]
        [System.ComponentModel.Description("The default port to use to for email. This can be overridden per user.")]
        [System.ComponentModel.DefaultValue(25)]
        public int DemoEmailSMTPPort
        {
            // Stored without a range check. Init sets 25, replacing the field's initial 80.
            get { return _demoEmailSMTPPort; }
            set { _demoEmailSMTPPort = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Use SSL")]
        [System.ComponentModel.Description("Set to true to use SSL when sending emails via the default SMTP server.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DemoEmailUseSSL
        {
            get { return _demoEmailUseSSL; }
            set { _demoEmailUseSSL = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Default email user name")]
        [System.ComponentModel.Description("The default SMTP user name. This can be overridden per user.")]
        public string DemoEmailUserName
        {
            get { return _demoEmailUserName; }
            set { _demoEmailUserName = value; }
        }

        [System.ComponentModel.Category("Email")]
        [System.ComponentModel.DisplayName("Default email password")]
        [System.ComponentModel.Description("The default SMTP password. This can be overridden per user.")]
        public string DemoEmailPassword
        {
            get { return _demoEmailPassword; }
            set { _demoEmailPassword = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Users can register on login page")]
        [System.ComponentModel.Description("If this is set to True, unauthorized users can click a link on the login page to be given access to the application. This is typically only turned on in demo web sites.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UsersCanRegister
        {
            get { return _usersCanRegister; }
            set { _usersCanRegister = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Support multi-tenant environment")]
        [System.ComponentModel.Description("If this is set to True, multi-tenant environments are supported")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SupportTenants
        {
            get { return _supportTenants; }
            set { _supportTenants = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Filter field for queries in multi-tenant")]
        [System.ComponentModel.Description("The name of the field used to filter queries in a multi-tenant environment. This is used when a single database is used for all tenants. Leave this blank to use a different database for each tenant instead.")]
        public string TenantIDField
        {
            get { return _tenantIDField; }
            set { _tenantIDField = value; }
        }

        [System.ComponentModel.Category("Web")]
        [System.ComponentModel.DisplayName("Data type of tenant filter field")]
        [System.ComponentModel.Description("The data type of the field specified in TenantIDField")]
        [System.ComponentModel.DefaultValue(typeof(string))]
        public string TenantIDFieldType
        {
            get { return _tenantIDFieldType; }
            set { _tenantIDFieldType = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Allow access to reports when no access to fields")]
        [System.ComponentModel.Description("If True, a user can see and run a report containing fields they don't have access to; the report acts as if those fields aren't in the report.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AllowAccessToReportsWhenNoAccessToFields
        {
            get { return _allowAccessToReportsWhenNoAccessToFields; }
            set { _allowAccessToReportsWhenNoAccessToFields = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Messaging port")]
        [System.ComponentModel.Description("The port used for messaging between components")]
        [System.ComponentModel.DefaultValue("1555")]
        public string MessagingPort
        {
            // Kept as a string, so a non-numeric value is stored without complaint and any numeric
            // use has to parse it.
            get { return _messagingPort; }
            set { _messagingPort = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Send support tickets to support email address")]
        [System.ComponentModel.Description("Set this to true to send support tickets to the support email address rather than DrasaLio's ticketing system. This is used when you have an email address that automatically creates tickets from messages sent to it.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SendTicketsToSupportEmail
        {
            get { return _sendTicketsToSupportEmail; }
            set { _sendTicketsToSupportEmail = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Encrypt connection strings")]
        [System.ComponentModel.Description("True to encrypt connection strings in Settings.xml and ApplicationSettings.xml")]
        [System.ComponentModel.DefaultValue(false)]
        public bool EncryptConnectionStrings
        {
            // Only the flag is kept here. DefaultConnectionString is stored and returned exactly
            // as assigned, with no encryption step in this class.
            get { return _encryptConnectionStrings; }
            set { _encryptConnectionStrings = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Conn. string for DrasaLio Query data")]
        [System.ComponentModel.Description("The connection string for DrasaLio Query data: the formulas, tags, and security tables")]
        [System.ComponentModel.DefaultValue("Data Source=SQData.dat")]
        public string DefaultConnectionString
        {
            // Init sets Data Source=SQData.dat together with the provider System.Data.SQLite,
            // which matches the DefaultValue attributes on both properties.
            get { return _defaultConnectionString; }
            set { _defaultConnectionString = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Provider for DrasaLio Query data")]
        [System.ComponentModel.Description("The provider used for DrasaLio Query data: the formulas, tags, and security tables")]
        [System.ComponentModel.DefaultValue("System.Data.SQLite")]
        public string DefaultProvider
        {
            get { return _defaultProvider; }
            set { _defaultProvider = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Register scheduled task as same user task runs under")]
        [System.ComponentModel.Description("If this setting is True, the scheduler registers the task as the same user the task runs under. This addresses a security issue when creating tasks from the IIS DefaultAppPool identity.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ImpersonateSchedulerUser
        {
            get { return _impersonateSchedulerUser; }
            set { _impersonateSchedulerUser = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Add delimiters to all names")]
        [System.ComponentModel.Description("If this setting is True, DrasaLio Query adds delimiters to all names when it reads the database structure.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AlwaysAddDelimitersToNames
        {
            get { return _alwaysAddDelimitersToNames; }
            set { _alwaysAddDelimitersToNames = value; }
        }

        [System.ComponentModel.Category("Application")]
        [System.ComponentModel.DisplayName("Automatically query values when editing filter")]
        [System.ComponentModel.Description("If this setting is True, DrasaLio Query retrieves the unique values for the field in a filter condition as the user enters a value for the condition. Turn this off if this causes performance issues.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AutomaticValuesQuery
        {
            get { return _automaticValuesQuery; }
            set { _automaticValuesQuery = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("URL for customer portal")]
        [System.ComponentModel.Description("The URL for a customer portal web page. Leave it blank to omit this feature.")]
        public string CustomerPortalURL
        {
            get { return _customerPortalURL; }
            set { _customerPortalURL = value; }
        }

        [System.ComponentModel.Category("Branding")]
        [System.ComponentModel.DisplayName("URL for end user help documentation")]
        [System.ComponentModel.Description("The URL for the end user help documents. Leave it blank to use the documentation at docs.reporting-help.example")]
        public string EndUserHelpURL { get; set; }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DisplayName("Skip schema retrieval when running a report")]
        [System.ComponentModel.Description("If this setting is True, DrasaLio Query won't try to retrieve the schema for a SQL Statement prior to executing it.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool SkipSchemaRetrieval
        {
            get { return _skipSchemaRetrieval; }
            set { _skipSchemaRetrieval = value; }
        }

        /// <summary>
        /// FromOldSettings fills this list and SerializeProjectFile writes it. Init neither clears
        /// nor reloads it.
        /// </summary>
        public List<CustomProjectSetting> _customUserSettings { get; set; } = new List<CustomProjectSetting>();

        /// <summary>
        /// Builds a fresh dictionary on each read, so entries added to the result are lost.
        /// Duplicate Name values make ToDictionary throw ArgumentException.
        /// </summary>
        [NotMapped]
        public Dictionary<string, ICustomProjectSetting> CustomUserSettings => this._customUserSettings.ToDictionary(x => x.Name, x => ((ICustomProjectSetting)x));

        /// <summary>
        /// Always returns null. The authentication values are held in the flat properties that
        /// follow rather than behind this interface member.
        /// </summary>
        public IAuthenticationSettings Authentication => null;

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Log Off Redirect")]
        [System.ComponentModel.Description("The URL to redirect to after a user logs off.")]
        public string LogOffRedirect { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Open ID Authority")]
        [System.ComponentModel.Description("The authority to use for Open ID Connect Authentication")]
        public string OpenIdAuthority { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Open ID Client ID")]
        [System.ComponentModel.Description("The client id to use for Open ID Connect Authentication")]
        public string OpenIdClientId { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Open ID Client Secret")]
        [System.ComponentModel.Description("The client secret to use for Open ID Connect Authentication")]
        public string OpenIdClientSecret { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("ADFS Metadata Address")]
        [System.ComponentModel.Description("The metadata address to use for Active Directory Federated Services")]
        public string ADFSMetadataAddress { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("ADFS Realm")]
        [System.ComponentModel.Description("The URL of the site to send to the ADFS server")]
        public string ADFSRealm { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Facebook App ID")]
        [System.ComponentModel.Description("The App ID value from your Facebook Dashboard")]
        public string FacebookAppID { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Facebook App Secret")]
        [System.ComponentModel.Description("The App Secret value from your Facebook Dashboard")]
        public string FacebookAppSecret { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Google Client ID")]
        [System.ComponentModel.Description("The client_id value from your client_id.json file")]
        public string GoogleClientID { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Google Client Secret")]
        [System.ComponentModel.Description("The client_secret value from your client_id.json file")]
        public string GoogleClientSecret { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Twitter Consumer Key")]
        [System.ComponentModel.Description("The Consumer Key value from your Twitter dashboard")]
        public string TwitterConsumerKey { get; set; }

        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Twitter Consumer Secret")]
        [System.ComponentModel.Description("The Consumer Secret value from your Twitter dashboard")]
        public string TwitterConsumerSecret { get; set; }

        /// <summary>
        /// Plain auto-property. It is 0 until it is loaded or copied, and the class does no
        /// conversion of the minutes value.
        /// </summary>
        [System.ComponentModel.Category("Auth")]
        [System.ComponentModel.DisplayName("Timeout")]
        [System.ComponentModel.Description("The timeout period in minutes for the current logged in user")]
        public int Timeout { get; set; }

        /// <summary>
        /// Constructor for json serialization only
        /// </summary>
        public ProjectInstance()
        {

            // Runs Init with no environment and no factory, so the path falls back to
            // AppContext.BaseDirectory and only defaults plus the standard resources are set.
            // Init's only await sits behind the factory check, so with a null factory it finishes
            // synchronously and Wait returns at once.
            Init(null, null, null).Wait();
        }
        /// <summary>
        /// Static, so it serialises Init across every instance built through the
        /// dependency-injection constructor, not just within one instance. The parameterless
        /// constructor does not take this lock.
        /// </summary>
        private static readonly object _lockobject = new object();

        /// <summary>
        /// Constructor for dependency injection
        /// </summary>
        /// <param name="env"></param>
        /// <param name="hostEnv"></param>
        public ProjectInstance(IEnvironmentSettings? env, IHostEnvironment? hostEnv, IDbContextFactory<DrasaLioContext>? dbContextFactory, IConfiguration? config)
        {
            // The lock is held while Wait blocks on Init, including its database read. Concurrent
            // constructions therefore queue one after another. The config argument is accepted but
            // not passed on.
            lock (_lockobject)
            {
                Init(env, hostEnv, dbContextFactory).Wait();
            }
        }
        /// <summary>
        /// The order of steps matters. Dependencies are stored first because LocateMainProjectFile
        /// reads them. Defaults are written next, and the stored project then overwrites them.
        /// AddDefaultResources runs last, so it only fills in names the database did not supply.
        /// </summary>
        public async Task Init(IEnvironmentSettings? env, IHostEnvironment? hostEnv, IDbContextFactory<DrasaLioContext>? dbContextFactory)
        {
            this._env = env;
            this._hostEnv = hostEnv;
            this._dbContextFactory = dbContextFactory;
            // Must run after _env and _hostEnv are assigned above, otherwise every call would fall
            // through to AppContext.BaseDirectory.
            string projectFile = LocateMainProjectFile();
            // Every Init produces a new ProjectID. Only a successful database load or an explicit
            // assignment gives it a lasting value.
            _projectID = Guid.NewGuid();
            _projectFile = projectFile;
            // The resource file list is replaced with an empty one, while the connection and
            // custom setting lists keep whatever they already held.
            _projectResourceFiles = new List<ResourceSettings>();
            _productCode = "SQD";
            _licenseFile = "SFQuery.lic";
            _daysToCheckLicenseServer = 1;
            _defaultLanguage = Defaults.MainCulture;
            _defaultProvider = "System.Data.SQLite";
            _defaultConnectionString = "Data Source=SQData.dat";
            _impersonateSchedulerUser = false;
            _alwaysAddDelimitersToNames = false;
            // Branding and contact values are assigned through the public setters, which for these
            // properties just store the value.
            this.ApplicationName = "DrasaLio";
            this.ShortApplicationName = "DrasaLio";
            this.SupportEmail = "";
            this.SalesEmail = "";
            this.SalesPhone = "";
            this.SupportURL = "";
            this.KnowledgebaseURL = "";
            this.CompanyURL = "";
            this.CompanyName = "";
            this.NewsFeedURL = "";
            // Goes through the clamping setter, but 30 lies within 1 to 60, so it is stored
            // unchanged.
            this.DemoVersionDays = 30;

            this.OnlineUpdatesFile = "files.xml";

            this.TwitterID = "";
            this.FacebookID = "";
            this.DemoEmailFromAddress = "";
            this.DemoEmailFromName = "";
            this.DemoEmailSMTPServer = "";
            // Replaces the field's initial 80, so a freshly constructed instance reports port 25
            // unless a load or copy changes it.
            this.DemoEmailSMTPPort = 25;
            this.MessagingPort = "1555";
            // Cleared before the load, so after Init the list holds only stored resources plus the
            // standard names.
            _userResources.Clear();
            if (_dbContextFactory != null)
            {
                // load settings from the database
                await DeserializeProjectFile();
            }
            // Runs whether or not a load happened. When the load is skipped or finds nothing, the
            // list ends up with exactly the 18 standard resources, each with full access.
            AddDefaultResources(this._userResources);
        }

        /// <summary>
        /// Blocks until the save finishes and then returns true. A failed save surfaces as an
        /// exception from Wait, wrapped in an AggregateException, rather than as a false result.
        /// The context factory must be non-null.
        /// </summary>
        public bool StoreSettings()
        {
            SerializeProjectFile().Wait();
            return true;
        }

        /// <summary>
        /// Picks the project file location in priority order: an explicit project parameter, then
        /// the environment's application directory, then the host's content root, and finally the
        /// process base directory.
        /// </summary>
        string LocateMainProjectFile()
        {
            string projectFile;
            // The ?. and the == true together mean that a null Parameters dictionary and a missing
            // key both fall through to the next branch instead of throwing.
            if (this._env is not null && this._env.Parameters?.TryGetValue(Defaults.ProjectParameter, out projectFile) == true)
            {
                // The parameter value is returned as given, without checking that the file exists
                // or combining it with any folder.
                return projectFile;
            }
            else if (this._env is not null)
            {
                // For example, an ApplicationDirectory of C:\App gives C:\App combined with
                // Defaults.ProjectDataFolder and Defaults.ProjectFileName.
                return Path.Combine(this._env.ApplicationDirectory, Defaults.ProjectDataFolder, Defaults.ProjectFileName);
            }
            else if (this._hostEnv is not null)
            {
                // Reached only when no environment settings were supplied, as happens when
                // FromOldSettings finds no IEnvironmentSettings registered.
                return Path.Combine(this._hostEnv.ContentRootPath, Defaults.ProjectDataFolder, Defaults.ProjectFileName);
            }
            else
            {
                // Last resort, used by the parameterless constructor where both environments are
                // null.
                return Path.Combine(AppContext.BaseDirectory, Defaults.ProjectDataFolder, Defaults.ProjectFileName);
            }
        }

        /// <summary>
        /// Re-reads the stored project into this instance and always returns true, even when the
        /// database was unreachable or held no matching row. When a row is found, the resource file
        /// and connection lists are replaced. In-memory user resources are kept over stored ones
        /// with the same name.
        /// </summary>
        public bool LoadSettings()
        {
            DeserializeProjectFile().Wait();
            return true;
        }

        public void AddProjectResourceFile(string prefix, string culture)
        {
            // The new entry is rooted at the project file's directory. No duplicate check is made,
            // so two calls with the same prefix and culture add two entries.
            ResourceSettings settings = new ResourceSettings(Path.GetDirectoryName(_projectFile));
            settings.ResourceMainCulture = culture;
            settings.ResourcePrefix = prefix;
            _projectResourceFiles.Add(settings);
        }

        public void AddConnection(IConnectionSetting conn)
        {
            // Expects a ConnectionSetting instance. The as cast turns any other IConnectionSetting
            // implementation into a null list entry.
            _metaDataConnectionSettings.Add(conn as ConnectionSetting);
        }

        private async Task SerializeProjectFile()
        {
            // A new context is created for each save and disposed at the end, so no tracked state
            // carries over between calls.
            using (DrasaLioContext conn = _dbContextFactory.CreateDbContext())
            {
                // EF Core's Update begins tracking this object and the entities reachable from it
                // for saving. The UpdateRange calls below also mark each child collection
                // explicitly.
                conn.Update(this);

                // store all resources in the database
                conn.UpdateRange(_projectResourceFiles);

                // store all custom settings in the database
                conn.UpdateRange(_customUserSettings);

                // store all connections in the database
                conn.UpdateRange(_metaDataConnectionSettings);

                // store all user resources in the database
                this._userResources = UserResources.Values.Select(x => x as UserResource).ToList();
                conn.UpdateRange(this._userResources);
                // One SaveChangesAsync call commits every staged change together.
                await conn.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Loads the current project row into this instance. Each early return leaves the values
        /// Init set, so a missing or unreachable database quietly yields defaults.
        /// </summary>
        private async Task DeserializeProjectFile()
        {
            using (DrasaLioContext conn = _dbContextFactory.CreateDbContext())
            {
                // before loading, check that the database can be reached and holds a project
                try
                {
                    // If the database cannot be reached or has no project rows, the method returns
                    // and the defaults from Init stay in place.
                    if (!conn.Database.CanConnect() || !(await conn.Projects.AnyAsync()))
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception during this check is swallowed with the same outcome: the
                    // instance keeps its defaults.
                    return;
                }

                // load the defaults from the database
                ProjectInstance proj = await conn.Projects.FirstOrDefaultAsync(x => x.Id == conn.CurrentProj);
                if (proj == null)
                {
                    return;
                }
                // Values are copied from the loaded row's getters into this object's fields, so
                // setter rules such as the DemoVersionDays clamp are not re-applied. Two getters
                // do shape the copied value. DaysToCheckLicenseServer arrives capped at 30, so a
                // stored 45 becomes 30. AllowPasswordResets arrives false unless the row had all
                // four email settings filled.
                Id = proj.Id;
                _projectID = proj.ProjectID;
                _applicationName = proj.ApplicationName;
                _shortApplicationName = proj.ShortApplicationName;
                _applicationIcon = proj.ApplicationIcon;
                _logoImage = proj.LogoImage;
                _supportMultiLanguages = proj.SupportMultiLanguages;
                _defaultLanguage = proj.DefaultLanguage;
                _supportEmail = proj.SupportEmail;
                _salesEmail = proj.SalesEmail;
                _salesPhone = proj.SalesPhone;
                _supportURL = proj.SupportURL;
                _supportContactInfo = proj.SupportContactInfo;
                _knowledgebaseURL = proj.KnowledgebaseURL;
                _companyURL = proj.CompanyURL;
                _companyName = proj.CompanyName;
                _newsFeedURL = proj.NewsFeedURL;
                _demoVersionDays = proj.DemoVersionDays;
                _allowMultipleDataSources = proj.AllowMultipleDataSources;
                _defaultTable = proj.DefaultTable;
                _defaultDataGroup = proj.DefaultDataGroup;
                _defaultApplicationView = proj.DefaultApplicationView;
                _includeJoinsInWhereClause = proj.IncludeJoinsInWhereClause;
                _queryPerformsJoins = proj.QueryPerformsJoins;
                _defaultAutoAddDistinct = proj.DefaultAutoAddDistinct;
                _enableFavorites = proj.EnableFavorites;
                _displayAllDataGroup = proj.DisplayAllDataGroup;
                _displaySourceDatabaseField = proj._displaySourceDatabaseField;
                _disableSlideToggles = proj.DisableSlideToggles;
                _useApplicationViewsByDefault = proj.UseApplicationViewsByDefault;
                _useRtrimCollationForInMemoryJoins = proj.UseRtrimCollationForInMemoryJoins;
                _supportOnlineUpdates = proj.SupportOnlineUpdates;
                _onlineUpdatesURL = proj.OnlineUpdatesURL;
                _onlineUpdatesUsername = proj.OnlineUpdatesUsername;
                _onlineUpdatesPassword = proj.OnlineUpdatesPassword;
                _onlineUpdatesFile = proj.OnlineUpdatesFile;
                _maintenanceReminder = proj.MaintenanceReminder;
                _productCode = proj.ProductCode;
                _licenseFile = proj.LicenseFile;
                _daysToCheckLicenseServer = proj.DaysToCheckLicenseServer;
                _twitterID = proj.TwitterID;
                _facebookID = proj.FacebookID;
                _demoEmailFromAddress = proj.DemoEmailFromAddress;
                _demoEmailFromName = proj.DemoEmailFromName;
                _demoEmailSMTPServer = proj.DemoEmailSMTPServer;
                _demoEmailSMTPPort = proj.DemoEmailSMTPPort;
                _demoEmailUseSSL = proj.DemoEmailUseSSL;
                _demoEmailUserName = proj.DemoEmailUserName;
                _demoEmailPassword = proj.DemoEmailPassword;
                _usersCanRegister = proj.UsersCanRegister;
                _supportTenants = proj.SupportTenants;
                _tenantIDField = proj.TenantIDField;
                _tenantIDFieldType = proj.TenantIDFieldType;
                _allowAccessToReportsWhenNoAccessToFields = proj.AllowAccessToReportsWhenNoAccessToFields;
                _messagingPort = proj.MessagingPort;
                _sendTicketsToSupportEmail = proj.SendTicketsToSupportEmail;
                _encryptConnectionStrings = proj.EncryptConnectionStrings;
                _defaultConnectionString = proj.DefaultConnectionString;
                _defaultProvider = proj.DefaultProvider;
                _defaultHowToFilterUnfavoredTable = proj.DefaultHowToFilterUnfavoredTable;
                _impersonateSchedulerUser = proj.ImpersonateSchedulerUser;
                _alwaysAddDelimitersToNames = proj.AlwaysAddDelimitersToNames;
                _automaticValuesQuery = proj.AutomaticValuesQuery;
                _customerPortalURL = proj.CustomerPortalURL;
                _skipSchemaRetrieval = proj.SkipSchemaRetrieval;
                _useWithNolock = proj.UseWithNoLock;
                _allowPasswordResets = proj.AllowPasswordResets;
                _maxLoginAttempts = proj.MaxLoginAttempts;
                LogOffRedirect = proj.LogOffRedirect;
                OpenIdAuthority = proj.OpenIdAuthority;
                OpenIdClientId = proj.OpenIdClientId;
                OpenIdClientSecret = proj.OpenIdClientSecret;
                ADFSMetadataAddress = proj.ADFSMetadataAddress;
                ADFSRealm = proj.ADFSRealm;
                FacebookAppID = proj.FacebookAppID;
                FacebookAppSecret = proj.FacebookAppSecret;
                GoogleClientID = proj.GoogleClientID;
                GoogleClientSecret = proj.GoogleClientSecret;
                TwitterConsumerKey = proj.TwitterConsumerKey;
                TwitterConsumerSecret = proj.TwitterConsumerSecret;
                Timeout = proj.Timeout;
                EndUserHelpURL = proj.EndUserHelpURL;

                // Takes every ResourceSettings row the context exposes, without filtering by the
                // current project.
                _projectResourceFiles.Clear();
                foreach (ResourceSettings resSetting in conn.ResourceSettings)
                {
                    _projectResourceFiles.Add(resSetting);
                }
                _metaDataConnectionSettings.Clear();
                // Copies whatever connection entries the loaded row carries after the query.
                foreach (ConnectionSetting conn1 in proj._metaDataConnectionSettings)
                {
                    _metaDataConnectionSettings.Add(conn1);
                }
                // A stored resource is added only when its name is not already present. On
                // LoadSettings, an in-memory entry with the same name therefore wins over the
                // stored one. During Init the list was emptied first, so every stored name is
                // added.
                foreach (DrasaLio.ConfigurationManager.UserResource resource in conn.UserResources)
                {
                    if (!_userResources.Any(x => x.Name == resource.Name))
                    {
                        _userResources.Add(resource);
                    }
                }
            }
            
        }
        /// <summary>
        /// Ensures 18 named permission resources exist. Names already present, whether from the
        /// database or elsewhere, keep their existing rights, and missing ones are added with
        /// AccessRights.Full.
        /// </summary>
        private static void AddDefaultResources(List<UserResource> d)
        {
            List<string> defaultResources = new List<string>
            {
                "ChangePassword",
                "Formulas",
                "ImportExport",
                "Options",
                "ReportPreviewExport",
                "ReportPreviewEmail",
                "ReportPreviewFTP",
                "ReportPreviewPrint",
                "ReportWizardFieldMembership",
                "ReportWizardFieldProperties",
                "ReportWizardFiltering",
                "ReportWizardGeneralOptions",
                "ReportWizardGroupingSorting",
                "ReportWizardInformation",
                "ReportWizardRoles",
                "Scheduler",
                "TagEditor",
                "EmailOptions"
            };
            foreach (string resstring in defaultResources)
            {
                // Names are matched with string ==, which is ordinal and case-sensitive, so an
                // existing entry named scheduler does not count as Scheduler and a second entry
                // would be added.
                if (!d.Where((UserResource x) => x.Name == resstring).Any())
                {
                    d.Add(new UserResource(resstring, AccessRights.Full));
                }
            }
        }

        

        /// <summary>
        /// Builds a new instance through the dependency-injection constructor with no factory, so
        /// Init sets defaults and the standard resources without reading the database. Every
        /// setting is then copied from the source. The returned instance has no context factory of
        /// its own, so saving it needs an instance that does.
        /// </summary>
        public static ProjectInstance FromOldSettings(IServiceProvider services, IProjectSettings settings)
        {
            // GetService returns null for services that are not registered, and
            // LocateMainProjectFile handles that by falling back. settings.Authentication must be
            // non-null because its members are read directly, and ProjectInstance returns null
            // there. AllowPasswordResets stores only the raw flag, so copying it before the email
            // fields does not change its later result.
            ProjectInstance instance = new ProjectInstance(services.GetService < IEnvironmentSettings>(), services.GetService<IHostEnvironment>(), null, null)
            {
                ProjectID = settings.ProjectID,
                AllowAccessToReportsWhenNoAccessToFields = settings.AllowAccessToReportsWhenNoAccessToFields,
                AllowMultipleDataSources = settings.AllowMultipleDataSources,
                AllowPasswordResets = settings.AllowPasswordResets,
                ApplicationIcon = settings.ApplicationIcon,
                ApplicationName = settings.ApplicationName,
                AutomaticValuesQuery = settings.AutomaticValuesQuery,
                LogOffRedirect = settings.Authentication.LogOffRedirect,
                OpenIdAuthority = settings.Authentication.OpenIdAuthority,
                OpenIdClientId = settings.Authentication.OpenIdClientId,
                OpenIdClientSecret = settings.Authentication.OpenIdClientSecret,
                ADFSMetadataAddress = settings.Authentication.ADFSMetadataAddress,
                ADFSRealm = settings.Authentication.ADFSRealm,
                FacebookAppID = settings.Authentication.FacebookAppID,
                FacebookAppSecret = settings.Authentication.FacebookAppSecret,
                GoogleClientID = settings.Authentication.GoogleClientID,
                GoogleClientSecret = settings.Authentication.GoogleClientSecret,
                TwitterConsumerKey = settings.Authentication.TwitterConsumerKey,
                TwitterConsumerSecret = settings.Authentication.TwitterConsumerSecret,
                Timeout = settings.Authentication.Timeout,
                CompanyName = settings.CompanyName,
                CompanyURL = settings.CompanyURL,
                CustomerPortalURL = settings.CustomerPortalURL,
            };

            // The as cast keeps only CustomProjectSetting instances; any other
            // ICustomProjectSetting implementation becomes a null entry. The list was empty before
            // this call.
            instance._customUserSettings.AddRange(settings.CustomUserSettings.Select(x => x.Value as CustomProjectSetting));
            instance.DefaultApplicationView = settings.DefaultApplicationView;
            instance.DefaultAutoAddDistinct = settings.DefaultAutoAddDistinct;
            instance.DefaultConnectionString = settings.DefaultConnectionString;
            instance.DefaultDataGroup = settings.DefaultDataGroup;
            // Copying this field sets the enum explicitly, replacing the zero value Init left in
            // place.
            instance.DefaultHowToFilterUnfavoredTable = settings.DefaultHowToFilterUnfavoredTable;
            instance.DefaultLanguage = settings.DefaultLanguage;
            instance.DefaultProvider = settings.DefaultProvider;
            instance.DefaultTable = settings.DefaultTable;
            instance.DemoEmailFromAddress = settings.DemoEmailFromAddress;
            instance.DemoEmailFromName = settings.DemoEmailFromName;
            instance.DemoEmailPassword = settings.DemoEmailPassword;
            instance.DemoEmailSMTPPort = settings.DemoEmailSMTPPort;
            instance.DemoEmailSMTPServer = settings.DemoEmailSMTPServer;
            instance.DemoEmailUserName = settings.DemoEmailUserName;
            instance.DemoEmailUseSSL = settings.DemoEmailUseSSL;
            // Goes through the clamping setter, so a source value of 90 or 0 arrives as 60.
            instance.DemoVersionDays = settings.DemoVersionDays;
            instance.DisplayAllDataGroup = settings.DisplayAllDataGroup;
            instance.EnableFavorites = settings.EnableFavorites;
            instance.EncryptConnectionStrings = settings.EncryptConnectionStrings;
            instance.FacebookID = settings.FacebookID;
            instance.ImpersonateSchedulerUser = settings.ImpersonateSchedulerUser;
            instance.IncludeJoinsInWhereClause = settings.IncludeJoinsInWhereClause;
            instance.KnowledgebaseURL = settings.KnowledgebaseURL;
            // The setter turns a null or whitespace logo path into an empty string, and
            // ApplicationIcon above was normalised the same way.
            instance.LogoImage = settings.LogoImage;
            instance.MaintenanceReminder = settings.MaintenanceReminder;
            instance.MaxLoginAttempts = settings.MaxLoginAttempts;
            instance.DisplaySourceDatabaseField = settings.DisplaySourceDatabaseField;
            instance.DisableSlideToggles = settings.DisableSlideToggles;
            instance.MessagingPort = settings.MessagingPort;
            instance.NewsFeedURL = settings.NewsFeedURL;
            instance.OnlineUpdatesFile = settings.OnlineUpdatesFile;
            instance.OnlineUpdatesPassword = settings.OnlineUpdatesPassword;
            instance.OnlineUpdatesURL = settings.OnlineUpdatesURL;
            instance.OnlineUpdatesUsername = settings.OnlineUpdatesUsername;
            // Appended to the empty list that Init created, with the same as-cast rule as the
            // custom settings.
            instance._projectResourceFiles.AddRange(settings.ProjectResourceFiles.Select(x => x as ResourceSettings));
            instance.QueryPerformsJoins = settings.QueryPerformsJoins;
            instance.SalesEmail = settings.SalesEmail;
            instance.SalesPhone = settings.SalesPhone;
            instance.SendTicketsToSupportEmail = settings.SendTicketsToSupportEmail;
            instance.ShortApplicationName = settings.ShortApplicationName;
            instance.SkipSchemaRetrieval = settings.SkipSchemaRetrieval;
            instance.SupportContactInfo = settings.SupportContactInfo;
            instance.SupportEmail = settings.SupportEmail;
            instance.SupportMultiLanguages = settings.SupportMultiLanguages;
            instance.SupportOnlineUpdates = settings.SupportOnlineUpdates;
            instance.SupportTenants = settings.SupportTenants;
            instance.SupportURL = settings.SupportURL;
            instance.TenantIDField = settings.TenantIDField;
            instance.TenantIDFieldType = settings.TenantIDFieldType;
            instance.TwitterID = settings.TwitterID;
            instance.UseApplicationViewsByDefault = settings.UseApplicationViewsByDefault;
            // Clearing removes the 18 standard resources Init added, so the result holds only the
            // source's resources. The UserResources cache has not been built yet, so its first
            // read reflects this new list.
            instance._userResources.Clear();
            instance._userResources.AddRange(settings.UserResources.Select(x => x.Value as UserResource));
            instance.UsersCanRegister = settings.UsersCanRegister;
            instance.UseRtrimCollationForInMemoryJoins = settings.UseRtrimCollationForInMemoryJoins;
            instance.UseWithNoLock = settings.UseWithNoLock;
            // Values with no copy step here, such as ProductCode, LicenseFile,
            // DaysToCheckLicenseServer and EndUserHelpURL, keep what Init gave them. For example,
            // ProductCode stays SQD and LicenseFile stays SFQuery.lic.
            return instance;
        }
    }
}
