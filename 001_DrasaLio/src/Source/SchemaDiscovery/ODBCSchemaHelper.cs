using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Extensions.Logging;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using System.Data.Odbc;
using System.Linq;

namespace DrasaLio.SchemaDiscovery
{
    public class ODBCSchemaHelper : ISchemaHelper
    {
        private readonly ILogger _logger;

        public string DatabaseName { get; set; }

        public IDbConnection Connection { get; set; }

        public ODBCSchemaHelper(IDbConnection connection, ILogger logger)
        {
            Connection = connection;
            _logger = logger;
        }

        public virtual DataTable GetTables(bool views)
        {
            var restrictions = Array.Empty<string>();

			DataTable tableData;
			if (views)
			{
				tableData = GetSchema("Views", restrictions);
				if (String.IsNullOrWhiteSpace(tableData.TableName))
				{
					tableData.TableName = "Views";
				}
			}
			else
			{
				tableData = GetSchema("Tables", restrictions);
			}

			// remove system tables
			for (int ctRow = tableData.Rows.Count - 1; ctRow >= 0; ctRow--)
			{
				DataRow dataRow = tableData.Rows[ctRow];
				if (dataRow[3].ToString().ToUpper() == "SYSTEM TABLE")
				{
					dataRow.Delete();
				}
			}

			_logger.InfoFormat("GetTables: {0} {1} found", tableData.Rows.Count,
                views ? "views" : "tables");

            DataView dataView = tableData.DefaultView;
            if (dataView != null && tableData.Rows.Count > 0)
            {
                dataView.Sort = "TABLE_NAME asc";
                return dataView.ToTable();
            }
            return tableData;
        }

        public virtual DataTable GetFields(DataDictionary.Table table)
        {
            Database database = table.Database;
            string tableName = table.Name.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            string schemaName = table.Schema.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            // e.g. GetSchema("Columns", ["database", "schema", "tableName"])
            var restrictions = new string[4];
            restrictions[1] = String.IsNullOrWhiteSpace(schemaName) ? null : schemaName;
            restrictions[2] = tableName;

            var allFields = GetSchema("Columns", restrictions);
            _logger.InfoFormat("GetFields for {0}: {1} found", table.Name, allFields.Rows.Count);

            if (allFields.Rows.Count > 0)
            {
                // ODBC uses a different column name (MySqlConnector .NET uses DATA_TYPE) 
                allFields.Columns.Remove("DATA_TYPE");
                allFields.Columns["TYPE_NAME"].ColumnName = "DATA_TYPE";

                // remove data for other tables and aliases
                for (int ctRow = allFields.Rows.Count - 1; ctRow >= 0; ctRow--)
                {
                    DataRow dataRow = allFields.Rows[ctRow];
                    if (dataRow[2].ToString() != tableName)
                    {
                        dataRow.Delete();
                    }
                    else
                    {
                        // Informix: 
                        // remove length (e.g. CHAR(1) => CHAR)
                        string dataType = dataRow["DATA_TYPE"].ToString();
                        var index = dataType.IndexOf('(');
                        if (index > 0)
                        {
                            dataRow["DATA_TYPE"] = dataType.Substring(0, index);
                        }
                    }
                }
            }

            return allFields;
        }

        public virtual Dictionary<string, Type> GetDataTypes()
        {
            var typeMappings = new Dictionary<string, Type>();

            var restrictions = Array.Empty<string>();
            var dataTable = GetSchema("DataTypes", restrictions);
            if (dataTable.Rows.Count > 0)
            {
                var dataTypes = dataTable.DefaultView.ToTable(true, "TypeName", "DataType").AsEnumerable()
                    .Where(row => row.Field<string>("DataType") != null)
                    .ToDictionary(
                        row => row.Field<string>("TypeName").ToUpper(),
                        row => Type.GetType(row.Field<string>("DataType")));

                return dataTypes;
            }

            return typeMappings;
        }

        public virtual Dictionary<string, string> GetCaptions(Table table)
        {
            return new Dictionary<string, string>();
        }

        public virtual DataTable GetForeignKeys(Table table)
        {
            if (Connection.ConnectionString.ToUpper().Contains("MICROSOFT ACCESS"))
            {
                // Microsoft Access GetSchema("ForeignKeys") only returns table names, not 
                // columns: use Access OLEDB connector .GetOleDbSchemaTable("ForeignKeys") instead

                return new DataTable();
            }

            Database database = table.Database;
            string tableName = table.Name.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");
            string schemaName = table.Schema.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            var schema = String.IsNullOrWhiteSpace(schemaName) ? null : schemaName;

            // use legacy OdbcFunctions because of problems with .GetSchema("ForeignKeys")
            DataTable tableData = OdbcFunctions.GetForeignKeys(Connection.ConnectionString, schema, tableName);
            _logger.InfoFormat("GetForeignKeys for {0}: {1} found", table.Name, tableData.Rows.Count);

            return tableData;
        }

        public virtual DataTable GetStoredProcedures()
        {
            // e.g. GetSchema("Procedures", ["database", "schema", "tableName"])
            var restrictions = Array.Empty<string>();
            var tableData = GetSchema("Procedures", restrictions);

            if (tableData.Rows.Count > 0)
            {
                // make ODBC schema match OLEDB
                if (tableData.Columns.Contains("PROCEDURE_CAT"))
                {
                    tableData.Columns["PROCEDURE_CAT"].ColumnName = "PROCEDURE_CATALOG";
                }
                if (tableData.Columns.Contains("PROCEDURE_QUALIFIER"))
                {
                    tableData.Columns["PROCEDURE_QUALIFIER"].ColumnName = "PROCEDURE_CATALOG";
                }
                if (tableData.Columns.Contains("PROCEDURE_SCHEM"))
                {
                    tableData.Columns["PROCEDURE_SCHEM"].ColumnName = "PROCEDURE_SCHEMA";
                }
                if (tableData.Columns.Contains("PROCEDURE_OWNER"))
                {
                    tableData.Columns["PROCEDURE_OWNER"].ColumnName = "PROCEDURE_SCHEMA";
                }
            }
            _logger.InfoFormat("GetStoredProcedures: {0} procedures found", tableData.Rows.Count);

            DataView dataView = tableData.DefaultView;
            if (dataView != null && tableData.Rows.Count > 0)
            {
                dataView.Sort = "PROCEDURE_NAME asc";
                return dataView.ToTable();
            }
            return tableData;
        }

        public virtual DbParameterCollection GetStoredProcedureParameters(string procName)
        {
            DbParameterCollection parameters = null;
            try
            {
                using OdbcCommand cmd = (Connection as OdbcConnection).CreateCommand();
                {
                    cmd.CommandText = procName;
                    cmd.CommandType = CommandType.StoredProcedure;

                    OdbcCommandBuilder.DeriveParameters(cmd);
                    parameters = cmd.Parameters;

                    _logger.InfoFormat("GetStoredProcedureParameters for {0}: {1} found", procName, parameters.Count);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("GetStoredProcedureParameters for {0}: {1}", e, procName);
                parameters = null;
            }

            return parameters;
        }

        public DataTable GetSchema(string schemaType, string[] restrictions)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = (Connection as OdbcConnection).GetSchema(schemaType, restrictions);
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("GetSchema: schemaType = {0}, restrictions = {1}, error = {2}",
                    schemaType, restrictions, e);
            }

            return dataTable;
        }
    }
}
