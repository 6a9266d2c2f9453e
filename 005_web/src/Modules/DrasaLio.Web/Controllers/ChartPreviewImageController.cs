/*
 * Renders a PNG preview of a chart being edited, in two steps. Post stores the client's chart
 * model in the session context under ChartPreview. Get reads that stored model back and applies it
 * to a report: a clone of the saved chart with that ID, or a fresh chart when none exists. It then
 * returns a sample image. The id and rando arguments of Get do not select the model, because the
 * stored preview does; they appear only in the error message.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.ReportEngine;
using DrasaLio.Library;
using DrasaLio.Security;
using DrasaLio.DataDictionary;
using System.Linq;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ChartPreviewImageController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly IDataDictionary _dataDictionary;

        public ChartPreviewImageController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary)
        {
            _reportengine = reportengine;
            _security = security;
            _dataDictionary = dataDictionary;
        }

        public IActionResult Get(Guid id, int rando)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });
            var chartpreview = RequestHelper.GetContextPropertyValue<ChartReportModel>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.ChartPreview);
            try
            {
                // A new chart must be wired to the engine, security and settings services through
                // SetReferences before the model can be applied. An existing chart is cloned
                // instead, so the preview never alters the shared report.
                if (!(_reportengine.Reports[chartpreview.ID] is ChartReport report))
                {
                    report = new ChartReport();
                    report.SetReferences(_security, Localizer, Plugins, _reportengine.Templates, _reportengine.Reports, _reportengine.Tags, ContextFactory, null, DataDictionary, ProjectSettings, AppSettings, LicenseManager, ReportEngine, UserSettings);
                }
                else
                {
                    report = report.Clone() as ChartReport;
                }
                var permissions = chartpreview.ReportCommon.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();
                // Tag strings are parsed to GUIDs here, so a malformed tag throws and ends in the
                // catch's 400.
                var tags = chartpreview.ReportCommon.Tags.Select(x => _reportengine.Tags[Guid.Parse(x)]).ToList();
                chartpreview.SetModelProperties(report, permissions, tags, _reportengine.Templates.ToList(), _dataDictionary, _security, UserSettings[User.Identity.Name]);

                var image = report.GetSampleImage(4, 4);
                var bytes = image.GetBuffer();
                return File(bytes, "image/png");
            }
            catch (Exception)
            {
                return BadRequest("Report not found with id: " + id + rando);
            }
        }

        [HttpPost()]
        public IActionResult Post(ChartReportModel report)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });
            try
            {
                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, report, ContextPropertyTypes.ChartPreview, "", 10);

                // The location points at Get with the model's ID, although Get reads the session
                // copy instead.
                return CreatedAtAction(nameof(Get), new { id = report.ID }, report);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
