using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Extensions.Logging;
using DrasaLio.DataDictionary;
using System.Data.OleDb;
using System.Linq;

namespace DrasaLio.SchemaDiscovery
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class OLEDBSchemaHelper : ISchemaHelper
    {
        private readonly ILogger _logger;

        public string DatabaseName { get; set; }

        public IDbConnection Connection { get; set; }

        public OLEDBSchemaHelper(IDbConnection connection, ILogger logger)
        {
            Connection = connection;
            _logger = logger;
        }

        public DataTable GetTables(bool views)
        {
            DataTable tableData;
            if (views)
            {
                tableData = GetSchema("Views", null);
                if (String.IsNullOrWhiteSpace(tableData.TableName))
                {
                    tableData.TableName = "Views";
                }
            }
            else
            {
                tableData = GetSchema("Tables", null);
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

        public DataTable GetFields(DataDictionary.Table table)
        {
            Database database = table.Database;
            string tableName = table.Name.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            string schemaName = table.Schema.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            var restrictions = new string[4];
            restrictions[1] = String.IsNullOrWhiteSpace(schemaName) ? null : schemaName;
            restrictions[2] = tableName;

            var tableData = GetSchema("Columns", restrictions);
            _logger.InfoFormat("GetFields: {0} found for {1}", tableData.Rows.Count, table.Name);

            return tableData;
        }

        public Dictionary<string, Type> GetDataTypes()
        {
            var typeMappings = new Dictionary<string, Type>();

            var restrictions = Array.Empty<string>();
            var dataTable = GetSchema("DataTypes", restrictions);
            if (dataTable.Rows.Count > 0)
            {
                var dataTypes = dataTable.DefaultView.ToTable(true, "ProviderDbType", "DataType");

                typeMappings = dataTypes.AsEnumerable()
                    .ToDictionary(
                        row => row.Field<int>("ProviderDbType").ToString(),
                        row => Type.GetType(row.Field<string>("DataType")));
            }

            return typeMappings;
        }

        public Dictionary<string, string> GetCaptions(Table table)
        {
            return new Dictionary<string, string>();
        }

        public DataTable GetForeignKeys(Table table)
        {
            Database database = table.Database;
            string tableName = table.Name.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            string schemaName = table.Schema.Replace(database.BeginDelimiter, "")
                .Replace(database.EndDelimiter, "");

            var schema = String.IsNullOrWhiteSpace(schemaName) ? null : schemaName;

            object[] restrictions = { null, null, null, null, schema, tableName };
            var tableData = ((OleDbConnection)Connection).GetOleDbSchemaTable(
                OleDbSchemaGuid.Foreign_Keys, restrictions);

            _logger.InfoFormat("GetForeignKeys: {0} found for {1}", tableData.Rows.Count, table.Name);

            // make Foreign_Keys columns match ODBC (OLEDB and ODBC use different names)
            if (tableData.Rows.Count > 0)
            {
                tableData.Columns["PK_TABLE_CATALOG"].ColumnName = "PARENT_DATABASE";
                tableData.Columns["PK_TABLE_SCHEMA"].ColumnName = "PARENT_SCHEMA";
                tableData.Columns["PK_TABLE_NAME"].ColumnName = "PARENT_TABLE";
                tableData.Columns["FK_TABLE_CATALOG"].ColumnName = "CHILD_DATABASE";
                tableData.Columns["FK_TABLE_SCHEMA"].ColumnName = "CHILD_SCHEMA";
                tableData.Columns["FK_TABLE_NAME"].ColumnName = "CHILD_TABLE";

                tableData.Columns["PK_COLUMN_NAME"].ColumnName = "PARENT_COLUMN";
                tableData.Columns["FK_COLUMN_NAME"].ColumnName = "CHILD_COLUMN";
            }

            return tableData;
        }

        public DataTable GetStoredProcedures()
        {
            // e.g. GetSchema("Procedures", ["database", "schema", "tableName"])
            var restrictions = Array.Empty<string>();
            var tableData = GetSchema("Procedures", restrictions);

            if (tableData.Rows.Count > 0)
            {
                // make OLEDB schema match ODBC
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

        public DbParameterCollection GetStoredProcedureParameters(string procName)
        {
            DbParameterCollection parameters = null;
            try
            {
                using OleDbCommand cmd = (Connection as OleDbConnection).CreateCommand();
                cmd.CommandText = procName;
                cmd.CommandType = CommandType.StoredProcedure;

                OleDbCommandBuilder.DeriveParameters(cmd);

                parameters = cmd.Parameters;
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("GetStoredProcedureParameters for {0}: {1}", e, procName);
            }

            _logger.InfoFormat("GetStoredProcedureParameters for {0}: {1} found", procName, parameters?.Count ?? 0);
            return parameters;
        }

        public DataTable GetSchema(string schemaType, string[] restrictions)
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = (Connection as OleDbConnection).GetSchema(schemaType, restrictions);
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
