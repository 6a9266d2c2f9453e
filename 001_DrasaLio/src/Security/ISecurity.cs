using System;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Storage;

namespace DrasaLio.Security
{
  public interface ISecurity
  {
    IUserCollection Users { [Description("A collection of users.")] get; }
    IRoleCollection Roles { [Description("A collection of roles.")] get; }
    ITenantCollection Tenants { [Description("A collection of tenants.")] get; }
    IProvider Provider { [Description("The provider used to connect to the security database.")] get; set; }
    User CurrentUser { [Description("A reference to the logged in user.")] get; }
    Role EveryoneRole { [Description("The Everyone role.")] get; }
    Role AdministratorRole { [Description("The Administrator role.")] get; }
    Role TenantAdministratorRole { [Description("The Tenant Administrator role.")] get; }

    [Description("Attempts to log in the specified user")]
    LoginResult Login(string userName, string password);
    [Description("Logs the specified user out.")]
    void Logout(User user);
    [Description("Returns a list of logged in users.")]
    IList<string> GetLoggedInUsers();
    [Description("Determines the access level for the current user from the specified permissions")]
    AccessRights GetCurrentUserAccess(IList<Permission> permissions);
    [Description("Determines the access level the current user has from the specified permissions")]
    AccessRights GetCurrentUserAccess(IList<Permission> permissions, AccessRights defaultAccess);
    [Description("Returns the access level the current user has for the specified resource")]
    AccessRights GetCurrentUserAccessToResource(string resourceID, AccessRights defaultAccess);
    [Description("Returns the access level the current user has for the specified resource")]
    AccessRights GetCurrentUserAccessToResource(string resourceID, string resourceName, AccessRights defaultAccess);
    [Description("Returns the access level the specified role has for the specified resource")]
    AccessRights GetRoleAccessToResource(string resourceID, Guid roleID, AccessRights defaultAccess);
    [Description("Sets the access level for the specified role for the specified resource")]
    void SetResourcePermission(string resourceName, string resourceID, Role role, AccessRights right, bool directwrite = false);
    [Description("Removes the permission for the specified role for the specified resource")]
    void RemoveResourcePermission(string resourceID, Role role);
    [Description("Determines if the current user is in the specified list of roles")]
    bool IsCurrentUserInRole(IList<Role> roles);
    [Description("Gets a collection of permissions for the resource")]
    IList<Permission> GetPermissionsForResource(string resourceID);
    [Description("Gets a collection of permissions for the resource")]
    IList<Permission> GetPermissionsForResource(string resourceName, string resourceID, bool allRolesIfNone);
    [Description("Reloads security collections")]
    void ReloadSecurity();
    bool HandleBeforeLogin(string userName);
    bool HandleAfterLogin(User foundUser);
  }
}
