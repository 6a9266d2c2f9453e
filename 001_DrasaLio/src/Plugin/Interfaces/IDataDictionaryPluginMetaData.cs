namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a data dictionary plugin (exported by DataDictionaryPluginAttribute).
/// </summary>
public interface IDataDictionaryPluginMetaData : IBasePluginMetaData
{
}
