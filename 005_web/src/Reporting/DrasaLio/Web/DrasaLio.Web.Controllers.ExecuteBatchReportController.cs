/*
 * Runs a stored batch report on request and streams the result back as an inline PDF. Get looks up
 * the report, registers it with the report monitor under a fresh cancellation token, exports it
 * into memory and hands the stream to GetBatchFile. If the export does not succeed, or anything
 * throws, a one-page error PDF is built instead, so the caller gets a PDF response in every case.
 * The finally block removes the monitor entry keyed by the route id and the user name on every
 * path.
 */
using DrasaLio.Collections;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    public class ExecuteBatchReportController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly ILogger _logger;
        private readonly IReportMonitor _reportMonitor;

        public ExecuteBatchReportController(IReportEngine reportengine, ILocalizer localizer, ILogger<ExecuteBatchReportController> logger, IReportMonitor reportMonitor)
        {
            _reportengine = reportengine;
            _localizer = localizer;
            _logger = logger;
            _reportMonitor = reportMonitor;
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
            try
            {
                // The `as` cast gives null when the entry is not an IBatchReport, and the next
                // member access then throws into the catch block, which returns the error PDF.
                IBatchReport report = _reportengine.Reports[id] as IBatchReport;
                ReportResult result = ReportResult.Success;
                MemoryStream stream = new MemoryStream();
                // Forces PDF output whatever export type the report has stored, so that it matches
                // the application/pdf content type set in GetBatchFile.
                report.ExportOptions.Type = FileTypes.Pdf;
                var tokenSource = new CancellationTokenSource();
                // The monitor is handed the token source itself, so the running export can be
                // cancelled through it; the entry is removed again in the finally block.
                _reportMonitor.AddRunningReport(report.ID, User.Identity.Name, report.Name, tokenSource);

                result = await report.Export(stream, tokenSource.Token);
                if (result == ReportResult.Success)
                {
                    return GetBatchFile(stream, Path.GetFileName(report.ExportOptions.ActualFileName));
                }
                else
                {
                    _logger.Error("Problem executing batch report " + report.Name);

                    // Return a pdf describing the error
                    ReportLayout layout = MessageReportCreator.CreateMessageReport("An error occurred running the report: " + _localizer.LanguageResources["BATCH_REPORT_RUN_ERROR"], MessageReportTypes.Error);
                    layout.DisplayName = "Error";

                    // Truncates whatever the failed export already wrote, so the error PDF is not
                    // appended after partial report bytes.
                    stream.SetLength(0);
                    layout.ExportToPdf(stream);                   

                    return GetBatchFile(stream, "Error.pdf");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Problem executing batch report: ", ex);
                
                // Return a pdf describing the error
                ReportLayout layout = MessageReportCreator.CreateMessageReport("An error occurred running the report: " + ex.Message, MessageReportTypes.Error);
                layout.DisplayName = "Error";

                // A new stream is needed here because the one from the try block is out of scope
                // and may hold partial output.
                MemoryStream stream = new MemoryStream();
                layout.ExportToPdf(stream);
                
                return GetBatchFile(stream, "Error.pdf");
            }
            finally
            {
                _reportMonitor.RemoveRunningReport(id, User.Identity.Name);
            }
        }

        /// <summary>
        /// Rewinds the stream, because each writer above leaves the position at the end, and an
        /// unrewound stream would give an empty body.
        /// </summary>
        private FileStreamResult GetBatchFile(Stream filestream, string filename)
        {
            filestream.Seek(0, System.IO.SeekOrigin.Begin);
            // An "inline" disposition lets the browser show the PDF instead of saving it.
            // SetHttpFileName also adds an encoded filename* parameter for names that are not
            // plain ASCII.
            var header = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("inline");
            header.SetHttpFileName(filename);
            header.FileName = filename;
            header.Name = filename;
            Response.Headers[Microsoft.Net.Http.Headers.HeaderNames.ContentDisposition] = header.ToString();
            var result = File(filestream, "application/pdf");
            return result;
        }
    }
}
