/*
 * Serves the web preview pages for reports, dashboards and charts, plus a form that reads and
 * saves a report's export options. Every action sets up the per-request context and the view
 * resources first. It then looks for the report in the user's session context, where customized
 * copies are kept, and falls back to the engine's report store if none is there. Access is checked
 * before the report is used. Report, Dashboard and Chart run the report for the web and write the
 * run instance back to the session context, so later requests reuse that same instance. Errors
 * while running are shown as a message report layout instead of failing the request.
 */
using DevExpress.XtraReports.UI;

using DevExtreme.AspNet.Mvc;

using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;

using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web;

/// <summary>
/// Browsers and proxies never store these responses, so each preview is rendered again from the
/// current session state.
/// </summary>
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class ReportPreviewController : SQBaseController
{
    private readonly IReportEngine _reportengine;
    private readonly ILocalizer _localizer;
    private readonly IPluginRepository _plugins;
    private readonly ISecurity _security;
    private readonly ILogger<ReportPreviewController> _logger;

    public ReportPreviewController(IReportEngine reportengine, ILocalizer localizer, IPluginRepository plugins, ISecurity security, ILogger<ReportPreviewController> logger)
	{
        _reportengine = reportengine;
        _localizer = localizer;
        _plugins = plugins;
        _security = security;
        _logger = logger;
    }    
    [HttpGet]
    public ActionResult PreviewManager(Guid id)
    {
        try
        {
            // Establishes the session and identity context that every later RequestHelper lookup
            // reads, so it must run before them. The callback passed in signs the user out;
            // RequestHelper decides when it is invoked.
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
            this.SetResources();
            IReportBase reportbase = null;
            // A copy in the session context takes precedence over the shared stored report, so a
            // user's customized instance is the one previewed.
            reportbase = RequestHelper.GetReportForContext(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, id);

            if (reportbase == null)
            {
                reportbase = this._reportengine.Reports[id];
            }

            // The access check runs only when a report was found. If reportbase is still null,
            // reading ID below throws, and the catch records the message as a model error while
            // the view still renders.
            if (reportbase != null)
            {
                if(!_reportengine.Reports.UserHasAccess(reportbase))
                {
                    return this.BadRequest("Access Denied");
                }
            }

            ViewData["ReportID"] = reportbase.ID.ToString();
            ViewData["ReportType"] = "Report";

            // Only chart reports switch the view into chart mode; every other report type keeps
            // the value "Report".
            if (reportbase is ChartReport)
                ViewData["ReportType"] = "Chart";

    	}
    	catch(Exception e)
        {
            // The error is attached to the model state under an empty key, so it shows as a
            // page-level message on the same view rather than as a failure response.
            this.ModelState.AddModelError("", e.Message);
        }
        
		return View();
	}

    [HttpGet]
    public ActionResult DashboardManager(Guid id)
    {
        
        try
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
            this.SetResources();
            ViewBag.DashboardID = id;
            // The as-cast yields null when the id belongs to a report that is not a dashboard, so
            // the view receives a null model instead of an exception.
            return View("DashboardManager", _reportengine.Reports[id] as IDashboard);
        }
        catch (Exception e)
        {
            // Any exception is logged in full and execution falls through to a bare 400 response.
            _logger.Error(e.ToString());
        }

        return this.BadRequest();
    }

    /// <summary>
    /// Runs a report preview in steps. It takes the session copy or a clone of the stored report,
    /// then applies the session overrides (advanced layout, filter set, drill-down values). It
    /// copies SaveOnRun filter values back onto the stored report, runs the report and caches the
    /// result.
    /// </summary>
    public async Task<ActionResult> Report(string id)
    {
        RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
        this.SetResources();
        _logger.InfoFormat("Report preview controller called for id {0}", id);
        ReportLayout layout = null;
        try
        { 
            //If the user did customizations, those are apply on theirs instances of the reports.
            //In such cases we need to look for the report instance in different places.
            Guid guid = Guid.Parse(id);
            IReport report = RequestHelper.GetReportForContext(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, guid) as IReport;
            if (report != null)
            {
                // The session copy is cloned and the clone is stored back in its place, so the
                // layout and filter changes below are made on a fresh instance.
                report = ((IReportBase)report).Clone() as IReport;
                RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, report);
            }

            //If report was not customized, we can get the instance from _reportengine
            if (report == null)
            {
                // The stored report is cloned so that per-user layout and filter changes land on
                // the user's copy. If the lookup returns null, Clone throws and the outer catch
                // renders an error message report.
                report = ((IReportBase)this._reportengine.Reports[guid].Clone()) as IReport;
                RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, report);
            }                
 
            //If the user has no access, respond with Bad Request
            if (!_reportengine.Reports.UserHasAccess(report))
            {
                return this.BadRequest("Access Denied");
            }

            // The layout override is keyed by report ID. RequestHelper.Nulllayout works as a
            // marker: when the stored layout has its name, Layout is cleared instead of being set
            // to the marker.
            if (RequestHelper.ContextPropertyValueExists(this.SessionCache, this.User.Identity,ContextPropertyTypes.AdvancedLayout, report.ID.ToString()))
            {

                var newlayout = RequestHelper.GetContextPropertyValue<ReportLayout>(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, ContextPropertyTypes.AdvancedLayout, report.ID.ToString());

                if (newlayout.Name == RequestHelper.Nulllayout.Name)
                {
                    report.Layout = null;
                }
                else
                {
                    report.Layout = newlayout;
                }
            }

            // The filter set is stored under an empty key, so it is not tied to one report ID. It
            // is applied only when the instance is a concrete Report.
            if(RequestHelper.ContextPropertyValueExists(this.SessionCache, this.User.Identity, ContextPropertyTypes.FilterSet, ""))
            {
                var _report = report as Report;
                if (_report != null)
                    _report.FilterSet = RequestHelper.GetContextPropertyValue<string>(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, ContextPropertyTypes.FilterSet, "");
            }
            
            // A KeyNotFoundException here means no drill-down values were stored. It is swallowed
            // so the report runs without any expanded values.
            try
            {                
                //retrieve the drilldown values from the request context
                var expandedvalues = RequestHelper.GetContextPropertyValue<List<String>>(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, ContextPropertyTypes.DrilldownValues, "");
                if (expandedvalues != null && report is ReportWithLinkedReport)
                {
                    var _report = report as ReportWithLinkedReport;
                    // Clearing before AddRange replaces the values instead of appending, so values
                    // from an earlier run do not pile up.
                    _report.ExpandedValues.Clear();
                    _report.ExpandedValues.AddRange(expandedvalues);
                }

            }
            catch (KeyNotFoundException) { }

            // Copies the values of SaveOnRun conditions onto the shared stored report and saves
            // it, so the saved report keeps what was entered for this run. Any failure is ignored
            // and the preview goes on, including when First finds no condition with a matching ID.
            try
            {
                IReport storedReport = this._reportengine.Reports[guid] as IReport;
                if (storedReport != null)
                {
                    foreach (var condition in report.FilterConditions.Where(x => x.SaveOnRun))
                    {
                        var storedCondition = storedReport.FilterConditions.First(x => x.ID == condition.ID);
                        storedCondition.Values.Clear();
                        storedCondition.Values.AddValues(condition.Values);
                    }

                    this._reportengine.Reports.SaveReport(storedReport);
                }
            }
            catch (Exception) { }

            // Set before running so the engine renders for the web platform.
            report.RenderOnPlatform = RenderPlatforms.Web;
            await this._reportengine.RunReportAsync(report);
            // Stored again after the run so the session holds the instance with its results. Chart
            // relies on this: it skips running when ResultSet is already set.
            RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, report);

            // The direct cast expects the run to produce a ReportLayout; an InvalidCastException
            // is handled by the catch below.
            layout = (ReportLayout)report.ReportLayout;

            ViewBag.Title = report.Name;            
        }
        catch (Exception e)
        {
            _logger.Error("Problem with passed in report ID " + id, e);
            // The error becomes a message report layout, so the same view shows it in place of
            // report output.
            layout = (ReportLayout)MessageReportCreator.CreateMessageReport("An error occurred running the report: " + e.Message, MessageReportTypes.Error);
        }
        
        // Set outside the try block so the view receives the requested id even when running
        // failed.
        ViewData["ReportID"] = id;

        _logger.InfoFormat("Report preview controller finished running id {0}", id);
        return View(layout);
    }

    /// <summary>
    /// Works like Report, with three differences. It keeps the session copy's parameters across the
    /// clone. It always assigns the advanced layout. It does not apply filter sets, drill-down
    /// values or SaveOnRun persistence.
    /// </summary>
    public async Task<ActionResult> Dashboard(string id)
    {
        RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
        this.SetResources();
        _logger.InfoFormat("Dashboard preview controller called for id {0}", id);
        ReportLayout layout = null;
        try
        {
            //If the user did customizations, those are apply on theirs instances of the reports.
            //In such cases we need to look for the report instance in different places.
            Guid guid = Guid.Parse(id);
            IReport report = RequestHelper.GetReportForContext(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, guid) as IReport;
            if (report != null)
            {
                // ToList takes a separate list of the parameters, so clearing the clone's
                // Parameters below cannot empty this snapshot.
                var cachedparameters = report.Parameters.ToList();

                report = ((IReportBase)report).Clone() as IReport;

                //to prevent the paramter being cleared from the report, we need to store them and add them after the report is cloned.
                report.Parameters.Clear();

                foreach (var parameter in cachedparameters)
                {
                    report.Parameters.Add(parameter);
                }
            }

            //If report was not customized, we can get the instance from _reportengine
            if (report == null)
            {
                report = ((IReportBase)this._reportengine.Reports[guid].Clone()) as IReport;
                RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, report);
            }

            //If the user has no access, respond with Bad Request
            if (!_reportengine.Reports.UserHasAccess(report))
            {
                return this.BadRequest("Access Denied");
            }

            // Unlike Report, there is no existence check and no Nulllayout comparison here.
            // Whatever the lookup returns goes straight into Layout, and an exception from the
            // lookup is handled by the outer catch.
            var rl = RequestHelper.GetContextPropertyValue<ReportLayout>(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, ContextPropertyTypes.AdvancedLayout, report.ID.ToString());

            report.Layout = rl;

            report.RenderOnPlatform = RenderPlatforms.Web;
            await this._reportengine.RunReportAsync(report);
            RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, report);

            layout = (ReportLayout)report.ReportLayout;

            ViewBag.Title = report.Name;
        }
        catch (Exception e)
        {
            _logger.Error("Problem with passed in report ID " + id, e);
            layout = (ReportLayout)MessageReportCreator.CreateMessageReport("An error occurred running the report: " + e.Message, MessageReportTypes.Error);
        }

        ViewData["ReportID"] = id;

        _logger.InfoFormat("Report preview controller finished running id {0}", id);
        return View(layout);
    }

    /// <summary>
    /// Renders an interactive chart preview. It falls back to the static "Report" view when
    /// interactive preview is off and there is no linked report, or when a series type cannot be
    /// mapped.
    /// </summary>
    public async Task<ActionResult> Chart(string id)
    {
        RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
        this.SetResources();
        _logger.InfoFormat("Chart preview controller called for id {0}", id);
        DevExpress.XtraReports.UI.XRChart chart = null;

        try
        {
            Guid guid = Guid.Parse(id);
            // The session instance is used directly without cloning, so the layout assignment
            // below changes the cached copy itself.
            IReport report = RequestHelper.GetReportForContext(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, guid) as IReport;

            if (report == null)
            {
                report = ((IReportBase)this._reportengine.Reports[guid].Clone()) as IReport;
                RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, report);
            }

            // Because of the else-if, a report the user may access that is not a ChartReport skips
            // all chart setup. It reaches the final View(chart) with chart still null.
            if (!_reportengine.Reports.UserHasAccess(report))
            {
                return this.BadRequest("Access Denied");
            } 

            else if (report is ChartReport)
            {
                var chartreport = report as ChartReport;
                
                // Check to see if the client has assigned an advanced layout for the report and, if so, set it
                var newlayout = RequestHelper.GetContextPropertyValue<ReportLayout>(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, ContextPropertyTypes.AdvancedLayout, report.ID.ToString());

                // A missing layout and the Nulllayout marker both clear Layout, so the default
                // chart layout is used.
                if (newlayout != null && newlayout.Name != RequestHelper.Nulllayout.Name)
                {
                    report.Layout = newlayout;
                }
                else
                {
                    report.Layout = null;
                }

                // The report runs only when it has no result set yet. Results from an earlier run
                // cached in the session, for example by Report, are reused as they are.
                if (chartreport.ResultSet == null)
                {
                    chartreport.RenderOnPlatform = RenderPlatforms.Web;
                    await this._reportengine.RunReportAsync(chartreport);
                }

                chart = chartreport.Chart;

                ViewData["parentID"] = chartreport.ID.ToString();
                ViewData["hasLinkedReport"] = "false";
                ViewData["sideBySide"] = "false";

                // Only the first linked report is looked at; its ID and whether it is side-by-side
                // drive the view flags.
                bool reportHasChild = chartreport.LinkedReports.Count > 0;

                if (reportHasChild){
                    ViewData["childID"] = chartreport.LinkedReports[0].Report.ID.ToString();
                    ViewData["hasLinkedReport"] = "true";
                    if(chartreport.LinkedReports[0].Type == LinkedReportTypes.SideBySide){
                        ViewData["sideBySide"] = "true";
                    }
                }

                ViewData["ReportID"] = id;
                ViewBag.Title = report.Name;
                // Defaults to false and is switched to true inside the series mapping below when
                // any series is a pie view.
                ViewData["IsPieChart"] = false;
                ViewData["Report"] = chartreport;

                // The user's settings are looked up by identity name. When interactive preview is
                // disabled and there is no linked report, the static layout is shown instead.
                if (!UserSettings[this.User.Identity.Name].EnableInteractiveChartPreview && !reportHasChild)
                    return View("Report",chartreport.ReportLayout);

                try
                {
                    //ChartType is used to determine DataSource and draw series
                    //For non-AreaSeries, not all datasets return one Y value for each X. This anonymous function
                    //identifies each non-AreaSeries and sets a flag to true before returning the Bubble ChartType so the framework knows to have different X values for each series
                    //For AreaSeries, there are X-values that have 2 Y-values associated with the series. This identifies these as a MultiY value and sets the ChartType to SplineArea
                    //for the framework to draw the series correctly and builds the Y values to find these points. The other points are set to null
                    //For PieSeries, the XValue and YValue are not processed correctly, so it is determined here to send it up correctly based on dashboard framework
                    var series = chartreport.Chart.Series.Select(x => {
                        var viewType = DevExpress.XtraCharts.Native.SeriesViewFactory.GetViewType(((DevExpress.XtraCharts.Series)x).View);
                        // Pie and Pie3D views are not passed to ToSeriesType. Every other view
                        // type goes through it, and an exception there is caught below.
                        if (viewType == DevExpress.XtraCharts.ViewType.Pie || viewType == DevExpress.XtraCharts.ViewType.Pie3D)
                        {
                            ViewData["IsPieChart"] = true;
                            return SeriesType.Stock;
                        }
                        return viewType.ToSeriesType();
                    }).ToList();
                    
                }
                catch (Exception){
                    _logger.Error("One or more series types not supported.");
                    // If a series type cannot be mapped, the chart falls back to the static report
                    // layout instead of the interactive view.
                    return View("Report", chartreport.ReportLayout);
                }              
            }

        }
		catch(Exception e)
        {
            _logger.Error("Problem with passed in report ID " + id, e);
            // Errors are rendered through the "Report" view, because that view takes a
            // ReportLayout model, while the default view takes the XRChart.
            ReportLayout layout = (ReportLayout)MessageReportCreator.CreateMessageReport("An error occurred running the report: " + e.Message, MessageReportTypes.Error);
            return View("Report", layout);
        }

        ViewData["ReportID"] = id;
        _logger.InfoFormat("Report preview controller finished running id {0}", id);
        // Here chart holds the chart report's XRChart, or null when the report was not a
        // ChartReport.
        return View(chart);
    }


    [HttpGet]
    public ActionResult ExportOptions(Guid id)
    {
        // Stays null if anything below throws, in which case the view receives a null model
        // together with the model error.
        ReportExportOptionsModel eo = null;

        try
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
            this.SetResources();
            IReportBase reportbase = null;
            reportbase = RequestHelper.GetReportForContext(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, id);

            if (reportbase == null)
            {
                reportbase = this._reportengine.Reports[id];
            }

            if (reportbase != null)
            {
                if (!_reportengine.Reports.UserHasAccess(reportbase))
                {
                    return this.BadRequest("Access Denied");
                }
            }

            IReportExportOptions ro = null;

            // Export options are read only from IReport and IBatchReport. For any other type ro
            // stays null and the model is built with null options.
            if(reportbase is IReport)
            {
                ro = (reportbase as IReport).ExportOptions;
            }
            else if (reportbase is IBatchReport)
            {
                ro = (reportbase as IBatchReport).ExportOptions;
            }

            eo = new ReportExportOptionsModel(ro, reportbase, _security);

        }
        catch(Exception e)
        {
            this.ModelState.AddModelError("", e.Message);
        }

        return View("ExportOptions", eo);
    }

    [HttpPost]
    public ActionResult ExportOptions(ReportExportOptionsModel model)
    {
        RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => IdentityHelper.Signout(this));
        this.SetResources();
        try
        {
            Guid id = Guid.Parse(model.ReportID);
            // Loads the shared stored report; it is the one saved when NeedSave is set. The access
            // check applies only when it implements IReportBase.
            IExportable exportto = this._reportengine.Reports[id] as IExportable;            
            
            if(exportto is IReportBase)
            { 
                if(!_reportengine.Reports.UserHasAccess(exportto as IReportBase))
                {
                    return this.BadRequest("Access Denied");
                }
            }

            //check whether the current exportto type is IReport and exists in cache: i.e has been customised
            IExportable Cachedreports = RequestHelper.GetReportForContext(this.SessionCache, this.HttpContext.RequestServices, this.User.Identity, id) as IExportable;

            // When the user has a session copy, SetModelProperties is called with that copy's
            // ExportOptions. The model is then kept in the context under ExportOptions with a
            // lifetime argument of 300.
            if (Cachedreports != null)
            {
                model.SetModelProperties(Cachedreports.ExportOptions);
                RequestHelper.SetContextPropertyValue(this.SessionCache, this.User.Identity, model, ContextPropertyTypes.ExportOptions, "", 300);

            }
            else
            {
                // Without a session copy, the stored report's options are used, and the stored
                // report is placed into the session context so later lookups find it there.
                model.SetModelProperties(exportto.ExportOptions);
                RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, exportto as IReportBase);
                RequestHelper.SetContextPropertyValue<ReportExportOptionsModel>(this.SessionCache, this.User.Identity, model, ContextPropertyTypes.ExportOptions, "", 300);
            }
            

            // When NeedSave is set, SetModelProperties is called with the stored report's options
            // and that report is saved to the store. Any instance that is not an IReport is saved
            // through the IBatchReport overload.
            if (model.NeedSave)
            {
                model.SetModelProperties(exportto.ExportOptions);
                RequestHelper.StoreReportForContext(this.SessionCache, this.User.Identity, exportto as IReportBase);
                if (exportto is IReport)
                {
                    this._reportengine.Reports.SaveReport(exportto as IReport);
                }
                else
                {
                    this._reportengine.Reports.SaveReport(exportto as IBatchReport);
                }
            }
        }
        catch(Exception e)
        {
            // Failures are reported in the JSON body with success false rather than through an
            // HTTP error status.
            return Json(new { success = false, result = e.Message});
        }

        return Json(new { success = true, result = "Saved Successfully!" });
    }

    /// <summary>
    /// Puts the localizer and security flags on the ViewBag for the views. Each action calls it
    /// right after SetRequestContext.
    /// </summary>
    private void SetResources()
    {
        ViewBag.Localizer = _localizer;
        SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, this.ProjectSettings);
    }

    /// <summary>
    /// Maps a report's export settings to a MIME type. Example: PDF with a password gives
    /// application/pdf, CSV with a password gives application/zip, and any type with
    /// OutputEachGroupToSeparateFile gives application/zip.
    /// </summary>
    private static string GetContentType(IReport report)
    {
        bool zip = !string.IsNullOrEmpty(report.ExportOptions.Password);

        // A password forces zip for every type except PDF. Per-group output forces zip whatever
        // the type or password.
        if ((zip && report.ExportOptions.Type != FileTypes.PDF) || report.ExportOptions.OutputEachGroupToSeparateFile)
        {
            return "application/zip";
        }

        switch (report.ExportOptions.Type)
        {
            case FileTypes.BMP:
                return "image/bmp";
            case FileTypes.CSV:
                return "text/csv";
            case FileTypes.GIF:
                return "image/gif";
            case FileTypes.HTML:
                return "text/html";
            case FileTypes.JPEG:
                return "image/jpeg";
            case FileTypes.MHT:
                return "application/mht";
            case FileTypes.PDF:
                return "application/pdf";
            case FileTypes.PNG:
                return "image/png";
            case FileTypes.RTF:
                return "application/rtf";
            case FileTypes.Text:
                return "text/plain";
            case FileTypes.Tiff:
                return "image/tiff";
            case FileTypes.Excel_97:
                return "application/xls";
            case FileTypes.Xlsx:
                return "application/xlsx";
            case FileTypes.XML:
                return "text/xml";
            // Any file type not listed falls back to the PDF content type.
            default:
                return "application/pdf"; 
        }
    }
}
