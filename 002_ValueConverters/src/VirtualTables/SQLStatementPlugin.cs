using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Xml;
using DrasaLio;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using Microsoft.Extensions.Logging;

namespace VirtualTables;

[Export]
[VirtualTablePlugin("{8F89460F-7A18-435D-88AE-E6F1A622E3FA}", "SQLStatementPlugin", PluginSource.Base, "SQLStatementPlugin",
    Version = "1.0.0.0", ExecutionPriority = 5)]
public class SQLStatementPlugin : IVirtualTablePlugin
{
    [Import]
    public IDrasaLioAppService Application { get; set; }

    
    public List<Parameter> GetParameters(Table table)
    {
        return GetParameterList(LoadPluginData(table));
    }

    static List<Parameter> GetParameterList(XmlDocument doc)
    {
        //Load parameters from pluginData
        var paramsNodeList = doc.SelectNodes("/pluginData/parameters/parameter")!;
        var paramList = new List<Parameter>();

        for (var i = 0; i < paramsNodeList.Count; i++)
        {
            var param = paramsNodeList[i]!;
            var newParam = new Parameter
            {
                Name = param.Attributes!["name"]!.Value,
                Caption = param.Attributes["caption"]!.Value,
                Type = Type.GetType(param.Attributes["type"]!.Value)
            };
            paramList.Add(newParam);
        }

        return paramList;
    }

    private XmlDocument LoadPluginData(Table table)
    {
        XmlDocument doc = new XmlDocument();
        try
        {
            doc.LoadXml(table.PluginData);
        }
        catch (Exception ex)
        {
            Application.Logger.ErrorFormat("Error loading plugin data for virtual table {0}: {1}", table.Name, ex);
        }

        return doc;
    }

    public DataTable Select(IConnection connection, string datasource, string select, string tablename, IReport report, Table table)
    {
        var pluginData = LoadPluginData(table);

        var parmList = report.Parameters.Select(p => p.Value).ToArray();

        var sql = pluginData.SelectSingleNode("/pluginData/SQL")!.InnerText;
        Application.Logger.InfoFormat("Executing SQL statement {0} for virtual table {1}", sql, table.Name);

        return connection.ExecuteSQLStatement(sql, parmList!, tablename, report);
    }
}
