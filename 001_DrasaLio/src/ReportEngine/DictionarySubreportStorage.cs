using System.Collections.Concurrent;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Keeps the layouts of subreports in memory until the viewer asks for them.
/// </summary>
public class DictionarySubreportStorage : ISubreportProvider
{
	private readonly ConcurrentDictionary<string, object> _layouts = new ConcurrentDictionary<string, object>();

	public bool Contains(string key)
	{
		return _layouts.ContainsKey(key);
	}

	public object Get(string key)
	{
		return _layouts.TryGetValue(key, out object layout) ? layout : null;
	}

	public void Remove(string key)
	{
		_layouts.TryRemove(key, out _);
	}

	public void Set(string key, object layout)
	{
		_layouts[key] = layout;
	}
}
