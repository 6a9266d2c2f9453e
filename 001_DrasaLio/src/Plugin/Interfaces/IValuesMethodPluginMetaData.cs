namespace DrasaLio.Plugins;

/// <summary>
/// The metadata of a values method plugin (exported by ValuesMethodPluginAttribute).
/// </summary>
public interface IValuesMethodPluginMetaData : IBasePluginMetaData
{
	/// <summary>
	/// The GUID of the field whose values the plugin provides.
	/// </summary>
	string FieldGuid { get; }
}
