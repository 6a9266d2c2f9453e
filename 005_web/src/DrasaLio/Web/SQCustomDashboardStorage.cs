/*
 * Serves dashboard layouts to the DevExpress web dashboard from the report engine, with a per-user
 * override kept in the distributed session cache. GetAvailableDashboardsInfo lists the engine's
 * dashboards by ID, and LoadDashboard and SaveDashboard take that ID string back and parse it as a
 * Guid. Load and save both first set up the request context from the current HTTP user and the
 * request's ISecurity service. They then read or write the AdvancedDashboardLayout property for
 * that dashboard ID. Adding new dashboards is not supported.
 */
using DevExpress.DashboardWeb;
using DevExpress.XtraReports.Native.Parameters;
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;

namespace DrasaLio.Web;

    public class SQCustomDashboardStorage : IEditableDashboardStorage
    {
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly IReportEngine _reportEngine;
        /// <summary>
        /// Cache shared with RequestHelper; every context property read or written here goes
        /// through it together with the current identity.
        /// </summary>
        IDistributedCache SessionCache { get; set; }

        public SQCustomDashboardStorage(IReportEngine reportEngine, IDistributedCache sessionCache, IHttpContextAccessor contextAccessor)
        {
            _reportEngine = reportEngine;
            SessionCache = sessionCache;
            _contextAccessor = contextAccessor;
        }

        public String AddDashboard(XDocument dashboard, String dashboardName)
        {
            // Always throws, so no dashboard can be created through this storage.
            throw new NotSupportedException();
        }

        public IEnumerable<DashboardInfo> GetAvailableDashboardsInfo()
        {
            List<DashboardInfo> returnValue = [];

            // Filters the engine's report collection down to dashboards; other report types are
            // skipped.
            IEnumerable<IDashboard> dashboards = _reportEngine.Reports.Where(x => x is IDashboard).Select(x => x as IDashboard);

            foreach (IDashboard dash in dashboards)
            {
                // The ID string produced here is what LoadDashboard and SaveDashboard later
                // receive and pass to Guid.Parse.
                DashboardInfo info = new()
                {
                    ID = dash.ID.ToString(),
                    Name = dash.Name,
                };
                returnValue.Add(info);
            }

            return returnValue;
        }

        public XDocument LoadDashboard(String dashboardID)
        {
            // Stays null when any step below throws, for example Guid.Parse on an ID that is not a
            // Guid or a request without an HTTP context.
            XDocument returnValue = null;
            try
            {
                IIdentity identity = _contextAccessor.HttpContext.User.Identity;
                IServiceProvider serviceProvider = _contextAccessor.HttpContext.RequestServices;
                ISecurity security = serviceProvider.GetService<ISecurity>();

                //Load the request context
                RequestHelper.SetRequestContext(SessionCache, security, identity, () => {});


                // A stored override for this dashboard ID takes priority over any layout held by
                // the engine.
                if (RequestHelper.ContextPropertyValueExists(SessionCache, identity, ContextPropertyTypes.AdvancedDashboardLayout, dashboardID))
                {
                    String layout = RequestHelper.GetContextPropertyValue<String>(SessionCache, serviceProvider, identity, ContextPropertyTypes.AdvancedDashboardLayout, dashboardID);

                    // A stored but empty value makes the engine's dashboard reset its layout and
                    // return that, instead of parsing.
                    if (!String.IsNullOrEmpty(layout))
                    {
                        returnValue = XDocument.Parse(layout);
                    }
                    else
                    {
                        IDashboard currentDash = (_reportEngine.Reports[Guid.Parse(dashboardID)] as IDashboard)!;
                        currentDash.ResetLayout();
                        returnValue = currentDash.GetLayout();
                    }
                }
                else
                {
                    // Without an override, prefer the dashboard instance held for this request
                    // context and fall back to the engine's shared instance when the context has
                    // none.
                    IDashboard siteDash = RequestHelper.GetReportForContext(SessionCache, serviceProvider, identity, Guid.Parse(dashboardID)) as IDashboard;
                    if (siteDash == null)
                    {
                        siteDash = (_reportEngine.Reports[Guid.Parse(dashboardID)] as IDashboard)!;
                    }
                    returnValue = siteDash.GetLayout();

                }


            }
            catch (Exception ex) {

            }


            return returnValue;
        }

        public void SaveDashboard(String dashboardID, XDocument dashboard)
        {
            try
            {
                IDashboard dash = _reportEngine.Reports[Guid.Parse(dashboardID)] as IDashboard;


                IIdentity identity = _contextAccessor.HttpContext.User.Identity;
                IServiceProvider serviceProvider = _contextAccessor.HttpContext.RequestServices;
                ISecurity security = serviceProvider.GetService<ISecurity>();

                //Load the request context
                RequestHelper.SetRequestContext(SessionCache, security, identity, () => { });

                // Writes only to the user's context under the same property and ID that
                // LoadDashboard checks; nothing here changes the engine's dashboard object.
                RequestHelper.SetContextPropertyValue<XDocument>(SessionCache, identity, dashboard, ContextPropertyTypes.AdvancedDashboardLayout, dashboardID, 86400);




            }
            catch (Exception ex)
            {
                throw;
            }

        }
    }
