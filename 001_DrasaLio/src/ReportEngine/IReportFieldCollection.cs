using DrasaLio.DataDictionary;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a collection of ReportFields.
/// </summary>
/// <typeparam name="TItem">A class that inherits from the IReportField interface.</typeparam>
public interface IReportFieldCollection<TItem> : IList<TItem>
	where TItem : IReportField
{
	/// <summary>
	/// Creates a new ReportField and adds it to the collection.
	/// </summary>
	/// <param name="field">The field to add.</param>
	/// <returns></returns>
	[System.ComponentModel.Description("Creates a new ReportField and adds it to the collection.")]
	TItem New(Field field);
}
