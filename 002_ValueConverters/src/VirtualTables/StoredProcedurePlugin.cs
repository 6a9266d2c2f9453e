using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using DrasaLio;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;

namespace VirtualTables;

[Export]
[VirtualTablePlugin("{3EC8ECDE-328A-4A83-A694-EA34AE1599FE}", "StoredProcedurePlugin", PluginSource.Base, "StoredProcedurePlugin",
    Version = "1.0.0.0", ExecutionPriority = 5)]
public class StoredProcedurePlugin : IVirtualTablePlugin
{
     [Import]
    public IDrasaLioAppService Application { get; set; }

    
    public List<Parameter> GetParameters(Table table)
    {
        return Application.DataDictionary.StoredProcedures[table.PluginData].Parameters;
    }

    

    public DataTable Select(IConnection connection, string datasource, string select, string tablename, IReport report, Table table)
    {
        var parameters = GetParameters(table);

        return connection.ExecuteStoredProcedure(table.PluginData, parameters, tablename, report);
    }
}
