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
	public async Task<TReportModel> Get()
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		//If there is no view, there is no report context, so create a temporary one.
		IReport? report;
		if (!RequestHelper.TryGetReportForContext(_reportengine, User!.Identity!.Name, out report))
		{
			//No report in the session.  Probably called from client code but should not happen since the view would
			//create one initially.
			report = _reportengine.Reports.CreateReport(ReportType);
		}
		//Update the report to reflect the incoming model
		await report.RetrieveDataForReportAsync();

		TReportModel reportModel = (TReportModel)report.GetReportModelFor(_security, UserSettings[User.Identity.Name]);
		List<ITemplate> templates = [.. _reportengine.Templates];
		RequestHelper.SetViewReportDataContext(ContextFactory, User.Identity, _security, () =>
		{
			IdentityHelper.Signout(this);
		}, report.ID, report.ResultSet.ResultSetDefinition, report.ReportID, report.StoredProcedure);

		return reportModel;
	}
   #endregion
}
