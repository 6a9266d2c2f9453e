/*
 * Computes the data objects that a posted chart model would use, without saving anything. It
 * builds a fresh chart report and wires it to the engine services. It then applies the model's
 * permissions, tags, templates and current user settings to it. The result is wrapped, together
 * with the data engine and the data dictionary tables, in a ReportDataObjectsModel.
 */
using System;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.Security;
using DrasaLio.DataEngine;
using DrasaLio.DataDictionary;
using System.Linq;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ChartReportDataObjectsController : SQBaseApiController
    {
        private readonly IDataDictionary _dataDictionary;
        private readonly IDataEngineManager _dataEngineManager;
        private readonly ISecurity _security;

        public ChartReportDataObjectsController(IDataDictionary dataDictionary, IDataEngineManager dataEngineManager, ISecurity security)
        {
            _dataDictionary = dataDictionary;
            _dataEngineManager = dataEngineManager;
            _security = security;
        }

        [HttpPost()]
        public ReportDataObjectsModel Post(ChartReportModel reportModel)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });
            try
            {
                var report = new ChartReport();
                report.SetReferences(_security, Localizer, Plugins, ReportEngine.Templates, ReportEngine.Reports, ReportEngine.Tags, ContextFactory, null, DataDictionary, ProjectSettings, AppSettings, LicenseManager, ReportEngine, UserSettings);
                // Each role string must parse as a GUID, or Guid.Parse throws.
                var permissions = reportModel.ReportCommon.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
                // Tags are looked up by their raw string key here, whereas the preview controller
                // parses each one to a Guid first.
                var tags = reportModel.ReportCommon.Tags.Select(x => ReportEngine.Tags[x]).ToList();


                reportModel.SetModelProperties(report, permissions, tags, ReportEngine.Templates.ToList(), _dataDictionary, _security, UserSettings[User.Identity.Name]);
                return new ReportDataObjectsModel(report, _dataEngineManager.GetDataEngine(), _dataDictionary.Tables);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so it reaches the framework's exception
                // handling instead of becoming a 400.
                throw;
            }
        }
    }
}
