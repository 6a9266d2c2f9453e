using DevExpress.XtraExport.Native;
using DrasaLio.ConnectionManagement;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders.Physical;
using Microsoft.Extensions.Primitives;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Newtonsoft.Json.Linq;

namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for ConfigurationSettingsController
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class ConfigurationSettingsController : SQBaseApiController {
        private readonly ISecurity _security;
        private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly IConnectionManager _connectionmanager;
        private readonly IPluginRepository _plugins;

        public ConfigurationSettingsController(ISecurity security, IReportEngine reportengine, ILocalizer localizer, IConnectionManager connectionmanager, IPluginRepository plugins) {
            _security = security;
            _reportengine = reportengine;
            _localizer = localizer;
            _connectionmanager = connectionmanager;
            _plugins = plugins;
        }

        // GET api/<ConfigurationSettingsController>
        public ConfigurationSettingsModel Get() {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            try {
                ConfigurationSettingsModel cm = new ConfigurationSettingsModel(ProjectSettings, AppSettings, UserSettings, User.Identity, _security, _localizer, _connectionmanager, _plugins, SessionCache, HttpContext.RequestServices);
                if(cm.User.DefaultQuickTemplate == string.Empty && _reportengine.Templates.Count > 0) {
                    ITemplate t = _reportengine.Templates["Professional - Blue"];
                    if(t == null)
                        t = _reportengine.Templates["Standard"];

                    if(t == null)
                        t = _reportengine.Templates[0];

                    cm.User.DefaultQuickTemplate = t.ID.ToString();
                }

                if(cm.User.DefaultCrossTabTemplate == string.Empty && _reportengine.Templates.Count > 0) {
                    ITemplate t = _reportengine.Templates["CrossTab Standard"];
                    if(t == null)
                        t = _reportengine.Templates[0];

                    cm.User.DefaultCrossTabTemplate = t.ID.ToString();
                }

                if(cm.User.DefaultChartTemplate == string.Empty && _reportengine.Templates.Count > 0) {
                    ITemplate t = _reportengine.Templates["Standard Chart"];
                    if(t == null) {
                        t = _reportengine.Templates["Standard"];
                        if(t == null)
                            t = _reportengine.Templates[0];
                    }

                    cm.User.DefaultChartTemplate = t.ID.ToString();
                }

                if(cm.User.DefaultLabelTemplate == string.Empty && _reportengine.Templates.Count > 0) {
                    ITemplate t = _reportengine.Templates["Standard"];
                    if(t == null) {
                        t = _reportengine.Templates[0];
                    }

                    cm.User.DefaultLabelTemplate = t.ID.ToString();
                }

                return cm;
            } catch(Exception) {
            }

            return null;
        }

        [HttpPost]
        public IActionResult Post(ConfigurationSettingsModel newconfiguration) {
            RequestHelper.SetRequestContext(
                SessionCache,
                Security,
                User.Identity,
                () => IdentityHelper.Signout(this));

            if(!SecurityResources.CurrentUserHasAccess(SecurityResources.OptionsResourceName, _security, ProjectSettings)) {
                return BadRequest();
            }
            newconfiguration.SetUserName(User.Identity.Name);

            newconfiguration.SetModelProperties(AppSettings, ProjectSettings, UserSettings);
            if(newconfiguration.User.Email.GlobalDefaultSettings && !_security.CurrentUser.IsInRole(_security.AdministratorRole)) {
                return BadRequest();
            }

            UserSettings[User.Identity.Name].StoreSettings();
            AppSettings.StoreSettings();

            var ctxsettings = RequestHelper.GetContextPropertiesForUser(SessionCache, _security.CurrentUser.Name, _security);
            RequestHelper.SetContextPropertiesForUser(SessionCache, _security.CurrentUser.Name, ctxsettings.Datasource, ctxsettings.SessionID, UserSettings[_security.CurrentUser.Name].MainResourceSettings.LocaleMainCulture);

            return CreatedAtAction("Get", new { id = newconfiguration }, newconfiguration.Project.ProjectID);
        }
    }
}
