using DrasaLio.Collections;
using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IMetaDataCollection

	/// <summary>
	/// The parent interface for all collections of metadata objects.
	/// </summary>
	[Description("The parent interface for all collections of metadata objects persisted to a table.")]
	public interface IMetaDataCollection<TItem> : IPersistedCollection<TItem>
		where TItem : IMetaDataObject
	{
	}

	#endregion
}
