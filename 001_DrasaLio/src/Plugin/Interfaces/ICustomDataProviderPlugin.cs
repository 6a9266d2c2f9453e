namespace DrasaLio.Plugins;

/// <summary>
/// A plugin that provides a custom data provider (exported by ConnectionFactoryPluginAttribute).
/// </summary>
public interface ICustomDataProviderPlugin : IBasePlugin
{
}
