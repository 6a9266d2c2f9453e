namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of an application plugin (exported by ApplicationPluginAttribute).
/// </summary>
public interface IApplicationPluginMetaData : IBasePluginMetaData
{
}
