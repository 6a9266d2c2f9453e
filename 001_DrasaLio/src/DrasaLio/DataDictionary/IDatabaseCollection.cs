using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Security;

namespace DrasaLio.DataDictionary
{
	#region interface IDatabaseCollection

	/// <summary>
	/// A collection of databases.
	/// </summary>
	[Description("A collection of databases.")]
	public interface IDatabaseCollection : ICollection<Database>, IStoredCollection<Database>
	{
	}

	#endregion
}
