#region using directives

using System.ComponentModel.DataAnnotations;

#endregion

namespace DrasaLio.Web;

public class ImportProjectModel
{
	public string Path
	{
		get;
		set;
	}
}
