using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Security.Principal;

namespace DrasaLio.Web
{
	/// <summary>
	/// The settings of the configuration page: the application's, the project's and the current user's.
	/// </summary>
	public class ConfigurationSettingsModel
	{
		private string _username;

		public ConfigurationSettingsModel(IProjectSettings project, IApplicationSettings application, IUserSettingsCollection users, IIdentity identity, ISecurity security, ILocalizer localizer, IConnectionManager connectionmanager, IPluginRepository plugins, IDistributedCache sessioncache, IServiceProvider services)
		{
			_username = identity.Name;
			Application = new ApplicationSettingsModel(application);
			Project = new ProjectSettingsModel(project);
			User = new UserSettingsModel(users[_username], security, localizer, users, project);
			CurrentDataSource = RequestHelper.GetContextPropertiesForUser(sessioncache, _username, security)?.Datasource;
		}

		public ConfigurationSettingsModel()
		{
			Application = new ApplicationSettingsModel();
			Project = new ProjectSettingsModel();
			User = new UserSettingsModel();
		}

		public void SetUserName(string username)
		{
			_username = username;
		}

		/// <summary>
		/// Writes the application's and the user's settings back; the project's settings are changed on the project pages.
		/// </summary>
		public void SetModelProperties(IApplicationSettings application, IProjectSettings project, IUserSettingsCollection users)
		{
			Application.SetModelProperties(application);
			User.SetModelProperties(users[_username]);
		}

		public ApplicationSettingsModel Application { get; set; }
		public ProjectSettingsModel Project { get; set; }
		public UserSettingsModel User { get; set; }
		public string CurrentDataSource { get; set; }
	}
}
