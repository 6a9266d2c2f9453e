/*
 * Serves batch reports over an HTTP API through three actions: a blank report for a new form, an
 * existing report by ID, and a save. The save either updates an existing report or creates and
 * registers a new one under the ID the client sent. Every action first binds the session cache,
 * security and user identity through RequestHelper, passing a sign-out callback. Errors are
 * logged. The two reads rethrow them, and the save answers 400.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.DataDictionary;
using DrasaLio.Licensing;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class BatchReportController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly IDataDictionary _dataDictionary;
        private readonly ILogger _logger;

        public BatchReportController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary, ILogger<BatchReportController> logger)
        {
            _reportengine = reportengine;
            _security = security;
            _dataDictionary = dataDictionary;
            _logger = logger;
        }

        /// <summary>
        /// Builds an unsaved batch report from the engine's factory and wraps it in a model.
        /// Nothing is added to the report collection here, so nothing persists until Post.
        /// </summary>
        public BatchReportModel Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            try
            {
                var report = (BatchReport)_reportengine.Reports.New(ReportTypes.Batch);

                return new BatchReportModel(report, _security);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());

                throw;
            }
        }

        [HttpGet("{id}")]
        public ActionResult<BatchReportModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            // A missing ID and an ID that belongs to a report of another type both fail this
            // pattern match and return 400.
            if (!(_reportengine.Reports[id] is IBatchReport report))
            {
                _logger.Error("Failed getting batch report for ID: " + id);

                return BadRequest();
            }

            try
            {
                return new BatchReportModel(report, _security);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());

                throw;
            }
        }

        [HttpPost]
        public IActionResult Post(BatchReportModel report)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            // This check comes before any lookup, unlock or save, so a read-only licence holder
            // changes nothing.
            if (_security.CurrentUser.LicenseType == UserLicenseType.ReadOnly)
            {
                _logger.Error("This license type is unable to save reports");

                return BadRequest();
            }

            try
            {
                // get this report from the collection, or if this is a new report add it to the colletion
                if (!(_reportengine.Reports[report.ID] is IBatchReport batchReport))
                {
                    // The new report takes the client's ID, so the location in the response and
                    // later lookups by Get(Guid) use the same key.
                    batchReport = (IBatchReport)_reportengine.Reports.New(ReportTypes.Batch);
                    batchReport.ID = report.ID;

                    _reportengine.Reports.Add(batchReport);
                }
                else
                {
                    // UnlockReport is called for the session only when the report already existed;
                    // a newly created report skips it.
                    RequestHelper.UnlockReport(SessionCache, report.ID);
                }

                // Each role string in the model must parse as a GUID. A malformed one makes
                // Guid.Parse throw, and the catch below turns that into 400.
                var permissions = report.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
                var tags = report.Tags.Select(x => _reportengine.Tags[x]).ToList();

                report.SetModelProperties(batchReport, tags, permissions, _security, _reportengine, _dataDictionary);

                _reportengine.Reports.SaveReport(batchReport);

                // The location points at the Get action with the saved ID, and the body echoes the
                // submitted model.
                return CreatedAtAction(nameof(Get), new { id = report.ID }, report);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());

                return BadRequest();
            }
        }
    }
}
