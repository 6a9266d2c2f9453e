/*
 * Serves dashboards: a blank new one, an existing one by ID, and saving a posted dashboard model.
 * Every action sets the request context first. Saving rejects users with an embedded license. It
 * then finds or creates the dashboard under the posted ID, maps role IDs and tag keys to
 * permissions and tags, and applies any advanced layout held in the session for that ID. Finally
 * it saves the dashboard and stores it for the caller's context.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Licensing;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ApiController]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class DashboardController : SQBaseApiController
{
    private readonly IReportEngine _reportengine;
    private readonly ISecurity _security;
    private readonly IDataDictionary _dataDictionary;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;

    public DashboardController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary, Microsoft.Extensions.Logging.ILogger<DashboardController> logger)
    {
        _reportengine = reportengine;
        _security = security;
        _dataDictionary = dataDictionary;
        _logger = logger;
    }

    [HttpGet]
    public DashboardModel Get()
    {
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
        
        try
        {
            // The cast throws if the engine returns a report that is not a Dashboard. The catch
            // logs the exception and rethrows it, so the error is not turned into a 400.
            var b = (Dashboard)_reportengine.Reports.New(ReportTypes.Dashboard);
            return new DashboardModel(b, _reportengine);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.ToString());
            throw;
        }
    }

    [HttpGet("{id}")]
    public ActionResult<DashboardModel> Get(Guid id)
    {
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
        
        // The as cast makes a report of another type act like a missing one, and both cases give
        // 404.
        var dashboard = _reportengine.Reports[id] as IDashboard;
        if (dashboard is null)
        {
            _logger.Error("Failed getting dashboard for ID: " + id.ToString());
            return NotFound();
        }

        try
        {
            return new DashboardModel(dashboard, _reportengine);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.ToString());
            throw;
        }
    }

    [HttpPost]
    public IActionResult Post(DashboardModel dashboard)
    {
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
        
        // Checked before the try, so an embedded license gets a 400 with no body and nothing is
        // changed.
        if (_security.CurrentUser.LicenseType == UserLicenseType.Embedded)
        {
            _logger.Error("This license type is unable to save dashboards");
            return BadRequest();
        }

        try
        {
            IDashboard dashb = _reportengine.Reports[dashboard.ID] as IDashboard;
            if (dashb is null)
            {
                // A new dashboard takes the client-supplied ID, so the later layout lookup, the
                // save and the returned location all use that same key.
                dashb = (IDashboard)_reportengine.Reports.New(ReportTypes.Dashboard);
                dashb.ID = dashboard.ID;
                _reportengine.Reports.Add(dashb);
            }
            else
            {
                // An existing dashboard has its session lock released through UnlockReport before
                // it is overwritten.
                RequestHelper.UnlockReport(SessionCache, dashboard.ID);
            }

            // Each Role string must parse as a Guid. A malformed value throws a FormatException,
            // which ends in a 400.
            var permissions = dashboard.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
            var tags = dashboard.Tags.Select(x => _reportengine.Tags[x]).ToList();
            dashboard.SetModelProperties(dashb, tags, permissions, _security);
            
            // A layout held in the session under this dashboard ID is applied once. An empty
            // string means reset to the default layout, and the entry is removed afterwards so a
            // later save does not apply it again.
            if (RequestHelper.ContextPropertyValueExists(SessionCache, User.Identity, ContextPropertyTypes.AdvancedDashboardLayout, dashboard.ID.ToString()))
            {
                var layout = RequestHelper.GetContextPropertyValue<string>(SessionCache,HttpContext.RequestServices, User.Identity, ContextPropertyTypes.AdvancedDashboardLayout, dashboard.ID.ToString());
                if (!string.IsNullOrEmpty(layout))
                {
                    dashb.SetLayout(System.Xml.Linq.XDocument.Parse(layout));
                }
                else
                {
                    dashb.ResetLayout();
                }

                RequestHelper.RemoveContextPropertyValue(SessionCache, User.Identity, ContextPropertyTypes.AdvancedDashboardLayout, dashboard.ID.ToString());
            }

            // The dashboard is saved before being stored for the caller's context. The response is
            // 201 with the dashboard ID.
            _reportengine.Reports.SaveReport(dashb);
            RequestHelper.StoreReportForContext(SessionCache, User.Identity, dashb);
            return CreatedAtAction(nameof(Get), new { id = dashboard.ID }, dashboard.ID);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.ToString());
            // Unlike the SQL passthrough endpoint, failures here return a 400 without the
            // exception message.
            return BadRequest();
        }
    }
}
