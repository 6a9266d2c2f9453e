using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.Storage;
using DrasaLio.DataDictionary;

namespace DrasaLio.ConnectionManagement 
{
	#region IConnectionManager

	public interface IConnectionManager
	{
		IDataSourceCollection	DataSources{get;}

		#region Methods
		bool GetDataSources();
		void ReloadDataSources();
		bool NeedSetup {get;}
		void SaveCollection();
		string GetCurrentDatasourceForUser(string username, string preferredDatasource);
		#endregion
	}
	#endregion

	#region IDataSourceCollection

	public interface IDataSourceCollection : IList<IDataSource>
	{
		IDataSource this[string name] { get; }
		IDataSource New(string name);
		IDataSource CurrentDatasource { get; }
		void LoadCollection();
		void SaveDataSource(IDataSource ds);
		void DeleteDataSource(IDataSource ds);
	}

	#endregion

	#region IDataSource

	public interface IDataSource
	{
		[Description("The name of the data source. Must be unique.")]
		string Name {get;set;}
		[Description("The descriptive name for the data source (the name the user sees).")]
		string Description	{get;set;}			
		[Description("The message of any errors that occur during connection.")]
		string Error {get;}
		[Description("The roles that can access this DataSource.")]
		ObservableCollection<Role>	Roles { get; }

		#region Methods
		IConnectionFactory	this[Database index] { get; set; }
		IConnectionFactory	this[string databasename] { get; set; }
		[Description("Returns an object given a database name. Intended for use from COM.")]
		object	GetConnection(string databasename);
		[Description("Adds a new connection factory object of the passed in type for the passed in database.")]
		IConnectionFactory		AddConnection(string databasename, ConnectionSource type);
		[Description("Removes the connection for the database.")]
		void					RemoveConnection(Database index);
		[Description("Removes the connection for the database.")]
		void					RemoveConnection(string databaseName);
		[Description("Test all connections.")]
		bool					TestConnections();
		[Description("Test the specified connection to ensure the database has the specified table.")]
		bool					TestTableForConnection(IConnection connection, Database database, Table table);

		void				SerializeConnections(XmlElement parent);
		void				DeserializeConnections(XmlNode node);
		List<string>        SerializeRoles();
		void DeserializeRoles(List<string> roles);
		#endregion
	}
	#endregion
}
