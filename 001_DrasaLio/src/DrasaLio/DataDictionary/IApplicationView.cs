using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IApplicationView

	/// <summary>
	/// Represents an application view in the data dictionary.
	/// </summary>
	[Description("Represents an application view in the data dictionary.")]
	public interface IApplicationView : IMetaDataObject
	{
		[Description("The caption for the application view.")]
		string							Caption{get;set;}
		[Description("The data groups the application view belongs to.")]
		ObservableCollection<IDataGroup>		DataGroups{get;}
		[Description("The caption as displayed to the user.")]
		string							DisplayCaption{get;}
		[Description("A list of ApplicationViewFields in the application view.")]
		IApplicationViewFieldCollection	Fields{get;}
		[Description("True if the application view appears in the main View list.")]
		bool							MainList{get;set;}
		[Description("The order for the application view.")]
		int								Order{get;set;}
		[Description("The parent application view (null for a top-level application view).")]
		IApplicationView				Parent{get;set;}
	}

	#endregion

	#region interface IApplicationViewCollection

	/// <summary>
	/// A collection of application views.
	/// </summary>
	[Description("A collection of application views.")]
	public interface IApplicationViewCollection : IMetaDataCollection<IApplicationView>
	{
		[Description("Returns a collection of application views in the specified data group.")]
		System.Collections.Generic.List<IApplicationView> GetApplicationViewsInDataGroup(IDataGroup dataGroup, IApplicationView parentAppView);
	}

	#endregion
}
