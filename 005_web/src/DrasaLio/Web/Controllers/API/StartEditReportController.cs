using System;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using DevExpress.DataProcessing;
using DevExpress.Export;
using DevExpress.XtraPrinting;

using DrasaLio;
using DrasaLio.Collections;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using DevExpress.AspNetCore.Reporting.QueryBuilder;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer;
using DevExpress.AspNetCore.Reporting.ReportDesigner;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services;

using DevExpress.XtraReports.Web.QueryBuilder.Services;

using System.Threading;
using DevExpress.XtraReports.UI;
using DevExpress.XtraCharts.Native;
using System.Net.Sockets;
using DevExpress.Xpo.DB;
using DrasaLio.Logging;
using DevExpress.DataAccess.Json;
using System.Web;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class StartEditReportController : SQBaseApiController
    {

        private readonly IReportEngine _reportengine;


        public StartEditReportController(IReportEngine reportengine)
        {

            _reportengine = reportengine;
        }


        [HttpGet("{id}")]
        public IActionResult Get(Guid id)
        {

            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));



            if (!RequestHelper.IsReportLocked(SessionCache, id))
            {

                IReportBase rbase = _reportengine.Reports[id];
                if (rbase != null && rbase is IReport && (rbase as IReport).Layout != null)
                {

                    RequestHelper.SetContextPropertyValue<object>(
                        SessionCache,
                        User.Identity,
                        (rbase as IReport).Layout,
                        ContextPropertyTypes.AdvancedLayout,
                        id.ToString(),
                        86400); // One Day expires time

                }


                // Add Lock record
                RequestHelper.LockReport(SessionCache, id);
                return Ok(id);
            }

            return BadRequest();
        }

    }
}
