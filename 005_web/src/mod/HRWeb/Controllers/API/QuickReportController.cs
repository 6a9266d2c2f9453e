#region using directives


using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using DrasaLio.DataDictionary;
using DrasaLio.Security;
using DrasaLio.ConnectionManagement;
using DrasaLio.ReportEngine;
using DrasaLio.Collections;

#endregion

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class QuickReportController : ReportControllerBase<QuickReport, QuickReportModel>
{
	#region Public Methods

	public QuickReportController(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary,
         ILogger<QuickReportController> logger, IConnectionManager connectionManager, FieldFormats fieldFormats) : base(reportengine, security, dataDictionary, logger, connectionManager, fieldFormats)
   {
      ReportType = ReportTypes.QuickReport;
	}
	#endregion
}
