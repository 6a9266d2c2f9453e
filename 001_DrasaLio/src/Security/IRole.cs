using System;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Collections;

namespace DrasaLio.Security
{
  [Description("The interface for roles.")]
  public interface IRole : ISecurityObject, INamedItemPersistent, INotifyPropertyChanged
  {
    string DisplayName { [Description("The localized name of the role.")] get; }
    bool Internal { [Description("True if the role is built-in and can't be removed.")] get; set; }
    bool MetaData { [Description("True if the role was defined in the metadata and can't be removed or be serialized.")] get; set; }
    Tenant Tenant { [Description("The tenant the role belongs to.")] get; set; }
  }

  public interface IRoleCollection : ICollection<Role>
  {
    [Description("Create a new Role with the specified ID and internal setting.")]
    Role New(string name, Guid ID, bool builtIn);
    bool SaveItem(Role item);
    Role New(string Name);
    Role New();
    Role this[Guid id] { get; }
    Role this[string name] { get; }
    Role this[int index] { get; }
    bool DeleteItem(Role item);
    bool DeleteItem(string ID);
  }
}
