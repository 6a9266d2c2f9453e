using System;
using System.Collections.Generic;
using System.Xml;
using DrasaLio;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using System.ComponentModel.Composition;
using System.Data;
using Microsoft.Extensions.Logging;

namespace VirtualTables;

[Export]
[VirtualTablePlugin("{6A7516DF-5BCE-4FA0-8C60-D312EF23297E}", "ExcelToTablePlugin", PluginSource.Base, "ExcelToTablePlugin",
    Version = "1.0.0.0", ExecutionPriority = 5)]
public class ExcelToTablePlugin : IVirtualTablePlugin
{
    [Import]
    public IDrasaLioAppService Application { get; set; }

    
    public List<Parameter> GetParameters(Table table)
    {
        return new List<Parameter>();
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
        var doc = LoadPluginData(table);
        var fileName = doc.SelectSingleNode("/pluginData/ExcelFile")!.InnerText;
        var worksheetNumber = int.Parse(doc.SelectSingleNode("/pluginData/WorksheetNumber")!.InnerText);

        var dt = ExcelFunctions.ImportExcelXLSXToDataTable(fileName, worksheetNumber);
        dt.TableName = tablename;
        var SQLStatement = DrasaLio.SQLServices.SQLStatement.ParseSQL(select, Application.DataDictionary);
        var expression = SQLStatement.QueryExpressions[0] as DrasaLio.SQLServices.QueryExpression;
        foreach (var statement in expression.Select.SelectList)
        {
            if (statement is DrasaLio.SQLServices.AliasedExpression)
            {
                var ae = statement as DrasaLio.SQLServices.AliasedExpression;
                var columnName = (ae.Expression as DrasaLio.SQLServices.DbObject).Field.Name;
                var alias = ae.Alias.Name;
                dt.Columns[columnName].ColumnName = alias;
            }
        }

        return dt;
    }
}
