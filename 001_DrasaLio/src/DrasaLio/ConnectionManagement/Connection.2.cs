using System;
using System.Xml;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using DrasaLio.Security;
using DrasaLio.Storage;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;


namespace DrasaLio.ConnectionManagement 
{
	#region IConnectionFactory

	public interface IConnectionFactory
	{
		[Description("The name of the physical database this connection will connect to. In the case of file-based database engines such as Visual FoxPro and Access, this must include the path to the database. For text file access using the Jet driver, this must contain the path for the files.")]
		string			Database{get;set;}
		[Description("The connection string to connect to the database.")]
		string			ConnectionString{get;set;}
		int CommandTimeout { get; set; }
		IDataSource				Datasource{get;set;}
		ObservableCollection<Role>	Roles{get;}
		Database				DataDictionaryDatabase {get;set;}
		Dictionary<Database, string>	DatabaseAliases { get; set; }
		[Description("The type of the data source: 'ODBC' or 'OleDb'.")]
		ConnectionSource			Type { get; set; }
		[Description("This property can contain anything you want to place in it.")]
		string						UserDefined{get;set;}

		[Description("Uses the connection information stored in this factory to create an appropriate connection object.")]
		IConnection 		CreateConnection();
		[Description("Writes the connection information stored in this factory to an XML writer.")]
		void				Serialize(XmlElement parent);
		[Description("Initializes the connection information in this factory using an XML reader pointing to serialized XML data.")]
		void				Deserialize(XmlNode node);
	}

	#endregion

	#region IOleDbConnectionFactory

	public interface IOleDbConnectionFactory : IConnectionFactory
	{
		[Description("Specifies the connection timeout setting for the OleDb connection object.")]
		int ConnectionTimeout {get;set;}
	}

	#endregion

	#region IOdbcConnectionFactory

	public interface IOdbcConnectionFactory : IConnectionFactory
	{
		[Description("The name of the ODBC driver to use. This must be the exact name as displayed in the ODBC Administrator dialog.")]
		string Driver {get;set;}
		[Description("A user or system data source name (DSN) defined on the user's system that connects to the database.")]
		string DSN {get;set;}
		[Description("Additional information to pass to the ODBC driver. For example, for protected MS Access databases, you have to specify 'SystemDB=path for MDW file'.")]
		string OtherConnectInfo {get;set;}
		[Description("The password to access the database.")]
		string Password {get;set;}
		[Description("The server the database is located on.")]
		string Server {get;set;}
		[Description("The name for the attribute specifying the database, such as 'database', 'datasource', 'catalog', etc...")]
		string Specifier {get;set;}
		[Description("The user name to access the database.")]
		string UserName {get;set;}
	}

	#endregion

	#region IConnection

	public interface IConnection
	{
		[Description("The timeout to use for the connection.")]
		int		ConnectionTimeout {get;set;}
		[Description("The timeout to use for commands.")]
		int		CommandTimeout {get;set;}
		IDataSource		Datasource {get;set;}
		[Description("If an error occurs during connection or data retrieval, this will contain the error text.")]
		string		Error {get;set;}

		[Description("Execute the passed in SQLStatement against this connection.")]
		Task<DataTable>		ExecuteSQLStatementAsync(object query, string tablename, IReport report, CancellationToken ct = default);
		DataTable		ExecuteSQLStatement(object query, string tablename, IReport report);
		[Description("Executes the passed-in SQL Statement against this connection.")]
		Task<DataTable>		ExecuteSQLStatementAsync(string query, object[] parameters, string tablename, IReport report, CancellationToken ct = default);
		DataTable		ExecuteSQLStatement(string query, object[] parameters, string tablename, IReport report);
		[Description("Executes the specified stored procedure against this connection.")]
		Task<DataTable>		ExecuteStoredProcedureAsync(string name, List<Parameter> parameters, string tablename,  IReport report, CancellationToken ct = default);
		DataTable		ExecuteStoredProcedure(string name, List<Parameter> parameters, string tablename, IReport report);
		[Description("Tests the connection.")]
		bool	TestConnection();
		[Description("Returns an IDbConnection object with ConnectionString and ConnectionTimeout set to the correct values.")]
		IDbConnection	GetConnection();
	}

	#endregion
}
