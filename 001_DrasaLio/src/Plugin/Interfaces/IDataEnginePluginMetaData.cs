namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a data engine plugin (exported by DataEnginePluginAttribute).
/// </summary>
public interface IDataEnginePluginMetaData : IBasePluginMetaData
{
}
