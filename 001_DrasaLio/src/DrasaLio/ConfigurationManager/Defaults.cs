/*
 * Holds fixed names and limits shared by the configuration code: folder and file names for
 * application and project data, connection names, executable names, the keys looked up in the
 * parsed command-line parameters, and product, demo and messaging values. The parameter keys are
 * all lower case, matching the keys EnvironmentSettings lower-cases when it parses the process
 * arguments, so a key with capitals here would not match an argument.
 */
namespace DrasaLio.ConfigurationManager
{
    public static class Defaults
    {
        /// <summary>
        /// These are static readonly fields, so their values are read at run time, while the const
        /// members further down are copied into each calling assembly when that assembly is
        /// compiled.
        /// </summary>
        public static readonly string ApplicationDataFolder = "App_Data";

        public static readonly string ProjectDataFolder = "Project_Data";

        public static readonly string PluginsFolder = "Plugins";

        public static readonly string FunctionsFolder = "Functions";

        public static readonly string ReportsDataFolder = "Reports";

        public static readonly string TemplatesDataFolder = "Templates";

        public static readonly string TagsFileName = "tags.xml";

        public static readonly string SchedulesDataFolder = "Schedules";

        public static readonly string LicensesFolder = "Licenses";

        /// <summary>
        /// EnvironmentSettings combines this folder name with the application directory to build
        /// ResourcesDirectory.
        /// </summary>
        public static readonly string ResourcesFolder = "Resources";

        public static readonly string SchedulesFileName = "schedules.xml";

        public static readonly string ProjectFileName = "settings.xml";

        public static readonly string SecurityConnectionName = "security";

        public static readonly string FormulasConnectionName = "formulas";

        public static readonly string TagsConnectionName = "tags";

        public static readonly string ApplicationSettingsFileName = "ApplicationSettings.xml";

        public static readonly string UserSettingsFileName = "UserSettings.xml";

        public static readonly string CommandLineExe = "sfquery.exe";

        public static readonly string CommandLineExe32Bit = "sfquery32.exe";

        public static readonly string DesktopUIExe = "SQ WPF.exe";

        public static readonly string DefaultTheme = "Default";

        public static readonly string ResourcePrefix = "Resources";

        public static readonly string MainCulture = "en";

        /// <summary>
        /// Command-line keys are matched against argument names lower-cased during parsing, so each
        /// stays lower case.
        /// </summary>
        public static readonly string ProjectParameter = "project";

        /// <summary>
        /// When an argument with this key is supplied, its value replaces both the host content
        /// root and the AppDomain base directory as the application root in EnvironmentSettings.
        /// </summary>
        public static readonly string ApplicationRootParameter = "approot";

        public static readonly string ApplicationSettingsParameter = "appsettings";

        public static readonly string ScheduleIDParameter = "scheduleid";

        public static readonly string UsernameParameter = "username";

        public static readonly string PasswordParameter = "password";

        public static readonly string DatasourceParameter = "datasource";

        public static readonly string LogFileParameter = "logfile";

        public static readonly string UserTokenParameter = "token";

        public static readonly string ReportToRunParameter = "reporttorun";

        public static readonly string SupportIFramesParameter = "supportiframes";

        public static readonly string UseTableLayoutParameter = "usetablelayout";

        public static readonly string SchedulerConnectionStringParameter = "schedulerconnectionstring";

        public static readonly string FileTypeParameter = "filetype";

        /// <summary>
        /// This is the only member with a setter, and the setter is internal, so code in the same
        /// assembly can replace the value at run time while outside callers can only read it.
        /// </summary>
        public static string AppDataConnectionType { get; internal set; } = "AppDataConnectionType";

        /// <summary>
        /// Changing any const below means rebuilding every assembly that uses it, because the
        /// compiler inlines const values at each use.
        /// </summary>
        public const string ApplicationName = "DrasaLio";
        public const string SupportEmail = "";
        public const string SalesEmail = "";
        public const string SalesPhone = "";
        public const string SupportFax = "";
        public const string SupportURL = "";
        public const string KnowledgebaseURL = "";
        public const string CompanyURL = "";
        public const string CompanyName = "";
        public const string NewsFeedURL = "";
        public const int DemoVersionDays = 30;
        public const int MaximumDemoVersionDays = 60;
        public const string OnlineUpdatesFile = "files.xml";

        public const string ProductCode = "SQD";
        public const string LicenseFile = "SFQuery.lic";
        public const int DaysToCheckLicenseServer = 1;
        public const string TwitterID = "";
        public const string FacebookID = "";
        public const string DemoEmailFromAddress = "";
        public const string DemoEmailFromName = "";
        public const string DemoEmailSMTPServer = "";
        public const int DemoEmailSMTPPort = 25;

        /// <summary>
        /// The port is kept as text, so callers that need a number must parse it.
        /// </summary>
        public const string MessagingPort = "1555";

        /// <summary>
        /// This connection string goes with DefaultProvider below, which names the
        /// System.Data.SQLite provider, so it uses that provider's Data Source syntax.
        /// </summary>
        public const string DefaultConnectionString = @"Data Source=SQData.dat";

        public const string DefaultProvider = @"System.Data.SQLite";

        public const string DisplayColumnSuffix = "_Display";

    }
}
