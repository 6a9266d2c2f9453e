#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;

using DrasaLio;
using DrasaLio.DataDictionary;
using DrasaLio.Security;
using DrasaLio.ReportEngine;
using DrasaLio.ConnectionManagement;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;

#endregion

namespace DrasaLio.Web;
[ApiController]
public class ReportControllerBase<TReport, TReportModel> : SQBaseApiController
    where TReportModel : ReportModelBase where TReport : Report, new()
{
	#region Private Instance Fields

	private readonly IReportEngine _reportengine;
	private readonly ISecurity _security;
   private readonly IDataDictionary _dataDictionary;
   protected ReportTypes ReportType;
   private readonly ILogger _logger;
   private readonly IConnectionManager _connectionManager;
   private readonly FieldFormats _fieldFormats;

   #endregion

   #region Public Methods

   public ReportControllerBase(IReportEngine reportengine, ISecurity security, IDataDictionary dataDictionary,
         ILogger logger, IConnectionManager connectionManager, FieldFormats fieldFormats)
	{
		_reportengine = reportengine;
		_security = security;
      _connectionManager = connectionManager;
      _dataDictionary = dataDictionary;
      _logger = logger;
      _fieldFormats = fieldFormats;
	}

	/// <summary>
	/// Gets the report model for the current report context.
	/// </summary>
	public TReportModel Get()
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		//If there is no view, there is no report context, so create a temporary one.
		IReport? report;
		if (!TryGetReportForContext(out report))
		{
			//No report in the session.  Probably called from client code but should not happen since the view would
			//create one initially.
			report = (IReport)_reportengine.Reports.New(ReportType);
		}

		TReportModel reportModel = GetReportModelFor(report, UserSettings[User.Identity.Name]);
		List<ITemplate> templates = [.. _reportengine.Templates];
		RequestHelper.StoreReportForContext(SessionCache, User.Identity, report);
		RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, report.ID, ContextPropertyTypes.CurrentReport);

		return reportModel;
	}
   #endregion

   #region Private Methods

	/// <summary>
	/// Finds the current report of the user's report context when it is a report of this controller's kind.
	/// </summary>
	private bool TryGetReportForContext(out IReport? report)
	{
		Guid currentReportID = RequestHelper.GetContextPropertyValue<Guid>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport);
		report = currentReportID == Guid.Empty ? null : RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, currentReportID) as TReport;
		return report != null;
	}

	/// <summary>
	/// Creates the editor model for the report; the model's constructor takes the report and the user's settings, and the services it names.
	/// </summary>
	private TReportModel GetReportModelFor(IReport report, IUserSettings config)
	{
		return ActivatorUtilities.CreateInstance<TReportModel>(HttpContext.RequestServices, report, config);
	}
   #endregion
}
