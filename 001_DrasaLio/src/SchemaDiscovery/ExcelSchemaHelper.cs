using DrasaLio.DataDictionary;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Data.Common;

namespace DrasaLio.SchemaDiscovery;

public class ExcelSchemaHelper : ODBCSchemaHelper
{
  public ExcelSchemaHelper(IDbConnection connection, ILogger logger) : base(connection, logger)
  {
  }

  public override DataTable GetTables(bool views)
  {
    DataTable tables;
    if (views)
    {
      tables = new("Views");
      return tables;
    }
    else
    {
      tables = base.GetTables(views);
      for (int i = tables.Rows.Count - 1; i >= 0; i--)
      {
        DataRow row = tables.Rows[i];
        string name = row[2].ToString().ToUpper();
        if (name.Substring(name.Length - 1) == "_")
          row.Delete();
      }

    }
    return tables;
  }
  public override DataTable GetForeignKeys(Table table)
  {
    return new DataTable();
  }

  public override DataTable GetStoredProcedures()
  {
    return new DataTable();
  }

  public override DbParameterCollection? GetStoredProcedureParameters(string procName)
  {
    return null;
  }
}
