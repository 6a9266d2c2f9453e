using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DrasaLio.DataDictionary;

namespace DrasaLio.SchemaDiscovery
{
  public interface ISchemaHelper
  {
    string DatabaseName { get; set; }
    IDbConnection Connection { get; set; }
    DataTable GetTables(bool views);
    DataTable GetFields(Table table);
    Dictionary<string, Type> GetDataTypes();
    Dictionary<string, string> GetCaptions(Table table);
    DataTable GetForeignKeys(Table table);
    DataTable GetStoredProcedures();
    DbParameterCollection GetStoredProcedureParameters(string procName);
    DataTable GetSchema(string schemaType, string[] restrictions);
  }
}
