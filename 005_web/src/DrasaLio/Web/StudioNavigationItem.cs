namespace DrasaLio.Web
{
	/// <summary>
	/// One entry of the Studio navigation page: the Studio action it opens, its caption and its icon class.
	/// </summary>
	public class StudioNavigationItem
	{
		public StudioNavigationItem(string action, string caption, string icon)
		{
			Action = action;
			Caption = caption;
			Icon = icon;
		}

		public string Action { get; }
		public string Caption { get; }
		public string Icon { get; }
	}
}
