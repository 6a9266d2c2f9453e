/*
 * Exports a report, chosen by GUID, into a memory stream and returns it as a file download. The
 * report comes from the request context; if that is missing, a clone of the engine's stored report
 * is used. Export options held in the context are applied, access is checked, and the report is
 * run if it has no result set yet. The export is registered with the report monitor along with the
 * cancellation source whose token the export observes, and the finally block removes that entry. A
 * non-success export result returns a PDF carrying the error message instead of the requested
 * file.
 */
using DevExpress.XtraReports.UI;
using DrasaLio.Collections;
using DrasaLio.Filtering;
using DrasaLio.Plugins;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    public class DirectExportController : SQBaseController
    {
        private readonly ReportEngine.IReportEngine _reportengine;
        private readonly ReportEngine.IReportMonitor _reportMonitor;
        private readonly ILogger<DirectExportController> _logger;

        public DirectExportController(ReportEngine.IReportEngine reportengine, ReportEngine.IReportMonitor reportMonitor, ILogger<DirectExportController> logger)
        {
            _reportengine = reportengine;
            _reportMonitor = reportMonitor;
            _logger = logger;
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));
            ReportEngine.IReportBase originalReport = RequestHelper.GetReportForContext(SessionCache, this.HttpContext.RequestServices, this.User.Identity, id);

            ReportEngine.IExportable report = originalReport as ReportEngine.IExportable;
            if (report == null)
            {
                //We shouldn't see this unless the cache expires, or the URL was generated in error
                //In an error scenario, we will revert to the old report
                report = _reportengine.Reports[id].Clone() as ReportEngine.IExportable;
            }

            MemoryStream stream = new MemoryStream();
            ReportEngine.ReportResult result = ReportEngine.ReportResult.Success;
            string filename = String.Empty;

            // These option steps sit outside the try block, so an exception here is not turned
            // into the BadRequest response below.
            ReportExportOptionsModel exportOptions = RequestHelper.GetContextPropertyValue<ReportExportOptionsModel>(SessionCache, this.HttpContext.RequestServices, this.User.Identity, ContextPropertyTypes.ExportOptions);
            if (exportOptions != null)
                exportOptions.SetModelProperties(report.ExportOptions);

            try
            {
                // Only exportables that are also IReportBase are access-checked, and a denial
                // comes back as a 400 with a plain message rather than a 403.
                if (report is ReportEngine.IReportBase && !_reportengine.Reports.UserHasAccess(report as ReportEngine.IReportBase))
                    return BadRequest("Access Denied");

                string reportName = "";
                if (report is ReportEngine.IReport)
                {
                    var rep = report as ReportEngine.IReport;
                    reportName = rep.Name;
                    _logger.InfoFormat("Export to {0} format started for report: {1}", (rep as ReportEngine.IExportable).ExportOptions.Type, rep.Name);
                    // Data is fetched only when the report holds no result set, so a report that
                    // already has rows exports them without running again.
                    if (((ReportEngine.IReport)rep).ResultSet == null)
                    {
                        _logger.InfoFormat("Retrieving data for report {0}", rep.Name);
                        //Ensure we run the report with the Live platform settings, since we will be exporting to a web based format (or likely be scheduled to)
                        rep.RenderOnPlatform = ReportEngine.RenderPlatforms.Live;
                        await _reportengine.RunReportAsync(rep);

                        _logger.InfoFormat("Retrieved {0} rows", rep.ResultSet.Rows.Count);
                    }
                }

                _logger.InfoFormat("Creating export stream for report");

                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                // The monitor entry is keyed by the same id and user name that the finally block
                // removes. Its cancellation source supplies the token passed to Export.
                this._reportMonitor.AddRunningReport(id, this.User.Identity.Name, reportName, cancellationTokenSource);
                result = await report.Export(stream, cancellationTokenSource.Token);
                if (result == ReportEngine.ReportResult.Success)
                {
                    filename = System.IO.Path.GetFileName(report.ExportOptions.ActualFileName);
                    // A password on any type except CSV_SingleFile means zipped output; for
                    // example a password-protected report.pdf is returned as report.zip.
                    bool shouldZip = !String.IsNullOrEmpty(report.ExportOptions.Password) && report.ExportOptions.Type != ReportEngine.FileTypes.CSV_SingleFile;
                    bool isMultiPageType = report.ExportOptions.Type == ReportEngine.FileTypes.HTML || report.ExportOptions.Type == ReportEngine.FileTypes.ImageCollection;

                    // Per-group output is also zipped unless the groups go into one tabbed
                    // document of an HTML or image-collection type. For example, per-group PDF
                    // gives a .zip, while per-group tabbed HTML keeps its own extension.
                    if (shouldZip || (report.ExportOptions.OutputEachGroupToSeparateFile && !(report.ExportOptions.CreateTabbedDocument && isMultiPageType)))
                        filename = System.IO.Path.ChangeExtension(filename, "zip");

                    _logger.Info("Stream created successfully, returning to browser.");
                    return GetResponseForFile(stream, filename);
                }
                else
                {
                    // A failed export is not an HTTP error: a message report is written as PDF
                    // into the same stream and returned as Error.pdf.
                    _logger.ErrorFormat("Problem exporting report {0}: {1}", report.ExportOptions.FileName, result.ToString());
                    XtraReport error = ReportEngine.MessageReportCreator.CreateMessageReport("An error occurred running the report: " + result.ToString(), ReportEngine.MessageReportTypes.Error);
                    error.DisplayName = "Error";
                    error.ExportToPdf(stream);
                    return GetResponseForFile(stream, "Error.pdf");
                }
            }
            catch (Exception e)
            {
                // The full exception is logged, but the client receives only a generic message.
                _logger.Error(e.ToString());
                return BadRequest("An error occurred exporting the report.");
            }
            finally
            {
                this._reportMonitor.RemoveRunningReport(id, this.User.Identity.Name);
            }
        }
    }
}
