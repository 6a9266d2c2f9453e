using System;
using System.Data;
using DrasaLio.Storage;

namespace DrasaLio.Security
{
  public interface IStoredCollection<TItem>
  {
    bool CanRemoveItem(TItem item);
    bool CanSaveItem(TItem item);
    bool DeleteItem(string ID);
    bool DeleteItem(TItem item);
    bool SaveItem(TItem item);
    TItem New(string Name);
    TItem this[Guid id] { get; }
    TItem this[string name] { get; }
    TItem this[int index] { get; }
    void LoadCollection();
    void LoadCollection(IDbConnection conn);
    IProvider Provider { get; set; }
    void CreateTable(IDbConnection conn);
    TItem New();
  }
}
