namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a web action plugin (exported by WebActionPluginAttribute).
/// </summary>
public interface IWebActionPluginMetaData : IBasePluginMetaData
{
}
