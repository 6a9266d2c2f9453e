using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ApiController]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class SaveReportController : SQBaseApiController
{
    private readonly IReportEngine _reportengine;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;

    public SaveReportController(IReportEngine reportengine, Microsoft.Extensions.Logging.ILogger<SaveReportController> logger)
    {
        _reportengine = reportengine;
        _logger = logger;
    }

    [HttpPost("{id}")]
    public IActionResult Post(Guid id)
    {
        RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

        try
        {
            IReportBase report = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, id);
            if (report is null)
            {
                _logger.Error("The report to save was not found in the context: " + id.ToString());
                return NotFound();
            }

            IReportBase saved = _reportengine.Reports[id];
            if (saved is null)
            {
                _reportengine.Reports.Add(report);
            }

            _reportengine.Reports.SaveReport(report);
            saved?.Load((report as ReportBase).SaveToXML());
            RequestHelper.StoreReportForContext(SessionCache, User.Identity, report);
            return CreatedAtAction(nameof(Post), new { id }, id);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.ToString());
            return BadRequest(ex.Message);
        }
    }
}
