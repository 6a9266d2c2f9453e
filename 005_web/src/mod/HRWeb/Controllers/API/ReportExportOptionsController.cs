#region using directives

using System;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.Security;

#endregion

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
[ApiController]
public class ReportExportOptionsController : SQBaseApiController
{
	#region Private Instance Fields

	private readonly IReportEngine _reportengine;
	private readonly ISecurity _security;

	#endregion

	#region Public Methods

	public ReportExportOptionsController(IReportEngine reportengine, ISecurity security)
	{
		_reportengine = reportengine;
		_security = security;
	}

	/// <summary>
	/// Queries the specified item.
	/// </summary>
	/// <param name="id">The ID.</param>
	[HttpGet("{id}")]
	public ActionResult<ReportExportOptionsModel> Get(Guid id)
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		IReportBase reportBase = _reportengine.Reports[id] !;
		IReportExportOptions? reportExportOptions = (reportBase as IExportable)!.ExportOptions;
		if (reportExportOptions == null)
		{
			return NotFound();
		}
		return new ReportExportOptionsModel(reportExportOptions, reportBase, _security);
	}
	#endregion
}
