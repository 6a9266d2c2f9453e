#region using directives

using System.ComponentModel.DataAnnotations;

#endregion

namespace DrasaLio.Web;

public class NewProjectModel
{
	public string Delimiters
	{
		get;
		set;
	} = "[]";

	public bool AddAllTables
	{
		get;
		set;
	} = true;

	[Display(Name = "Include Views")]
	public bool IncludeViews
	{
		get;
		set;
	} = true;

	[Display(Name = "Create Subtables for Self Joined Tables")]
	public bool CreateSubtablesForSelfJoins
	{
		get;
		set;
	} = true;

	public List<string> TablesToRefresh
	{
		get;
		set;
	} = new List<string>();

	public bool RefreshAllTables
	{
		get;
		set;
	} = true;

	[Display(Name = "Project Name")]
	public string ProjectName
	{
		get;
		set;
	}

	[Display(Name = "Short Name")]
	public string ShortName
	{
		get;
		set;
	}

	[Display(Name = "Connection String")]
	public string ConnectionString
	{
		get;
		set;
	}

	[Display(Name = "Create Virtual Tables for Stored Procedures")]
	public bool CreateVirtualTables
	{
		get;
		set;
	}

	[Display(Name = "Add Delimiters To All Names")]
	public bool AddDelimitersToAllNames
	{
		get;
		set;
	}

	public bool CreateProject
	{
		get;
		set;
	}

	public bool RefreshDatabase
	{
		get;
		set;
	}

	public bool FirstProject
	{
		get;
		set;
	}

	public int DatabaseToRefresh
	{
		get;
		set;
	}

	[Display(Name = "Version")]
	public string Version
	{
		get;
		set;
	}

   [Display(Name = "Ignore Schema when Matching Tables")]
   public bool IgnoreSchema
   {
      get;
      set;
   }

}
