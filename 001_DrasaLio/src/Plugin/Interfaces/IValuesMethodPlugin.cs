using System.Collections;

namespace DrasaLio.Plugins;

/// <summary>
/// An interface that provides a list of possible values.
/// </summary>
public interface IValuesMethodPlugin : IBasePlugin
{
	/// <summary>
	/// Returns the list of values.
	/// </summary>
	/// <returns></returns>
	IList GetValues();
}
