using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ReportTypeController:SQBaseApiController
    {
        private readonly IReportEngine _reportengine;

        public ReportTypeController(IReportEngine reportengine)
        {
            _reportengine = reportengine;
        }

        // GET: api/<controller>/5
        [HttpGet("{id}")]
        public string Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            var report = _reportengine.Reports[id];
            if (report == null)
                report = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, id) as IReport;


            if (report is QuickReport) return ReportTypes.Quick.ToString();
            if (report is CrossTabReport) return ReportTypes.CrossTab.ToString();
            if (report is LabelReport) return ReportTypes.Label.ToString();
            if (report is ChartReport) return ReportTypes.Chart.ToString();
            if (report is Dashboard) return ReportTypes.Dashboard.ToString();
            if (report is BatchReport) return ReportTypes.Batch.ToString();
            return "Unknown";

        }

    }
}
