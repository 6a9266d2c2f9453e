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
	/// Came with the product (same as Stock).
	/// </summary>
	BuiltIn = Stock,

	/// <summary>
	/// Part of the base product (same as Stock).
	/// </summary>
	Base = Stock,

	/// <summary>
	/// Custom plugins.
	/// </summary>
	Custom,

	/// <summary>
	/// Plugins that belong to a project.
	/// </summary>
	Project

}
