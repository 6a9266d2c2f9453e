/*
 * Serves setup tabs for plugins under api/SetupTabs, with response caching turned off. Each action
 * first sets a manual request context from the session cache and the caller's user and session
 * IDs, then checks the administrator role against the current user. Get builds one tab for each
 * enabled setup plugin that has settings, keyed by its metadata GUID. Post finds a plugin by that
 * GUID and applies the posted values to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using DrasaLio.Plugins;

namespace DrasaLio.Web
{
    [ApiController, Route("api/[controller]"), ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class SetupTabsController : SQBaseApiController
    {
        private readonly IPluginRepository _plugins;
        private readonly ISecurity _security;
        public SetupTabsController(Plugins.IPluginRepository plugins, ISecurity security)
        {
            _security = security;
            _plugins = plugins;
        }

        public IEnumerable<SetupTabModel> Get()
        {
            // This runs before any CurrentUser check; the lambda signs the caller out if the
            // helper invokes it.
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => { IdentityHelper.Signout(this); });

            if(_security.CurrentUser == null || !_security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                // Callers who are not administrators get no list, rather than an error status.
                return null;
            }

            List<SetupTabModel> settings = new List<SetupTabModel>();

            if (_plugins.Setup != null && _plugins.Setup.Count > 0)
            {
                foreach (var setup in _plugins.Setup.Instances)
                {
                    // Disabled plugins and plugins with no settings are skipped; Guid.Parse throws
                    // if the metadata GUID is not in GUID format.
                    if (setup.Value.Settings.Any() && setup.Value.Enabled)
                        settings.Add(new SetupTabModel(setup.Value, Guid.Parse(setup.Metadata.Guid)));
                }
            }

            return settings;
        }

        [HttpPost]
        public IActionResult Post(SetupTabModel setuptabmodel)
        {
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => { IdentityHelper.Signout(this); });

            try
            {
                if (!_security.CurrentUser.IsInRole(_security.AdministratorRole)) return Forbid();

                ISetupPlugin plugin = null;

                // The tab's GUID is converted back to a string to find the matching plugin.
                plugin = _plugins.Setup.GetPluginByGuid(setuptabmodel.ID.ToString()).Value;
                // The boolean from SetModelProperties decides between 201, with a location
                // pointing at Get, and 400.
                if (setuptabmodel.SetModelProperties(plugin))
                    return CreatedAtAction("Get", new { id = setuptabmodel.ID }, setuptabmodel);
                else
                    return BadRequest();
            }
            catch (Exception)
            {
                // Any exception from the lookup or the update becomes a plain 400.
                return BadRequest();
            }
        }
    }
}
