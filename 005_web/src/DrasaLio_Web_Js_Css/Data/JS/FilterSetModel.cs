using System.Collections.Generic;

namespace DrasaLio.Web
{
	/// <summary>
	/// A named set of filter conditions of a report, besides its default filter
	/// </summary>
	public class FilterSetModel
	{
		public FilterSetModel()
		{
			FilterConditions = new List<FilterConditionModel>();
		}

		public string Name { get; set; }

		public List<FilterConditionModel> FilterConditions { get; set; }
	}
}
