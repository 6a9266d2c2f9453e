using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DrasaLio.Plugins {
    public interface IPluginHandler<T, TMetaData>
        where T : IBasePlugin
        where TMetaData : IBasePluginMetaData {
        int Count { get; }

        Lazy<T, TMetaData> GetPluginByGuid(string guid);
        Lazy<T, TMetaData> GetPluginByName(string name);

        bool HasBeenComposed { get; }
        List<ExportFactory<T, TMetaData>> FactoryInstances { get; }
        List<Lazy<T, TMetaData>> Instances { get; }
        string PluginDirectory { get; set; }
    }
}
