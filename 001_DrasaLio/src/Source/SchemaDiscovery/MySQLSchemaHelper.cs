/*
 * Reads MySQL schema metadata (tables, views, columns, data types, column comments, foreign keys,
 * stored procedures and their parameters) through either a MySqlConnector connection or an ODBC
 * connection, and reshapes the results into the ODBC/OLEDB column layout. When the connection is
 * an OdbcConnection, schema reads, foreign keys, procedures and procedure parameters are handed to
 * an ODBCSchemaHelper; otherwise MySqlConnection.GetSchema or direct SQL queries are used. Every
 * GetSchema call logs failures and returns an empty DataTable instead of throwing, so callers
 * check Rows.Count before touching columns. DatabaseName should be set before GetTables, GetFields
 * or GetStoredProcedures, because it restricts the MySqlConnector queries and is passed on to the
 * ODBC helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Extensions.Logging;
using DrasaLio.DataDictionary;
using System.Data.Odbc;
using MySqlConnector;

namespace DrasaLio.SchemaDiscovery
{
    public class MySQLSchemaHelper : ISchemaHelper
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Set once in the constructor from the connection's runtime type; assigning a different
        /// Connection later changes neither this flag nor _helper.
        /// </summary>
        private readonly bool _ODBC;

        // helper class for ODBC funtions
        private readonly ISchemaHelper _helper;
        /// <summary>
        /// Only the MySqlConnector branches use this as a restriction; GetForeignKeys uses the
        /// table's Database.Name instead.
        /// </summary>
        private string _databaseName;

        public string DatabaseName
        {
            get => _databaseName;
            set
            {
                // Forwarding keeps the ODBC helper pointed at the same database as this class.
                _databaseName = value;
                if (_helper != null)
                {
                    _helper.DatabaseName = value;
                }
            }
        }

        public IDbConnection Connection { get; set; }

        public MySQLSchemaHelper(IDbConnection connection, ILogger logger)
        {
            Connection = connection;
            _ODBC = Connection is OdbcConnection;
            _logger = logger;
            if (_ODBC)
            {
                // _helper is non-null exactly when _ODBC is true, which GetSchema relies on to
                // choose its route.
                _helper = new ODBCSchemaHelper(Connection, logger);
            }
        }

        /// <summary>
        /// Returns base tables, or views when views is true, as a copy sorted by TABLE_NAME.
        /// </summary>
        public DataTable GetTables(bool views)
        {
            // e.g. GetSchema("Tables", ["database", "", null, "View"])
            string[] restrictions;
            if (_ODBC)
            {
                // The ODBC path passes no restrictions, so there the views flag only changes the
                // result's fallback name and the log text.
                restrictions = Array.Empty<string>();
            }
            else
            {
                // MySqlConnector "Tables" restrictions go in the order catalog, schema, table,
                // type; index 1 holds the database and index 3 the table type.
                restrictions = new string[4];
                restrictions[1] = DatabaseName;
                if (!views)
                {
                    restrictions[3] = "BASE TABLE";
                }
            }

            DataTable tableData;
            if (views)
            {
                if (!_ODBC)
                {
                    restrictions[3] = "View";
                }
                tableData = GetSchema("Tables", restrictions);

                // A table that comes back unnamed (for example the empty one GetSchema returns
                // after an error) is named "Views" so callers can tell the two results apart.
                if (String.IsNullOrWhiteSpace(tableData.TableName))
                {
                    tableData.TableName = "Views";
                }
            }
            else
            {
                tableData = GetSchema("Tables", restrictions);
            }

            if (!_ODBC)
            {
                // make MySQL schema match ODBC/OLEDB
                foreach (DataRow row in tableData.Rows)
                {
                    // swap database name and owner
                    row[0] = row[1];
                    // Relies on column order: the database name in column 1 is copied into column
                    // 0 and the owner column is blanked, so a row like ("def", "shop", ...)
                    // becomes ("shop", "", ...).
                    row[1] = "";  // owner
                }
            }

            _logger.InfoFormat("GetTables: {0} {1} found", tableData.Rows.Count,
                views ? "views" : "tables");

            DataView dataView = tableData.DefaultView;
            // Sorting is skipped when there are no rows, which also covers the column-less table
            // returned after a schema error.
            if (dataView != null && tableData.Rows.Count > 0)
            {
                dataView.Sort = "TABLE_NAME asc";
                return dataView.ToTable();
            }
            return tableData;
        }

        public DataTable GetFields(DataDictionary.Table table)
        {
            Database database = table.Database;
            // Delimiters are stripped before the name is used as a restriction; with backtick
            // delimiters, "`orders`" becomes "orders".
            string tableName = table.Name.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            var restrictions = new string[4];
            // ODBC leaves the catalog and schema restrictions null and filters on the table name
            // alone.
            if (!_ODBC)
            {
                restrictions[1] = DatabaseName;
            }
            restrictions[2] = tableName;

            // e.g. GetSchema("Columns", ["database", "", "tableName"])
            var tableData = GetSchema("Columns", restrictions);

            _logger.InfoFormat("GetFields: {0} found for {1}", tableData.Rows.Count, table.Name);
            // Renaming only when rows exist avoids touching columns that an empty error result
            // does not have.
            if (_ODBC && tableData.Rows.Count > 0)
            {
                // ODBC uses a different column name (MySqlConnector .NET uses DATA_TYPE) 
                tableData.Columns.Remove("DATA_TYPE");
                tableData.Columns["TYPE_NAME"].ColumnName = "DATA_TYPE";
            }

            return tableData;
        }

        public Dictionary<string, Type> GetDataTypes()
        {
            var typeMappings = new Dictionary<string, Type>();
            
            var restrictions = Array.Empty<string>();
            var dataTable = GetSchema("DataTypes", restrictions);
            if (dataTable.Rows.Count > 0)
            {
                // MySql.Data and MySqlConnector contain mappings from MySQL data types to .NET Framework
                var dataTypes = dataTable.DefaultView.ToTable(true, "TypeName", "DataType");
                foreach (var row in dataTypes.Rows.Cast<DataRow>())
                {
                    // Keys are upper-cased, so "int" and "INT" share one entry and the first
                    // mapping seen wins.
                    var typeName = row[0].ToString().ToUpper();
                    if (!typeMappings.ContainsKey(typeName))
                    {
                        // Type.GetType returns null for a name it cannot resolve, so a value in
                        // this dictionary can be null.
                        typeMappings.Add(typeName, Type.GetType(row[1].ToString()));
                    }
                }
            }

            return typeMappings;
        }

        /// <summary>
        /// Maps each column name to its MySQL column comment; on any error it logs and returns an
        /// empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetCaptions(Table table)
        {
            var captions = new Dictionary<string, string>();
            try
            {
                string version;
                // A connection of any other type makes the cast yield null, and the resulting
                // exception is caught below.
                if (Connection is MySqlConnection)
                {
                    version = (Connection as MySqlConnection).ServerVersion;
                }
                else
                {
                    version = (Connection as OdbcConnection).ServerVersion;
                }

                if (IsVersionAtLeast41(version))
                {
                    // Can't query schema on MySqlConnector so fall back to using a DataReader
                    Database database = table.Database;
                    string tableName = table.Name.Replace(database.BeginDelimiter, "")
                        .Replace(database.EndDelimiter, "");

                    var cmd = Connection.CreateCommand();
                    // SHOW FULL COLUMNS includes the Comment column; backticks inside the name are
                    // doubled so it stays one quoted identifier.
                    cmd.CommandText = "show full columns from `" + tableName.Replace("`", "``") + "`";
                    var reader = cmd.ExecuteReader();

                    var dt = new DataTable();
                    dt.Load(reader);

                    // ToDictionary throws on duplicate Field values, which the catch turns into an
                    // empty result, since captions is only assigned after a full build.
                    captions = dt.AsEnumerable().ToDictionary<DataRow, string, string>(
                        row => row.Field<string>("Field"),
                        row => row.Field<string>("Comment"));
                }
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("GetCaptions for {0}: {1}", e, table.Name);
            }

            return captions;
        }

        /// <summary>
        /// Parses the major and minor numbers from a server version string: "5.7.33-log" gives 5
        /// and 7 (true), "4.0.18" gives 4 and 0 (false), and null or text without digits gives 0
        /// (false).
        /// </summary>
        private static bool IsVersionAtLeast41(string version)
        {
            var parts = (version ?? "").Split('.', '-');
            // Only leading digits are kept, and a failed TryParse leaves the value at 0.
            int.TryParse(new string(parts[0].TakeWhile(char.IsDigit).ToArray()), out int major);
            int minor = 0;
            if (parts.Length > 1)
            {
                int.TryParse(new string(parts[1].TakeWhile(char.IsDigit).ToArray()), out minor);
            }
            return major > 4 || (major == 4 && minor >= 1);
        }

        public DataTable GetForeignKeys(Table table)
        {
            var tableData = new DataTable();
            if (_ODBC)
            {                
                // The ODBC helper's result is returned as is, without the column renaming below.
                tableData = _helper.GetForeignKeys(table);
            }
            else
            {
                Database database = table.Database;
                string tableName = table.Name.Replace(database.BeginDelimiter, "")
                    .Replace(database.EndDelimiter, "");

                using (var cmd = (Connection as MySqlConnection).CreateCommand())
                {
                    // MySqlConnector .NET throws a 'parameters cannot be specified twice' Exception
                    // when using GetSchema("Foreign_Keys", []); so query the table manually instead:
                    cmd.CommandText = "select * from information_schema.key_column_usage where "
                        + "referenced_table_name is not null and table_schema = ? and table_name = ?";

                    // The placeholders are positional "?", so the order of these two AddWithValue
                    // calls must match the SQL, whatever the names are.
                    cmd.Parameters.AddWithValue("dbName", database.Name);
                    cmd.Parameters.AddWithValue("tableName", tableName);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        tableData.Load(reader);

                        _logger.InfoFormat("GetForeignKeys: {0} found for {1}", tableData.Rows.Count, table.Name);

                        if (tableData.Rows.Count > 0)
                        {
                            // Renames information_schema columns to the PARENT_/CHILD_ names used
                            // by the ODBC layout.
                            tableData.Columns["REFERENCED_TABLE_SCHEMA"].ColumnName = "PARENT_DATABASE";
                            tableData.Columns["REFERENCED_TABLE_NAME"].ColumnName = "PARENT_TABLE";
                            tableData.Columns["TABLE_SCHEMA"].ColumnName = "CHILD_DATABASE";
                            tableData.Columns["TABLE_NAME"].ColumnName = "CHILD_TABLE";

                            tableData.Columns["REFERENCED_COLUMN_NAME"].ColumnName = "PARENT_COLUMN";
                            tableData.Columns["COLUMN_NAME"].ColumnName = "CHILD_COLUMN";
                            tableData.Columns["ORDINAL_POSITION"].ColumnName = "ORDINAL";

                            // MySQL has no separate schema level, so these columns are added and
                            // left empty.
                            tableData.Columns.Add("PARENT_SCHEMA", typeof(string));
                            tableData.Columns.Add("CHILD_SCHEMA", typeof(string));
                        }
                    }
                }
            }

            return tableData;
        }

        public DataTable GetStoredProcedures()
        {
            DataTable tableData;
            if (_ODBC)
            {
                tableData = _helper.GetStoredProcedures();

                // Walks backwards so deleting the current row does not shift rows not yet visited.
                for (int ctRow = tableData.Rows.Count - 1; ctRow >= 0; ctRow--)
                {
                    DataRow dataRow = tableData.Rows[ctRow];
                    // In ODBC, procedure type 1 means a procedure, so functions and unknown types
                    // are dropped.
                    if (dataRow["PROCEDURE_TYPE"].ToString() != "1")
                    {
                        dataRow.Delete();
                    }
                }
            }
            else
            {
                // e.g. GetSchema("Procedures", ["database", "schema", "tableName"])
                // MySqlConnector takes no restrictions for "Procedures": keep the procedures of this database
                tableData = GetSchema("Procedures", Array.Empty<string>());
                // Single quotes in the database name are doubled for the filter expression; an
                // empty result is kept as is because it may lack the ROUTINE_ columns.
                tableData = tableData.Rows.Count == 0 ? tableData : new DataView(tableData, "ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_SCHEMA = '" + DatabaseName?.Replace("'", "''") + "'", "", DataViewRowState.CurrentRows).ToTable();

                if (tableData.Rows.Count > 0)
                {
                    // make MySQL schema match ODBC/OLEDB
                    tableData.Columns["ROUTINE_SCHEMA"].ColumnName = "PROCEDURE_CATALOG";
                    // Like GetTables, the database name moves into the catalog column and the
                    // schema column is then blanked below.
                    tableData.Columns["ROUTINE_CATALOG"].ColumnName = "PROCEDURE_SCHEMA";
                    tableData.Columns["ROUTINE_NAME"].ColumnName = "PROCEDURE_NAME";
                    tableData.Columns["ROUTINE_TYPE"].ColumnName = "PROCEDURE_TYPE";

                    var procedureSchema = tableData.Columns["PROCEDURE_SCHEMA"];
                    foreach (DataRow dataRow in tableData.Rows)
                    {
                        dataRow[procedureSchema] = "";
                    }

                    // sort by procedure name
                    var dataView = tableData.DefaultView;
                    if (dataView != null)
                    {
                        dataView.Sort = "PROCEDURE_NAME asc";
                        tableData = dataView.ToTable();
                    }
                }
            }

            _logger.InfoFormat("GetStoredProcedures: {0} found", tableData.Rows.Count);
            return tableData;
        }

        /// <summary>
        /// Returns the parameters the server reports for the named procedure, or null if they
        /// cannot be derived on the MySqlConnector path.
        /// </summary>
        public DbParameterCollection GetStoredProcedureParameters(string procName)
        {
            DbParameterCollection parameters = null;
            if (_ODBC)
            {
                 parameters = _helper.GetStoredProcedureParameters(procName);
            }
            else
            {
                try
                {
                    using MySqlCommand cmd = (Connection as MySqlConnection).CreateCommand();
                    cmd.CommandText = procName;
                    cmd.CommandType = CommandType.StoredProcedure;

                    // DeriveParameters asks the server for the procedure's parameter list and
                    // fills cmd.Parameters in place.
                    MySqlCommandBuilder.DeriveParameters(cmd);
                    parameters = cmd.Parameters;
                }
                catch (Exception e)
                {
                    _logger.ErrorFormat("GetStoredProcedureParameters for {0}: {1}", e, procName);
                }
            }

            // A null result is logged as 0 parameters.
            _logger.InfoFormat("GetStoredProcedureParameters for {0}: {1} found", procName, parameters?.Count ?? 0);
            return parameters;
        }

        public DataTable GetSchema(string schemaType, string[] restrictions)
        {
            DataTable dataTable = new DataTable();
            try
            {
                // Routes to the ODBC helper when one exists, otherwise to
                // MySqlConnection.GetSchema.
                dataTable = _helper != null 
                    ? _helper.GetSchema(schemaType, restrictions)
                    : (Connection as MySqlConnection).GetSchema(schemaType, restrictions);
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("GetSchema: schemaType = {0}, restrictions = {1}, error = {2}",
                    schemaType, restrictions, e);
            }

            // After an exception this is an empty DataTable with no columns or rows.
            return dataTable;
        }
    }
}
