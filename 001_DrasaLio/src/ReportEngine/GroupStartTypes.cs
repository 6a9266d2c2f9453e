using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Contains values to determine how a new group on a report starts.
/// </summary>
public enum GroupStartTypes
{
	/// <summary>
	/// Continue on the same page.
	/// </summary>
	[Description("ENUM_CAP_GROUPSTARTTYPE_CONTINUEONSAMEPAGE")]
	ContinueOnSamePage,

	/// <summary>
	/// Start on a new page.
	/// </summary>
	[Description("ENUM_CAP_GROUPSTARTTYPE_STARTONNEWPAGE")]
	StartOnNewPage,

	/// <summary>
	/// Start on a new page and reset the page number.
	/// </summary>
	[Description("ENUM_CAP_GROUPSTARTTYPE_STARTONNEWPAGERESETNUMBER")]
	StartOnNewPageResetPageNumber,

	/// <summary>
	/// Fit the group on one page.
	/// </summary>
	[Description("ENUM_CAP_GROUPSTARTTYPE_FITONWHOLEPAGE")]
	FitOnWholePage
}
