/*
 * Emails the report the current session is working on. The report id is read from the request
 * context. If no report is found for it, the ReportID stored in the context's export options is
 * parsed and looked up in the engine. Context export options are then applied, recipients are
 * checked, and the report is run if it has no data. The emailing is registered with the report
 * monitor, and the finally block removes that entry.
 */
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class EmailReportController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly IPluginRepository _plugins;
        private readonly ReportEngine.IReportMonitor _reportMonitor;

        public EmailReportController(IReportEngine reportengine, ILocalizer localizer, IPluginRepository plugins, ReportEngine.IReportMonitor reportMonitor)
        {
            _reportengine = reportengine;
            _localizer = localizer;
            _plugins = plugins;
            _reportMonitor = reportMonitor;
        }

        // POST: api/EmailReport
        [HttpPost]
        public async Task<IActionResult> Post()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));

            Guid currentReportID = RequestHelper.GetContextPropertyValue<Guid>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport);
            IExportable report = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, currentReportID) as IExportable;
            ReportExportOptionsModel exportOptions = RequestHelper.GetContextPropertyValue<ReportExportOptionsModel>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.ExportOptions);

            if (report == null)
            {
                // Guid.Parse throws on a missing or malformed ReportID, and exportOptions itself
                // may be null. The empty catch turns both cases into a null report, which the next
                // check rejects with EMAIL_ERROR.
                try
                {
                    report = _reportengine.Reports[Guid.Parse(exportOptions.ReportID)] as IExportable;
                }
                catch { }
            }

            if (report == null)
                return BadRequest(_localizer.LanguageResources["EMAIL_ERROR"]);

            if (exportOptions != null)
                exportOptions.SetModelProperties(report.ExportOptions);

            // Explicit recipients are needed unless each group goes to its own file and
            // GetEmailAddressFrom holds a non-empty id. For example, zero recipients with
            // per-group output but GetEmailAddressFrom equal to Guid.Empty is rejected.
            if (report.ExportOptions.Recipients.Count == 0 && !(report.ExportOptions.OutputEachGroupToSeparateFile && (report.ExportOptions.GetEmailAddressFrom != null && report.ExportOptions.GetEmailAddressFrom != Guid.Empty)))
                return BadRequest(_localizer.LanguageResources["NO_RECIPIENTS_SPECIFIED"]);

            try
            {
                string reportName = "";
                // Only an IReport without a result set is run. Otherwise reportName stays empty,
                // and the monitor records an empty name.
                if (report is IReport && (report as IReport).ResultSet == null)
                {
                    (report as IReport).RenderOnPlatform = RenderPlatforms.Live;

                    reportName = (report as IReport).Name;
                    bool result = await _reportengine.RunReportAsync(report as IReport);
                }

                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                this._reportMonitor.AddRunningReport(currentReportID, this.User.Identity.Name, reportName, cancellationTokenSource);
                // Email runs synchronously with the monitor's token. A non-success result maps to
                // EMAIL_ERROR, and an exception maps to EMAIL_ERROR with the exception message
                // appended.
                ReportResult exportresult = report.Email(cancellationTokenSource.Token);
                if (exportresult == ReportResult.Success)
                    return CreatedAtAction("Post", new { id = report.ExportOptions.FileName }, report.ExportOptions.FileName);
                else
                    return BadRequest(_localizer.LanguageResources["EMAIL_ERROR"]);
            }
            catch (System.Exception e)
            {
                return BadRequest(_localizer.LanguageResources["EMAIL_ERROR"] + ": " + e.Message);
            }finally
            {
                this._reportMonitor.RemoveRunningReport(currentReportID, this.User.Identity.Name);
            }
        }
    }
}
