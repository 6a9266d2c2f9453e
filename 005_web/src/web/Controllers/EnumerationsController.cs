/*
 * Answers a GET with one enumerations model. The model is built from the localizer, report engine,
 * connection manager, plugin repository, security service, the current user's settings and the
 * field formats. All the work happens in the model's constructor, so any failure there is logged
 * and answered with a bare BadRequest.
 */
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.ConnectionManagement;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class EnumerationsController : SQBaseApiController
    {
        private readonly ILocalizer _localizer;
        private readonly IReportEngine _reportengine;
        private readonly IConnectionManager _connectionmanager;
        private readonly IPluginRepository _plugins;
        private readonly ISecurity _security;
        private readonly ILogger _logger;
        private readonly FieldFormats _fieldFormats;

        public EnumerationsController(ILocalizer localizer, IReportEngine reportengine, IConnectionManager connectionmanager, IPluginRepository plugins, ISecurity security, ILogger<EnumerationsController> logger, FieldFormats fieldFormats)
        {
            _localizer = localizer;
            _reportengine = reportengine;
            _connectionmanager = connectionmanager;
            _plugins = plugins;
            _security = security;
            _logger = logger;
            _fieldFormats = fieldFormats;
        }

        // GET: api/Enumerations
        public ActionResult<EnumerationsCollectionModel> Get()
        {
            // The request context is set outside the try block, so an exception from
            // SetRequestContext is not caught or logged by this method.
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));
            try
            {
                // User settings are looked up by the identity name after the request context is
                // set. A failing lookup falls into the catch below.
                EnumerationsCollectionModel result = new EnumerationsCollectionModel(this._localizer, this._reportengine, this._connectionmanager, this._plugins, this._security, this.UserSettings[this.User.Identity.Name], _fieldFormats);
                return Ok(result);
            }
            catch (System.Exception e)
            {
                // The exception goes to the injected typed logger, and the client gets no detail
                // about what failed.
                this._logger.Error("A problem occurred when creating enumerations collection: ", e);
                return BadRequest();
            }
        }

    }
}
