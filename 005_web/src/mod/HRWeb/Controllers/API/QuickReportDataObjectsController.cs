#region using directives

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using DrasaLio.Security;

#endregion

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
[ApiController]
public class QuickReportDataObjectsController : SQBaseApiController
{
	#region Private Instance Fields

	private readonly IDataDictionary _dataDictionary;
	private readonly IDataEngineManager _dataEngineManager;
	private readonly IReportEngine _reportEngine;
	private readonly ISecurity _security;
   private readonly ILogger _logger;
   #endregion

   #region Public Methods

   public QuickReportDataObjectsController(IDataDictionary dataDictionary, IDataEngineManager dataEngineManager,
		IReportEngine reportEngine, ISecurity security, ILogger<QuickReportDataObjectsController> logger)
	{
		_dataDictionary = dataDictionary;
		_dataEngineManager = dataEngineManager;
		_reportEngine = reportEngine;
		_security = security;
		_logger = logger;
	}

	/// <summary>
	/// Posts the specified item.
	/// </summary>
	/// <param name="reportModel">The item.</param>
	[HttpPost()]
	public ReportDataObjectsModel Post(QuickReportModel reportModel)
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		try
		{
			QuickReport report = new QuickReport();
			report.SetReferences(_security, Localizer, Plugins, ReportEngine.Templates, ReportEngine.Reports, ReportEngine.Tags, ContextFactory,
				_logger, DataDictionary, ProjectSettings, AppSettings, LicenseManager, ReportEngine, UserSettings);
			List<Permission> permissions = reportModel.ReportCommon.Permissions.Select(x => new Permission(_security.Roles[Guid.Parse(x.Role!)], x.Access)).ToList();
			List<Tag> tags = reportModel.ReportCommon.Tags.Select(x => _reportEngine.Tags[x]).ToList();
         reportModel.SetModelProperties(report, permissions, tags, _reportEngine.Templates.ToList(), _dataDictionary, _security, 
            UserSettings[User.Identity.Name]);
			return new ReportDataObjectsModel(report, _dataEngineManager.GetDataEngine(), _dataDictionary.Tables);
		}
		catch (Exception e)
		{
			_logger.Error(e.ToString());
			throw;
		}
	}
	#endregion
}
