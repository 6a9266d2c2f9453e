using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IDatabase

	/// <summary>
	/// Represents a database in the data dictionary.
	/// </summary>
	[Description("Represents a database in the data dictionary.")]
	public interface IDatabase : IMetaDataObject
	{
		[Description("True (the default) if the database is available to be queried on.")]
		bool						Active { get; set; }
		[Description("The beginning delimiter character for table and field names.")]
		string		BeginDelimiter { get; set; }
		[Description("The ending delimiter character for table and field names.")]
		string		EndDelimiter { get; set; }
		[Description("Specifies how this logical database connects to the physical database.")]
		ConnectionTypes				ConnectionType { get; set; }
		[Description("Specifies the connection string.")]
		string						ConnectionString { get; set; }            
		[Description("The database this database shares a connection with if ConnectionType is set to ConnectionTypes.ShareConnection.")]
		Database					DatabaseSharingConnection { get; set; }                
		[Description("Defines the order in which databases are opened.")]
		int							Order { get; set; }
	}
	#endregion
}
