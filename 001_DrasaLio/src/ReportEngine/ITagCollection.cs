using System;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Collections;
using DrasaLio.Security;
using DrasaLio.DataDictionary;
using DrasaLio.Localization;

namespace DrasaLio.ReportEngine
{
  public interface ITagCollection : ICollection<Tag>
  {
    IReportCollection Reports { [Description("The report collection.")] get; set; }
    void CreateDefaultTags(ILocalizer localizer);
    Tag AllReportsTag { get; }
    bool SaveItem(Tag item);
    Tag New(string Name);
    Tag New();
    Tag this[Guid id] { get; }
    Tag this[string name] { get; }
    Tag this[int index] { get; }
    bool DeleteItem(Tag item);
    bool DeleteItem(string ID);
  }
}
