/*
 * Switches the signed-in user's active datasource. The request context is set up first, and the
 * user's stored context supplies the datasource name when the body is empty. The named source is
 * looked up in the connection manager. Only a source whose connections test successfully is
 * written back into the user's context, together with the existing session ID and the user's
 * locale culture. If the source is missing or fails the test, or an exception occurs, a
 * "datasourceError" message goes over SignalR to a group named after the upper-cased user name,
 * and the request returns 400.
 */
using DrasaLio.ConnectionManagement;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ApiController]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class CurrentDatasourceController : SQBaseApiController
{
    private readonly ISecurity _security;
    private readonly IConnectionManager _connectionManager;
    private readonly IPluginRepository _plugins;
    private readonly ILogger<CurrentDatasourceController> _logger;

    /// <summary>
    /// SignalR hub context; in this controller it is used only to push error notifications to the
    /// caller's user group.
    /// </summary>
    private IHubContext<MessageHub> HubContext { get; set; }    

    public CurrentDatasourceController(ISecurity security, IHubContext<MessageHub> hub, IConnectionManager connectionmanager, IPluginRepository plugins, ILogger<CurrentDatasourceController> logger) 
    {
        _security = security;
        HubContext = hub;
        _connectionManager = connectionmanager;
        _plugins = plugins;
        _logger = logger;
    }

    [HttpPost]
    public IActionResult Post([FromBody] string newdatasource)
    {
        // Runs before anything reads _security.CurrentUser or SessionCache in this request; the
        // lambda lets RequestHelper sign the caller out through IdentityHelper.
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
        try
        {                        
            var context = RequestHelper.GetContextPropertiesForUser(SessionCache, _security.CurrentUser.Name, _security);

            string datasource;
            // A null or empty body keeps the datasource already stored in the context, so posting
            // "" re-tests the current source and saves the context again.
            if (string.IsNullOrEmpty(newdatasource))
            {
                datasource = context.Datasource;
            }
            else
            {
                datasource = newdatasource;
            }

            var source = _connectionManager.DataSources[datasource];
            if (source is not null)
            {
                // A source that fails the test falls through to the error message below, and the
                // user's previous datasource stays in place.
                if (source.TestConnections())
                {
                    // The session ID read at the start is written back unchanged, so only the
                    // datasource and culture are refreshed.
                    RequestHelper.SetContextPropertiesForUser(SessionCache, _security.CurrentUser.Name, datasource, context.SessionID, UserSettings[_security.CurrentUser.Name].MainResourceSettings.LocaleMainCulture);
                    return CreatedAtAction(nameof(Post), new { id = source.Name }, source.Name);
                }
            }

            // SendAsync is not awaited, so the 400 below is returned without waiting for the
            // message to be delivered.
            HubContext.Clients.Group(_security.CurrentUser.Name.ToUpper()).SendAsync("datasourceError", $"There was an error connecting to datasource {datasource}");
        }
        catch (Exception ex)
        {
            _logger.Error("There was an error changing the data source", ex);
            HubContext.Clients.Group(_security.CurrentUser.Name.ToUpper()).SendAsync("datasourceError", "There was an error connecting to the datasource.");
            return BadRequest();
        }
        return BadRequest();
    }
}
