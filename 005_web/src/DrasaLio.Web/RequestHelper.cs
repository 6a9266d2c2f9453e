/*
 * Keeps per-user request state in a distributed cache. Session properties sit under the
 * upper-cased user name. Report content, layouts and other values use keys joined from user ID,
 * session ID, a property type name and an optional id. Report locks use the lock type name plus
 * the report ID. Request-context setup checks the cached session against the request and the
 * security service, then either runs the sign-out callback or writes the current user and
 * datasource into the ambient context. The first session read also starts one shared timer that
 * logs out users whose session entry has expired.
 */
using DevExpress.XtraReports.Design;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;

namespace DrasaLio.Web
{
    public static class RequestHelper
    {   
        /// <summary>
        /// Sliding lifetime, in seconds, of cached reports, layouts and other context values; each
        /// access restarts it.
        /// </summary>
        private const int _reportexpirationseconds = 300;
        /// <summary>
        /// Session entries slide for 1200 seconds, and the login timer period is 1200 + 120 = 1320
        /// seconds. An idle user's entry therefore vanishes 20 minutes after the last request, and
        /// the user is logged out at the next round, 20 to 42 minutes after that request.
        /// </summary>
        private static readonly int _sessionexpirationseconds = 20 * 60;
        /// <summary>
        /// A lock lapses after 30 seconds without being read, so its holder must refresh it more
        /// often than that.
        /// </summary>
        private const int _reportlockexpirationseconds = 30;

        /// <summary>
        /// Created once, lazily, under _timerLock; it is never replaced, so it keeps the cache and
        /// security objects of the first call that created it.
        /// </summary>
        private static Timer _loginsTimer;
        private static readonly object _timerLock = new object();

        public static ReportLayout Nulllayout { get; set; } = new ReportLayout { Name = "NullLayout" };
        /// <summary>
        /// May stay null; logging goes through ?. and is then skipped.
        /// </summary>
        public static ILogger Logger { get; set; }
        
        /// <summary>
        /// Validates a session when the caller passes the user name and session value directly. If
        /// no properties are cached or userdata differs from the cached session ID, signout runs
        /// (when given) and nothing is set. Unlike SetRequestContext, it does not ask the security
        /// service whether the user is logged in.
        /// </summary>
        public static void SetManualRequestContext(this IDistributedCache SessionCache, ISecurity security, string username, string userdata, Action? signout)
        {
            var storeprops = SessionCache.GetContextPropertiesForUser(username, security);

            if (storeprops == null || userdata != storeprops.SessionID)
            {
                signout?.Invoke();
                return;
            }
            DrasaLio.Library.ContextHelper.SetContextValue("CurrentUser", username);

            // Each call reads the cache again, so an entry that expired since the first read
            // leaves CurrentUser set without a datasource.
            if (SessionCache.GetContextPropertiesForUser(username, security) != null)
                DrasaLio.Library.ContextHelper.SetContextValue("CurrentDatasource", SessionCache.GetContextPropertiesForUser(username, security).Datasource);

        }

        /// <summary>
        /// A null identity throws rather than signing out; otherwise the identity's user ID and
        /// session ID go to the private overload.
        /// </summary>
        public static void SetRequestContext(this IDistributedCache SessionCache, ISecurity security, IIdentity? ident, Action? signout)
        {            
            if(ident == null)
                throw new UnauthorizedAccessException("This method requires a valid user cookie");

            SetRequestContext(SessionCache, ident.GetUserID(), ident.GetSessionID(), signout, security);
        }

        /// <summary>
        /// Stores the session properties as UTF-8 JSON under the upper-cased name with a
        /// 1200-second sliding expiry. Writing again for the same name replaces the entry, so a
        /// newer session ID makes requests carrying the older one fail validation.
        /// </summary>
        public static void SetContextPropertiesForUser(this IDistributedCache SessionCache, string username, string datasource, string sessionID, string culture)
        {
            var cacheexp = new DistributedCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(_sessionexpirationseconds));
            var props = new RequestContextProperties { Datasource = datasource, SessionID = sessionID, MainCulture = culture };
            SessionCache.Set(username.ToUpper(), JsonSerializer.SerializeToUtf8Bytes(props), cacheexp);
        }

        /// <summary>
        /// Timer callback, expecting the LoginTimerProperties built by GetContextPropertiesForUser.
        /// Each user the security service lists as logged in who has no session entry in the cache
        /// is logged out.
        /// </summary>
        public static void ValidateLogins(object? stateInfo)
        {
            LoginTimerProperties? properties = stateInfo as LoginTimerProperties;

            IDistributedCache mycache = properties.Cache;
            ISecurity mysecurity = properties.Security;

            if (mysecurity != null)
            {
                List<string> names;
                try
                {
                    names = mysecurity.GetLoggedInUsers().Select(x => x.ToUpper()).ToList();
                }
                catch (Exception ex)
                {
                    //a timer thread must not end the program: the next round tries again
                    Logger?.Error("The logged in users could not be read: " + ex.Message);
                    return;
                }
                foreach (string username in names)
                {
                    byte[] storeprops = mycache.Get(username.ToUpper());

                    // Errors while looking up or logging out one user are swallowed, so the
                    // remaining users are still checked.
                    if (storeprops == null)
                    {
                        try
                        {
                            User myuser = mysecurity.Users[username.ToUpper()];
                            mysecurity.Logout(myuser);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the deserialized session properties, or null when none are cached. The name is
        /// upper-cased, so "abc" and "ABC" share one entry.
        /// </summary>
        public static RequestContextProperties? GetContextPropertiesForUser(this IDistributedCache SessionCache, string username, ISecurity security)
        {
            // The lock lets only one timer be created even when the first requests arrive in
            // parallel. A due time of 0 runs the first check at once.
            lock (_timerLock)
            {
                if (_loginsTimer == null)
                {
                    LoginTimerProperties ltp = new LoginTimerProperties { Security = security, Cache = SessionCache };

                    _loginsTimer = new System.Threading.Timer(ValidateLogins, ltp, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_sessionexpirationseconds + 120));
                }
            }

            var props = SessionCache.Get(username.ToUpper());
            if (props != null)
            {
                var properties = new ReadOnlySpan<byte>(props);
                return JsonSerializer.Deserialize<RequestContextProperties>(properties);
            }
            return null;
        }

        /// <summary>
        /// Identity-based overload; the key includes the session ID, so values are private to one
        /// session.
        /// </summary>
        public static void SetContextPropertyValue<T>(this IDistributedCache SessionCache, IIdentity ident, T? value, ContextPropertyTypes type, string id = "", int expiryseconds = _reportexpirationseconds)
        {
            SetContextPropertyValue<T>(SessionCache, ident.GetUserID(), ident.GetSessionID(), value, type, id, expiryseconds);
        }

        /// <summary>
        /// Stores a value under user + session + type name + id with a sliding expiry (300 seconds
        /// by default). A ReportLayout is saved as layout XML bytes, a ReportBase as its stored
        /// report XML, and an AdvancedDashboardLayout value as its ToString text. Anything else is
        /// saved as Newtonsoft JSON, so reading it back needs a matching T and type.
        /// </summary>
        public static void SetContextPropertyValue<T>(IDistributedCache SessionCache, string username, string session, T? value, ContextPropertyTypes type, string id = "", int expiryseconds = _reportexpirationseconds)
        {
            var key = username + session + type.ToString() + id;
            var cacheexp = new DistributedCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(expiryseconds));

            if (value is ReportLayout)
            {
                using (var outstream = new MemoryStream())
                {
                    (value as ReportLayout).SaveLayoutToXml(outstream);
                    SessionCache.Set(key, outstream.ToArray(), cacheexp);
                }
            }
            else if (value is ReportBase)
            {
                var xml = (value as ReportBase).ToStoredReport().ReportXml;
                SessionCache.SetString(key, xml, cacheexp);
            }
            else if (type == ContextPropertyTypes.AdvancedDashboardLayout)
            {
                var xml = value.ToString();
                SessionCache.SetString(key, xml, cacheexp);
            }
            else
            {
                // A null value serializes to the JSON text null, which reads back as default.
                var xml = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                SessionCache.SetString(key, xml, cacheexp);
            }
        }

        /// <summary>
        /// Builds the same key as the store and read methods, so an empty id matches only values
        /// stored without one.
        /// </summary>
        public static void RemoveContextPropertyValue(this IDistributedCache SessionCache, IIdentity ident, ContextPropertyTypes type, string id = "")
        {
            var key = ident.GetUserID() + ident.GetSessionID() + type.ToString() + id.ToString();
            SessionCache.Remove(key);
        }

        public static bool ContextPropertyValueExists(this IDistributedCache SessionCache, IIdentity ident, ContextPropertyTypes type, string id = "")
        {
            var key = ident.GetUserID() + ident.GetSessionID() + type.ToString() + id.ToString();
            var value = SessionCache.Get(key);
            return value != null;
        }

        /// <summary>
        /// Reads back what SetContextPropertyValue stored for the same identity, type and id; a
        /// missing or expired entry gives default(T). The branch is chosen by T first and only then
        /// by type, mirroring the store side.
        /// </summary>
        public static T? GetContextPropertyValue<T>(this IDistributedCache SessionCache, IServiceProvider services, IIdentity ident, ContextPropertyTypes type, string id = "") 
        {
            if (ident == null) throw new UnauthorizedAccessException("This method requires a valid cookie.");
            var key = ident.GetUserID() + ident.GetSessionID() + type.ToString() + id.ToString();
            var value = SessionCache.Get(key);

            if (value == null)
                return default;

            if (typeof(T) == typeof(ReportLayout))
            {
                using (MemoryStream stream = new MemoryStream(value))
                {
                    var layout = new ReportLayout();
                    layout.LoadLayoutFromXml(stream);
                    return (T)(object)layout;
                    
                }
            }
            else if (typeof(T) == typeof(ReportBase))
            {
                // Here id must be a GUID string, since Guid.Parse turns it into the stored
                // report's ID. The cached XML becomes a report through the engine resolved from
                // services.
                var engine = services.GetService<IReportEngine>();
                var currentcontent = SessionCache.GetString(key);
                var storedreport = new StoredReport { ID = Guid.Parse(id), ReportXml = currentcontent };
                var rpt = engine.Reports.LoadReport(storedreport);
                return (T)(object)rpt;
            }
            else if (type == ContextPropertyTypes.AdvancedDashboardLayout)
            {
                var layout = SessionCache.GetString(key);
                return (T)(object)layout;
            }
            else
            {
                string json = SessionCache.GetString(key);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            }
        }

        public static void StoreReportForContext(this IDistributedCache SessionCache, IIdentity ident, IReportBase currentreport)
        {
            StoreReportForContext(SessionCache, ident.GetUserID(), ident.GetSessionID(), currentreport);
        }

        /// <summary>
        /// Caches the report XML under user + session + report ID, with no type name, for 300
        /// seconds. currentreport must be a ReportBase, since its XML comes from ToStoredReport.
        /// </summary>
        public static void StoreReportForContext(IDistributedCache SessionCache, string username, string session, IReportBase currentreport)
        {
            var key = username + session + currentreport.ID.ToString();

            var cacheexp = new DistributedCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(_reportexpirationseconds));
            var xml = (currentreport as ReportBase).ToStoredReport().ReportXml;

            SessionCache.SetString(key, xml, cacheexp);
            if ((currentreport is IReport) && (currentreport as IReport).ReportLayout != null)
            {
                var currentlayout = (currentreport as IReport).ReportLayout as ReportLayout;
                if (currentlayout != null)
                {
                    // The layout goes under the report key plus "AdvancedLayout", which is the key
                    // GetReportForContext looks for.
                    key += ContextPropertyTypes.AdvancedLayout.ToString();
                    using (var outstream = new MemoryStream())
                    {

                        currentlayout.SaveLayoutToXml(outstream);
                        SessionCache.Set(key, outstream.ToArray(), cacheexp);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a report stored by StoreReportForContext, returning null when the XML entry is
        /// missing. When a layout entry also exists and the report is an IReport, the deserialized
        /// layout is reattached. The two entries expire separately, so a report can return without
        /// its layout.
        /// </summary>
        public static IReportBase? GetReportForContext(this IDistributedCache SessionCache, IServiceProvider services, IIdentity ident, Guid reportID)
        {
            var key = ident.GetUserID() + ident.GetSessionID() + reportID.ToString();
            var currentcontent = SessionCache.GetString(key);
            
            if (currentcontent == null)
                return null;

            IReportBase? currentreport = null;

            var storedreport = new StoredReport { ID = reportID, ReportXml = currentcontent };

            var engine = services.GetService<IReportEngine>();
            currentreport = engine.Reports.LoadReport(storedreport);

            var layoutcontent = SessionCache.Get(key + ContextPropertyTypes.AdvancedLayout.ToString());
            if (layoutcontent != null && currentreport is IReport)
            {
                using (MemoryStream stream = new MemoryStream(layoutcontent))
                {
                    var layout = new ReportLayout();
                    layout.LoadLayoutFromXml(stream);
                    (currentreport as IReport).ReportLayout = layout;
                }
            }
            return currentreport;
        }

        /// <summary>
        /// The session is invalid when no properties are cached, the session ID is empty, or it
        /// differs from the cached one. DefaultSettingsAdmin bypasses both this result and the
        /// logged-in check and gets an empty datasource. Any other user must be listed as logged in
        /// and hold a valid session, or signout runs and no context is set.
        /// </summary>
        private static void SetRequestContext(this IDistributedCache SessionCache, string username, string sessionID, Action? signout, ISecurity security)
        {
            bool isinvalid = false;
            var currentproperties = SessionCache.GetContextPropertiesForUser(username, security);

            if (currentproperties == null || sessionID == string.Empty ||
                    (sessionID != currentproperties.SessionID))
                isinvalid = true;

            if(username == "DefaultSettingsAdmin")
            {
                DrasaLio.Library.ContextHelper.SetContextValue("CurrentUser", username);
                DrasaLio.Library.ContextHelper.SetContextValue("CurrentDatasource", "");
                return;
            }

            // Both operands of | are evaluated, so the security service is queried even when the
            // session is already invalid.
            if (!UserLoggedIn(security, username) | isinvalid)
            {
                signout?.Invoke();
                return;
            }

            DrasaLio.Library.ContextHelper.SetContextValue("CurrentUser", username);
            DrasaLio.Library.ContextHelper.SetContextValue("CurrentDatasource", SessionCache.GetContextPropertiesForUser(username, security).Datasource);
        }

        /// <summary>
        /// Case-insensitive test: both the logged-in names and the given name are upper-cased
        /// before comparing.
        /// </summary>
        public static bool UserLoggedIn(ISecurity security, string username)
        {
            List<string> names = security.GetLoggedInUsers().Select(x => x.ToUpper()).ToList();
            return names.Contains(username.ToUpper());
        }

        /// <summary>
        /// The key holds the report ID alone, not the user, so one lock covers a report for all
        /// users. Only the entry's presence matters.
        /// </summary>
        public static void LockReport(this IDistributedCache SessionCache, Guid id)
        {
            var cacheexp = new DistributedCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(_reportlockexpirationseconds));
            SessionCache.SetString(ContextPropertyTypes.ReportLock.ToString() + id.ToString(), id.ToString(), cacheexp);
        }

        /// <summary>
        /// Reading the lock entry renews its 30-second sliding expiry; the value is discarded and
        /// cache errors are ignored. An already expired lock is not recreated.
        /// </summary>
        public static void RefreshLock(this IDistributedCache SessionCache, Guid id)
        {
            try
            {
                var gets = SessionCache.GetString(ContextPropertyTypes.ReportLock.ToString() + id.ToString());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A lock counts as held while its entry exists; this read also renews its expiry.
        /// </summary>
        public static bool IsReportLocked(this IDistributedCache SessionCache, Guid id)
        {
            var value = SessionCache.GetString(ContextPropertyTypes.ReportLock.ToString() + id.ToString());
            return value != null;
        }

        public static void UnlockReport(this IDistributedCache SessionCache, Guid id)
        {
            SessionCache.Remove(ContextPropertyTypes.ReportLock.ToString() + id.ToString());
        }

    }

    /// <summary>
    /// State handed to the login timer callback: the cache and security service from the call that
    /// created the timer.
    /// </summary>
    internal class LoginTimerProperties
    {
        public IDistributedCache Cache { get; set; }
        public ISecurity Security { get; set; }
    }

}
