/*
 * Bridges a Microsoft.Extensions.DependencyInjection container into MEF composition. The
 * constructor builds a fixed list of two exports, each keyed by its type's full name: the app
 * service, resolved once at construction, and the service provider, resolved only when that
 * export's value is requested. GetExportsCore answers each import by filtering that list on
 * contract name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Data;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
namespace DrasaLio;

internal class MEFExportProvider : ExportProvider
{
    readonly IServiceProvider _services;
    readonly List<System.ComponentModel.Composition.Primitives.Export> _exports;
    public MEFExportProvider(IServiceProvider services)
    {
        _exports = new List<System.ComponentModel.Composition.Primitives.Export>();
        _services = services;
        Initialize();
    }

    protected override IEnumerable<System.ComponentModel.Composition.Primitives.Export> GetExportsCore(ImportDefinition definition, AtomicComposition composition)
    {
        // Matching uses the contract name alone; the import's cardinality, its constraints and the
        // composition argument play no part here.
        return _exports.Where(x => definition.ContractName == x.Definition.ContractName);
    }

    private void Initialize()
    {
        var contractName = GetExportDefinition<IDrasaLioAppService>();
        // A missing registration throws from the constructor, and every matching import receives
        // this one captured instance.
        var service = _services.GetRequiredService<IDrasaLioAppService>();
        var exports = new System.ComponentModel.Composition.Primitives.Export(contractName, () => service);
        _exports.Add(exports);

        exports = new System.ComponentModel.Composition.Primitives.Export(GetExportDefinition<IServiceProvider>(), () => _services.GetRequiredService<IServiceProvider>());
        _exports.Add(exports);
    }

    static ExportDefinition GetExportDefinition<T>()
    {
        // The contract name is the type's full name with no metadata, e.g.
        // "System.IServiceProvider", so an importer only matches by using that exact name.
        return new ExportDefinition(typeof(T).FullName, null);
    }
}
