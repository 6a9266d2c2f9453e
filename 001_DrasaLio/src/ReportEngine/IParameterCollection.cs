using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A collection of report parameters, reachable by index, ID or name.
/// </summary>
[Description("A collection of report parameters.")]
public interface IParameterCollection : IKeyedCollection<Parameter>
{
}
