using System;
using DrasaLio.Collections;
using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IMetaDataObject

	/// <summary>
	/// The parent interface for all metadata objects.
	/// </summary>
	[Description("The parent interface for all metadata objects.")]
	public interface IMetaDataObject : INamedItemPersistent
	{
		[Description("The date/time when the object was last updated.")]
		DateTime	Updated {get;set;}
		[Description("This property can contain anything you want to put in it.")]
		string		UserDefined {get;set;}
		[Description("The version number for the object.")]
		string		Version {get;set;}
	}

	#endregion
}
