using System.Collections.Generic;
using System.ComponentModel;

namespace DrasaLio.Security
{
  [Description("The interface for the collection of roles a user belongs to.")]
  public interface IUserRoleCollection : ICollection<Role>
  {
    Role this[int index] { get; }
  }
}
