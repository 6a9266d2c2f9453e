/*
 * Backs the report designer's layout storage with GUID URLs. GetData serves a subreport held per
 * user in the report engine's SubreportStorage, or a failure message report when none is there,
 * and returns it as layout XML. GetUrls lists the subreports of the report recorded as current in
 * the session context. SetData and SetNewData both go through SaveData, which stores the layout as
 * a template when the GUID names one, and otherwise caches it as an advanced layout in the session
 * and tells the user's SignalR group. Every entry point calls RequestHelper.SetRequestContext
 * before it reads or writes the session cache.
 */
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using DevExpress.XtraReports.Web.Extensions;

namespace DrasaLio.Web
{
    public class CustomReportStorage : ReportStorageWebExtension
    {
        public IHubContext<MessageHub> HubContext { get; set; }
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly ILogger<CustomReportStorage> _logger;
        private IDistributedCache SessionCache { get; set; }

        public CustomReportStorage(IHttpContextAccessor contextAccessor, IHubContext<MessageHub> hub, IDistributedCache session, ILogger<CustomReportStorage> logger)
        {
            _contextAccessor = contextAccessor;
            HubContext = hub;
            _logger = logger;
            SessionCache = session;
        }

        public override bool CanSetData(string url)
        {
            // Any string that parses as a GUID is accepted; the parsed value is not used.
            return Guid.TryParse(url, out var reportID);
        }

        public override byte[] GetData(string url)
        {
            if (Guid.TryParse(url, out var reportID))
            {
                _logger.InfoFormat("Getting layout data for report with ID {0}", reportID);
            }
            else
            {
                return null;
            }
            var serviceProvider = _contextAccessor.HttpContext.RequestServices;
            var security = serviceProvider.GetService<ISecurity>();
            var reportEngine = serviceProvider.GetService<IReportEngine>();
            IIdentity identity = null;
            if (_contextAccessor.HttpContext != null)
            {
                identity = _contextAccessor.HttpContext.User.Identity;
            }
            else
            {
                identity = new GenericIdentity(security.CurrentUser.Name);
            }
            RequestHelper.SetRequestContext(SessionCache, security, identity, () => { });
            var report = new XtraReport();
            // The key joins the upper-cased identity name and the URL with no separator; for the
            // name "ops" and URL "u1" it is "OPSu1".
            var userID = identity.Name.ToUpper() + url;
            if (reportEngine.SubreportStorage.Contains(userID))
            {
                report = reportEngine.SubreportStorage.Get(userID) as XtraReport;
                // The entry is taken once: a second GetData with the same key gets the "not found"
                // message report.
                reportEngine.SubreportStorage.Remove(userID);
            }
            else
            {
                report = MessageReportCreator.CreateMessageReport($"Subreport with id {url} not found.", MessageReportTypes.Fail) as ReportLayout;
            }
            // Marks the layout so its data is serialized with the serializer registered under this
            // name.
            report.Extensions["DataSerializationExtension"] = "UntypedDataTableSerializer";
            using (MemoryStream ms = new MemoryStream())
            {
                report.SaveLayoutToXml(ms);
                return ms.ToArray();
            }

        }

        public override Dictionary<string, string> GetUrls()
        {
            var subReports = new Dictionary<string, string>();
            var identity = _contextAccessor.HttpContext.User.Identity;
            var serviceProvider = _contextAccessor.HttpContext.RequestServices;
            var security = serviceProvider.GetService<ISecurity>();
            RequestHelper.SetRequestContext(SessionCache, security, identity, () => { });
            // Reads the GUID of the report the user currently has open from the session context.
            var currentReport = RequestHelper.GetContextPropertyValue<Guid>(SessionCache, serviceProvider, identity, ContextPropertyTypes.CurrentReport, "");
            // Yields null when no report matches, and the method then returns an empty dictionary.
            var report = RequestHelper.GetReportForContext(SessionCache, serviceProvider, identity, currentReport);
            if (report != null)
            {
                var layout = (report as IReport).ReportLayout as ReportLayout;
                if (layout != null)
                {
                    foreach (var subReport in layout.AllControls<XRSubreport>())
                    {
                        // Keys are subreport source URLs and values are control names; Add throws
                        // ArgumentException if two subreports share a URL.
                        subReports.Add(subReport.ReportSourceUrl, subReport.Name);
                    }
                }
            }
            return subReports;
        }

        /// <summary>
        /// Uses the same rule as CanSetData, so any GUID string counts as valid.
        /// </summary>
        public override bool IsValidUrl(string url)
        {
            return Guid.TryParse(url, out var newGuid);
        }

        public override void SetData(XtraReport report, string url)
        {
            // The id returned by SaveData is dropped here.
            SaveData(report, url);
        }

        public override string SetNewData(XtraReport report, string defaultUrl)
        {
            // Returns defaultUrl unchanged as the new report's URL; a value that is not a GUID
            // makes Guid.Parse in SaveData throw.
            return SaveData(report, defaultUrl);
        }

        private string SaveData(XtraReport report, string reportID)
        {
            try
            {
                _logger.InfoFormat("Starting save operation for ARD layout for {0}", reportID);
                var identity = _contextAccessor.HttpContext.User.Identity;
                var serviceProvider = _contextAccessor.HttpContext.RequestServices;
                var security = serviceProvider.GetService<ISecurity>();
                var reportEngine = serviceProvider.GetService<IReportEngine>();
                RequestHelper.SetRequestContext(SessionCache, security, identity, () => { });
                MemoryStream ms = new MemoryStream();
                ReportLayout layout = new ReportLayout();
                report.SaveLayoutToXml(ms);
                // SaveLayoutToXml leaves the stream at its end, so it is rewound before loading;
                // without this the load would start at the end of the stream.
                ms.Position = 0;
                layout.LoadLayoutFromXml(ms, false);
                // Guid.Parse throws FormatException on a non-GUID id, which the catch logs and
                // rethrows.
                var template = reportEngine.Templates[Guid.Parse(reportID)];
                if (template != null)
                {
                    _logger.InfoFormat("ID {0} corresponds to a template", reportID);
                    template.TemplateLayout = layout;
                    reportEngine.Templates.SaveTemplate(template);
                    _logger.Info("Template saved");
                }
                else
                {
                    // 86400 is passed as the last argument when the layout is stored under the
                    // report id.
                    RequestHelper.SetContextPropertyValue(SessionCache, identity, layout, ContextPropertyTypes.AdvancedLayout, reportID, 86400);
                    // The group name uses the same upper-cased identity name as the subreport keys
                    // in GetData.
                    HubContext.Clients.Group(identity.Name.ToUpper()).SendAsync("AdvancedLayoutUpdated", string.Empty);
                    _logger.InfoFormat("ID {0} corresponds to a report, so caching layout", reportID);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error saving advanced layout.", ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            return reportID;
        }
    }
}
