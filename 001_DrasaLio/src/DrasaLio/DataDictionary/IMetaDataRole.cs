using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IMetaDataRole

	/// <summary>
	/// Represents a role in the data dictionary.
	/// </summary>
	[Description("Represents a role in the data dictionary.")]
	public interface IMetaDataRole : IMetaDataObject
	{
		[Description("True if the role is built-in and can't be removed.")]
		bool Internal {get;}
	}
	#endregion
}
