using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using System;

namespace DrasaLio.Web
{
	/// <summary>
	/// A condition of a report's group filter: a summary of a report field, compared after the report is grouped
	/// </summary>
	public class GroupFilterConditionModel : FilterConditionModel
	{
		#region "Constructors"

		public GroupFilterConditionModel()
		{
		}

		public GroupFilterConditionModel(IGroupFilterCondition underlyingmodel) : base(underlyingmodel)
		{
			AggregateField = underlyingmodel.AggregateField?.ID ?? Guid.Empty;
			AggregateFunction = underlyingmodel.AggregateFunction;
			GroupedField = underlyingmodel.GroupedField?.ID ?? Guid.Empty;
		}

		#endregion

		#region "Methods"

		/// <summary>
		/// Writes the model into the condition; the aggregate and grouped fields are fields of the report
		/// </summary>
		public void SetModelProperties(IGroupFilterCondition underlyingmodel, IDataDictionary dataDictionary, IReport report)
		{
			underlyingmodel.AggregateField = report.GetField(AggregateField);
			underlyingmodel.GroupedField = GroupedField == Guid.Empty ? null : report.GetField(GroupedField);
			underlyingmodel.AggregateFunction = AggregateFunction;
			SetModelProperties((Filtering.IFilterCondition)underlyingmodel, dataDictionary);
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// The ID of the report field that is summarized
		/// </summary>
		public Guid AggregateField { get; set; }

		public SummaryTypes AggregateFunction { get; set; }

		/// <summary>
		/// The ID of the report field the summary is grouped by
		/// </summary>
		public Guid GroupedField { get; set; }

		#endregion
	}
}
