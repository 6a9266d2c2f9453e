using System;
using System.ComponentModel.Composition;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;

namespace DrasaLio.Plugins {
    public interface IDataDictionaryPlugin: IBasePlugin {
        void AfterLoaded();
        void BeforeLoaded();
        String GetVersion(Table item);
        String GetVersion(Field item);
        String GetVersion(Join item);
        IDataDictionary DataDictionary { get; set; }
    }
}
