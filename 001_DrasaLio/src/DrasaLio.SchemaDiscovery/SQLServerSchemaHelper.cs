using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Formats.Asn1;
using System.Linq;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using Microsoft.Extensions.Logging;

namespace DrasaLio.SchemaDiscovery
{
    public class SQLServerSchemaHelper : ISchemaHelper
    {
        private readonly bool _ODBC;
        private readonly bool _OLEDB;
        private readonly ISchemaHelper _helper;

        private string _databaseName;
        private readonly ILogger _logger;

        public string DatabaseName
        {
            get => _databaseName;

            set
            {
                _databaseName = value;
                if (_helper != null)
                {
                    _helper.DatabaseName = value;
                }
            }
        }

        public IDbConnection Connection { get; set; }

        public SQLServerSchemaHelper(IDbConnection connection, ILogger logger)
        {
            Connection = connection;
            _ODBC = (Connection is OdbcConnection);
            _OLEDB = (Connection is OleDbConnection);
            _logger = logger;

            if (_ODBC)
            {
                _helper = new ODBCSchemaHelper(Connection, logger);
                _logger.Info("Using ODBCSchemaHelper with SQLServerSchemaHelper");
            }
            else if (_OLEDB)
            {
                if (OperatingSystem.IsWindows())
                {
                    _helper = new OLEDBSchemaHelper(Connection, _logger);
                    _logger.Info("Using OLEDBSchemaHelper with SQLServerSchemaHelper");
                }
                else
                {
                    throw new PlatformNotSupportedException("Ole DB is only supported in windows environments.");
                }
            }
        }

        public DataTable GetTables(bool views)
        {
            String[] restrictions = _ODBC || views ? new String[] { } : _OLEDB ? new[] { null, null, null, "TABLE" } : new[] { null, null, null, "BASE TABLE" };
            DataTable t = views ? GetSchema("Views", restrictions) : GetSchema("Tables", restrictions);
            // always want view name
            if (views && String.IsNullOrWhiteSpace(t.TableName))
            {
                t.TableName = "Views";
            }

            // clean the table data
            for (int i = t.Rows.Count - 1; i >= 0; --i)
            {
                DataRow row = t.Rows[i];
                string schemaName = row[1].ToString().ToUpper();
                string tableName = row[2].ToString().ToUpper();
                if (tableName == "DTPROPERTIES" ||
                    tableName == "TRACE_XE_ACTION_MAP" ||
                    tableName == "TRACE_XE_EVENT_MAP" ||
                    (views && (schemaName == "INFORMATION_SCHEMA" || schemaName == "SYS")))
                {
                    row.Delete();
                }
            }

            _logger.InfoFormat("GetTables: {0} {1} found", t.Rows.Count, views ? "views" : "tables");

            DataTable res;

            DataView tv = t.DefaultView;
            if (tv != null && t.Rows.Count > 0)
            {
                tv.Sort = "TABLE_NAME asc";
                res = tv.ToTable();
            }
            else
            {
                res = t;
            }

            return (res);

        }


        public DataTable GetFields(Table table)
        {
            var db = table.Database;
            string name = table.Name.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");
            string schema = table.Schema.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");

            String[] restrictions = { null, schema, name, null };
            DataTable dt = GetSchema("Columns", restrictions);

            if (_ODBC)
            {
                dt.Columns.Remove("DATA_TYPE");
                dt.Columns["TYPE_NAME"].ColumnName = "DATA_TYPE";
            }
            return dt;
        }

        public Dictionary<String,Type> GetDataTypes()
        {
            String[] restrictions = { };
            DataTable t = GetSchema("DataTypes", restrictions);

            var result = new Dictionary<String, Type>();
            if (_OLEDB)
            {
                result = t.DefaultView.ToTable(true, "ProviderDbType", "DataType").AsEnumerable().ToDictionary(row => row.Field<int>("ProviderDbType").ToString(), row => Type.GetType(row.Field<String>("DataType")));
            }
            else
            {
                foreach (DataRow row in t.Rows)
                {
                    string dataTypeName = row["TypeName"].ToString().ToUpper();
                    bool nullType = string.IsNullOrWhiteSpace(row["DataType"].ToString());
                    if (dataTypeName == "TIME" && nullType)
                    {
                        row["DataType"] = "System.TimeSpan";
                    }
                    else if (dataTypeName == "DATETIMEOFFSET" && nullType)
                    {
                        row["DataType"] = "System.DateTimeOffset";
                    }
                }

                result = t.DefaultView.ToTable(true, "TypeName", "DataType").AsEnumerable().Where(row => row.Field<String>("DataType") != null).ToDictionary(row => row.Field<String>("TypeName").ToUpper(), row => Type.GetType(row.Field<String>("DataType")));
            }

            return result;
        }

        public Dictionary<string, string> GetCaptions(Table table)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            var db = table.Database;
            string name = table.Name.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");
            string schema = table.Schema.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");

            IDbCommand cmd = Connection.CreateCommand();
            cmd.CommandText = "select * from ::" + "fn_listextendedproperty ('MS_Description', 'user', '" + schema.Replace("'", "''") + "', 'table', '" + name.Replace("'", "''") + "', 'column', default)";

            try
            {
                IDataReader rdr = cmd.ExecuteReader();
                DataTable dt = new DataTable();
                dt.Load(rdr);
                result = dt.AsEnumerable().ToDictionary(row => row.Field<string>("ObjName"), row => row.Field<string>("Value"));

            }
            catch (Exception)
            {
            }

            return result;
        }


        public System.Data.DataTable GetForeignKeys(Table table)
        {
            DataTable dt ;

            if (_OLEDB)
            {
                dt = _helper.GetForeignKeys(table);
            }
            else if (_ODBC)
            {
                dt = _helper.GetForeignKeys(table);
            }
            else
            { 
                var db = table.Database;
                string name = table.Name.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");
                string schema = table.Schema.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");

                SqlCommand cmd = (Connection as SqlConnection).CreateCommand();
                cmd.CommandText = "sp_fkeys" ;
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.AddParameterWithValue("fktable_name", name);
                cmd.AddParameterWithValue("fktable_owner", schema);
                cmd.AddParameterWithValue("fktable_qualifier", Connection.Database);
                IDataReader rdr = cmd.ExecuteReader();
                dt = new DataTable();
                dt.Load(rdr);
                dt.Columns["PKTABLE_QUALIFIER"].ColumnName = "PARENT_DATABASE";
                dt.Columns["PKTABLE_OWNER"].ColumnName = "PARENT_SCHEMA";
                dt.Columns["PKTABLE_NAME"].ColumnName = "PARENT_TABLE";
                dt.Columns["FKTABLE_QUALIFIER"].ColumnName = "CHILD_DATABASE";
                dt.Columns["FKTABLE_OWNER"].ColumnName = "CHILD_SCHEMA";
                dt.Columns["FKTABLE_NAME"].ColumnName = "CHILD_TABLE";
                dt.Columns["PKCOLUMN_NAME"].ColumnName = "PARENT_COLUMN";
                dt.Columns["FKCOLUMN_NAME"].ColumnName = "CHILD_COLUMN";
                dt.Columns["KEY_SEQ"].ColumnName = "ORDINAL";
            }
            return (dt);
        }

        public System.Data.DataTable GetStoredProcedures()
        {
            DataTable dt ;

            if (_ODBC)
            {
                dt = _helper.GetStoredProcedures();
            }
            else if (_OLEDB)
            {
                dt = _helper.GetStoredProcedures();
            }
            else
            { 
                String[] restrictions = { null, null, null, "PROCEDURE" };
                dt = GetSchema("Procedures", restrictions);
                dt.Columns["ROUTINE_CATALOG"].ColumnName = "PROCEDURE_CATALOG";
                dt.Columns["ROUTINE_SCHEMA"].ColumnName = "PROCEDURE_SCHEMA";
                dt.Columns["ROUTINE_NAME"].ColumnName = "PROCEDURE_NAME";

                _logger.InfoFormat("GetStoredProcedures: {0} procedures found", dt.Rows.Count);

                DataView tv = dt.DefaultView;
                if (tv != null)
                {
                    tv.Sort = "PROCEDURE_NAME asc";
                    dt = tv.ToTable();
                }
            }

            // clean the table data
            for (int i = dt.Rows.Count - 1; i >= 0; --i)
            {
                DataRow row = dt.Rows[i];
                string schemaName = row["PROCEDURE_SCHEMA"].ToString().ToUpper();
                string tableName = row["PROCEDURE_NAME"].ToString();
                if (schemaName == "SYS" || (tableName.Length > 4 && tableName.Substring(0, 3).ToUpper() == "DT_"))
                {
                    row.Delete();
                }
                else
                {
                    // chop off the characters after the ';' .. thanks Microsoft!
                    int idx = tableName.IndexOf(';');
                    if (idx > 0)
                    {
                        row["PROCEDURE_NAME"] = tableName.Substring(0, idx);
                    }
                }
            }

            return (dt);
        }

        public System.Data.Common.DbParameterCollection GetStoredProcedureParameters(string procName)
        {
            DbParameterCollection result ;

            if (_ODBC)
            {
                result = _helper.GetStoredProcedureParameters(procName);
            }
            else if (_OLEDB)
            {
                result = _helper.GetStoredProcedureParameters(procName);
            }
            else
            { 
                using (SqlCommand cmd = Connection.CreateCommand() as SqlCommand)
                {
                    cmd.CommandText = procName;
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    try
                    {
                        SqlCommandBuilder.DeriveParameters(cmd);
                        result = cmd.Parameters;
                    }
                    catch (Exception e)
                    {

                        _logger.Error(e.ToString());
                        result = null;
                    }
                }
            }
            return (result);
        }

        public DataTable GetSchema(String schemaType, String[] restrictions)
        {
            DataTable dt = new DataTable();
            try
            {
                if (_helper != null)
                {
                    dt = _helper.GetSchema(schemaType, restrictions);
                }
                else
                {
                    dt = (this.Connection as SqlConnection).GetSchema(schemaType, restrictions);
                }
            }
            catch (Exception)
            {
                return (dt);
            }
            return dt;
        }
    }
}
