/*
 * Reacts to a clicked report link by logging the report's name and the clicked value at info
 * level; Caption gives the action's name.
 */
using System.ComponentModel.Composition;
using System.Data;
using DrasaLio;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;

namespace SamplePlugins
{
    [LinkActionPlugin("{47E55B8C-B7C8-4388-8D36-2A6F360E137D}", "SampleLinkActionPlugin", PluginSource.Custom, Version = "1.0.0.0", ExecutionPriority=5)]
    public class SampleLinkActionPlugin : ILinkActionPlugin
    {
        /// <summary>
        /// The DrasaLio application
        /// </summary>
        [Import]
        public IDrasaLioAppService Application { get; set; }

        public string Caption => "Sample Link Action Plugin";

        /// <summary>
        /// The data table is not read; only the report name and the passed value are recorded.
        /// </summary>
        public void PerformLinkAction(object value, IReport report, DataTable data)
        {
            Application.Logger.InfoFormat("Action link in report {0} was clicked and passed the value {1}", report.Name, value);
        }
    }
}
