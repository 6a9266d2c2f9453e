namespace DrasaLio.Plugins {
    public interface IPluginRepository {
        IPluginHandler<IApplicationPlugin, IApplicationPluginMetaData> Application { get; }
        IPluginHandler<ICustomDataProviderPlugin, ICustomDataProviderPluginMetaData> CustomDataProvider { get; }
        IPluginHandler<ICustomReportOutputPlugin, ICustomReportOutputPluginMetaData> CustomReportOutput { get; }
        IPluginHandler<IDataEnginePlugin, IDataEnginePluginMetaData> DataEngine { get; }
        IPluginHandler<IDataDictionaryPlugin, IDataDictionaryPluginMetaData> DataDictionary { get; }
        IPluginHandler<ILinkActionPlugin, ILinkActionPluginMetaData> LinkActions { get; }
        IPluginHandler<IReportEnginePlugin, IReportEnginePluginMetaData> ReportEngine { get; }
        IPluginHandler<IReportPostProcessingPlugin, IReportPostProcessingPluginMetadata> ReportPostProcessing { get; }
        IPluginHandler<ISetupPlugin, ISetupPluginMetaData> Setup { get; }
        IPluginHandler<IValueConverterPlugin, IValueConverterPluginMetaData> ValueConverters { get; }
        IPluginHandler<IValuesMethodPlugin, IValuesMethodPluginMetaData> ValuesMethods { get; }
        IPluginHandler<IVirtualTablePlugin, IVirtualTablePluginMetaData> VirtualTables { get; }
        IPluginHandler<IWebActionPlugin, IWebActionPluginMetaData> WebActions { get; }
        IUDFHandler UDF { get; }
    }
}
