/*
 * Abstract MVC controller base that resolves per-request services from HttpContext.RequestServices
 * on first use and keeps them in fields for the lifetime of the controller instance. Before every
 * action, OnActionExecuting fills the ViewBag with the base path, theme, project settings,
 * localizer and role flags. For a named user it also sets the request context, applies their saved
 * theme and switches the culture. GetResponseForFile rewinds a stream and returns it as a file
 * download.
 */
using System.IO;
using System.Linq;
using DevExpress.AspNetCore.Reporting.QueryBuilder;
using DevExpress.AspNetCore.Reporting.ReportDesigner;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer;
using DevExpress.DataAccess.ExpressionEditor;
using DevExpress.Xpo;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFModels;
using DrasaLio.Localization;
using DrasaLio.Logging;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using DrasaLio.Security;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Data;
using DrasaLio.ReportEngine;
using DevExpress.AspNetCore.Reporting.Export.Services;
using System.Security.Principal;
using Microsoft.AspNetCore.Http.Extensions;

namespace DrasaLio.Web
{
    public abstract class SQBaseController : Controller
    {

        private ProjectInstance _ProjectSettings;

        protected ProjectInstance ProjectSettings
        {
            get
            {
                // The `as` cast yields null if the registered IProjectSettings is not a
                // ProjectInstance. Because the ?? test then fails each time, a null result is
                // never cached and every access repeats the lookup.
                return _ProjectSettings ?? (_ProjectSettings = HttpContext.RequestServices.GetService<IProjectSettings>() as ProjectInstance);
            }
        }



        private IApplicationSettings _AppSettings;

        protected IApplicationSettings AppSettings
        {
            get
            {
                return _AppSettings ?? (_AppSettings = HttpContext.RequestServices.GetService<IApplicationSettings>());
            }
        }

        private IUserSettingsCollection _UserSettings;

        protected IUserSettingsCollection UserSettings
        {
            get
            {
                return _UserSettings ?? (_UserSettings = HttpContext.RequestServices.GetService<IUserSettingsCollection>());
            }
        }

        private IDistributedCache _sessioncache;

        protected IDistributedCache SessionCache
        {
            get
            {
                return _sessioncache ?? (_sessioncache = HttpContext.RequestServices.GetService<IDistributedCache>());
            }

        }

        private ILocalizer _localizer;

        protected ILocalizer Localizer
        {
            get
            {
                return _localizer ?? (_localizer = HttpContext.RequestServices.GetService<ILocalizer>());
            }
        }

        private ISecurity _security;


        protected ISecurity Security
        {
            get
            {
                return _security ?? (_security = HttpContext.RequestServices.GetService<ISecurity>());
            }
        }

        /// <summary>
        /// ViewBag defaults are set first, so views find every key even on anonymous requests.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {

            // base url for browser
            ViewBag.ApplicationBaseUrl = $"{Request.PathBase}";


            // default theme
            ViewBag.Theme = Globals.Themes.Where(x => x.Name == "Default").SingleOrDefault();

            // set project settings 
            ViewBag.ProjectSettings = ProjectSettings;

            // set localizer
            ViewBag.Localizer = Localizer;

            ViewBag.IsAdmin = false;

            // IsStudio is never set to true in this class, so derived controllers must change it
            // if needed.
            ViewBag.IsStudio = false;

            // The request context, user settings and admin check all need a named identity.
            // Without one, the defaults above stay in place.
            if (User != null && User.Identity != null && !string.IsNullOrEmpty(User.Identity.Name))
            {
                // set request context data
                RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

                // retrieving user settings
                var settings = UserSettings[User.Identity.Name];

                // Missing settings or a blank theme keep the default. A theme name that matches
                // nothing sets ViewBag.Theme to null.
                if (settings != null && !string.IsNullOrWhiteSpace(settings.Theme))
                {
                    // set theme
                    ViewBag.Theme = Globals.Themes.Where(x => x.Name == settings.Theme).SingleOrDefault();
                }


                // IsAdmin is raised to true only here, when the current user holds the
                // administrator role.
                if (Security != null && Security.CurrentUser != null && Security.CurrentUser.IsInRole(Security.AdministratorRole))
                {

                    ViewBag.IsAdmin = true;

                }

            }


            // change culture
            if (!string.IsNullOrEmpty(User.Identity.Name))
            {
                // The culture switch repeats the per-user settings lookup and applies the user's
                // main locale to the localizer for the rest of this request.
                var settings = UserSettings[User.Identity.Name];
                Localizer.ChangeCulture(settings.MainResourceSettings.LocaleMainCulture);
            }


            // The base implementation runs only after the ViewBag is fully populated.
            base.OnActionExecuting(filterContext);

        }

        protected IActionResult GetResponseForFile(Stream filestream, string filename)
        {

            // Rewinding ensures the whole content is sent even if the caller has just written to
            // the stream. A non-seekable stream makes Seek throw NotSupportedException.
            filestream.Seek(0, SeekOrigin.Begin);

            // A generic binary content type makes browsers download the file rather than display
            // it.
            string contentType = "APPLICATION/octet-stream";

            // Directories are stripped from the suggested name, so "exports/report.pdf" becomes
            // "report.pdf".
            string suggestedFileName = System.IO.Path.GetFileName(filename);
            // The resulting FileStreamResult takes ownership of the stream and disposes it after
            // writing the response.
            return File(filestream, contentType, suggestedFileName);

        }
    }
}
