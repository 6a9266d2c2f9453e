using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Contains flags to determine when the DISTINCT clause should be added to queries.
/// </summary>
public enum AddDistinctType
{
	/// <summary>
	/// Never add the distinct clause.
	/// </summary>
	[Description("ENUM_CAP_ADDDISTINCTTYPE_NEVER")]
	Never,

	/// <summary>
	/// Always add the distinct clause.
	/// </summary>
	[Description("ENUM_CAP_ADDDISTINCTTYPE_ALWAYS")]
	Always,
	AllFields = Always,

	/// <summary>
	/// Add the distinct clause when there's a filter on a non-favored table.
	/// </summary>
	[Description("ENUM_CAP_ADDDISTINCTTYPE_WHENFILTERONNONQUERYTABLE")]
	WhenFilterOnNonQueryTable

}
