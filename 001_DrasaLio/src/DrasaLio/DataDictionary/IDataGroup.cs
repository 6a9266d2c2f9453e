using System;
using System.ComponentModel;
using System.Collections.Generic;
using DrasaLio.Security;
using DrasaLio.Storage;

namespace DrasaLio.DataDictionary
{
	#region interface IDataGroup

	/// <summary>
	/// A data group is a way to categorize tables.
	/// </summary>
	[Description("A data group is a way to categorize tables.")]
	public interface IDataGroup : IMetaDataObject
	{
		[Description("The ID for the default table for the data group.")]
		Guid			DefaultTable {get;set;}			
		[Description("The ID for the default application view for the data group.")]
		Guid			DefaultAppView {get;set;}
		[Description("The name as displayed to the user.")]
		string DisplayCaption { get; }
		[Description("The access permissions defined for this role.")]
		List<Permission> Permissions { get; }
		[Description("Method to add a permission to this datagroup.")]
		void		AddPermission(Permission permission);
		[Description("Method to remove a permission from this datagroup.")]
		void		RemovePermission(Permission permission);
		[Description("Method to check if current user has access to this datagroup")]
		bool        CanUserAccess();
	}

	#endregion
	#region interface IDataGroupCollection

	/// <summary>
	/// A collection of data groups.
	/// </summary>
	[Description("A collection of data groups.")]
	public interface IDataGroupCollection : ICollection<DataGroup>, IStoredCollection<DataGroup>
	{
		IEnumerable<DataGroup> Where(Func<DataGroup, bool> predicate);
    }

	#endregion
}
