#region using directives

using Microsoft.AspNetCore.Mvc.Rendering;

#endregion

namespace DrasaLio.Web;

public class ChangeProjectModel
{
	public List<SelectListItem> AvailableProjects
	{
		get;
		set;
	}

	public string SelectedProject
	{
		get;
		set;
	}


}
