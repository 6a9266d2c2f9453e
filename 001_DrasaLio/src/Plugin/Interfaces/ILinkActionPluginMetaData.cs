namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a link action plugin (exported by LinkActionPluginAttribute).
/// </summary>
public interface ILinkActionPluginMetaData : IBasePluginMetaData
{
}
