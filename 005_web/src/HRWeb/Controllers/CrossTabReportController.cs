using DevExpress.AspNetCore.Reporting.WebDocumentViewer.DataContracts;
using DevExpress.DataProcessing;
using DevExpress.XtraRichEdit.Fields.Expression;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System.Drawing.Drawing2D;
using static DevExpress.Analytics.Native.FormattedStringEditorHelper;

namespace DrasaLio.Web {
    /// <summary>
    /// Summary description for CrossTabReportController
    /// </summary>
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class CrossTabReportController : ReportControllerBase<CrossTabReport, CrossTabReportModel> {
        public CrossTabReportController(ReportEngine.IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary, ILogger<CrossTabReportController> logger, ConnectionManagement.IConnectionManager connectionManager, ReportEngine.FieldFormats fieldFormats) : base(reportengine, security, dataDictionary, logger, connectionManager, fieldFormats) {
            ReportType = ReportTypes.CrossTab;
        }
    }
}
