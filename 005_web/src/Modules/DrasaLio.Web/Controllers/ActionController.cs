/*
 * Dispatches requests under api/action/{name}/… to a web-action plugin looked up by name, passing
 * the rest of the path split on '/' along with the request. The request context is set first from
 * the session cache, security and identity, with a callback that signs the user out. An unknown
 * name, or an exception from the plugin, yields 400, and the exception is logged.
 */
using DrasaLio.Library;
using DrasaLio.Licensing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Security.Claims;

namespace DrasaLio.Web
{
    [ApiController()]
    public class ActionController : SQBaseApiController
    {
        private readonly ILogger _logger;

        public ActionController(ILogger<ActionController> logger)
        {
            _logger = logger;
        }

        [Route("api/action/{name}/{*actionParams}")]
        public IActionResult Get(string name, string actionParams)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            // Null when no segments follow the name, and the plugin then gets null. For example,
            // "a/b" becomes ["a","b"].
            string[] sArray = actionParams?.Split('/');

            var plugin = Plugins.WebActions.GetPluginByName(name);

            if (plugin != null)
            {
                try
                {
                    return plugin.Value.PerformAction(sArray, Request) as IActionResult;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    return BadRequest();
                }
            }
            else
            {
                return BadRequest();
            }

        }
    }
}
