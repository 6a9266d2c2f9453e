/*
 * Builds a zip download named reports.zip from the reports the current user may see. After the
 * request context is set, a user without the import/export resource gets a 400 response and no
 * archive. Each report that passes the per-report access check is turned into its stored form. Its
 * XML is then written as one zip entry named after the report.
 */
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System.IO;
using System.IO.Compression;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ExportAllReportsController : SQBaseController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;

        public ExportAllReportsController(IReportEngine reportengine, ISecurity security)
        {
            _reportengine = reportengine;
            _security = security;
        }

        [HttpGet]
        public IActionResult Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            // Confirm logged in user has import export privileges.
            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.ImportExportResourceName, _security, ProjectSettings))
            {
                return BadRequest();
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // The third argument leaves the memory stream open, so disposing the archive at
                // the end of this block, which writes the zip directory, does not close the stream
                // that is read below.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (IReportBase report in _reportengine.Reports)
                    {
                        // Reports the user may not open are skipped; if none remain, the download
                        // is still a valid zip with no entries.
                        if (!_reportengine.Reports.UserHasAccess(report))
                        {
                            continue;
                        }
                        StoredReport storedreport = report.ToStoredReport();

                        ZipArchiveEntry readmeEntry = archive.CreateEntry(storedreport.Name);
                        using (Stream writer = readmeEntry.Open())
                        using (StreamWriter streamWriter = new StreamWriter(writer))
                        {
                            streamWriter.Write(storedreport.ReportXml);
                        }
                    }
                }

                stream.Seek(0, SeekOrigin.Begin);
                var fileType = "application/octet-stream";
                var fileBytes = stream.ToArray();
                return File(fileBytes, fileType, Path.GetFileName("reports.zip"));
            }
        }
    }
}
