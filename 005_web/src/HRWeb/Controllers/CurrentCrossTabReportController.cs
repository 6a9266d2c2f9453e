using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for CurrentCrossTabReportController
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class CurrentCrossTabReportController : SQBaseApiController {
        private readonly ReportEngine.IReportEngine _reportengine;
        private readonly Security.ISecurity _security;
        private readonly DataDictionary.IDataDictionary _dataDictionary;
        private readonly ILogger _logger;
        public CurrentCrossTabReportController(ReportEngine.IReportEngine reportengine, Security.ISecurity security, DataDictionary.IDataDictionary dataDictionary, ILogger<CurrentCrossTabReportController> logger) {
            _reportengine = reportengine;
            _security = security;
            _dataDictionary = dataDictionary;
            _logger = logger;
        }        

        [HttpPost]
        public IActionResult Post(CrossTabReportModel report) {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            try {
                ReportEngine.CrossTabReport r = _reportengine.Reports[report.ID] as ReportEngine.CrossTabReport;
                if(r == null) {
                    r = new ReportEngine.CrossTabReport();
                    r.SetReferences(_security, Localizer, this.Plugins, _reportengine.Templates, _reportengine.Reports, _reportengine.Tags, ContextFactory, _logger, this.DataDictionary, ProjectSettings, AppSettings, LicenseManager, this.ReportEngine, UserSettings);
                } else {
                    if(_security.GetCurrentUserAccess(r.Permissions, DrasaLio.Security.AccessRights.Read) == DrasaLio.Security.AccessRights.None)
                        return BadRequest();

                    r = r.Clone() as ReportEngine.CrossTabReport;
                }

                var permissions = report.ReportCommon.Permissions.Select(x => new Security.Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
                var tags = report.ReportCommon.Tags.Select(x => _reportengine.Tags[Guid.Parse(x)]).ToList();
                report.SetModelProperties(r, permissions, tags, _reportengine.Templates.ToList(), _dataDictionary, _security, UserSettings[User.Identity.Name]);

                RequestHelper.StoreReportForContext(SessionCache, User.Identity, r);


                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, r.ID, ContextPropertyTypes.CurrentReport);

                if(!string.IsNullOrEmpty(report.ReportCommon.SelectedFilterSet) && report.ReportCommon.SelectedFilterSet != "Default") {
                    RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, report.ReportCommon.SelectedFilterSet, ContextPropertyTypes.FilterSet);
                } else {
                    RequestHelper.RemoveContextPropertyValue(SessionCache, User.Identity, ContextPropertyTypes.FilterSet);
                }

                return CreatedAtAction("Post", new { id = report.ID }, report.ID);

            } catch(Exception ex) {
                _logger.Error(ex.ToString());
                return BadRequest();
            }
        }
    }
}
