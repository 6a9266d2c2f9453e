using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Drawing.Drawing2D;

namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for CopyReportController
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class CopyReportController : SQBaseApiController {
        private readonly ReportEngine.IReportEngine _reportengine;
        private readonly Security.ISecurity _security;

        public CopyReportController(ReportEngine.IReportEngine reportengine, Security.ISecurity security) {
            _reportengine = reportengine;
            _security = security;
        }

        [HttpPost]
        public IActionResult Post(ReportCopyModel model) {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            ReportEngine.ReportBase r = _reportengine.Reports[model.ID] as ReportEngine.ReportBase;
            if(r == null) {
                return BadRequest();
            }

            if(_security.GetCurrentUserAccess(r.Permissions, DrasaLio.Security.AccessRights.Read) == DrasaLio.Security.AccessRights.None)
                return BadRequest();


            ReportEngine.IReportBase rc = _reportengine.Reports.CopyReport(r, model.NewName);

            return CreatedAtAction("Post", new { id = rc.ID }, rc.ID);
        }
    }
}
