using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace DrasaLio.Plugins {
    public interface IBasePlugin {
        [Import()]
        IDrasaLioAppService Application { get; set; }
    }

    public interface IBasePluginMetaData {
        String Guid { get; }
        String Name { get; }

        [DefaultValue(PluginSource.Stock)]
        PluginSource PluginSource { get; }

        [DefaultValue(0)]
        UInt32 ExecutionPriority { get; }

        [DefaultValue("1.0.0.0")]
        String Version { get; }
    }
}
