/*
 * Exposes the shared report API from ReportControllerBase for label reports and passes each
 * injected service to the base unchanged.
 */
using DrasaLio.Security;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.ConnectionManagement;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class LabelReportController : ReportControllerBase<LabelReport, LabelReportModel>
    {
        public LabelReportController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary, ILogger<LabelReportController> logger, IConnectionManager connectionManager, FieldFormats fieldFormats) : base(reportengine, security, dataDictionary, logger, connectionManager, fieldFormats)
        {
            // ReportType tells the base which kind of report this controller handles.
            ReportType = ReportTypes.LabelReport;
        }
    }
}
