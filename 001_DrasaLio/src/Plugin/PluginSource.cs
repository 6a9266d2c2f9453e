namespace DrasaLio.Plugins;

/// <summary>
/// The source for a plugin.
/// </summary>
public enum PluginSource
{
	/// <summary>
	/// Came with Rules-Driven Reporting.
	/// </summary>
	Stock,

	/// <summary>
	/// Custom plugins.
	/// </summary>
	Custom

}
