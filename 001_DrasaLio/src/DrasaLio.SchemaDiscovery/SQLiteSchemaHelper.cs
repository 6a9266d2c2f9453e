/*
 * Reads SQLite schema metadata through the connection's GetSchema and returns it as DataTables or
 * dictionaries. GetTables, GetFields and GetDataTypes all go through GetSchema, which stamps
 * DatabaseName into any TABLE_CATALOG column and returns an empty table on any exception.
 * Captions, foreign keys and stored procedures yield empty results or null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Linq;
using DrasaLio.DataDictionary;

namespace DrasaLio.SchemaDiscovery
{
    public class SQLiteSchemaHelper : ISchemaHelper
    {
        public string DatabaseName { get; set; }
        public IDbConnection Connection { get; set; }

        public SQLiteSchemaHelper(IDbConnection connection)
        {
            this.Connection = connection;

        }

        public DataTable GetTables(bool views)
        {
            String[] restrictions = { };
            DataTable t = views ? GetSchema("Views", restrictions) : GetSchema("Tables", restrictions);
            // always want view name
            if (views && String.IsNullOrWhiteSpace(t.TableName))
            {
                t.TableName = "Views";
            }

            DataTable res;

            DataView tv = t.DefaultView;
            // Sorting only happens when rows exist; otherwise the schema table itself is returned
            // unchanged.
            if (tv != null && t.Rows.Count > 0)
            {
                tv.Sort = "TABLE_NAME asc";
                // ToTable builds a new table in the view's TABLE_NAME order.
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
            // Delimiters are stripped so the raw name matches the schema rows, e.g. with "[" and
            // "]" the name "[Orders]" becomes "Orders".
            string name = table.Name.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");
            string schema = table.Schema.Replace(db.BeginDelimiter, "").Replace(db.EndDelimiter, "");

            // Restriction slots are catalog, schema, table and column; null leaves a slot
            // unfiltered, so a blank schema matches every schema.
            String[] restrictions = { null, string.IsNullOrWhiteSpace(schema) ? null : schema, name, null };
            return GetSchema("Columns", restrictions);
        }

        public Dictionary<String, Type> GetDataTypes()
        {
            String[] restrictions = { };
            DataTable t = GetSchema("DataTypes", restrictions);

            Dictionary<String, Type> result = new Dictionary<String, Type>();
            // Distinct TypeName/DataType pairs with a DataType are keyed by upper-cased type name.
            // ToDictionary throws if two names differ only by case. Type.GetType gives null for a
            // type name it cannot resolve.
            result = t.DefaultView.ToTable(true, "TypeName", "DataType").AsEnumerable().Where(row => row.Field<String>("DataType") != null).ToDictionary(row => row.Field<String>("TypeName").ToUpper(), row => Type.GetType(row.Field<String>("DataType")));
            return result;
        }

        public Dictionary<string, string> GetCaptions(Table table)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            return result;
        }

        public System.Data.DataTable GetForeignKeys(Table table)
        {
            DataTable dt = new DataTable();
            return dt;
        }

        public System.Data.DataTable GetStoredProcedures()
        {
            DataTable dt = new DataTable();
            return dt;
        }

        public System.Data.Common.DbParameterCollection GetStoredProcedureParameters(string procName)
        {
            return null;
        }

        public DataTable GetSchema(string schemaType,string[] restrictions)
        {
            DataTable dt = new DataTable();
            try
            {
                // A connection that is not a SQLiteConnection makes this a null reference, which
                // the catch turns into an empty table.
                dt = (Connection as SQLiteConnection).GetSchema(schemaType, restrictions);
                if (dt.Columns.Contains("TABLE_CATALOG"))
                {
                    foreach (DataRow row in dt.Rows)
                        row["TABLE_CATALOG"] = DatabaseName;
                }
            }
            catch (Exception)
            {
            }
            return dt;
        }

    }
}
