using System.Data;
using System.ComponentModel;

namespace DrasaLio.Storage
{
  #region IProvider

  public interface IProvider
  {
    string ConfigurationFile
    {
      [Description("The path for the configuration file.")]
      get;
      set;
    }

    string DefaultConnectionName
    {
      [Description("The default connection name to use.")]
      get;
      set;
    }

    [Description("Creates, but doesn't open, a connection using the connection settings for the specified connection in the configuration file.")]
    IDbConnection GetConnection(string connectionName);

    [Description("Creates, but doesn't open, a connection using the connection settings for the default connection in the configuration file.")]
    IDbConnection GetConnection();

    [Description("Saves a connection to the configuration file.")]
    void SaveConnection(string connectionName, string connString, string providerName, bool encrypt);

    [Description("Returns a list of the connection names in the config file.")]
    string[] GetConnectionNames();

    [Description("Determines whether the specified table exists in the database access by the specified connection.")]
    bool DoesTableExist(IDbConnection conn, string tableName);

    [Description("Creates the specified database for the specified connection.")]
    void CreateDatabase(string connectionName, string database);

    [Description("Creates the specified database for the specified connection.")]
    void CreateDatabase(IDbConnection conn, string database);

    [Description("Converts parameters in the specified SQL statement to use the specified format.")]
    string GetSQLStatement(string sqlStatement, string parameterFormat);

    [Description("Converts parameters in the specified SQL statement to use the format for the default connection.")]
    string GetSQLStatement(string sqlStatement);

    [Description("Gets the provider for the specified connection.")]
    string GetProvider(string connectionName);
  }

  #endregion
}
