/*
 * Accepts an edited quick report from the client and makes it the user's current report. The
 * posted ID is looked up in the report engine. A quick report found there is cloned, so the edits
 * are applied to the clone rather than to the instance held in Reports. Otherwise a new
 * QuickReport is created and connected to the engine's collections and the base controller's
 * services. Permissions and tags are resolved from GUID strings, and the model copies its values
 * onto the report. The result is placed in the session cache as the CurrentReport, with the
 * FilterSet property set or cleared.
 */
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ApiController]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class CurrentQuickReportController : SQBaseApiController
{
    private readonly IReportEngine _reportengine;
    private readonly ISecurity _security;
    private readonly IDataDictionary _dataDictionary;

    public CurrentQuickReportController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary)
    {
        _reportengine = reportengine;
        _security = security;
        _dataDictionary = dataDictionary;
    }

    [HttpPost]
    public IActionResult Post(QuickReportModel report)
    {
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
        
        try
        {
            // Null results from a missing ID and from an ID of another report type are handled the
            // same way: a new QuickReport is built.
            QuickReport rpt = _reportengine.Reports[report.ID] as QuickReport;
            if (rpt is null)
            {
                rpt = new QuickReport();
                // The new report receives the same service references as an engine-loaded one
                // before SetModelProperties fills it.
                rpt.SetReferences(_security, Localizer, Plugins, _reportengine.Templates, _reportengine.Reports,
                    _reportengine.Tags, ContextFactory, null, DataDictionary, ProjectSettings, AppSettings, LicenseManager, ReportEngine,
                    UserSettings);
            }
            else
            {
                rpt = rpt.Clone() as QuickReport;
            }

            // Role and tag strings must be valid GUIDs; a FormatException from either lands in the
            // catch and yields 400.
            var permissions = report.ReportCommon.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();

            var tags = report.ReportCommon.Tags.Select(x => _reportengine.Tags[Guid.Parse(x)]).ToList();

            // User settings are looked up by User.Identity.Name and passed in for the model's
            // property mapping.
            report.SetModelProperties(rpt, permissions, tags, _reportengine.Templates.ToList(), _dataDictionary, _security, UserSettings[User.Identity.Name]);

            RequestHelper.StoreReportForContext(SessionCache, User.Identity, rpt);
            // Stores only the report ID as CurrentReport; the report object itself was cached by
            // the previous call.
            RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, rpt.ID, ContextPropertyTypes.CurrentReport, "");
            // Storing nothing for "Default" and removing the property gives the same end state as
            // a null or empty selection.
            if (!string.IsNullOrEmpty(report.ReportCommon.SelectedFilterSet) && report.ReportCommon.SelectedFilterSet != "Default")
                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, report.ReportCommon.SelectedFilterSet, ContextPropertyTypes.FilterSet, "");
            else
                RequestHelper.RemoveContextPropertyValue(SessionCache, User.Identity, ContextPropertyTypes.FilterSet, "");

            return CreatedAtAction(nameof(Post), new { id = report.ID }, report.ID);
        }
        catch (Exception)
        {
            return BadRequest();
        }
    }
}
