/*
 * Imports an uploaded template file into the report engine's template store. The first form file
 * is saved to the application data directory under a random name, read back as text, and deleted
 * in a finally block. Every branch returns, so at most one file is processed, and no files yields
 * 200. The parsed template is matched against existing ones by ID and then by name before
 * SaveTemplate persists it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using Microsoft.EntityFrameworkCore;

using DrasaLio.ReportEngine;
using System.Linq.Expressions;
using DrasaLio.Security;
using DrasaLio.Localization;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ImportTemplateController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly ILogger _logger;

        public ImportTemplateController(IReportEngine reportengine, ISecurity security, ILocalizer localizer, Microsoft.Extensions.Logging.ILogger<ImportTemplateController> logger) {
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

            _logger.Info("Starting import of template");
            string root = AppSettings.ApplicationDataDirectory;

            try {
                foreach (var formFile in Request.Form.Files)
                {
                    string fullName = "";
                    if (formFile != null && formFile.Length > 0)
                    {
                        // The name is a random 32-character GUID string plus the upload's
                        // extension, so the client's file name never chooses the path.
                        string fromFile = System.Guid.NewGuid().ToString().Replace("-", "") + Path.GetExtension(formFile.FileName);
                        fullName = Path.Combine(root, fromFile);
                        using (var stream = new FileStream(fullName, FileMode.Create))
                        {
                            await formFile.CopyToAsync(stream);
                        }
                        try
                        {
                            Template item = new Template();
                            StoredTemplate storedTemplate = new StoredTemplate();
                            // The whole file is read as text and wrapped in a StoredTemplate, so
                            // Template.Load parses it the same way as a stored template. The ID
                            // and Name checked below come from this load.
                            storedTemplate.TemplateData = System.IO.File.ReadAllText(fullName);
                            item.Load(storedTemplate);
                            // If the ID is already present, the existing template object is kept
                            // and saved again, and the uploaded content is not applied.
                            if(_reportengine.Templates.Any(x => x.ID == item.ID)) {
                                item = _reportengine.Templates[item.ID] as Template;
                            } else if(_reportengine.Templates.Any(x => x.Name == item.Name)) {
                                // On a name clash with a different ID, the server's short date
                                // string is appended directly with no separator, and the renamed
                                // template is added as new.
                                item.Name = item.Name + DateTime.Now.ToShortDateString();
                                _reportengine.Templates.Add(item);
                            } else {
                                _reportengine.Templates.Add(item);
                            }
                            _reportengine.Templates.SaveTemplate(item);
                            _logger.Info("Finished importing template: " + item.Name);
                            // Responds 201 with the template's ID as the body.
                            return CreatedAtAction("PostFormData", new { id = item.ID }, item.ID);
                        } finally {
                            // Removes the temporary copy whether loading and saving succeeded or
                            // threw.
                            System.IO.File.Delete(fullName);
                        }
                    }
                    else
                    {
                        // An empty or null entry ends the request with the localized error; later
                        // files are not tried.
                        _logger.Error("Error while importing template.");
                        return BadRequest(_localizer.LanguageResources["errorImportingTemplateCaption"]);  
                    }
                }
            } catch (Exception ex) {
                // Errors from writing, parsing, saving or deleting are logged in full and returned
                // as the localized template import error.
                _logger.Error("There was a problem importing the template: " + ex.ToString());
                return BadRequest(_localizer.LanguageResources["errorImportingTemplateCaption"]);
            }
            return Ok();
        }
    }
}
