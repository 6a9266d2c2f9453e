using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml;
using DrasaLio.EFData;
using Microsoft.EntityFrameworkCore;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// The settings of each user, read from the app database the first time they are asked for.
    /// </summary>
    public class UserSettingsCollection : IUserSettingsCollection
    {
        private readonly IDbContextFactory<DrasaLioAppContext> _dbFactory;
        private readonly IProjectSettings _project;
        private readonly IApplicationSettings _application;
        private readonly ConcurrentDictionary<string, UserSettings> _users = new ConcurrentDictionary<string, UserSettings>(StringComparer.OrdinalIgnoreCase);

        public UserSettingsCollection(IDbContextFactory<DrasaLioAppContext> dbFactory, IProjectSettings project, IApplicationSettings application)
        {
            _dbFactory = dbFactory;
            _project = project;
            _application = application;
        }

        public IUserSettings this[string username]
        {
            get
            {
                return _users.GetOrAdd(username ?? string.Empty, name =>
                {
                    UserSettings settings = new UserSettings(name, _dbFactory, _project, _application);
                    settings.LoadSettings();
                    return settings;
                });
            }
        }

        /// <summary>
        /// The e-mail settings a user marked as the default for everyone, or null if no user did.
        /// </summary>
        public IEmailSettings DefaultSettings
        {
            get
            {
                using (DrasaLioAppContext context = _dbFactory.CreateDbContext())
                {
                    foreach (string username in context.UserSettings.Select(x => x.UserName).ToList())
                    {
                        IEmailSettings email = this[username].Email;
                        if (email.GlobalDefaultSettings)
                        {
                            return email;
                        }
                    }
                }
                return null;
            }
        }
    }
}
