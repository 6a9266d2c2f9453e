// Stand-in for DevExtreme.AspNet.Data (not served): the load options that the DevExtreme client
// sends with each grid, lookup and tree request (paging, sorting, filtering, grouping, summaries).
using System;
using System.Collections;

namespace DevExtreme.AspNet.Data
{
	public class DataSourceLoadOptionsBase
	{
		public int Skip { get; set; }
		public int Take { get; set; }
		public bool RequireTotalCount { get; set; }
		public bool RequireGroupCount { get; set; }
		public bool IsCountQuery { get; set; }
		public SortingInfo[] Sort { get; set; }
		public GroupingInfo[] Group { get; set; }
		public IList Filter { get; set; }
		public SummaryInfo[] TotalSummary { get; set; }
		public SummaryInfo[] GroupSummary { get; set; }
		public string[] Select { get; set; }
		public string[] SearchExpr { get; set; }
		public string SearchOperation { get; set; }
		public object SearchValue { get; set; }
	}

	public class SortingInfo
	{
		public string Selector { get; set; }
		public bool Desc { get; set; }
	}

	public class GroupingInfo : SortingInfo
	{
		public bool? IsExpanded { get; set; }
		public string GroupInterval { get; set; }
	}

	public class SummaryInfo
	{
		public string Selector { get; set; }
		public string SummaryType { get; set; }
	}
}
