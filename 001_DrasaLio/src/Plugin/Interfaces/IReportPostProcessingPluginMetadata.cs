namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a report post-processing plugin (exported by ReportPostProcessingPluginAttribute).
/// </summary>
public interface IReportPostProcessingPluginMetadata : IBasePluginMetaData
{
}
