using DrasaLio.DataDictionary;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A collection of report parameters.
/// </summary>
public class ParameterCollection : List<Parameter>, IParameterCollection
{
	public Parameter this[string name] => this.FirstOrDefault(x => x.Name == name);
}
