using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;


namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for CrossTabReportDataObjectsController
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class CrossTabReportDataObjectsController : SQBaseApiController {
        private readonly IDataDictionary _dataDictionary;
        private readonly IDataEngineManager _dataEngineManager;
        private readonly IReportEngine _reportEngine;
        private readonly ISecurity _security;
        private readonly ILogger _logger;
        public CrossTabReportDataObjectsController(IDataDictionary dataDictionary, IDataEngineManager dataEngineManager, IReportEngine reportEngine, ISecurity security, Microsoft.Extensions.Logging.ILogger<CrossTabReportController> logger) {
            _dataDictionary = dataDictionary;
            _dataEngineManager = dataEngineManager;
            _reportEngine = reportEngine;
            _security = security;
            _logger = logger;
        }

        [HttpPost]
        public  ReportDataObjectsModel Post(CrossTabReportModel reportModel) {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            try {
                CrossTabReport reportObject = new CrossTabReport();
                reportObject.SetReferences(_security, Localizer, this.Plugins, this.ReportEngine.Templates, this.ReportEngine.Reports, this.ReportEngine.Tags, ContextFactory, _logger, this.DataDictionary, ProjectSettings, AppSettings, LicenseManager, this.ReportEngine, UserSettings);
                var permissions = reportModel.ReportCommon.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
                var tags = reportModel.ReportCommon.Tags.Select(x => _reportEngine.Tags[x]).ToList();

                reportModel.SetModelProperties(reportObject, permissions, tags, _reportEngine.Templates.ToList(), _dataDictionary, _security, UserSettings[User.Identity.Name]);
                return new ReportDataObjectsModel(reportObject, _dataEngineManager.GetDataEngine(), _dataDictionary.Tables);
            }
            catch(Exception ex) {
                _logger.Error(ex.ToString());
                throw;
            }
        }
    }
}
