namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a custom report output plugin (exported by CustomReportOutputPluginAttribute).
/// </summary>
public interface ICustomReportOutputPluginMetaData : IBasePluginMetaData
{
}
