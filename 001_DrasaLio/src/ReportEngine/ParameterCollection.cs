using DrasaLio.Collections;
using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A collection of report parameters, reachable by index, ID or name.
/// </summary>
public class ParameterCollection : BaseKeyedCollection<Parameter>, IParameterCollection
{
}
