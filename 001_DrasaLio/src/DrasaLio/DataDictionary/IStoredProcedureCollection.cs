using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Security;

namespace DrasaLio.DataDictionary
{
	#region interface IStoredProcedureCollection

	/// <summary>
	/// A collection of stored procedures.
	/// </summary>
	[Description("A collection of stored procedures.")]
	public interface IStoredProcedureCollection : ICollection<StoredProcedure>, IStoredCollection<StoredProcedure>
	{
	}

	#endregion
}
