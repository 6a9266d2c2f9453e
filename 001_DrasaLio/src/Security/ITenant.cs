using System;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Collections;

namespace DrasaLio.Security
{
  [Description("The interface for Tenant.")]
  public interface ITenant : ISecurityObject, INamedItemPersistent, INotifyPropertyChanged
  {
    string LogoPath { [Description("The path of a image used for a logo.")] get; set; }
    object TenantID { [Description("The ID of the tenant in the application's tables.")] get; set; }
    string DataSource { [Description("The name of the data source this tenant should connect to.")] get; set; }
    int LicenseLimit { [Description("The maximum number of licenses that users from this tenant can occupy simultaneously.")] get; set; }
  }

  public interface ITenantCollection : ICollection<Tenant>
  {
    bool SaveItem(Tenant item);
    Tenant New(string Name);
    Tenant New();
    Tenant this[Guid id] { get; }
    Tenant this[string name] { get; }
    Tenant this[int index] { get; }
    bool DeleteItem(Tenant item);
    bool DeleteItem(string ID);
  }
}
