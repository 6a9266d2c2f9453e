/*
 * Exposes the DevExpress dashboard endpoints by deriving from the library's DashboardController
 * and passing the injected configurator and optional data-protection provider straight to the base
 * constructor.
 */
using DevExpress.DashboardWeb;
using Microsoft.AspNetCore.DataProtection;
using DevExpress.DashboardAspNetCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
    public class DXDashboardController : DevExpress.DashboardAspNetCore.DashboardController
    {
        public DXDashboardController(DevExpress.DashboardWeb.DashboardConfigurator configurator, IDataProtectionProvider dataProtectionProvider = null) : base(configurator, dataProtectionProvider)
        {
        }
  
    }
}
