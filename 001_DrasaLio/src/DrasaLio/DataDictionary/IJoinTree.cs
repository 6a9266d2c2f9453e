using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IJoinTree

	/// <summary>
	/// Describes a specific path to join a set of tables.
	/// </summary>
	[Description("Describes a specific path to join a set of tables.")]
	public interface IJoinTree : IMetaDataObject
	{
		[Description("A list of tables in the join tree.")]
		ObservableCollection<Table>	Tables{get;}
		[Description("A list of joins to connect the tables.")]
		ObservableCollection<Join>	Joins{get;}
	}

	#endregion
}
