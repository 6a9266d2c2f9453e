/*
 * Serves administrators a zip archive built from the application log and the crash dump log,
 * downloaded as LogPackage.zip. Non-administrators get 403, and a missing application log gives
 * 400.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.IO.Compression;

namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for CurrentApplogController
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class CurrentApplogController : SQBaseApiController {
        private readonly Security.ISecurity _security;
        private readonly IHostEnvironment _hostingEnvironment;
        public CurrentApplogController(Security.ISecurity security, IHostEnvironment hostingEnvironment){
            _security = security;
            _hostingEnvironment = hostingEnvironment;
        }


        /// <summary>
        /// Handles api/CurrentApplog; the class-level ResponseCache attribute stops the package
        /// from being cached.
        /// </summary>
        public ActionResult Get() {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            // The role check uses the injected _security, not the base class Security passed to
            // the request context above.
            if(!_security.CurrentUser.IsInRole(_security.AdministratorRole)) {
                return Forbid();
            }
            string currentlog = Path.Combine(_hostingEnvironment.ContentRootPath, "Logs", "applog.txt");
            // The crash log sits under the application base directory, not the content root, and
            // unlike the application log its existence isn't checked.
            string crashlog = Path.Combine(AppContext.BaseDirectory, "Logs", "crashdump.txt");
            if(!System.IO.File.Exists(currentlog)) {
                return BadRequest();
            }

            Stream archiveContent = SupportFileHelper.CreateSupportZip(currentlog, crashlog);

            // The helper's stream is copied into memory so it can be closed before the response is
            // written.
            MemoryStream ms = new MemoryStream();
            archiveContent.CopyTo(ms);
            archiveContent.Close();
            ms.Seek(0, SeekOrigin.Begin);

            string contentType = "application/octet-stream";
            byte[] byteArrayContent = ms.ToArray();
            return File(byteArrayContent, contentType, "LogPackage.zip");
        }
    }
}
