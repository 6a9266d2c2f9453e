/*
 * Uploads the current report's export to an FTP server configured in its export options. The
 * report and any pending export options are read from the per-user request context, and the
 * options are copied onto the report. The upload proceeds only when server, user name and password
 * are all set. A report with no result set yet is run first, then the upload is registered with
 * the report monitor under a cancellation token, and the entry is removed again whatever the
 * outcome.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading;

namespace DrasaLio.Web
{

    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class UploadReportController : SQBaseApiController
    {
        ReportEngine.IReportEngine _reportengine;
        Localization.ILocalizer _localizer;
        Plugins.IPluginRepository _plugins;
        IReportMonitor _reportMonitor;

        public UploadReportController(ReportEngine.IReportEngine reportengine, Localization.ILocalizer localizer, Plugins.IPluginRepository plugins, IReportMonitor reportMonitor)
        {
            _reportengine = reportengine;
            _localizer = localizer;
            _plugins = plugins;
            _reportMonitor = reportMonitor;
        }

        [HttpPost]
        public async Task<IActionResult> Post()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

            // The report ID stored in the context selects which report the following lookups
            // return.
            Guid currentReportID = RequestHelper.GetContextPropertyValue<Guid>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport);

            IExportable report=RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, currentReportID) as IExportable;

            //should generally be the same object as the report temp, but just in case it is null.
            ReportExportOptionsModel optionsmodel = RequestHelper.GetContextPropertyValue<ReportExportOptionsModel>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.ExportOptions);
            if (optionsmodel != null)
            {
                // Options saved in the context overwrite those on the report, so the FTP check
                // below sees the latest values.
                optionsmodel.SetModelProperties(report.ExportOptions);
            }

            // All three FTP values must be non-empty, or the localized NO_FTPINFO_SPECIFIED
            // message is returned.
            if (!String.IsNullOrEmpty(report.ExportOptions.FTPServer) && !String.IsNullOrEmpty(report.ExportOptions.FTPUserName) && !String.IsNullOrEmpty(report.ExportOptions.FTPPassword))
            {
                try
                {
                    //vehicle reports etc don't need a full run, they just need the assigned parameters.
                    // the others just need to be started on this Platform, it will pause until done.
                    string reportname = "";
                    // Only IReport instances without a result set are rendered for ASP.NET Core
                    // and awaited. Other exportables, and reports that have already run, go
                    // straight to upload with an empty name for the monitor.
                    if (report is IReport && (report as IReport).ResultSet == null)
                    {
                        (report as IReport).RenderOnPlatform = RenderPlatforms.AspNetCore;
                        reportname = (report as IReport).Name;
                        _ = await _reportengine.RunReportAsync(report as IReport);
                    }

                    CancellationTokenSource cts = new CancellationTokenSource();
                    // The token source is registered with the monitor under the report ID and user
                    // name, and its token is the one passed to UploadExport.
                    _reportMonitor.AddRunningReport(currentReportID, User.Identity.Name, reportname, cts);

                    ReportResult ret = report.UploadExport(cts.Token);
                    if (ret == ReportResult.Success)
                    {
                        // Success answers 201 with the export file name taken from the options.
                        return CreatedAtAction("Post", new { id = currentReportID }, report.ExportOptions.FileName);
                    }
                    else
                    {
                        // Any result other than Success becomes a 400 with the localized upload
                        // error.
                        return BadRequest(_localizer.LanguageResources["UPLOAD_ERROR"]);
                    }
                }
                catch (Exception ex)
                {
                    return BadRequest(_localizer.LanguageResources["UPLOAD_ERROR"] + ": " + ex.Message);
                }
                finally
                {
                    // Runs on success, failure and exception alike, including when RunReportAsync
                    // fails before the report was registered.
                    _reportMonitor.RemoveRunningReport(currentReportID,User.Identity.Name);
                }
            }
            return BadRequest(_localizer.LanguageResources["NO_FTPINFO_SPECIFIED"]);
        }
    }
}
