using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a custom join.
/// </summary>
public interface ICustomJoin
{
	/// <summary>
	/// The join this custom join is meant to override.
	/// </summary>
	Join Join { get; }

	/// <summary>
	/// The type of join to override the join with (e.g., Left, Right, Inner).
	/// </summary>
	JoinTypes JoinType { get; set; }

	/// <summary>
	/// Where to filter the unfavored table in the query, which determines the join order.
	/// </summary>
	FilterUnfavoredTableLocation HowToFilterUnfavoredTable { get; set; }

	/// <summary>
	/// True to nest the join (which will put it below any regular joins).
	/// </summary>
	bool NestJoin { get; set; }
}
