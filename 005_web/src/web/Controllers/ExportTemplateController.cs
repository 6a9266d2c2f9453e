/*
 * Returns one report template, chosen by the id in the route, as a downloadable .sqt file, behind
 * the same import/export permission check as report export. The template's stored data is encoded
 * as UTF-8 and the file is named after the template.
 */
using DrasaLio.Collections;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Text;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ExportTemplateController : SQBaseController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;

        public ExportTemplateController(IReportEngine reportengine, ISecurity security)
        {
            _reportengine = reportengine;
            _security = security;
        }

        [HttpGet("{id}")]
        public IActionResult Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            // Confirm logged in user has import export privileges. 
            bool canImportExport = SecurityResources.CurrentUserHasAccess(SecurityResources.ImportExportResourceName, _security, ProjectSettings);
            if (!canImportExport)
            {
                return BadRequest();
            }

            IActionResult result = null;
            Template t;
            // The as cast gives null both when the lookup returns null and when the entry is not a
            // Template, and either case ends in a 400 response.
            t = _reportengine.Templates[id] as Template;

            if (t == null)
            {
                result = BadRequest();
            }
            else
            {
                byte[] bytes = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true).GetBytes(t.ToStoredTemplate().TemplateData);
                MemoryStream memoryStream = new MemoryStream(bytes);
                // The download name is the template name passed through
                // StringFunctions.ValidFileName plus .sqt; if that call returns Sales, the file is
                // Sales.sqt.
                var filename = StringFunctions.ValidFileName(t.Name) + ".sqt";
                return GetResponseForFile(memoryStream, filename);
            }

            return result;
        }
    }
}
