using System.ComponentModel;
using DrasaLio.Collections;
using DrasaLio.Security;

namespace DrasaLio.ReportEngine
{
  public interface ITag : INamedItemPersistent, INotifyPropertyChanged
  {
    string Expression { get; set;}
    ITag ParentTag { get; set; }
    bool Internal { get; set; }
    bool CanUserAccess();
    Tenant Tenant { get; set; }
    System.Collections.ObjectModel.ReadOnlyObservableCollection<Permission> Permissions { get; }
    void AddPermission(Permission permission);
    void RemovePermission(Permission permission);
  }
}
