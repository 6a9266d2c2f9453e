/*
 * Serves the setup page. Before rendering the default view, it brands the page with the configured
 * application name and icon.
 */
using System;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services;
using DevExpress.DataAccess.DataFederation;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.Native.Json;
using DevExpress.DashboardCommon.ViewModel;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Web;
using DevExpress.Utils.OAuth;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.QueryBuilder.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using MySqlConnector;

namespace DrasaLio.Web
{
    public class SetupController : SQBaseController
    {
        public SetupController()
        {
        }

        public IActionResult Setup()
        {
            ViewBag.Title = ProjectSettings.ApplicationName;
            // Only the file name of the configured icon is kept and placed under /images/, so
            // "assets/logo.ico" becomes "/images/logo.ico". A null or empty setting falls back to
            // hr.ico.
            if (!String.IsNullOrEmpty(ProjectSettings.ApplicationIcon))
                ViewBag.Iconfile = "/images/" + Path.GetFileName(ProjectSettings.ApplicationIcon);
            else
                ViewBag.Iconfile = "/images/hr.ico";
            return View();
        }
    }
}
