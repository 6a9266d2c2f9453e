using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Plugins;
using DrasaLio.Storage;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Security
{
    /// <summary>
    /// Logs users in and out (each logged in user holds a licence seat) and answers
    /// access questions from the users, roles, tenants and resource permissions.
    /// </summary>
    public class Security : ISecurity
    {
        private readonly ILicenseManager _licenseManager;
        private readonly IPluginRepository _plugins;
        private readonly IUserContextSettings _context;
        private readonly IDbContextFactory<DrasaLioAppContext> _dbContextFactory;
        private readonly ILogger _logger;
        private readonly object _permissionsLock = new object();
        private List<Permission> _permissions = new List<Permission>();

        public IUserCollection Users { get; }
        public IRoleCollection Roles { get; }
        public ITenantCollection Tenants { get; }

        /// <summary>
        /// The provider of a legacy security database; its users, roles and tenants are
        /// imported when the application database has none.
        /// </summary>
        public IProvider Provider { get; set; }

        public User CurrentUser
        {
            get
            {
                string userName = _context?.CurrentUser?.Invoke();
                if (string.IsNullOrEmpty(userName))
                {
                    return null;
                }
                return FindUser(userName);
            }
        }

        public Role EveryoneRole
        {
            get { return Roles[SpecialNames.EveryoneRoleName]; }
        }

        public Role AdministratorRole
        {
            get { return Roles[SpecialNames.AdministratorRoleName]; }
        }

        public Role TenantAdministratorRole
        {
            get { return Roles[SpecialNames.TenantAdministratorRoleName]; }
        }

        public Security(IUserCollection users, IRoleCollection roles, ITenantCollection tenants, ILicenseManager licenseManager,
            IPluginRepository plugins, IUserContextSettings context, IDbContextFactory<DrasaLioAppContext> dbContextFactory, ILogger<Security> logger)
        {
            Users = users;
            Roles = roles;
            Tenants = tenants;
            _licenseManager = licenseManager;
            _plugins = plugins;
            _context = context;
            _dbContextFactory = dbContextFactory;
            _logger = logger;
            ReloadSecurity();
        }

        #region Login

        public LoginResult Login(string userName, string password)
        {
            _logger.InfoFormat("Login requested for user {0}", userName);

            if (string.IsNullOrWhiteSpace(userName))
            {
                return LoginResult.UserNotFound;
            }

            if (!HandleBeforeLogin(userName))
            {
                _logger.InfoFormat("Security plugin refused the login of user {0}", userName);
                return LoginResult.PluginFailed;
            }

            User user = FindUser(userName);
            if (user == null)
            {
                _logger.InfoFormat("User {0} not found", userName);
                return LoginResult.UserNotFound;
            }

            if (!user.VerifyPassword(password))
            {
                _logger.InfoFormat("Incorrect password for user {0}", userName);
                return LoginResult.IncorrectPassword;
            }

            if (!user.Active)
            {
                _logger.InfoFormat("User {0} is inactive", userName);
                return LoginResult.InactiveUser;
            }

            if (GetLoggedInUsers().Any(x => string.Equals(x, user.Name, StringComparison.OrdinalIgnoreCase)))
            {
                _logger.InfoFormat("User {0} is already logged in", userName);
                return LoginResult.UserAlreadyLoggedIn;
            }

            if (IsTenantLicenseLimitReached(user))
            {
                _logger.InfoFormat("The licence limit of the tenant of user {0} is reached", userName);
                return LoginResult.UserLimitReached;
            }

            if (!_licenseManager.Login(user))
            {
                return LoginResult.TooManyUsers;
            }

            if (!HandleAfterLogin(user))
            {
                _logger.InfoFormat("Security plugin refused the login of user {0}", userName);
                _licenseManager.Logout(user);
                return LoginResult.PluginFailed;
            }

            user.IsFirstLogin = user.LastLogin == null;
            user.LastLogin = DateTime.Now;
            Users.SaveItem(user);

            ContextHelper.SetContextValue(ContextHelper.CurrentUser, user.Name);
            _logger.InfoFormat("User {0} logged in", user.Name);
            return LoginResult.Success;
        }

        public void Logout(User user)
        {
            if (user == null)
            {
                return;
            }
            _licenseManager.Logout(user);
        }

        public IList<string> GetLoggedInUsers()
        {
            return _licenseManager.GetLoggedInUsers();
        }

        /// <summary>
        /// True if a tenant of the user has a licence limit and that many of its users are logged in.
        /// </summary>
        private bool IsTenantLicenseLimitReached(User user)
        {
            List<Tenant> limited = user.Tenants.Where(x => x != null && x.LicenseLimit > 0).ToList();
            if (limited.Count == 0)
            {
                return false;
            }

            List<User> loggedIn = GetLoggedInUsers().Select(FindUser).Where(x => x != null).ToList();
            return limited.Any(t => loggedIn.Count(u => u.HasTenant(t)) >= t.LicenseLimit);
        }

        /// <summary>
        /// Asks each application plug-in whether the user may log in before the user is looked up.
        /// </summary>
        public bool HandleBeforeLogin(string userName)
        {
            bool result = true;
            if (_plugins?.Application == null)
            {
                return result;
            }
            foreach (var plugin in _plugins.Application.Instances)
            {
                _logger.InfoFormat("Calling BeforeLogin method of plugin {0}", plugin.Metadata.Name);
                try
                {
                    result = result && plugin.Value.BeforeLogin(userName);
                    _logger.InfoFormat("Plugin BeforeLogin method returned {0}", result.ToString());
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Plugin method threw exception: {0}", ex.ToString());
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Asks each application plug-in whether the found user may go on after the checks of the login.
        /// </summary>
        public bool HandleAfterLogin(User foundUser)
        {
            bool result = true;
            if (_plugins?.Application == null)
            {
                return result;
            }
            foreach (var plugin in _plugins.Application.Instances)
            {
                _logger.InfoFormat("Calling AfterLogin method of plugin {0}", plugin.Metadata.Name);
                try
                {
                    result = result && plugin.Value.AfterLogin(foundUser);
                    _logger.InfoFormat("Plugin AfterLogin method returned {0}", result.ToString());
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Plugin method threw exception: {0}", ex.ToString());
                    result = false;
                }
            }
            return result;
        }

        private User FindUser(string userName)
        {
            return Users[userName] ?? Users.FirstOrDefault(x => string.Equals(x.Name, userName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Access

        public bool IsCurrentUserInRole(IList<Role> roles)
        {
            User user = CurrentUser;
            return user != null && roles != null && roles.Any(x => user.IsInRole(x));
        }

        public AccessRights GetCurrentUserAccess(IList<Permission> permissions)
        {
            return GetCurrentUserAccess(permissions, AccessRights.None);
        }

        /// <summary>
        /// The highest access of the permissions for roles of the current user; the default access when
        /// there are no permissions. Administrators have full access.
        /// </summary>
        public AccessRights GetCurrentUserAccess(IList<Permission> permissions, AccessRights defaultAccess)
        {
            User user = CurrentUser;
            if (user == null)
            {
                return AccessRights.None;
            }
            if (user.IsInRole(AdministratorRole))
            {
                return AccessRights.Full;
            }
            if (permissions == null || permissions.Count == 0)
            {
                return defaultAccess;
            }

            AccessRights access = AccessRights.None;
            foreach (Permission permission in permissions.Where(x => user.IsInRole(x.Role ?? Roles[x.RoleID])))
            {
                if (permission.Access > access)
                {
                    access = permission.Access;
                }
            }
            return access;
        }

        public AccessRights GetCurrentUserAccessToResource(string resourceID, AccessRights defaultAccess)
        {
            return GetCurrentUserAccessToResource(resourceID, null, defaultAccess);
        }

        /// <summary>
        /// The highest access set on the resource for a role of the current user; the default access
        /// when none of the user's roles has one. Administrators have full access.
        /// </summary>
        public AccessRights GetCurrentUserAccessToResource(string resourceID, string resourceName, AccessRights defaultAccess)
        {
            User user = CurrentUser;
            if (user == null)
            {
                return AccessRights.None;
            }
            if (user.IsInRole(AdministratorRole))
            {
                return AccessRights.Full;
            }

            List<Permission> permissions = GetPermissionsForResource(resourceID).Where(x => user.IsInRole(x.Role)).ToList();
            if (permissions.Count == 0)
            {
                return defaultAccess;
            }
            return permissions.Max(x => x.Access);
        }

        /// <summary>
        /// The access set on the resource for the role; the default access when the role has none.
        /// </summary>
        public AccessRights GetRoleAccessToResource(string resourceID, Guid roleID, AccessRights defaultAccess)
        {
            Role administrator = AdministratorRole;
            if (administrator != null && administrator.ID == roleID)
            {
                return AccessRights.Full;
            }

            Permission permission = GetPermissionsForResource(resourceID).FirstOrDefault(x => x.RoleID == roleID);
            return permission != null ? permission.Access : defaultAccess;
        }

        /// <summary>
        /// Stores the access of the role to the resource. With directwrite the permission is written
        /// as a new record without looking for the one the role already has.
        /// </summary>
        public void SetResourcePermission(string resourceName, string resourceID, Role role, AccessRights right, bool directwrite = false)
        {
            using (var ctx = _dbContextFactory.CreateDbContext())
            {
                Permission permission = null;
                if (!directwrite)
                {
                    permission = ctx.Permissions.FirstOrDefault(x => x.ResourceID == resourceID && x.RoleID == role.ID);
                }
                if (permission == null)
                {
                    permission = new Permission() { ID = Guid.NewGuid(), RoleID = role.ID, ResourceID = resourceID };
                    ctx.Permissions.Add(permission);
                }
                permission.Access = right;
                if (!string.IsNullOrEmpty(resourceName))
                {
                    permission.ResourceName = resourceName;
                }
                ctx.SaveChanges();
            }
            LoadPermissions();
        }

        public void RemoveResourcePermission(string resourceID, Role role)
        {
            using (var ctx = _dbContextFactory.CreateDbContext())
            {
                ctx.Permissions.RemoveRange(ctx.Permissions.Where(x => x.ResourceID == resourceID && x.RoleID == role.ID));
                ctx.SaveChanges();
            }
            LoadPermissions();
        }

        public IList<Permission> GetPermissionsForResource(string resourceID)
        {
            lock (_permissionsLock)
            {
                return _permissions.Where(x => x.ResourceID == resourceID && x.Role != null).ToList();
            }
        }

        /// <summary>
        /// The permissions stored for the resource; with allRolesIfNone and none stored, full access for every role.
        /// </summary>
        public IList<Permission> GetPermissionsForResource(string resourceName, string resourceID, bool allRolesIfNone)
        {
            IList<Permission> permissions = GetPermissionsForResource(resourceID);
            if (permissions.Count == 0 && allRolesIfNone)
            {
                foreach (Role role in Roles)
                {
                    permissions.Add(new Permission(role, AccessRights.Full) { ResourceID = resourceID, ResourceName = resourceName });
                }
            }
            return permissions;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads tenants, roles, users and permissions from the application database (importing them
        /// from a legacy security database when it has none) and creates the built-in roles and,
        /// when there are no users, the default administrator.
        /// </summary>
        public void ReloadSecurity()
        {
            IDbConnection conn = Provider?.GetConnection();
            try
            {
                (Tenants as TenantCollection)?.LoadCollection(conn);
                (Roles as RoleCollection)?.LoadCollection(conn);
                CreateBuiltInRoles();
                (Users as UserCollection)?.LoadCollection(conn);
                CreateDefaultAdministrator();
            }
            finally
            {
                conn?.Dispose();
            }
            LoadPermissions();
        }

        private void CreateBuiltInRoles()
        {
            foreach (string name in new[] { SpecialNames.EveryoneRoleName, SpecialNames.AdministratorRoleName, SpecialNames.TenantAdministratorRoleName })
            {
                if (Roles[name] == null)
                {
                    _logger.InfoFormat("Creating the built-in role {0}", name);
                    Role role = Roles.New(name, Guid.NewGuid(), true);
                    Roles.SaveItem(role);
                }
            }
        }

        private void CreateDefaultAdministrator()
        {
            if (Users.Count > 0)
            {
                return;
            }
            _logger.InfoFormat("Creating the default user {0}", SpecialNames.DefaultAdminUserName);
            User admin = Users.New(SpecialNames.DefaultAdminUserName);
            admin.SetPlainTextPassword(SpecialNames.DefaultAdminUserPassword);
            admin.Roles.Add(AdministratorRole);
            Users.SaveItem(admin);
        }

        private void LoadPermissions()
        {
            List<Permission> permissions;
            using (var ctx = _dbContextFactory.CreateDbContext())
            {
                permissions = ctx.Permissions.AsNoTracking().ToList();
            }
            foreach (Permission permission in permissions)
            {
                Role role = Roles[permission.RoleID];
                if (role != null)
                {
                    permission.Role = role;
                }
            }
            lock (_permissionsLock)
            {
                _permissions = permissions;
            }
        }

        #endregion
    }
}
