using System;

namespace DrasaLio.Plugins;

/// <summary>
/// An interface that defines a value converter plugin.
/// </summary>
public interface IValueConverterPluginMetaData : IBasePluginMetaData
{
	/// <summary>
	/// The source type for the plugin.
	/// </summary>
	Type SourceType { get; }

	/// <summary>
	/// The target type for the plugin.
	/// </summary>
	Type TargetType { get; }
}
