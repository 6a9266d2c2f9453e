using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IApplicationViewField

	/// <summary>
	/// Represents an application view field in the data dictionary.
	/// </summary>
	[Description("Represents an application view field in the data dictionary.")]
	public interface IApplicationViewField : IMetaDataObject
	{
		[Description("The caption for the field as displayed in DrasaLio Query dialogs.")]
		string	Caption {get;set;}		
		[Description("The caption as displayed to the user.")]
		string	DisplayCaption {get;} 
		[Description("The default heading as displayed to the user.")]
		string	DisplayHeading {get;}		
		[Description("A reference to the database field.")]
		Field	Field {get;set;}		
		[Description("The default column heading for this field in a report.")]
		string	Heading {get;set;}
		[Description("The order for this field in the application view: 1 is the first field, 2 the second, and so on.")]
		int		Order {get;set;}
	}

	#endregion
	#region IApplicationViewFieldCollection

	/// <summary>
	/// A collection of application view fields.
	/// </summary>
	[Description("A collection of application view fields.")]
	public interface IApplicationViewFieldCollection : IMetaDataCollection<IApplicationViewField>
	{
		[Description("Creates an instance of the object and adds it to the collection.")]
		IApplicationViewField	New(Field field);
	}

	#endregion
}
