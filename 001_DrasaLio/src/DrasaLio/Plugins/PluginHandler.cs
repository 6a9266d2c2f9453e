/*
 * Gathers plugins of type T with metadata TMetaData from a MEF CompositionContainer and keeps them
 * sorted by descending ExecutionPriority, then by Name. Composition runs in the constructor or, if
 * deferred, on the first Count or GetPlugins call through EnsureComposed. Lazy imports feed
 * Instances and the name and GUID lookups, while export factories feed FactoryInstances. Type-load
 * failures during composition are logged, and the handler still marks itself composed with
 * whatever was imported.
 */
#nullable enable
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using DrasaLio.Plugins;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Plugins;

public class PluginHandler<T, TMetaData>
    : IPluginHandler<T, TMetaData>
    where T : IBasePlugin
    where TMetaData : IBasePluginMetaData
{
    /// <summary>
    /// Filled by ComposeParts and stays null until composition runs.
    /// </summary>
    [ImportMany]
    IEnumerable<Lazy<T, TMetaData>>? _importedPlugins = null;

    private List<Lazy<T, TMetaData>> _instances;

    [ImportMany]
    IEnumerable<ExportFactory<T, TMetaData>>? _importedFactories = null;

    private List<ExportFactory<T, TMetaData>> _factoryInstances;
    public List<ExportFactory<T, TMetaData>> FactoryInstances => _factoryInstances;
    public List<Lazy<T, TMetaData>> Instances => _instances;

    public bool HasBeenComposed => _hasBeenComposed;

    private string _pluginDirectory = "";
    public string PluginDirectory
    {
        get { return _pluginDirectory; }
        // Writes are ignored once composition has happened.
        set
        {
            if (!_hasBeenComposed)
            {
                _pluginDirectory = value;
            }
        }
    }

    /// <summary>
    /// Reading Count triggers composition when a container was supplied.
    /// </summary>
    public int Count => EnsureComposed()._instances.Count;

    private bool _hasBeenComposed = false;

    private readonly ILogger _logger;

    private readonly CompositionContainer? _container;

    public PluginHandler()
    {
    }

    public Lazy<T, TMetaData>? GetPluginByName(string name)
    {
        // Instances is null before composition, so lookups return null rather than throw.
        if (Instances == null) return null;
        // Both sides are upper-cased, so "alpha" matches a plugin named "Alpha".
        var upperName = name.ToUpper();
        return Instances.FirstOrDefault(i => i.Metadata!.Name.ToUpper() == upperName);
    }

    public Lazy<T, TMetaData>? GetPluginByGuid(string guid)
    {
        if (Instances == null) return null;
        // Comparing parsed GUIDs ignores letter case and brace formatting, but Guid.Parse throws
        // on a malformed string.
        return Instances.FirstOrDefault(i => Guid.Parse(i.Metadata!.Guid) == Guid.Parse(guid));
    }

    public PluginHandler(CompositionContainer container, ILogger logger, bool composeImmediately = true)
    {
        _logger = logger;
        _container = container;

        if (composeImmediately)
        {
            Compose(container);
        }
    }

    private void Compose(CompositionContainer container)
    {
        try
        {
            container.ComposeParts(this);
        }
        catch (System.Reflection.ReflectionTypeLoadException ex)
        {
            _logger.Error("Error composing plugins: " + ex.ToString());
            foreach (Exception inner in ex.LoaderExceptions!)
            {
                _logger.Error(inner!.ToString());
            }
        }
        // Lists are rebuilt from scratch on every composition.
        _instances = [];
        _factoryInstances = [];
        if (_importedPlugins != null)
        {
            // Priorities 10 and 5 give the 10 first, and equal priorities fall back to Name order.
            foreach (var plugin in _importedPlugins.OrderByDescending(p => p.Metadata!.ExecutionPriority).ThenBy(p => p.Metadata!.Name))
            {
                _instances.Add(plugin);
            }
        }

        if (_importedFactories != null)
        {
            foreach (var plugin in _importedFactories.OrderByDescending(p => p.Metadata!.ExecutionPriority).ThenBy(p => p.Metadata!.Name))
            {
                _factoryInstances.Add(plugin);
            }
        }
        // Set even after a caught type-load error, so EnsureComposed does not retry.
        _hasBeenComposed = true;
    }

    private PluginHandler<T, TMetaData> EnsureComposed()
    {
        // With the parameterless constructor there is no container, so nothing is ever composed.
        if (!_hasBeenComposed && _container != null)
        {
            Compose(_container);
        }
        return this;
    }

    [SuppressMessage("Usage", "CA1859:Use concrete types when possible for improved performance", Justification = "Explicitly list must be returned as an array")]
    public string[] GetPlugins()
    {
        EnsureComposed();
        // Re-sorts the raw imports with the same ordering Compose uses for Instances.
        var items = _importedPlugins!.OrderByDescending(p => p.Metadata!.ExecutionPriority).ThenBy(p => p.Metadata!.Name);
        var list = new List<string>();
        foreach (var item in items)
        {
            list.Add(item.Metadata!.Name);
        }
        return list.ToArray();
    }
}
