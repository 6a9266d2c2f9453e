#region using directives

using System;
using System.Threading;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;

using DrasaLio.Security;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;

#endregion

namespace DrasaLio.Web;

public class CustomWebDocumentViewerController : DevExpress.AspNetCore.Reporting.WebDocumentViewer.WebDocumentViewerController
{
	#region Public Methods

	public CustomWebDocumentViewerController(DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services.IWebDocumentViewerMvcControllerService controllerService) : base(controllerService)
	{
	}
	#endregion
}

public class CustomReportDesignerController : DevExpress.AspNetCore.Reporting.ReportDesigner.ReportDesignerController
{
	#region Public Methods

	public CustomReportDesignerController(DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services.IReportDesignerMvcControllerService controllerService) : base(controllerService)
	{
	} 
	#endregion
}

public class CustomQueryBuilderController : DevExpress.AspNetCore.Reporting.QueryBuilder.QueryBuilderController
{
   #region Public Methods
   public CustomQueryBuilderController(DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services.IQueryBuilderMvcControllerService controllerService) : base(controllerService)
   {
   }
   #endregion
}

public class ReportDesignerController : SQBaseController
{
	#region Private Instance Fields

	private readonly ISecurity _security;
	private readonly IReportEngine _reportengine;
	private readonly ILocalizer _localizer;
	private readonly ILogger<ReportDesignerController> _logger;
   #endregion Private Instance Fields

   #region Private Properties

   private IHubContext<MessageHub> _hubContext
    { get; set; }

    #endregion

    #region Public Methods

    public ReportDesignerController(ISecurity security, IReportEngine reportengine, ILocalizer localizer, 
		IHubContext<MessageHub> hubcontext, ILogger<ReportDesignerController> logger) : base()
	{
		_security = security;
		_reportengine = reportengine;
		_localizer = localizer;
      _hubContext = hubcontext;
		_logger = logger;
	}

	public IActionResult Index(string reportID, string redirectUrl)
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		SetResources();
		if (string.Equals(this.Request.Method, "POST", StringComparison.OrdinalIgnoreCase))
		{
			return RedirectToAction("Index", new { reportID, redirectUrl });
		}
		else
		{
			if (string.IsNullOrEmpty(reportID) && string.IsNullOrEmpty(redirectUrl))
			{
				return RedirectToAction("Start", "Home");
			}
		}
		DevExpress.XtraReports.UI.XtraReport? report = LoadTemplate(Guid.Parse(reportID));
		if (report == null)
		{
			report = LoadReport(Guid.Parse(reportID));
		}
		if (report == null)
		{
			_logger.ErrorFormat("The advanced report designer was invoked for report with ID {0} but loading the report failed. " +
				"Make sure that at least one record was returned when running the report.", reportID);
			return RedirectToAction("ErrorLoading");
		}
		report.Extensions["DataSerializationExtension"] = "UntypedDataTableSerializer";
		ReportDesignerModel reportDesignerModel = new ReportDesignerModel()
		{
			Report = report,
			ReportID = reportID,
			RedirectUrl = redirectUrl
		};
		return View(reportDesignerModel);
	}

	/// <summary>
	/// Gives the user the opportunity to disable the filters if that is desired.
	/// </summary>
	/// <returns></returns>
	public ActionResult ErrorLoading()
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		SetResources();
		return View();
	}

	#endregion

	#region Private Methods

	private DevExpress.XtraReports.UI.XtraReport? LoadTemplate(Guid templateID)
	{
		ITemplate? template = _reportengine.Templates[templateID];
		if (template != null)
		{
			return template.TemplateLayout as DevExpress.XtraReports.UI.XtraReport;
		}
		return null;
	}

	private DevExpress.XtraReports.UI.XtraReport? LoadReport(Guid reportID)
	{
		ReportLayout? report;

		IReport? thereport = RequestHelper.GetReportForContext(SessionCache, this.HttpContext.RequestServices, User.Identity, reportID) as IReport;
		if (thereport == null || reportID == Guid.Empty)
		{
			report = null;
		}
		else
		{
			if (thereport.ResultSet == null)
			{
				try
				{
					if (RequestHelper.ContextPropertyValueExists(SessionCache, User.Identity, ContextPropertyTypes.AdvancedLayout, thereport.ID.ToString()))
					{
						ReportLayout reportLayout = RequestHelper.GetContextPropertyValue<ReportLayout>(SessionCache, this.HttpContext.RequestServices, User.Identity, ContextPropertyTypes.AdvancedLayout, thereport.ID.ToString());
						if (reportLayout.Name == RequestHelper.Nulllayout.Name)
						{
							thereport.Layout = null;
						}
						else
						{
							thereport.Layout = reportLayout;
						}
					}
					//Sets the ResultSet, and Criteria properties on the thereport object
					if (thereport is QuickReport quickreport)
					{
						quickreport.TopOptions.Type = TopTypes.Top;
						quickreport.TopOptions.Value = 1;
					}
					_reportengine.RetrieveDataForReportAsync(thereport).Wait();
					thereport.RenderOnPlatform = RenderPlatforms.Advanced;
					thereport.AllowEmptyResultSet = true;
					var ret = thereport.CreateLayout(CancellationToken.None);
					report = thereport.ReportLayout as ReportLayout;
				}
				catch (Exception)
				{
					report = null;
				}
			}
			else
			{
				report = thereport.ReportLayout as ReportLayout;
			}
		}
		return report;
	}
	//Set the resources for the index view.
	private void SetResources()
	{
		ViewBag.Localizer = _localizer;
	}
	#endregion

}
