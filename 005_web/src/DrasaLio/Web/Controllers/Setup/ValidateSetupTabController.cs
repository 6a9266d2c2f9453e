/*
 * Validates one setup tab's form values against the setup plugin that the form names, and only
 * administrators may do it. The posted body is read as a dynamic key/value object. Its PLUGINID
 * entry picks the plugin, and every entry is then turned into a string and handed to that plugin's
 * Validate. A passing check answers 201 and echoes the string values back. A failing check answers
 * 400 with the plugin's Error text. Any exception also becomes a 400 carrying the exception's
 * message.
 */
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ValidateSetupTabController : SQBaseApiController
    {
        private readonly IPluginRepository _plugins;
        private readonly ISecurity _security;

        public ValidateSetupTabController(IPluginRepository plugins, ISecurity security)
        {
            _security = security;
            _plugins = plugins;
        }

        // POST api/<controller>        
        [HttpPost]
        public IActionResult Post(ExpandoObject setuptabitem)
        {
            // The request context is built from the user and session IDs held in the identity, and
            // the callback signs the caller out. It runs before the administrator check below,
            // which reads _security.CurrentUser.
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () =>
            {
                IdentityHelper.Signout(this);
            });
            try
            {
                if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                {
                    return Forbid();
                }

                ISetupPlugin plugin = null;
                // ExpandoObject implements IDictionary<string, object>, so posted fields can be
                // read by name. A body without PLUGINID throws KeyNotFoundException, and the catch
                // turns that into a 400.
                var dynamicObject = (IDictionary<string, object>)setuptabitem;
                string pluginGuid = dynamicObject["PLUGINID"].ToString();
                plugin = _plugins.Setup.GetPluginByGuid(pluginGuid).Value;
                var dictionary = new Dictionary<string, string>();
                foreach (var key in dynamicObject.Keys)
                {
                    // Each value is turned into text with ToString, and a null value throws here
                    // and ends as a 400 through the catch.
                    dictionary.Add(key, dynamicObject[key].ToString());
                }

                if (plugin.Validate(dictionary))
                {
                    return CreatedAtAction("Post", new { id = pluginGuid }, dictionary);
                }
                else
                {
                    return BadRequest(plugin.Error);
                }
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

    }
}
