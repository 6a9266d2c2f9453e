using System;
using System.ComponentModel.Composition;

namespace DrasaLio.Plugins
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ApplicationPluginAttribute : BasePluginAttribute
    {
        public ApplicationPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(IApplicationPlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BasePluginAttribute : ExportAttribute
    {

        public BasePluginAttribute(string guid, string name, PluginSource source, Type pluginType)
            : base(pluginType)
        {
            Guid = guid;
            Name = name;
            PluginSource = source;
        }

        public string Guid { get; private set; }
        public string Name { get; private set; }
        public PluginSource PluginSource { get; private set; }
        public string Version { get; set; }
        public uint ExecutionPriority { get; set; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ConnectionFactoryPluginAttribute : BasePluginAttribute
    {
        public ConnectionFactoryPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(ICustomDataProviderPlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CustomReportOutputPluginAttribute : BasePluginAttribute
    {
        public CustomReportOutputPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(ICustomReportOutputPlugin))
        {
        }
    }


    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DataDictionaryPluginAttribute : BasePluginAttribute
    {
        public DataDictionaryPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(IDataDictionaryPlugin))
        {
        }
    }


    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DataEnginePluginAttribute : BasePluginAttribute
    {
        public DataEnginePluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(IDataEnginePlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class LinkActionPluginAttribute : BasePluginAttribute
    {
        public LinkActionPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(ILinkActionPlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ReportEnginePluginAttribute : BasePluginAttribute
    {
        public ReportEnginePluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(IReportEnginePlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ReportPostProcessingPluginAttribute : BasePluginAttribute
    {
        public ReportPostProcessingPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(IReportPostProcessingPlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SetupPluginAttribute : BasePluginAttribute
    {
        public SetupPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(ISetupPlugin))
        {
        }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ValueConverterPluginAttribute : BasePluginAttribute
    {
        public ValueConverterPluginAttribute(string guid, string name, PluginSource source, Type sourceType, Type targetType)
            : base(guid, name, source, typeof(IValueConverterPlugin))
        {
            SourceType = sourceType;
            TargetType = targetType;
        }
        public Type SourceType { get; private set; }
        public Type TargetType { get; private set; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ValuesMethodPluginAttribute : BasePluginAttribute
    {
        public ValuesMethodPluginAttribute(string guid, string name, PluginSource source, string fieldGuid)
            : base(guid, name, source, typeof(IValuesMethodPlugin))
        {
            FieldGuid = fieldGuid;
        }
        public string FieldGuid { get; private set; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class VirtualTablePluginAttribute : BasePluginAttribute
    {
        public VirtualTablePluginAttribute(string guid, string name, PluginSource source, string tableName)
            : base(guid, name, source, typeof(IVirtualTablePlugin))
        {
            TableName = tableName;
        }
        public string TableName { get; private set; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class WebActionPluginAttribute : BasePluginAttribute
    {
        public WebActionPluginAttribute(string guid, string name, PluginSource source)
            : base(guid, name, source, typeof(IWebActionPlugin))
        {
        }
    }
}
