namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a setup plugin (exported by SetupPluginAttribute).
/// </summary>
public interface ISetupPluginMetaData : IBasePluginMetaData
{
}
