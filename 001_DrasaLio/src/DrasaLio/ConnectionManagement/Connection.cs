using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.SQLServices;
using System.Linq;
using DrasaLio.Library;
using MySqlConnector;
using Microsoft.Extensions.Logging;

namespace DrasaLio.ConnectionManagement
{
	public abstract class Connection : IConnection
	{
        protected ILocalizer _localizer = null;
        protected ILogger _logger;
        protected IPluginRepository _plugins = null;
        protected ISecurity _security = null;
        protected IProjectSettings _project = null;
        private int _connectionTimeout = 15;
        private int _commandTimeout = 3600;
        const string _sqloledb = "SQLOLEDB";
        private string _error;

        protected SQLOutputHelper _outputhelper;

        protected string _connectionstring;

        /// <summary>
        /// Gets or sets the connection timeout (in seconds)
        /// </summary>
        public int ConnectionTimeout
        {
            get
            {
                return this._connectionTimeout;
            }
            set
            {
                this._connectionTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the command timeout in seconds
        /// </summary>
        public int CommandTimeout
        {
            get
            {
                return this._commandTimeout;
            }
            set
            {
                this._commandTimeout = value;
            }
        }

        public IDataSource Datasource { get; set; }

        public string Error
        {
            get
            {
                if (this._localizer != null && !string.IsNullOrEmpty(this._error))
                    return this._localizer.LanguageResources[this._error];
                return this._error;
            }
            set
            {
                this._error = value;
            }
        }

        public SQLOutputHelper OutputHelper
        {
            get
            {
                return _outputhelper;
            }
        }

        public SQLStatement SQLStatement { get; set; }

        internal Connection(SQLOutputHelper outputhelper, string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security,IDataSource datasource, int commandtimeout)
        {
            this._localizer = localizer;
            _outputhelper = outputhelper;
            _connectionstring = connectionstring;
            _project = project;
            _plugins = plugins;
            _security = security;
            this.Datasource = datasource;
            this._commandTimeout = commandtimeout;
            _logger = logger;
        }

        /// <summary>
        /// Executes the statement
        /// </summary>
        /// <param name="query">SQL statement string</param>
        /// <returns>A Data table containing the results of the SQL statement</returns>
        public DataTable ExecuteSQLStatement(object query, string tablename, IReport report)
        {
            return this.ExecuteSQLStatementAsync(query, tablename, report, CancellationToken.None).Result;
        }

        /// <summary>
        /// Executes the statement
        /// </summary>
        /// <param name="query">SQL statement string</param>
        /// <returns>A Data table containing the results of the SQL statement</returns>
        public DataTable ExecuteSQLStatement(string query,object[] parameters, string tablename, IReport report)
        {
            return this.ExecuteSQLStatementAsync(query, parameters, tablename, report, CancellationToken.None).Result;
        }

        /// <summary>
        /// Executes a stored procedure
        /// </summary>
        /// <param name="name">Stored procedure name</param>
        /// <param name="parameters">list of parameters</param>
        /// <returns>A data table containing the values returned by the stored procedure</returns>
        public DataTable ExecuteStoredProcedure(string name, List<Parameter> parameters, string tablename, IReport report)
        {
            return ExecuteStoredProcedureAsync(name, parameters, tablename, report, CancellationToken.None).Result;
        }

        /// <summary>
        /// Creates a database command for this connection. This represents a SQL command that the connection will execute.
        /// </summary>
        protected virtual IDbCommand GetCommand(IDbConnection conn)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandTimeout = this.CommandTimeout;
            return cmd;
        }

        /// <summary>
        /// Returns a DbDataAdapter for use with this connection. This is used when we are unable to retrieve the schema using the typical IDataReader.
        /// </summary>
        /// <returns>a DbDataAdapter for this connection's use</returns>
        protected virtual DbDataAdapter GetAdapter(IDbCommand cmd)
        {
            return null;
        }

        /// <summary>
        /// Tests that the connection can be established with the parameters supplied
        /// returns true or false
        /// </summary>
        public virtual bool TestConnection()
        {
            _logger.LogInformation("Testing connection string " + StringFunctions.EncryptString(this._connectionstring, this._project.ProjectID.ToString()));
            IDbConnection conn = null;
            try
            {
                conn = this.GetConnection();
                conn.Open();
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                _logger.LogInformation("Connection test failed: " + ex.ToString());
                return false;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            _logger.LogInformation("Connection test succeeded");
            return true;
        }

        protected async Task<DataTable> ExecuteSQLStatementAsync(string query, object[] parameters, string tablename, IDbConnection conn, IDbCommand cmd, IReport report, CancellationToken ct)
        {
            DataTable dt = null;
            var sql = query;

            if (parameters != null && parameters.Length == 0 && query.Contains('?') && SQLStatement != null)
            {
                parameters = SQLStatement.ParameterValues.ToArray();
            }

            if (_plugins != null)
            {
                //iterate through the plugins
                foreach (ExportFactory<IReportEnginePlugin, IReportEnginePluginMetaData> lazy in _plugins.ReportEngine.FactoryInstances)
                {
                    _logger.LogInformation("Calling AfterSQLStatementGenerated method of plugin {0}", lazy.Metadata.Name);
                    try
                    {
                        var dataSourceName = string.Empty;
                        if (this.Datasource != null)
                        {
                            dataSourceName = this.Datasource.Name;
                        }
                        sql = lazy.CreateExport().Value.AfterSQLStatementGenerated(report, sql, parameters, tablename, conn, cmd, dataSourceName);
                        if (string.IsNullOrWhiteSpace(sql))
                        {
                            _logger.LogInformation("Plugin AfterSQLStatementGenerated returned blank or null string");
                            break; //just exit, don't return anything
                        }
                        else
                        {
                            _logger.LogInformation("Plugin AfterSQLStatementGenerated returned {0}", sql);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Plugin method threw exception: {0}");
                        throw;
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(sql))
            {
                _logger.LogInformation("About to execute SQL statement: " + sql);
                //execute the sql statement
                try
                {
                    cmd.CommandText = sql;
                    var param = "";
                    if (parameters!= null)
                        for (int i = 0; i < parameters.Length; i++)
                        {
                            var p = cmd.CreateParameter();
                            p.ParameterName = "@" + i.ToString();
                            p.Value = parameters[i];
                            cmd.Parameters.Add(p);
                            param += parameters[i] == null ? "null" : parameters[i].ToString();
                            if (i < parameters.Length - 1)
                                param += ", ";
                        }
                    if (!string.IsNullOrWhiteSpace(param))
                        _logger.LogInformation("Using parameters:\n" + param);
                    else
                        _logger.LogInformation("No parameters");
                    dt = await RetrieveDataAsync(conn, cmd, ct);
                }
                catch (Exception ex)
                {
                    this.Error = ex.ToString();
                    _logger.LogInformation("SQL execution failed for query: {0}. The error was: {1}", query, ex);
                }
            }
            if (dt != null)
            {
                dt.TableName = tablename;
                _logger.LogInformation("{0} rows retrieved into DataTable named {1}", dt.Rows.Count, tablename);
            }
            return dt;
        }

        protected async Task<DataTable> ExecuteStoredProcedureAsync(string name, List<Parameter> parameters, string tablename, IDbConnection conn, IDbCommand cmd, CancellationToken ct)
        {
            DataTable dt = null;
            _logger.LogInformation("About to execute stored procedure: " + name);
            try
            {
                string param = "";
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = parameter.Name;
                        p.Direction = parameter.Direction;
                        if (parameter.Type != null)
                        {
                            p.DbType = DbTypeToType.ToDbType(parameter.Type);
                        }
                        object value = parameter.Value;

                        if (this.SQLStatement != null && this.SQLStatement.OutputOptions.ExpressionParameters.Exists(x => x.Name == parameter.Name))
                        {
                            //will use the proper setting for this report
                            //if there's an expression parameter, we just evaluate it right before sending it as a parameter to the stored procedure
                            value = this.SQLStatement.OutputOptions.ExpressionParameters.Where(x => x.Name == parameter.Name).SingleOrDefault().Value;
                        }
                        //I don't know why, but the SQLClient cuts milliseconds off datetimes it queries, so let's remove them from the parameter values we send.
                        if (parameter.Type == typeof(DateTime) && value is DateTime)
                        {
                            p.Value = DateFunctions.StripMilliseconds((DateTime)value);
                        }
                        else
                        {
                            p.Value = value ?? DBNull.Value;
                        }
                        
                        //MySqlConnector throws an error when the parameter size on a string is null, instead of letting it be an arbitrary size. So we need to set the size to the param value length
                        if (parameter.Type == typeof(string))
                        {
                            p.Size = Convert.ToString(value).Length;
                        }

                        cmd.Parameters.Add(p);
                        param += (p.Value == null ? "null" : p.Value.ToString()) + ", ";
                    }
                }
                if (!string.IsNullOrWhiteSpace(param))
                    _logger.LogInformation("Using parameters:\n" + param);
                else
                    _logger.LogInformation("No parameters");

                dt = await RetrieveDataAsync(conn, cmd, ct);
            }
            catch (Exception ex)
            {
                this.Error = ex.ToString();
                _logger.LogInformation("SQL execution failed for Stored procedure: {0}", ex);
            }
            if (dt != null)
            {
                dt.TableName = tablename;
                _logger.LogInformation("{0} rows retrieved into DataTable named {1}", dt.Rows.Count, tablename);
            }
            return dt;
        }

        /// <summary>
        /// Retrieves the data for an IDbCommand
        /// </summary>
        protected async Task<DataTable> RetrieveDataAsync(IDbConnection conn, IDbCommand cmd, CancellationToken ct)
        {
            DataTable dt = new DataTable();

            try
            {
                conn.Open();

                //before we call ExecuteReader, we'll call any plugins
                if (_plugins != null)
                {
                    //iterate through the plugins
                    foreach (ExportFactory<IReportEnginePlugin, IReportEnginePluginMetaData> lazy in _plugins.ReportEngine.FactoryInstances)
                    {
                        _logger.LogInformation("Calling BeforeSQLStatementSentToDatabase method of plugin {0}", lazy.Metadata.Name);
                        try
                        {
                            lazy.CreateExport().Value.BeforeSQLStatementSentToDatabase(conn);
                            _logger.LogInformation("Plugin BeforeSQLStatementSentToDatabase finished");
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex, "Plugin method threw exception: {0}");
                            throw;
                        }
                    }
                }

                bool nativeProvider = cmd is System.Data.SqlClient.SqlCommand
                    || cmd is MySqlCommand
                    || cmd is System.Data.SQLite.SQLiteCommand;
                List<DataColumn> listCols = new List<DataColumn>();
                if (!_project.SkipSchemaRetrieval && !nativeProvider)
                {
                    using (IDbCommand tmpCmd = conn.CreateCommand())
                    {
                        tmpCmd.CommandText = cmd.CommandText;
                        tmpCmd.CommandType = cmd.CommandType;
                        //in OleDBDataReader's GetSchemaTable implementation, the data reader must be closed must be in order to get
                        // the schema of the queried table. Opening up another command with all of the same properties. 
                        if (!(conn is System.Data.OleDb.OleDbConnection)) //OleDB gets REALLY confused when you pass it parameters on a schema only query. For a short-term fix, we can just omit the parameters. 
                        {
                            foreach (IDbDataParameter prm in cmd.Parameters)
                            {
                                IDbDataParameter tmpParameter = tmpCmd.CreateParameter();
                                tmpParameter.ParameterName = prm.ParameterName;
                                tmpParameter.DbType = prm.DbType;
                                tmpParameter.Value = prm.Value;
                                tmpCmd.Parameters.Add(tmpParameter);
                            }
                        }

                        IDataReader rd = null;
                        DataTable schemaTable = null;
                        try
                        {
                            rd = tmpCmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
                            schemaTable = rd.GetSchemaTable();
                            CustomizeSchemaTableForConnection(schemaTable, conn);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex, "An error occurred while trying to retrieve the schema for this query. Will try once more without the SchemaOnly flag.");
                            schemaTable = null;
                        }
                        finally
                        {
                            if (rd != null)
                                rd.Close();
                        }
                        //if we failed to retrieve the schema using the SchemaOnly flag, we'll choose a more forgiving approach.
                        if (schemaTable == null || schemaTable.Rows.Count == 0)
                        {
                            try
                            {
                                rd = tmpCmd.ExecuteReader(CommandBehavior.KeyInfo);
                                schemaTable = rd.GetSchemaTable();
                                CustomizeSchemaTableForConnection(schemaTable, conn);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex, "An error occurred while trying to retrieve the schema for this query without the SchemaOnly flag.");
                                schemaTable = null;
                                this.Error = ex.Message;
                            }
                            finally
                            {
                                if (rd != null)
                                    rd.Close();
                            }
                        }

                        if (schemaTable == null)
                        {
                            _logger.LogError("Unable to retrieve schema.");
                            return null;
                        }

                        //iterate over the schema table, building a datatable on the fly
                        foreach (DataRow row in schemaTable.Rows)
                        {
                            string columnName = Convert.ToString(row["ColumnName"]);
                            string baseTableName = Convert.ToString(row["BaseTableName"]);
                            DataColumn dc = new DataColumn(columnName, (Type)row["DataType"]);
                            listCols.Add(dc);
                            if (dt.Columns.Contains(columnName))
                            {
                                dc.ColumnName = columnName + "_" + baseTableName;
                            }
                            dt.Columns.Add(dc);
                        }
                    }
                }
                else
                {
                    _logger.LogInformation("Skipping schema query because project setting SkipSchemaQuery is true, or because it's not needed with the connection type.");
                }

                try
                {
                    if (!await this.LoadDataRowsIntoTable(cmd, dt, listCols, ct))
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    Error = ex.Message;
                    //figure out whether an out of memory exception was returned
                    if (ex is OutOfMemoryException && dt != null)
                    {
                        var size = 0;
                        foreach (DataColumn dc in dt.Columns)
                        {
                            size += dt.Rows[0][dc].ToString().Length;
                        }
                        size = size * 2 * 4; //size is now representative of # of bytes, considering each character is 2 bytes in c# and there are 4 bytes per character in Unicode
                        _logger.LogError("SQL Query caused an out of memory exception. {0} rows were retrieved, and each row is approximately {1} bytes.", dt.Rows.Count, size);
                        dt.Reset();
                        dt = null;
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                _logger.LogInformation("SQL execution failed with a database exception: {0}", ex);
                return null;
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }

        public abstract Task<DataTable> ExecuteSQLStatementAsync(object query, string tablename, IReport report, CancellationToken ct);

        public abstract Task<DataTable> ExecuteSQLStatementAsync(string query, object[] parameters, string tablename, IReport report, CancellationToken ct);

        public abstract Task<DataTable> ExecuteStoredProcedureAsync(string name, List<Parameter> parameters, string tablename, IReport report, CancellationToken ct);

        public abstract IDbConnection GetConnection();

        private static string GetProviderOrDriverForConnection(IDbConnection conn)
        {
            var providerOrDriver = string.Empty;
            if (conn is System.Data.OleDb.OleDbConnection)
            {
                if (OperatingSystem.IsWindows())
                {
                    providerOrDriver = (conn as System.Data.OleDb.OleDbConnection).Provider;
                }
            }
            else if (conn is System.Data.Odbc.OdbcConnection)
            {
                providerOrDriver = (conn as System.Data.Odbc.OdbcConnection).Driver;
            }
            else if (conn is System.Data.SqlClient.SqlConnection)
            {
                providerOrDriver = "System.Data.SqlClient";
            }
            return providerOrDriver;
        }


        /// <summary>
        /// Bugfix: we need to review the SchemaTable for the SQLOLEDB driver to remove hidden columns which contain the same data as visible columns.
        /// </summary>
        private static void CustomizeSchemaTableForConnection(DataTable dtSchema, IDbConnection conn)
        {
            //kind of a hack if the SQLOLEDB provider is used
            string providerOrDriver = GetProviderOrDriverForConnection(conn);
            if (providerOrDriver.ToUpper().Contains(_sqloledb) || providerOrDriver.ToUpper() == "SYSTEM.DATA.SQLCLIENT")
            {
                if (dtSchema.Columns.Contains("IsHidden"))
                {
                    //kind of a hack if the SQLOLEDB provider is used
                    foreach (DataRow row in dtSchema.Select("isHidden = true"))
                    {
                        row.Delete();
                    }
                    dtSchema.AcceptChanges();
                }
            }
        }

        private async Task<bool> LoadDataRowsIntoTable(IDbCommand cmd, DataTable dt, List<DataColumn> listCols, CancellationToken ct)
        {
            IDataReader rd = null;
            if (cmd is System.Data.SqlClient.SqlCommand)
            {
                rd = await (cmd as System.Data.SqlClient.SqlCommand).ExecuteReaderAsync(ct);
            }
            if (cmd is MySqlConnector.MySqlCommand)
            {
                rd = await (cmd as MySqlConnector.MySqlCommand).ExecuteReaderAsync(ct);
            }
            if (cmd is System.Data.SQLite.SQLiteCommand)
            {
                rd = await (cmd as System.Data.SQLite.SQLiteCommand).ExecuteReaderAsync(ct);
            }
            

            if (rd != null) //if we were able to retrieve from a native data provider
            {
                //in order to support foreign key constraints, we'll load the foreign tables at the same time
                //to prevent this necessity, you would have to load all the rows from a data reader even if you didn't want to use them and that would just result in junk columns or a messed up report
                using (DataSet ds = new DataSet { EnforceConstraints = false })
                {
                    ds.Tables.Add(dt);
                    if (rd is System.Data.SQLite.SQLiteDataReader)
                    {
                        //SQLite types a computed column (e.g. a sum) from its first row, so a whole number there would cut the fractions of the rows after it:
                        //such a column of numbers is read as SQLite's REAL
                        foreach (DataRow row in rd.GetSchemaTable().Rows)
                        {
                            string columnName = Convert.ToString(row["ColumnName"]);
                            if (!dt.Columns.Contains(columnName))
                            {
                                dt.Columns.Add(columnName, (bool)row["IsExpression"] && (Type)row["DataType"] == typeof(long) ? typeof(double) : (Type)row["DataType"]);
                            }
                        }
                    }
                    dt.Load(rd, LoadOption.OverwriteChanges);
                    //remove all the constraints from the dataset since that causes errors when we load dataroews to rfere
                    dt.Constraints.Clear();
                    ds.Tables.Remove(dt);
                }
                return true;
            }
            else
            {
                if (listCols.Count == 0)
                {
                    //bugfix:
                    //if we weren't able to schema information, we can't get it from a datareader, but we could possibly get it from an adapter

                    //annoyingly, SqlDataAdapter cannot allow me to assign DataTypes to all of the columns, which means I'd have to check each column independently
                    //to do that, probably not a great option.
                    //or I'd have to do what I have to do with MySQL where I have to create the columns ahead of time. not an optimal solution,
                    //perhaps that would be a way to shim easy support for stored procedures.

                    try
                    {
                        GetAdapter(cmd).Fill(dt);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError("Error retrieving data use adapter: {0}",e);
                    }
                }
                else
                {

                    int count = 0;
                    using (IDataReader rd2 = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        //populate data
                        while (rd2.Read())
                        {
                            ct.ThrowIfCancellationRequested();

                            DataRow r = dt.NewRow();
                            for (int i = 0; i < listCols.Count; i++)
                            {
                                r[listCols[i]] = rd2[i];
                            }
							dt.Rows.Add(r);
							count++;
                        }
                    }
                    return true;
                }
            }
            return true;
        }
    }
}
