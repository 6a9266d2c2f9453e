using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Security;

namespace DrasaLio.DataDictionary
{
	#region interface IMetaDataRoleCollection

	/// <summary>
	/// A collection of data dictionary roles.
	/// </summary>
	[Description("A collection of data dictionary roles.")]
	public interface IMetaDataRoleCollection : ICollection<MetaDataRole>, IStoredCollection<MetaDataRole>
	{
	}

	#endregion
}
