using System.ComponentModel;

namespace DrasaLio.Security
{
  [Description("The marker interface for users, roles, tenants and permissions.")]
  public interface ISecurityObject
  {
  }
}
