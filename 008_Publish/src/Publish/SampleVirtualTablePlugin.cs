/*
 * Supplies a virtual table backed by the SalesByCategory stored procedure. GetParameters declares
 * the string parameters Category and Year with defaults "Beverages" and "1997", and Select reads
 * the report's values for them and executes the procedure. Only the "Northwind SQL" datasource is
 * served; any other gets an empty table and a log message.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Data;
using DrasaLio;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;

namespace SamplePlugins
{
    [VirtualTablePlugin("{FC5CDC44-72E7-415F-87F3-CEFB088FF4FE}", "SampleVirtualTablePlugin", PluginSource.Custom, "SalesByCategory", Version = "1.0.0.0", ExecutionPriority=5)]
    public class SampleVirtualTablePlugin : IVirtualTablePlugin
    {
        /// <summary>
        /// The DrasaLio application
        /// </summary>
        [Import]
        public IDrasaLioAppService Application { get; set; }

        public List<Parameter> GetParameters(Table table)
        {
            List<Parameter> list = new List<Parameter>();
            Parameter p = new Parameter();


            p.Name = "Category";
            p.Type = typeof(string);
            p.Caption = "Category";
            p.Value = "Beverages";
            list.Add(p);

            p = new Parameter();
            p.Name = "Year";
            p.Type = typeof(string);
            p.Caption = "Year";
            p.Value = "1997";
            list.Add(p);

            return list;
        }

        public DataTable Select(IConnection connection, string datasource, string select, string tablename, IReport report, Table table)
        {
            DataTable results;
            // The datasource name is compared as an exact, case-sensitive string.
            if (datasource == "Northwind SQL")
            {
                // These defaults mirror GetParameters and apply when the report lacks the
                // parameter.
                string category = "Beverages";
                string year = "1997";

                IParameter param = report.Parameters["Category"];
                if (param != null)
                {
                    category = param.Value.ToString(); 
                }

                param = report.Parameters["Year"];
                if (param != null)
                {
                    year = param.Value.ToString();
                }

                // The ? placeholders are filled in order from the array. For example, a report
                // with Year "1998" and no Category runs the procedure with "Beverages" and "1998".
                results = connection.ExecuteSQLStatement($"exec SalesByCategory ?, ?", new object[] { category, year }, tablename, report);
            }
            else
            {
                results = new DataTable();
                Application.Logger.Info("This virtual table isn't available for the Access database.");
            }
            return results;
        }
    }
}
