/*
 * Renders the application's start page and handles an administrator's reload. Start walks a setup
 * chain: with no default connection string the user goes to connection setup, and a reachable
 * database with no projects sends them to project creation; only after that is the view prepared.
 * For a signed-in user it stores any requested report and its filter values in the session cache.
 * It also copies the configured icon to favicon.ico in the content root. Reload signs the
 * administrator out and asks the host to stop the application.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.UserSecrets;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using DrasaLio.Security;
using DrasaLio.EFModels;
using System.Security.Claims;
using DrasaLio.Localization;
using Microsoft.EntityFrameworkCore;
using System.IO;
using Microsoft.Extensions.Options;
using System.Linq;
using Microsoft.AspNetCore.SignalR;
using DevExpress.XtraReports.UI;
using DevExpress.Pdf;
using DevExpress.XtraReports.Web;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.AspNetCore;
using DevExpress.XtraPrinting;
using System.IO.Compression;
using Microsoft.Extensions.FileProviders;
using System.Net.Http.Headers;
using DevExpress.XtraReports.Web.DocumentViewer;
using Microsoft.AspNetCore.Http;
using DevExpress.DocumentServices.ServiceModel.DataContracts;
using System.Net.Http;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Hosting;

namespace DrasaLio.Web
{
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class HomeController : SQBaseController
    {
        private readonly ISecurity _security;

        private readonly IWebHostEnvironment _hostingEnvironment;

        private readonly IHostApplicationLifetime _applifetime;
        /// <summary>
        /// May be null; Start checks it before touching the database.
        /// </summary>
        private readonly DrasaLioContext _db;
        private readonly DefaultConnectionSettings defaultConnectionSettings;
        private readonly IServiceProvider _services;

        public HomeController(ISecurity security, IWebHostEnvironment hostingEnvironment, DrasaLioContext db, IOptions<DefaultConnectionSettings> connSettings, IServiceProvider services, IHostApplicationLifetime appLifetime)
        {
            _applifetime = appLifetime;
            _security = security;
            _hostingEnvironment = hostingEnvironment;
            _db = db;
            defaultConnectionSettings = connSettings.Value;
            _services = services;
        }

        public ActionResult Start()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));

            // This is checked before the database, so no connection is attempted without a
            // connection string.
            if(String.IsNullOrEmpty(defaultConnectionSettings.DefaultConnectionString)) {
                return RedirectToAction("Index", "SetupConnection");
            }

            // If the database cannot be reached, this redirect is skipped and the page still
            // renders.
            if (_db != null && _db.Database.CanConnect() && !_db.Projects.Any())
            {
                return RedirectToAction("CreateProject", "SetupConnection");
            }

            SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, ProjectSettings);

            if (_security.CurrentUser != null)
            {
                RequestParameterHelper requestParameters = new RequestParameterHelper(this, ProjectSettings, UserSettings);
                // Guid.Empty means no report was requested. Filter values are stored only together
                // with a report, and only when there is at least one.
                if(requestParameters.ReportToRun != Guid.Empty) {
                    RequestHelper.SetContextPropertyValue<Guid>(SessionCache, this.User.Identity, requestParameters.ReportToRun, ContextPropertyTypes.ReportToRun);
                    if(requestParameters.FilterValues.Count > 0) {
                        RequestHelper.SetContextPropertyValue<Dictionary<Guid, String>>(SessionCache, this.User.Identity, requestParameters.FilterValues, ContextPropertyTypes.ReportToRunValues);
                    }
                }
            }            

            ViewBag.Title = ProjectSettings.ApplicationName; 

            const string root = "images", defaultIcon = "hr.ico", iconFile = "favicon.ico";
            // By default the icon comes from images/hr.ico under the web root. A configured icon
            // is taken by file name only from images under the content root, so any directory part
            // in the setting is ignored.
            string defaultIconPath = Path.Combine(_hostingEnvironment.WebRootPath, root, defaultIcon), iconTarget = Path.Combine(_hostingEnvironment.ContentRootPath, iconFile);
            if(!String.IsNullOrEmpty(ProjectSettings.ApplicationIcon)) {
                defaultIconPath = Path.Combine(_hostingEnvironment.ContentRootPath, root, Path.GetFileName(ProjectSettings.ApplicationIcon));
            }
            try {
                // Overwrites favicon.ico on every Start. Any copy error, such as a missing source
                // file, is swallowed so the page still loads.
                System.IO.File.Copy(defaultIconPath, iconTarget, true);
            } catch(Exception) {}

            return View();
        }
        
        public async Task<ActionResult> Reload()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
            // Only an administrator may reload; everyone else gets 403.
            if (_security.CurrentUser == null || !_security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                return Forbid();
            }
            // Signing out comes before stopping, so the cookie sign-out is part of this response.
            // The redirect to Start is still returned after StopApplication is requested.
            await HttpContext.SignOutAsync("Cookies");
            _applifetime.StopApplication();
            return RedirectToAction("Start");
        }
    }
}
