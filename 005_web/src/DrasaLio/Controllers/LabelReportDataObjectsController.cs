/*
 * Builds an unsaved LabelReport from a posted LabelReportModel and returns the data objects that
 * report can use. The result is a ReportDataObjectsModel made from the report, the current data
 * engine and the data dictionary's tables. The report is first wired to the shared services, then
 * filled by SetModelProperties along with the permissions and tags resolved from the model's IDs.
 */
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class LabelReportDataObjectsController : SQBaseApiController
    {
        private readonly IDataDictionary _dataDictionary;
        private readonly IDataEngineManager _dataEngineManager;
        private readonly IReportEngine _reportEngine;
        private readonly ISecurity _security;

        public LabelReportDataObjectsController(IDataDictionary dataDictionary, IDataEngineManager dataEngineManager, IReportEngine reportEngine, ISecurity security)
        {
            _dataDictionary = dataDictionary;
            _dataEngineManager = dataEngineManager;
            _reportEngine = reportEngine;
            _security = security;
        }

        [HttpPost]
        public ReportDataObjectsModel Post(LabelReportModel reportModel)
        {
            // The request's session context is set first, with a callback that signs the caller
            // out of this controller.
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            try
            {
                var newreport = new LabelReport();

                newreport.SetReferences(_security, Localizer, Plugins, ReportEngine.Templates, ReportEngine.Reports, ReportEngine.Tags, ContextFactory, null, DataDictionary, ProjectSettings, AppSettings, LicenseManager, ReportEngine, UserSettings);

                // Each permission's Role string is parsed as a Guid and looked up in the security
                // roles; a malformed Guid makes Guid.Parse throw a FormatException.
                List<Permission> permissions = reportModel.ReportCommon.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();

                // Tags are resolved by key from the report engine's tag collection, in the order
                // the model lists them.
                List<Tag> tags = reportModel.ReportCommon.Tags.Select(x => _reportEngine.Tags[x]).ToList();

                reportModel.SetModelProperties(newreport, permissions, tags, _reportEngine.Templates.ToList(), _dataDictionary, _security, UserSettings[User.Identity.Name]);
                return new ReportDataObjectsModel(newreport, _dataEngineManager.GetDataEngine(), _dataDictionary.Tables);
            }
            catch (Exception)
            {
                // The bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
    }
}
