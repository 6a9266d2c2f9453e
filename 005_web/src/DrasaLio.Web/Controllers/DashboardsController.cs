using System;
using Microsoft.AspNetCore.Mvc;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Controls;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Services;
using DevExpress.XtraReports.Web.Extensions.Controls.ExportWeb.Services;
using Microsoft.Extensions.Configuration;
using DevExpress.DataAccess.Sql;
using Microsoft.Extensions.Caching.Distributed;
using DevExpress.DataProcessing.InMemoryDataProcessor;
using DevExpress.XtraReports.Web.Clients;
using DevExpress.XtraReports.Web.WebDocumentViewer.Controllers;
using DevExpress.AspNetCore.Dashboards;
using DevExpress.Dashboard.Services;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.UI;
using DrasaLio.ReportEngine;
using DevExpress.AspNetCore.Reporting.QueryBuilder;
using DevExpress.XtraReports.Services;
using DevExpress.XtraReports.Web.ReportDesigner;

namespace DrasaLio.Web.Controllers
{
    public class DashboardsController : SQBaseController
    {

        private IReportEngine ReportEngine { get; set; }

        public DashboardsController(IReportEngine reportEngine)
        {
            ReportEngine = reportEngine;
        }

        public IActionResult Designer(string id)
        {
            return View("DashboardDesigner", id);
        }

        public IActionResult Viewer(string id)
        {
            ViewBag.ReportName = "Dashboard";
            var dbase = ReportEngine.Reports[Guid.Parse(id)];
            if (dbase != null)
            {
                ViewBag.ReportName = dbase.Name;
            }
            return View("DashboardViewer", id);
        }

    }
}
