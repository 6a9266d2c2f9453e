/*
 * Pairs a role with an access level to define one permission.
 */
using System.ComponentModel;
namespace DrasaLio.Security;

[Description("The interface for permissions.")]
public interface IPermission
{
    Role Role { [Description("The role the permission is for.")] get; set; }

    AccessRights Access { [Description("The access level.")] get; set; }

}
