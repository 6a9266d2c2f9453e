#region using directives

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using DrasaLio.Filtering;
using DrasaLio.ReportEngine;

#endregion

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
[ApiController]
public class ReportFilterController : SQBaseApiController
{
	#region Private Instance Fields

	private readonly IReportEngine _reportengine;

	#endregion

	#region Public Methods

	public ReportFilterController(IReportEngine reportengine)
	{
		_reportengine = reportengine;
	}

	/// <summary>
	/// Queries the specified item.
	/// </summary>
	/// <param name="id">The ID.</param>
	[HttpGet("{id}")]
	public IEnumerable<FilterConditionModel> Get(Guid id)
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		//Getting the report from the session because the GET adds columns to the report and this controller requires them.
		IReport report = (_reportengine.Reports[id] as IReport)!;
		
		return report.FilterConditions.Where(y => y.Field != null && y.Field.Reportable && y.Field.Filterable && y.Ignore == false)
			.Select(x=>new FilterConditionModel(x))
			.ToList();
	}
	#endregion
}
