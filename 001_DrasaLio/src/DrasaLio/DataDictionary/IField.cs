using System;
using DrasaLio.Security;
using System.ComponentModel;
using DrasaLio.ReportEngine;
using System.Collections.Generic;

namespace DrasaLio.DataDictionary
{
	#region interface IField

	/// <summary>
	/// Represents a field in the data dictionary.
	/// </summary>
	[Description("Represents a field in the data dictionary.")]
	public interface IField : IMetaDataObject
	{
		[Description("True if the Values button in DrasaLio Query is enabled for this field.")]
		bool					AllowValues {get;set;}	    
		[Description("A list of the tables this field appears to belong to.")]
		List<Table>				AppearsInTables { get; }
		[Description("The caption for the field as displayed in DrasaLio Query dialogs.")]
		string					Caption {get;set;}		
		[Description("Comments for the field.")]
		string					Comments {get;set;}
		[Description("What type of content a field contains.")]
		ContentTypes			ContentType {get;set;}
		[Description("A set of data sources this field is avaiable in (empty if it's available in all data sources).")]
		List<string>			DataSources { get; }
		[Description("The ADO.Net data type of the field.")]
		Type					DataType {get;set;}
		[Description("The default summary type to use in a report.")]
		SummaryTypes			DefaultSummaryType {get;set;}
		[Description("The caption as displayed to the user.")]
		string					DisplayCaption {get;}
		[Description("The default heading as displayed to the user.")]
		string					DisplayHeading {get;}
		[Description("The data type for this field in the result set.")]
		Type					EffectiveDataType {get;}
		[Description("True if this is a favorite field.")]
		bool					Favorite {get;set;}
		[Description("A list of fields used to calculate the value of or value convert this field.")]
		List<Field>				FieldList {get;}
		[Description("The unaliased name of the field.")]
		string					FieldName { get; }
        [Description("True if the user can filter on this field.")]
        bool					Filterable {get;set;}
		[Description("The format for this field; this can be an expression if surrounded with braces.")]
		string					Format {get;set;}
		[Description("The default column heading for this field in a report.")]
		string					Heading {get;set;}
		[Description("True to ignore the time component of datetime values.")]
		bool					IgnoreTimeComponent {get;}
		[Description("The order for this field in the table.")]
		int						Order {get;set;}
		[Description("The output data type for this field.")]
		Type					OutputDataType {get;set;}
		[Description("Contains anything a plugin requires.")]
		string					PluginData {get;set;}
		[Description("True if the user can report on this field.")]
		bool					Reportable {get;set;}
		[Description("The roles that can access the field.")]
		List<Role>				Roles {get;}
		[Description("True if the user can sort on this field.")]
		bool					Sortable {get;set;}
		[Description("A reference to the table the field belongs to.")]
		Table					Table {get;set;}
		[Description("The tenant the field belongs to.")]
		Tenant					Tenant {get;set;}
		[Description("True if trailing spaces on a string field should be automatically trimmed.")]
		bool					TrimTrailingSpaces {get;}
		[Description("Specifies the name for a plugin value converter to convert values between what the user sees and what's actually in the database.")]
		string					ValueConverter {get;set;}
		[Description("The name of the plugin used to retrieve distinct values for this field; empty to use a SQL statement.")]
		string					ValuesMethod {get;set;}

		[Description("Adds the fields IDs in the specified array to FieldList.")]
		void SetFieldList(string[] fields);
	}

	#endregion
	#region interface IFieldCollection

	/// <summary>
	/// A collection of fields.
	/// </summary>
	[Description("A collection of fields.")]
	public interface IFieldCollection : ICollection<Field>, IStoredCollection<Field>
	{
		IEnumerable<Field> Where(Func<Field, bool> predicate);
		bool Any(Func<Field, bool> predicate);
		[Description("Find all reportable fields in the specified table.")]
		List<Field>	GetFieldsForTable(Table table);
		[Description("Find all fields in the specified table.")]
		List<Field> GetAllFieldsForTable(Table table);
		[Description("True if any of the fields use role-based security.")]
		bool		UsingRoles {get;}

	}

	#endregion
}
