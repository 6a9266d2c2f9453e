/*
 * Builds a report from a posted SQL statement and its parameters, then makes that report the
 * caller's current report in the session cache. The request context is set first. Each incoming
 * parameter is then copied into a report engine Parameter. The report is built against the data
 * dictionary database with the lowest Order and the connection manager's current data source. A
 * null report gives a 400 with the engine's error text, and any exception is logged and its
 * message returned as a 400.
 */
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ApiController]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class CurrentSQLPassthruController : SQBaseApiController
{
    private readonly IReportEngine _reportengine;
    private readonly IDataDictionary _datadictionary;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly IConnectionManager _connectionManager;


    public CurrentSQLPassthruController(IReportEngine reportengine, IDataDictionary datadictionary, Microsoft.Extensions.Logging.ILogger<CurrentSQLPassthruController> logger,
        IConnectionManager connectionManager)
    {
        _reportengine = reportengine;
        _datadictionary = datadictionary;
        _logger = logger;
        _connectionManager = connectionManager;
    }

    [HttpPost]
    public async Task<IActionResult> Post(SQLPassthruOptions options)
    {
        // This runs outside the try, so an exception thrown here does not reach the catch below
        // and is not turned into a 400. The lambda hands the helper a way to sign the user out.
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

        try
        {
            List<Parameter> parameters = [];
            // A null Parameters list makes this foreach throw, which the catch turns into a 400
            // carrying the exception message.
            foreach (var item in options.Parameters)
            {
                Parameter newParameter = new()
                {
                    Name = item.Name
                };
                // Only Name is set here; the incoming item copies its remaining properties onto
                // the new Parameter.
                item.SetModelProperties(newParameter);
                parameters.Add(newParameter);
            }

            // OrderBy then First picks the database with the smallest Order. An empty Databases
            // collection makes First throw, which ends as a 400.
            var rpt = await _reportengine.CreateSQLPassThroughReportAsync(options.sql, options.reportType,
                _datadictionary.Databases.OrderBy(x => x.Order).First(), _connectionManager.DataSources.CurrentDatasource, parameters);
            if (rpt is null)
            {
                return BadRequest(_reportengine.Error);
            }
            else
            {
                // The report is stored for the caller first and then flagged through its ID as the
                // CurrentReport context property.
                RequestHelper.StoreReportForContext(SessionCache, User.Identity, rpt);
                RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, rpt.ID, ContextPropertyTypes.CurrentReport, "");
                // Responds 201 with a route value pointing at this action, and the body is the new
                // report ID as a string.
                return CreatedAtAction(nameof(Post), new { id = rpt.ID.ToString() }, rpt.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex.ToString());
            return BadRequest(ex.Message);
        }

    }
}
