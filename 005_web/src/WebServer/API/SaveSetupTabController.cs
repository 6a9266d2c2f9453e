/*
 * Takes an arbitrary set of setup-tab fields from an administrator and hands them, as strings, to
 * the setup plugin named by the PLUGINID field for saving.
 */
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace DrasaLio.Web
{
    /// <summary>
    /// Save Setup Tab - Used to save settings from the setup tab.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class SaveSetupTabController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly IPluginRepository _plugins;

        public SaveSetupTabController(IPluginRepository plugins, ISecurity security)
        { 
            this._security = security;
            this._plugins = plugins;
        }

        /// <summary>
        /// Saves the setup tab.
        /// </summary>
        /// <param name="setuptabitem">The values from the setup tab.</param>
        /// <returns>A Dictionary item with values from the setup tab.</returns>
        [HttpPost]
        public IActionResult Post(ExpandoObject setuptabitem)
        {
            // Unlike the other controllers, the context is set manually from user and session IDs
            // read out of the identity.
            RequestHelper.SetManualRequestContext(this.SessionCache, this._security, IdentityHelper.GetUserID(this.User.Identity), IdentityHelper.GetSessionID(this.User.Identity), () => { IdentityHelper.Signout(this); });
            try
            {
                if (!this._security.CurrentUser.IsInRole(this._security.AdministratorRole))
                {
                    return Forbid();
                }
                
                ISetupPlugin plugin = null;


                // The posted fields are read as a string-keyed dictionary. PLUGINID and ID must be
                // present, and a missing key throws and becomes a 400 carrying the exception
                // message.
                var x = setuptabitem as IDictionary<string, Object>;
                var pluginid = x["PLUGINID"].ToString();
                plugin = this._plugins.Setup.GetPluginByGuid(pluginid).Value;

                var fields = new Dictionary<string, string>();
                // Every posted key, PLUGINID and ID included, is copied as text. A post of ID "a"
                // and Host "h" becomes values["a"] holding ID, Host and PLUGINID.
                foreach (var key in x.Keys)
                {
                    fields.Add(key, x[key].ToString());
                }
                var values = new Dictionary<string, Dictionary<string, string>>();
                values.Add(x["ID"].ToString(), fields);
                if (plugin.SaveSettings(values))
                {
                    return this.CreatedAtAction("Post", new { id = pluginid }, fields);
                }
                else
                {
                    // On failure the plugin's own Error text is returned with 400.
                    return this.BadRequest(plugin.Error);
                }
               
                

            }
            catch (Exception ex)
            {
                return this.BadRequest(ex.Message);
            }
        }
    }
}
