/*
 * Exposes the DevExpress report designer endpoints through an MVC controller with no behavior of
 * its own, passing the injected controller service straight to the base class.
 */
using Microsoft.AspNetCore.Mvc;
using DevExpress.AspNetCore.Reporting.ReportDesigner;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.XtraReports.Web.ReportDesigner;
using DrasaLio.Security;
using DrasaLio.ReportEngine;

public class CustomReportDesignerController : ReportDesignerController {
    public CustomReportDesignerController(IReportDesignerMvcControllerService controllerService) : base(controllerService) {
    }
}
