/*
 * Returns one report, chosen by the id in the route, as a file download after the same
 * import/export permission check as the other export controllers; an unknown id gives a 400
 * response.
 */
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
    public class ExportReportController : SQBaseController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;

        public ExportReportController(IReportEngine reportengine, ISecurity security)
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
            // If this lookup returns null, the request gets a 400 response instead of a file.
            IReportBase r = _reportengine.Reports[id];

            if (r == null)
            {
                result = BadRequest();
            }
            else
            {
                // The report's stored XML is encoded as UTF-8 bytes and wrapped in a memory stream
                // for the file response.
                byte[] bytes = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true).GetBytes(r.ToStoredReport().ReportXml);
                MemoryStream memoryStream = new MemoryStream(bytes);
                // Path.GetFileName keeps only the last segment of the report's FileName, so a
                // stored value like reports/a.xml is sent as a.xml.
                return GetResponseForFile(memoryStream, Path.GetFileName(r.FileName));
            }

            return result;
        }
    }
}
