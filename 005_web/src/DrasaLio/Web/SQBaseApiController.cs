/*
 * Gives API controllers a shared base that supplies the application's services lazily from the
 * request's service provider, along with a helper that returns a stream as a downloadable file.
 * Each protected property resolves its service on first read and keeps it in a private field for
 * the life of the controller instance, so later reads reuse the same object. The properties go
 * through HttpContext, so they work only after the framework has attached a request, such as
 * inside an action, and not from a constructor.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.DataDictionary;
using DrasaLio.Licensing;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System.IO;

namespace DrasaLio.Web
{
    public abstract class SQBaseApiController : ControllerBase
    {
        /// <summary>
        /// Backing fields for the lazy properties below. Null means not yet resolved. A service the
        /// container cannot supply stays null, so it is looked up again on every read.
        /// </summary>
        private IProjectSettings _ProjectSettings = null;
        private IApplicationSettings _AppSettings = null;
        private IUserSettingsCollection _UserSettings = null;
        private Plugins.IPluginRepository _plugins = null;
        private ILocalizer _localizer = null;
        private IContextFactory _context = null;
        private IDataDictionary _dataDictionary = null;
        private ILicenseManager _licenses = null;
        private ReportEngine.IReportEngine _reportengine = null;
        private ISecurity _security = null;
        private IDistributedCache _sessioncache = null;


        protected IProjectSettings ProjectSettings
        {
            get
            {
                // GetService returns null rather than throwing when the type is not registered, so
                // callers of any of these properties must be ready for a null result.
                if (_ProjectSettings == null)
                    _ProjectSettings = HttpContext.RequestServices.GetService<IProjectSettings>();
                return _ProjectSettings;
            }
        }
        protected IApplicationSettings AppSettings
        {
            get
            {
                if (_AppSettings == null)
                    _AppSettings = HttpContext.RequestServices.GetService<IApplicationSettings>();
                return _AppSettings;
            }
        }
        protected IUserSettingsCollection UserSettings
        {
            get
            {
                if (_UserSettings == null)
                    _UserSettings = HttpContext.RequestServices.GetService<IUserSettingsCollection>();
                return _UserSettings;
            }
        }
        protected Plugins.IPluginRepository Plugins
        {
            get
            {
                if (_plugins == null)
                    _plugins = HttpContext.RequestServices.GetService<Plugins.IPluginRepository>();
                return _plugins;
            }
        }
        protected ILocalizer Localizer
        {
            get
            {
                if (_localizer == null)
                    _localizer = HttpContext.RequestServices.GetService<ILocalizer>();
                return _localizer;
            }
        }
        protected IContextFactory ContextFactory
        {
            get
            {
                if (_context == null)
                    _context = HttpContext.RequestServices.GetService<IContextFactory>();
                return _context;
            }
        }
        protected IDataDictionary DataDictionary
        {
            get
            {
                if (_dataDictionary == null)
                    _dataDictionary = HttpContext.RequestServices.GetService<IDataDictionary>();
                return _dataDictionary;
            }
        }
        protected ILicenseManager LicenseManager
        {
            get
            {
                if (_licenses == null)
                    _licenses = HttpContext.RequestServices.GetService<ILicenseManager>();
                return _licenses;
            }
        }
        protected ReportEngine.IReportEngine ReportEngine
        {
            get
            {
                if (_reportengine == null)
                    _reportengine = HttpContext.RequestServices.GetService<ReportEngine.IReportEngine>();
                return _reportengine;
            }
        }
        protected ISecurity Security
        {
            get
            {
                if (_security == null)
                    _security = HttpContext.RequestServices.GetService<ISecurity>();
                return _security;
            }
        }
        protected IDistributedCache SessionCache
        {
            get
            {
                if (_sessioncache == null)
                    _sessioncache = HttpContext.RequestServices.GetService<IDistributedCache>();
                return _sessioncache;
            }
        }
        /// <summary>
        /// Rewinds the stream and wraps it in a file result with a generic binary content type. The
        /// download name is the last path segment, so "reports\out\sales.pdf" is offered as
        /// "sales.pdf".
        /// </summary>
        internal IActionResult GetResponseForFile(Stream filestream, String filename)
        {
            // A stream that was just written to sits at its end, so without this rewind the
            // response body would be empty. The stream must support seeking or this call throws.
            filestream.Seek(0, SeekOrigin.Begin);
            string ContentType = "APPLICATION/octet-stream";
            string fileName = Path.GetFileName(filename);
            // The result streams the content only when the framework executes it, so the caller
            // must not dispose the stream before then.
            return File(filestream, ContentType, fileName);
        }
    }
}
