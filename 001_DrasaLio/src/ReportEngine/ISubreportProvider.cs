namespace DrasaLio.ReportEngine;

/// <summary>
/// A DataSourceObjectProvider object for storing subreport layouts.
/// </summary>
public interface ISubreportProvider
{
	/// <summary>
	/// Determines whether the provider contains the specified key.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <returns>
	/// 	<c>true</c> if the specified key contains key; otherwise, <c>false</c>.
	/// </returns>
	bool Contains(string key);

	/// <summary>
	/// Sets the specified key.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <param name="layout">The layout.</param>
	void Set(string key, object layout);

	/// <summary>
	/// Gets the specified key.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <returns></returns>
	object Get(string key);

	/// <summary>
	/// Removes the specified layout.
	/// </summary>
	/// <param name="key">The key.</param>
	void Remove(string key);
}
