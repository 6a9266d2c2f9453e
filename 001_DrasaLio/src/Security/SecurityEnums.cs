using System.ComponentModel;

namespace DrasaLio.Security
{
  public enum AccessRights
  {
    [Description("ENUM_CAP_ACCESSRIGHT_NONE")]
    None,
    [Description("ENUM_CAP_ACCESSRIGHT_READ")]
    Read,
    [Description("ENUM_CAP_ACCESSRIGHT_FULL")]
    Full
  }

  public enum LoginResult
  {
    Success,
    InvalidUserNameOrPassword,
    NoAvailableLicenses,
    DeveloperOnly,
    UserAlreadyLoggedIn,
    PluginFailed,
    InactiveUser
  }

  public enum RemoveRoleStatus
  {
    Success,
    CantRemoveEveryone,
    CantRemoveLastAdmin
  }
}
