namespace DrasaLio.Plugins;

/// <summary>
/// An interface that defines a virtual table.
/// </summary>
public interface IVirtualTablePluginMetaData : IBasePluginMetaData
{
	/// <summary>
	/// The name of the virtual table.
	/// </summary>
	string TableName { get; }
}
