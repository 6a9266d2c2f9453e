namespace DrasaLio.Web;

/// <summary>
/// The report or template layout that the advanced report designer page opens
/// </summary>
public class ReportDesignerModel
{
	/// <summary>
	/// The layout to design
	/// </summary>
	public DevExpress.XtraReports.UI.XtraReport Report
	{
		get;
		set;
	}

	/// <summary>
	/// The ID of the report or template
	/// </summary>
	public string ReportID
	{
		get;
		set;
	}

	/// <summary>
	/// The page to return to when the designer closes
	/// </summary>
	public string RedirectUrl
	{
		get;
		set;
	}
}
