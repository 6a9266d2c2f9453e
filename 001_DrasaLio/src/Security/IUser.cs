using System;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Collections;
using DrasaLio.Licensing;

namespace DrasaLio.Security
{
  [Description("The interface for users.")]
  public interface IUser : ISecurityObject, INamedItemPersistent, INotifyPropertyChanged
  {
    bool Active { [Description("True if the user is active.")] get; set; }
    string Email { [Description("The user's email address.")] get; set; }
    DateTime? LastLogin { [Description("The last time the user logged in.")] get; set; }
    bool IsFirstLogin { get; set; }
    UserLicenseType LicenseType { [Description("The type of license the user uses.")] get; set; }
    string Password { [Description("The user's password (encrypted).")] get; }
    IUserRoleCollection Roles { [Description("A collection of roles the user belongs to.")] get; }
    List<Tenant> Tenants { [Description("The tenant the user belongs to.")] get; set; }
    string TwoFactorAuthPSK { [Description("The Pre-Shared Key if this user has two factor authentication enabled.")] get; set; }

    [Description("Adds a role to Roles by role ID.")]
    void AddRole(Guid roleID);
    [Description("Determines if the specified role can be removed from the user.")]
    RemoveRoleStatus CanRemoveRole(Role role);
    [Description("Changes the user's password.")]
    bool ChangePassword(string oldPassword, string newPassword);
    [Description("Determines if the object is in the specified role.")]
    bool IsInRole(Role role);
    [Description("Verifies that the test password is correct.")]
    bool VerifyPassword(string testPassword);
    [Description("Sets a plain text password for this user.")]
    void SetPlainTextPassword(string password);
    [Description("Sets a hashed password for this user.")]
    void SetHashedPassword(string password);
    [Description("Generates a unique token for this user that can be verified for password reset purposes.")]
    string GeneratePasswordResetToken();
    [Description("Confirms that the password reset token for this user is valid.")]
    bool ValidatePasswordResetToken(string token);
    [Description("Checks if a user belongs to the tenant with the passed in tenantID")]
    bool HasTenant(Guid tenantID);
    [Description("Checks if a user belongs to the tenant with the passed in tenantID")]
    bool HasTenant(Tenant tenant);
    [Description("Checks if a user belongs to the tenant with the passed in tenantID")]
    bool HasTenants(List<Guid> tenantIDs);
  }

  public interface IUserCollection : ICollection<User>
  {
    [Description("Returns a list of accessible/available users based on the currently logged in user.")]
    List<User> GetAvailableUsers();
    bool SaveItem(User item);
    User New(string Name);
    User New();
    User this[Guid id] { get; }
    User this[string name] { get; }
    User this[int index] { get; }
    bool DeleteItem(User item);
    bool DeleteItem(string ID);
  }
}
