using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Security;

namespace DrasaLio.DataDictionary
{
	#region interface IJoinTreeCollection

	/// <summary>
	/// A collection of join trees.
	/// </summary>
	[Description("A collection of join trees.")]
	public interface IJoinTreeCollection : ICollection<JoinTree>, IStoredCollection<JoinTree>
	{
	}

	#endregion
}
