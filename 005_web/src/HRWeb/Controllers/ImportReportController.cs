/*
 * Accepts an uploaded report file and hands it to the report engine's import. The first form file
 * is written to the application data directory under a random name and imported. The temporary
 * copy is then deleted whatever the outcome. Every path inside the loop returns, so at most one
 * file is handled, and with no files the request ends with 200 and no import.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using DrasaLio.Security;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using System.IO;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ImportReportController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly ILogger _logger;

        public ImportReportController(IReportEngine reportengine, ISecurity security, ILocalizer localizer, Microsoft.Extensions.Logging.ILogger<ImportReportController> logger)
        {
            _reportengine = reportengine;
            _security = security;
            _localizer = localizer;
            _logger = logger;
        }
        
        [HttpPost]
        public async Task<IActionResult> PostFormData() {
            RequestHelper.SetRequestContext(SessionCache, this.Security, User.Identity, () => IdentityHelper.Signout(this));
            // Callers without the import/export resource get 400.
            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.ImportExportResourceName, _security, ProjectSettings))
            {
                return BadRequest();
            }

            _logger.Info("Starting import of report");
            string root = AppSettings.ApplicationDataDirectory;

            try {
                foreach (var formFile in Request.Form.Files)
                {
                    string fullName = "";
                    if (formFile != null && formFile.Length > 0)
                    {
                        // A GUID with its dashes removed gives a 32-character name that keeps the
                        // upload's extension. Separate uploads therefore get separate names, and
                        // the client's file name never chooses the path.
                        string fromFile = System.Guid.NewGuid().ToString().Replace("-", "") + Path.GetExtension(formFile.FileName);
                        fullName = Path.Combine(root, fromFile);
                        using (var stream = new FileStream(fullName, FileMode.Create))
                        {
                            await formFile.CopyToAsync(stream);
                        }

                        try
                        {
                            // Import is given the saved copy's path after the using block has
                            // closed the write stream.
                            IReportBase item = _reportengine.Reports.Import(fullName);
                            // A null result means the engine produced no report. That case and
                            // success both still run the finally delete.
                            if(item != null)
                            {
                                _logger.Info("Finished importing report: " + item.Name);
                                // Responds 201 with the new report's ID as the body.
                                return CreatedAtAction("PostFormData", new { id = item.ID }, item.ID);
                            }
                            _logger.Error("There report engine did not import the report");
                            return BadRequest(_localizer.LanguageResources["errorImportingReportCaption"]);
                        } finally
                        {
                            System.IO.File.Delete(fullName);
                        }
                    }
                    else
                    {
                        // An empty or null entry ends the request with the localized error; later
                        // files are not tried.
                        _logger.Error("There report engine did not import the report");
                        return BadRequest(_localizer.LanguageResources["errorImportingReportCaption"]);  
                    }
                }
            } catch (Exception ex) {
                // Errors from saving, importing or deleting the temporary copy are logged in full
                // and returned as the localized import error.
                _logger.Error("There was a problem importing the report: " + ex.ToString());
                return BadRequest(_localizer.LanguageResources["errorImportingReportCaption"]);
            }
            return Ok();
        }
    }
}
