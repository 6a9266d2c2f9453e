using DrasaLio.ConfigurationManager;
using System;

namespace DrasaLio.Web
{
	/// <summary>
	/// The project settings that the configuration page shows.
	/// </summary>
	public class ProjectSettingsModel : WrapperBase<IProjectSettings>
	{
		public ProjectSettingsModel(IProjectSettings underlyingmodel)
			: base(underlyingmodel)
		{
		}

		public ProjectSettingsModel() : base()
		{
		}

		public Guid ProjectID { get; set; }
		public string ApplicationName { get; set; }
		public string ShortApplicationName { get; set; }
		public string ApplicationIcon { get; set; }
		public string LogoImage { get; set; }
		public bool SupportMultiLanguages { get; set; }
		public string DefaultLanguage { get; set; }
		public string SupportEmail { get; set; }
		public string SupportURL { get; set; }
		public string KnowledgebaseURL { get; set; }
		public string EndUserHelpURL { get; set; }
		public string CompanyName { get; set; }
		public string CompanyURL { get; set; }
		public bool AllowMultipleDataSources { get; set; }
		public bool EnableFavorites { get; set; }
		public bool DisplayAllDataGroup { get; set; }
		public bool DisplaySourceDatabaseField { get; set; }
		public bool DisableSlideToggles { get; set; }
		public bool UsersCanRegister { get; set; }
		public bool SupportTenants { get; set; }
		public bool AllowPasswordResets { get; set; }
		public bool AutomaticValuesQuery { get; set; }
	}
}
