/*
 * Configures the web dashboard backend: it installs SQCustomDashboardStorage and handles three
 * events. Reload timeouts follow the refresh interval of the dashboard's first linked report, and
 * every dashboard gets a UserRole parameter taken from the session. Data for a data source is
 * fetched by running the engine report of the same name.
 */
using DevExpress.DashboardWeb;
using DevExpress.XtraPrinting.Native.LayoutAdjustment;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Security.Principal;

namespace DrasaLio.Web;

public class SQDashboardConfigurator : DashboardConfigurator
{
    IDistributedCache SessionCache { get; set; }
    private readonly IHttpContextAccessor contextAccessor;
    private readonly IReportEngine _reportEngine;


    public SQDashboardConfigurator(IHttpContextAccessor contextAccessor, IReportEngine reportEngine, IDistributedCache sessionCache)
    {
        this.contextAccessor = contextAccessor;
        _reportEngine = reportEngine;
        SessionCache = sessionCache;

        SetDashboardStorage(new SQCustomDashboardStorage(reportEngine, SessionCache, contextAccessor));
        CustomParameters += DashboardConfigurator_CustomParameters;
        DataLoading += DashboardConfigurator_DataLoading;
        ConfigureDataReloadingTimeout += DashboardConfigurator_ConfigureDataReloadingTimeout;
    }

    private void DashboardConfigurator_ConfigureDataReloadingTimeout(object sender, ConfigureDataReloadingTimeoutWebEventArgs e)
    {
        // Example: a RefreshInterval of 65 gives a 60-second timeout. An interval of 5 or less, a
        // dashboard without reports, or an unknown ID gives five minutes.
        if (_reportEngine.Reports.Where(x => (x is IDashboard) && e.DashboardId == x.ID.ToString()).FirstOrDefault() is IDashboard dashboard
            && dashboard.DashboardReports.Any() && dashboard.DashboardReports[0].RefreshInterval > 5)
        {
            // TimeSpan(0, 0, n) treats the interval as seconds; because the interval must exceed
            // 5, the result stays positive.
            e.DataReloadingTimeout = new TimeSpan(0,0,dashboard.DashboardReports[0].RefreshInterval - 5);
        }
        else
        {
            e.DataReloadingTimeout = new TimeSpan(0, 5, 0);
        }

    }

    private void DashboardConfigurator_CustomParameters(object sender, CustomParametersWebEventArgs e)
    {
        // Null when the session has no "CurrentUser" entry, and that null then becomes the
        // parameter's value.
        String userRolesString = contextAccessor.HttpContext.Session.GetString("CurrentUser");

        e.Parameters.Add(new DevExpress.DataAccess.Parameter("UserRole", typeof(String), userRolesString));
    }

    private void DashboardConfigurator_DataLoading(object sender, DataLoadingWebEventArgs e)
    {
        // Matches the data source name against report names, the same names under which
        // SQCustomDataSourceStorage registers its sources; an unmatched name leaves e.Data unset.
        if (_reportEngine.Reports.Where(x => (x is IReport) && e.DataSourceName == x.Name).FirstOrDefault() is IReport ro)
        {
            // Blocks until the engine has retrieved the data, so ResultSet is filled before it is
            // handed to the dashboard.
            Boolean results = _reportEngine.RetrieveDataForReportAsync(ro).Result;
            e.Data = ro.ResultSet;
        }
    }
}
