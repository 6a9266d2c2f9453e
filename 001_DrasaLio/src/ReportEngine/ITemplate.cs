using System;
using System.ComponentModel;
using DrasaLio.DataDictionary;
using DrasaLio.Collections;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine
{
  public interface ITemplate : INamedItemPersistent, INotifyPropertyChanged
  {
    string Comment { get; set; }
    DateTime CreatedAt { get; set; }
    string CreatedBy { get; set; }
    DateTime ModifiedAt { get; set; }
    string ModifiedBy{ get; set; }

    object TemplateLayout { get; set; }

    void Load(StoredTemplate stored);

    List<Parameter> TemplateParameters { get; }
  }
}
