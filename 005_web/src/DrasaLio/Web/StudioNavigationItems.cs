using System.Collections.Generic;

namespace DrasaLio.Web
{
	/// <summary>
	/// The pages that the Studio navigation page offers, in the order it shows them.
	/// </summary>
	public static class StudioNavigationItems
	{
		public static IReadOnlyList<StudioNavigationItem> NavigationItemsWithIcon { get; } = new List<StudioNavigationItem>
		{
			new StudioNavigationItem("Configuration", "Configuration", "fa fa-cogs"),
			new StudioNavigationItem("Databases", "Databases", "fa fa-database"),
			new StudioNavigationItem("Datagroups", "Data Groups", "fa fa-object-group"),
			new StudioNavigationItem("Jointrees", "Join Trees", "fa fa-sitemap"),
			new StudioNavigationItem("Roles", "Roles", "fa fa-users"),
			new StudioNavigationItem("UserResources", "User Resources", "fa fa-key"),
			new StudioNavigationItem("CustomSettings", "Custom Settings", "fa fa-sliders")
		};
	}
}
