/*
 * Exposes chart reports through the generic report controller base by supplying the chart report
 * and model types and setting ReportType to Chart in the constructor. It declares no actions of
 * its own.
 */
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.DataDictionary;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;
using DrasaLio.ConnectionManagement;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ChartReportController : ReportControllerBase<ChartReport, ChartReportModel>
    {
        public ChartReportController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary, ILogger<ChartReportController> logger, IConnectionManager connectionManager, FieldFormats fieldFormats) : base(reportengine, security, dataDictionary, logger, connectionManager, fieldFormats)
        {
            ReportType = ReportTypes.Chart;
        }
    }
}
