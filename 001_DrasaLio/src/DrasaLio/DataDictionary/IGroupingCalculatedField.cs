using System.ComponentModel;
using System.Collections.ObjectModel;

namespace DrasaLio.DataDictionary
{
	#region interface IGroupingCalculatedField

	/// <summary>
	/// Represents a grouping calculated field in the data dictionary.
	/// </summary>
	[Description("Represents a grouping calculated field in the data dictionary.")]
	public interface IGroupingCalculatedField : ICalculatedField
	{
		[Description("The filter conditions to apply to the calculated field.")]
		DrasaLio.Filtering.IFilterConditions FilterConditions {get;}
		[Description("The grouping fields for the calculated field.")]
		ObservableCollection<Field>		GroupingFields {get;}
		[Description("The type of summarization to do on this calculated field. The default is None.")]
		DrasaLio.ReportEngine.SummaryTypes	SummaryType {get;set;}
	}

	#endregion
}
