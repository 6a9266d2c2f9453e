/*
 * Runs a link action on a loaded report: the report named by ParentID is fetched from the report
 * engine and passed on with the action value and the plugin ID as a string.
 */
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.Security;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]

    public class LinkActionController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;

        public LinkActionController(IReportEngine reportengine)
        {
            _reportengine = reportengine;
        }
        public IActionResult Get(LinkActionOptions options)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            // The as cast yields null when the stored object is not an IReport.
            IReport parentObject = _reportengine.Reports[options.ParentID] as IReport;
            _reportengine.ExecuteLinkAction(options.Value, parentObject, options.PluginID.ToString());
            return Ok();
        }
    }
}
