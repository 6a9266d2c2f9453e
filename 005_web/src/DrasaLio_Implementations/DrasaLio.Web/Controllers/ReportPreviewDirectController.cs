/*
 * Handles direct GET links that open or export a report. The caller is identified by an existing
 * sign-in that has cached context properties, or else by logging in with the credentials that
 * RequestParameterHelper supplies. Report and Export share one flow: identify user and session,
 * check read access, clone the report, apply runtime filter values, store the copy in
 * SessionCache, mark it as the current report and redirect. Export also stores export options for
 * the redirect target to read. A failed login returns 400, and a missing report, denied access or
 * any exception ends at Home/Start.
 */
using DevExpress.Utils.Extensions;
using DrasaLio.EFModels;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// Actions are marked AllowAnonymous because an unauthenticated caller can still sign in
    /// through the credential branch of each action.
    /// </summary>
    public class ReportPreviewDirectController : SQBaseController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly DrasaLio.Licensing.ILicenseManager _licensemanager;
        private readonly DrasaLio.ConnectionManagement.IConnectionManager _connectionmanager;
        private readonly ILocalizer _localizer;
        /// <summary>
        /// Supplies the ASP.NET session id used to key SessionCache entries for users signed in by
        /// this controller.
        /// </summary>
        private readonly IHttpContextAccessor _contextAccessor;
        /// <summary>
        /// Read only for the "logintimeout" value passed to IdentityHelper.Signin.
        /// </summary>
        private readonly Microsoft.Extensions.Configuration.IConfiguration _aspConfiguration;
        private readonly Microsoft.Extensions.Logging.ILogger<ReportPreviewDirectController> _logger;

        public ReportPreviewDirectController(IReportEngine reportengine, ISecurity security,
            DrasaLio.Licensing.ILicenseManager licensemanager,
            DrasaLio.ConnectionManagement.IConnectionManager connectionmanager,
            ILocalizer localizer,
            Microsoft.Extensions.Configuration.IConfiguration aspConfiguration,
            IHttpContextAccessor contextAccessor,
            Microsoft.Extensions.Logging.ILogger<ReportPreviewDirectController> logger)
        {
            _reportengine = reportengine;
            _security = security;
            _licensemanager = licensemanager;
            _connectionmanager = connectionmanager;
            _localizer = localizer;
            _aspConfiguration = aspConfiguration;
            _contextAccessor = contextAccessor;
            _logger = logger;
        }
        /// <summary>
        /// Opens a report in the preview UI by redirecting to ReportPreview/PreviewManager once the
        /// report copy is stored as the session's current report.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public IActionResult Report()
        {
            RequestParameterHelper parameterHelper = new RequestParameterHelper(this, ProjectSettings, UserSettings);
            try
            {
                string userName = "";
                string session = "";

                // Context properties are looked up only for authenticated users, and the lookup
                // keys on the identity name.
                RequestContextProperties requestContext = User.Identity.IsAuthenticated
                    ? RequestHelper.GetContextPropertiesForUser(SessionCache, User.Identity.Name, _security)
                    : null;
                // An authenticated user with no cached context properties falls into the login
                // branch, just like an anonymous caller.
                if (User.Identity.IsAuthenticated && requestContext != null)
                {
                    RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
                    userName = User.Identity.Name;
                    session = requestContext.SessionID;
                    // In this branch the session id comes from the cached context properties, not
                    // from the ASP.NET session.
                    _logger.InfoFormat("Direct preview called for user {0} and session {1}", userName, session);
                }
                else
                {
                    // Login uses the credentials from parameterHelper, whoever the current
                    // identity is.
                    var loginResult = _security.Login(parameterHelper.UserName, parameterHelper.Password);
                    _logger.InfoFormat("Starting login for direct report preview controller.");
                    // Both conditions must hold to continue; any other login result or license
                    // state returns 400 at once instead of the home redirect.
                    if (loginResult == LoginResult.Success && _licensemanager.LicenseProblem == DrasaLio.Licensing.LicenseValidation.LogOnly)
                    {
                        // Signs the user in and fills the cache context, so the redirect target
                        // finds an authenticated user with cached properties.
                        CreateUserAuthCookie(parameterHelper.UserName, parameterHelper.Datasource);
                        userName = parameterHelper.UserName;
                        // Uses the same session id that CreateUserAuthCookie used, so the cache
                        // entries stored below match those it created.
                        session = _contextAccessor.HttpContext.Session.Id;
                        _logger.InfoFormat("Direct preview called for user {0} and session {1}", userName, session);
                    }
                    else
                    {
                        return BadRequest();
                    }
                }

                SetResources();
                string datasource = parameterHelper.Datasource;
                // Runs only after userName is settled by one of the two branches above.
                parameterHelper.SetCustomParametersForUser(userName);

                // Guid.Empty means no report was requested, and control falls through to the home
                // redirect.
                if (parameterHelper.ReportToRun != Guid.Empty)
                {
                    var thereport = _reportengine.Reports[parameterHelper.ReportToRun] as IReport;
                    // The read-access check runs on the engine's report before any copy is made; a
                    // missing report or denied access both lead to the home redirect.
                    if (thereport != null && new ReportHeaderModel(thereport, _localizer, _security).UserHasReadAccess)
                    {
                        // Filter values are applied to the object returned by Clone, not to the
                        // report as fetched from the engine's collection.
                        thereport = thereport.Clone() as IReport;

                        SetFilterValuesForReport(thereport, parameterHelper.FilterValues);
                        // The report is stored first and then marked as CurrentReport, both keyed
                        // by the same userName and session pair.
                        RequestHelper.StoreReportForContext(SessionCache, userName, session, thereport);
                        RequestHelper.SetContextPropertyValue(SessionCache, userName, session, thereport.ID, ContextPropertyTypes.CurrentReport);

                        return RedirectToAction("PreviewManager", "ReportPreview", new { id = thereport.ID.ToString() });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including parse failures in SetFilterValuesForReport, are logged and
                // end in the home redirect.
                _logger.Error("An error occurred during direct preview.", ex);
            }
            // If there was any error or missing information, just redirect to the home page, do not provide links 
            return RedirectToAction("Start", "Home");
        }

        /// <summary>
        /// Works like Report, but also stores export options and redirects to DirectExport/Get
        /// instead of the preview.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public IActionResult Export()
        {
            RequestParameterHelper parameterHelper = new RequestParameterHelper(this, ProjectSettings, UserSettings);
            try
            {
                string userName = "";
                string session = "";

                RequestContextProperties requestContext = User.Identity.IsAuthenticated
                    ? RequestHelper.GetContextPropertiesForUser(SessionCache, User.Identity.Name, _security)
                    : null;
                if (User.Identity.IsAuthenticated && requestContext != null)
                {
                    RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
                    userName = User.Identity.Name;
                    session = requestContext.SessionID;
                    _logger.InfoFormat("Direct preview called for user {0} and session {1}", userName, session);
                }
                else
                {
                    var loginResult = _security.Login(parameterHelper.UserName, parameterHelper.Password);
                    _logger.InfoFormat("Starting login for direct report preview controller.");
                    if (loginResult == LoginResult.Success && _licensemanager.LicenseProblem == DrasaLio.Licensing.LicenseValidation.LogOnly)
                    {
                        CreateUserAuthCookie(parameterHelper.UserName, parameterHelper.Datasource);
                        userName = parameterHelper.UserName;
                        session = _contextAccessor.HttpContext.Session.Id;
                        _logger.InfoFormat("Direct preview called for user {0} and session {1}", userName, session);
                    }
                    else
                    {
                        return BadRequest();
                    }
                }

                SetResources();
                string datasource = parameterHelper.Datasource;
                parameterHelper.SetCustomParametersForUser(userName);

                if (parameterHelper.ReportToRun != Guid.Empty)
                {
                    var thereport = _reportengine.Reports[parameterHelper.ReportToRun] as IReport;
                    if (thereport != null && new ReportHeaderModel(thereport, _localizer, _security).UserHasReadAccess)
                    {
                        thereport = thereport.Clone() as IReport;

                        SetFilterValuesForReport(thereport, parameterHelper.FilterValues);
                        RequestHelper.StoreReportForContext(SessionCache, userName, session, thereport);
                        RequestHelper.SetContextPropertyValue(SessionCache, userName, session, thereport.ID, ContextPropertyTypes.CurrentReport);
                        // Options start from the report's own ExportOptions. FileType comes from
                        // the request, Type holds that value's name as a string, and DXFileType is
                        // set to null.
                        ReportExportOptionsModel options = new ReportExportOptionsModel(thereport.ExportOptions, thereport, _security)
                        {
                            FileType = parameterHelper.FileType,
                            Type = parameterHelper.FileType.ToString(),
                            DXFileType = null
                        };
                        // Stored under ExportOptions for the same user and session, next to the
                        // CurrentReport entry, for the export action to read.
                        RequestHelper.SetContextPropertyValue(SessionCache, userName, session, options, ContextPropertyTypes.ExportOptions);
                        return RedirectToAction("Get", "DirectExport", new { id = thereport.ID.ToString() });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("An error occurred during direct export.", ex);
            }
            // If there was any error or missing information, just redirect to the home page, do not provide links 
            return RedirectToAction("Start", "Home");
        }



        /// <summary>
        /// Only conditions flagged AskAtRuntime are changed; all others keep their stored values.
        /// Each one is looked up by its ID. If no value or an empty value was given, the condition
        /// is set to Ignore. Otherwise its Values are replaced by the comma-separated entries, each
        /// parsed to the field's effective type. For example, "3,7" on an Int32 field gives the
        /// values 3 and 7.
        /// </summary>
        private static void SetFilterValuesForReport(IReport report, Dictionary<Guid, string> filtervalues)
        {
            foreach (var cond in report.FilterConditions)
            {
                if (cond.AskAtRuntime)
                {
                    // When the key is absent, val is left null, and IsNullOrEmpty treats that the
                    // same as an empty string.
                    filtervalues.TryGetValue(cond.ID, out string val);

                    if (string.IsNullOrEmpty(val))
                    {
                        //If there were no filter values passed in, just ignore the filter conditions
                        cond.Ignore = true;
                    }
                    else
                    {
                        // Splitting on commas means a string value that itself contains a comma
                        // becomes several values.
                        var vals = val.Split(',');

                        //We have new values
                        cond.Values.Clear();
                        foreach (var valstr in vals)
                        {
                            // Matches on the type's full name; any type not listed is added as the
                            // raw string. A parse failure throws out of this method, and the
                            // caller's catch handles it.
                            switch (cond.Field.EffectiveDataType.ToString())
                            {
                                case "System.String":
                                    cond.Values.Add(valstr);
                                    break;
                                case "System.DateTime":
                                    cond.Values.Add(DateTime.Parse(valstr));
                                    break;
                                case "System.Decimal":
                                    cond.Values.Add(decimal.Parse(valstr));
                                    break;
                                case "System.Double":
                                    cond.Values.Add(double.Parse(valstr));
                                    break;
                                case "System.Int16":
                                    cond.Values.Add(short.Parse(valstr));
                                    break;
                                case "System.Int32":
                                    cond.Values.Add(int.Parse(valstr));
                                    break;
                                case "System.Int64":
                                    cond.Values.Add(long.Parse(valstr));
                                    break;
                                default:
                                    cond.Values.Add(valstr);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts the localizer and the security properties on ViewBag.
        /// </summary>
        private void SetResources()
        {
            ViewBag.Localizer = _localizer;
            SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, ProjectSettings);
        }

        /// <summary>
        /// Signs the user in with the ASP.NET session id and the configured timeout, where
        /// GetValue&lt;int&gt; gives 0 if the key is absent. It then sets context properties with
        /// an empty datasource and "en-us", sets the manual request context, and sets the
        /// properties again with the user's resolved datasource and LocaleMainCulture from
        /// UserSettings.
        /// </summary>
        private void CreateUserAuthCookie(string username, string datasource)
        {
            IdentityHelper.Signin(this, username, _contextAccessor.HttpContext.Session.Id, _aspConfiguration.GetValue<int>("logintimeout"));
            RequestHelper.SetContextPropertiesForUser(SessionCache, username, "", _contextAccessor.HttpContext.Session.Id, "en-us");
            RequestHelper.SetManualRequestContext(SessionCache, _security, username, _contextAccessor.HttpContext.Session.Id, () => IdentityHelper.Signout(this));

            RequestHelper.SetContextPropertiesForUser(SessionCache, username, _connectionmanager.GetCurrentDatasourceForUser(username, datasource), _contextAccessor.HttpContext.Session.Id, UserSettings[username].MainResourceSettings.LocaleMainCulture);
        }
    }
}
