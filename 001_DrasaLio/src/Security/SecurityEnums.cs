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
    Full,
    Enabled = Full,
    Allowed = Full,
    FullControl = Full,
    FullAccess = Full,
    ModifySchema = Full,
    Disabled = None,
    Denyed = None
  }

  public enum LoginResult
  {
    Success,
    InvalidUserNameOrPassword,
    NoAvailableLicenses,
    DeveloperOnly,
    UserAlreadyLoggedIn,
    PluginFailed,
    InactiveUser,
    UserNotFound = InvalidUserNameOrPassword,
    IncorrectPassword = InvalidUserNameOrPassword,
    TooManyUsers = NoAvailableLicenses,
    UserLimitReached = NoAvailableLicenses
  }

  public enum RemoveRoleStatus
  {
    Success,
    CantRemoveEveryone,
    CantRemoveLastAdmin,
    Allowed = Success
  }
}
