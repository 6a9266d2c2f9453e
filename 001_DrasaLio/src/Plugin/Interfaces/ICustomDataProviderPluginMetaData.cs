namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a custom data provider plugin (exported by ConnectionFactoryPluginAttribute).
/// </summary>
public interface ICustomDataProviderPluginMetaData : IBasePluginMetaData
{
}
