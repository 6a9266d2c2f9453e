/*
 * Declares the configuration contracts the rest of the program codes against: application,
 * project, environment, user, e-mail, connection, resource and authentication settings, plus the
 * enums they use. IConfigurationSettings is the root that groups the application, environment,
 * project and user settings with a dictionary of custom properties. Several settings types carry
 * paired Serialize/Deserialize members, so one type both writes and reads its own XML. Writing
 * goes through LINQ to XML (XElement) while reading goes through the DOM (XmlElement or XmlNode),
 * so an implementation touches both XML APIs.
 */
using Microsoft.Win32;
using System;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataEngine;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Security.Cryptography;
using DrasaLio.Scheduling;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using DrasaLio.Collections;
using DrasaLio.Security;

namespace DrasaLio.ConfigurationManager
{
	/// <summary>
	/// Chooses how fields from unfavored tables go into a generated query: in the WHERE clause, in
	/// a JOIN, or in a JOIN only for an unfavored parent or child, falling back to WHERE or a
	/// subquery. Each Description attribute holds the caption text for its option.
	/// </summary>
	[Description("How to use fields in unfavored tables.")]
	public enum HowToFilterUnfavoredTable
	{
		[Description("WHERE clause")]
		IncludeInWhere,
		[Description("JOIN clause")]
		IncludeInJoin,
		[Description("JOIN clause if unfavored parent table, WHERE clause otherwise")]
		IncludeInJoinUnfavoredParentOtherwiseInWhere,
		[Description("JOIN clause if unfavored child table, WHERE clause otherwise")]
		IncludeInJoinUnfavoredChildOtherwiseInWhere,
		[Description("JOIN clause if unfavored parent table, subquery otherwise")]
		IncludeInJoinUnfavoredParentOtherwiseInSubquery,
		[Description("JOIN clause if unfavored child table, subquery otherwise")]
		IncludeInJoinUnfavoredChildOtherwiseInSubquery
	}

	/// <summary>
	/// Application-wide paths, connection names and flags; most members are read-only, and only the
	/// settable ones can be changed before StoreSettings persists them and reports success as a
	/// bool.
	/// </summary>
	public interface IApplicationSettings
	{
		string ApplicationSettingsFile { get; }
		string ApplicationDataDirectory { get; }
		bool NeedSetup { get; }
		IResourceSettings MainResourceSettings{ get; }
		string ReportsDataFolder { get; }
		string TemplatesDataFolder { get; }
		string SchedulerDataFolder { get; }
		string SchedulerSettingsFile { get; }
		string SchedulerJobStore { get; }
		string SecurityProviderFile { get; }
		string FormulasProviderFile { get; }
		string TagsProviderFile { get; }
		string SecurityConnectionName { get; }
		string FormulasConnectionName { get; }
		string TagsConnectionName { get; }
		string PluginsFolder { get; }
		string FunctionsFolder { get; }
		bool SendSummaryQueries { get; set; }
		/// <summary>
		/// Connection entries defined at application level, as opposed to the project's metadata
		/// connections in IProjectSettings.
		/// </summary>
		System.Collections.Generic.IList<IConnectionSetting> ConnectionSettings { get; }
		string Version { get; }
		string ConfigurationValue { get; set; }
		string LogoPath { get; set; }
		bool UseCachedReportData { get; set; }
		bool UseActiveDirectoryAuthentication { get; set; }
		string ActiveDirectoryDomain { get; set; }
		int SplitQueryMemoryLimit { get; set; }
		bool StoreSettings();
		string LicensesDirectory{ get; }
		bool EnableUsageTracking{ get; }
	}

	/// <summary>
	/// External sign-in settings: federation metadata and realm, an OpenID authority and client,
	/// and keys for social logins, plus a Timeout. Serialize appends its data under a
	/// caller-supplied parent XElement rather than returning a new element.
	/// </summary>
	public interface IAuthenticationSettings
	{
		string ADFSMetadataAddress
		{
			get;
			set;
		}
		string ADFSRealm
		{
			get;
			set;
		}
		string LogOffRedirect
		{
			get;
			set;
		}
		string OpenIdAuthority
		{
			get;
			set;
		}
		string OpenIdClientId
		{
			get;
			set;
		}
		string OpenIdClientSecret
		{
			get;
			set;
		}
		string FacebookAppID
		{
			get;
			set;
		}
		string FacebookAppSecret
		{
			get;
			set;
		}
		string GoogleClientID
		{
			get;
			set;
		}
		string GoogleClientSecret
		{
			get;
			set;
		}
		string TwitterConsumerKey
		{
			get;
			set;
		}
		string TwitterConsumerSecret
		{
			get;
			set;
		}
		int Timeout
		{
			get;
			set;
		}
		void Serialize(System.Xml.Linq.XElement parent);
		void Deserialize(XmlElement item);
	}
	/// <summary>
	/// Root object tying the separate settings areas together; CustomProperties is a mutable
	/// dictionary, so callers can add entries at run time.
	/// </summary>
	public interface IConfigurationSettings
	{
		#region proporties
		IApplicationSettings Application { get; }
		Dictionary<string, Object> CustomProperties { get; }
		IEnvironmentSettings Environment { get; }
		IProjectSettings Project { get; }
		IUserSettingsCollection Users { get; }
		#endregion
	}
	/// <summary>
	/// One named connection string with its provider; Encrypt is kept with the entry. Serialize
	/// returns a fresh XElement, and Deserialize reads the same data back from a DOM XmlElement.
	/// </summary>
	public interface IConnectionSetting
	{
		//properties
		string ConnectionString { get; set; }
		string Name { get; set; }
		string ProviderName { get; set; }
		bool Encrypt { get; set; }
		//methods
		XElement Serialize();
		void Deserialize(XmlElement item);
	}
	/// <summary>
	/// Describes one custom project setting by name, caption, type and default value, all held as
	/// strings.
	/// </summary>
	public interface ICustomProjectSetting
	{
		string Caption
		{
			get;
			set;
		}
		string DefaultValue
		{
			get;
			set;
		}
		string Name
		{
			get;
			set;
		}
		string Type
		{
			get;
			set;
		}
	}
	/// <summary>
	/// Mail account settings for sending, with optional POP-before-SMTP fields and a flag marking
	/// them as the global default. Serialize writes into the given XElement; Deserialize accepts
	/// any XmlNode.
	/// </summary>
	public interface IEmailSettings {
		//properties
		string Address { get; set; }
		//methods
		void Deserialize(XmlNode node);
		string Name { get; set; }
		string Password { get; set; }
		bool PopBeforeSMTP { get; set; }
		int PopPort { get; set; }
		string PopServer { get; set; }
		int Port { get; set; }
		bool RequiresAuthentication { get; set; }
		void Serialize(XElement xe);
		string ServerAddress { get; set; }
		DrasaLio.Mail.MailTransportType TransportType { get; set; }
		string UserName { get; set; }
		bool UseSSL { get; set; }
		string ReplyAddress { get; set; }
		bool GlobalDefaultSettings { get; set; }
	}
	/// <summary>
	/// Read-only facts about the running process: directories, a machine identifier and the startup
	/// parameters as a read-only dictionary; only UseWebReportStorage can be changed.
	/// </summary>
	public interface IEnvironmentSettings
	{
		//properties
		string ApplicationDirectory { get; }
		string ApplicationExecutableDirectory { get; }
		string ResourcesDirectory { get; }
		string MachineID { get; }
		ReadOnlyDictionary<string, string> Parameters { get; }
		bool UseWebReportStorage { get; set; }
	}
	/// <summary>
	/// Project-level settings loaded and stored as a unit through LoadSettings and StoreSettings,
	/// each returning a success flag. It bundles branding, licensing, registry, query-generation
	/// defaults, mail, tenant and update options, and also holds the resource files, metadata
	/// connections, custom settings and user resources keyed by name.
	/// </summary>
	public interface IProjectSettings
	{
		Dictionary<string, ICustomProjectSetting> CustomUserSettings { get; }
		string ProjectFile { get; }
		Guid ProjectID { get; }
		IList<IResourceSettings> ProjectResourceFiles { get; }
		IList<IConnectionSetting> MetaDataConnectionSettings { get; }
		Dictionary<string, IUserResource> UserResources { get; }
		bool StoreSettings();
		bool LoadSettings();
		/// <summary>
		/// Adds a resource file described by its prefix and culture to ProjectResourceFiles.
		/// </summary>
		void AddProjectResourceFile(string prefix, string culture);
		string PluginsFolder { get; }
		string FunctionsFolder { get; }

		string ProductCode { get; }
		string LicenseFile { get; }
		string RegistryKeyRoot { get; }
		string RegistryKeyRegistration { get; }
		int DaysToCheckLicenseServer { get; }
		string ApplicationName { get; set; }
		string ShortApplicationName { get; set; }
		string ApplicationIcon { get; set; }
		string LogoImage { get; set; }
		bool SupportMultiLanguages { get; set; }
		string DefaultLanguage { get; set; }
		HowToFilterUnfavoredTable DefaultHowToFilterUnfavoredTable { get; set; }
		string SupportEmail { get; set; }
		string SalesEmail { get; set; }
		string SalesPhone { get; set; }
		string SupportURL { get; set; }
		string SupportContactInfo { get; set; }
		string KnowledgebaseURL { get; set; }
		string CompanyURL { get; set; }
		string CompanyName { get; set; }
		string NewsFeedURL { get; set; }
		int DemoVersionDays { get; set; }
		bool AllowMultipleDataSources { get; set; }
		string DefaultTable { get; set; }
		string DefaultDataGroup { get; set; }
		string DefaultApplicationView { get; set; }
		bool IncludeJoinsInWhereClause { get; set; }
		bool QueryPerformsJoins { get; set; }
		bool DefaultAutoAddDistinct { get; set; }
		bool EnableFavorites { get; set; }
		bool DisplayAllDataGroup { get; set; }
		bool DisplaySourceDatabaseField { get; set; }
		bool DisableSlideToggles { get; set; }
		bool UseApplicationViewsByDefault { get; set; }
		bool UseRtrimCollationForInMemoryJoins { get; set; }
		bool SupportOnlineUpdates { get; set; }
		string OnlineUpdatesURL { get; set; }
		string OnlineUpdatesUsername { get; set; }
		string OnlineUpdatesPassword { get; set; }
		string OnlineUpdatesFile { get; set; }
		bool MaintenanceReminder { get; set; }
		string FacebookID { get; set; }
		string TwitterID { get; set; }
		string EndUserHelpURL { get; set; }
		string DemoEmailFromAddress { get; set; }
		string DemoEmailFromName { get; set; }
		string DemoEmailSMTPServer { get; set; }
		int DemoEmailSMTPPort { get; set; }
		bool DemoEmailUseSSL { get; set; }
		string DemoEmailUserName { get; set; }
		string DemoEmailPassword { get; set; }
		bool UsersCanRegister { get; set; }
		bool SupportTenants { get; set; }
		string TenantIDField { get; set; }
		string TenantIDFieldType { get; set; }
		bool AllowAccessToReportsWhenNoAccessToFields { get; set; }
		string MessagingPort { get; set; }
		bool SendTicketsToSupportEmail { get; set; }
		bool EncryptConnectionStrings { get; set; }
		string DefaultConnectionString { get; set; }
		string DefaultProvider { get; set; }
		bool ImpersonateSchedulerUser{ get; set; }
		bool AutomaticValuesQuery{ get; set; }
		string CustomerPortalURL { get; set; }
		bool UseWithNoLock { get; set; }
		bool AllowPasswordResets { get; set; }
		IAuthenticationSettings Authentication { get; }
		bool SkipSchemaRetrieval { get; set; }
		int MaxLoginAttempts{ get; set; }
	}
	/// <summary>
	/// Describes a resource source by prefix and culture; ResourcePath is read-only and is not set
	/// directly.
	/// </summary>
	public interface IResourceSettings
	{
		void Deserialize(XmlNode node);
		string LocaleMainCulture { get; set; }
		string ResourceMainCulture { get; set; }
		string ResourcePath { get; }
		string ResourcePrefix { get; set; }
		void Serialize(XElement xe);
	}
	/// <summary>
	/// Supplies the current user and data source as delegates, so each read is evaluated at call
	/// time rather than fixed when the settings object is created.
	/// </summary>
	public interface IUserContextSettings
	{
		Func<string> CurrentDatasource { get; set; }
		Func<string> CurrentUser { get; set; }
	}
	/// <summary>
	/// Access rights granted on one named resource; the getters carry Description attributes for
	/// the resource name and its rights.
	/// </summary>
	[Description("The interface for user resources.")]
	public interface IUserResource
	{
		string Name { [Description("The name for this resource.")] get;set;}
		AccessRights Rights { [Description("The rights for this resource.")] get;set;}
		//methods
		System.Xml.Linq.XElement Serialize();
		void Deserialize(System.Xml.XmlElement item);
	}
	/// <summary>
	/// Per-user preferences, saved through StoreSettings. The nullable Guid defaults let each
	/// template kind stay unset. CustomSettings uses FixedElementDictionary instead of an ordinary
	/// dictionary.
	/// </summary>
	public interface IUserSettings
	{
		//properties
		Collections.FixedElementDictionary<string, Object> CustomSettings { get; }
		bool DisplayRealFieldNames { get; set; }
		bool PreviewAppearsInNewWindow { get; set; }
		bool EnableInteractiveChartPreview { get; set; }
		bool Use24HourTime { get; set; }
		Guid? DefaultQuickTemplate { get; set; }
		Guid? DefaultCrossTabTemplate { get; set; }
		Guid? DefaultChartTemplate { get; set; }
		Guid? DefaultLabelTemplate { get; set; }
		string Theme { get; set; }
		string DefaultDataSource { get; set; }
		LengthUnit LengthUnits { get; set; }
		IEmailSettings Email { get; }
		//methods
		bool StoreSettings();
		string Username { get; }
		IResourceSettings MainResourceSettings { get; }
		string UserSettingsFile {get;}
	}
	/// <summary>
	/// Looks up settings by username and exposes the shared default e-mail settings.
	/// </summary>
	public interface IUserSettingsCollection
	{
		IUserSettings this[string username] { get; }
		IEmailSettings DefaultSettings { get; }
	}
	/// <summary>
	/// Shared XML reader and writer settings, so every caller parses and writes XML the same way.
	/// </summary>
	public interface IUtilityObjects
	{
		//properties
		XmlReaderSettings XmlReaderSettings { get; }
		XmlWriterSettings XmlWriterSettings { get; }
	}
	public enum LengthUnit
	{
		[Description("ENUM_CAP_CENTIMETERS")]
		Centimeters,
		[Description("ENUM_CAP_INCHES")]
		Inches,
	}

}
