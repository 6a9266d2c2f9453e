using DrasaLio.DataDictionary;
using System.Collections.Generic;
using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A collection of report parameters.
/// </summary>
[Description("A collection of report parameters.")]
public interface IParameterCollection : IList<Parameter>
{
	/// <summary>
	/// The parameter with the specified name, or null if there is none.
	/// </summary>
	Parameter this[string name] { get; }
}
