using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for CurrentDashboardController
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class CurrentDashboardController : SQBaseApiController {
        private readonly ReportEngine.IReportEngine _reportengine;
        private readonly Security.ISecurity _security;
        private readonly DataDictionary.IDataDictionary _dataDictionary;

        public CurrentDashboardController(ReportEngine.IReportEngine reportengine, Security.ISecurity security, DataDictionary.IDataDictionary dataDictionary) {
            _reportengine = reportengine;
            _security = security;
            _dataDictionary = dataDictionary;
        }

        [HttpPost]
        public IActionResult Post(DashboardModel report) {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            try {

                ReportEngine.Dashboard r = _reportengine.Reports[report.ID] as ReportEngine.Dashboard;
                if(r == null) {
                    r = new ReportEngine.Dashboard();
                    r.SetReferences(_security, Localizer, this.Plugins, _reportengine.Templates, _reportengine.Reports, _reportengine.Tags, ContextFactory, null, this.DataDictionary, ProjectSettings, AppSettings, LicenseManager, this.ReportEngine, UserSettings);
                } else {
                    if(_security.GetCurrentUserAccess(r.Permissions, DrasaLio.Security.AccessRights.Read) == DrasaLio.Security.AccessRights.None)
                        return BadRequest();

                    r = r.Clone() as ReportEngine.Dashboard;
                }

                var permissions = report.Permissions.Select(x => new Security.Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
                var tags = report.Tags.Select(x => _reportengine.Tags[x]).ToList();
                report.SetModelProperties(r, tags, permissions, _security);

                RequestHelper.StoreReportForContext(SessionCache, User.Identity, r);

                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, r.ID, ContextPropertyTypes.CurrentReport);
                return CreatedAtAction("Post", new { id = report.ID }, report.ID);

            } catch(Exception) {
                return BadRequest();
            }
        }
    }
}
