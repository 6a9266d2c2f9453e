namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a report engine plugin (exported by ReportEnginePluginAttribute).
/// </summary>
public interface IReportEnginePluginMetaData : IBasePluginMetaData
{
}
