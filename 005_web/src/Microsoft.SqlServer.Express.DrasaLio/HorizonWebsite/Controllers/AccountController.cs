/*
 * Handles sign-in, sign-out, self-registration, password reset, two-factor codes and external
 * identity provider logins for the web site. Login(GET) first sends the session to setup pages
 * when there is no database or no project. Otherwise it challenges an external scheme, forwards
 * query-string credentials to the POST overload, or renders the form. The POST overload checks IP
 * bans, blocked accounts and license state through Security, LoginAttemptManager and
 * ILicenseManager. CreateUserAuthCookie then issues the identity and stores per-user context in
 * SessionCache. Password and external logins for accounts with a two-factor key go to MFA, which
 * relies on the "MFAUser" session entry written just before.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using DrasaLio.ConnectionManagement;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Mail;
using DrasaLio.Security;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    //This controller manages User accounts
    public class AccountController : SQBaseController
    {


        /// <summary>
        /// Written by InitializeViewBag and only passed on to ViewBag.LogoImage.
        /// </summary>
        private string _logoImagePath;
        /// <summary>
        /// Custom request parameters collected by Login(GET) and copied into the user's
        /// CustomSettings by Login(POST) on success. Because this is an instance field, the POST
        /// overload sees entries only when Login(GET) calls it on the same instance. A form post
        /// handled by a new controller instance starts with it empty.
        /// </summary>
        private readonly Dictionary<string, string> _loginParameters = new Dictionary<string, string>();
        private readonly IConfiguration _aspConfiguration;
        /// <summary>
        /// Only DefaultConnectionString is read, to decide whether Login must redirect to
        /// connection setup.
        /// </summary>
        private readonly DefaultConnectionSettings defaultConnectionSettings;

        private readonly IHostEnvironment _env;
        private readonly DrasaLioContext _db;
        private readonly ILogger<AccountController> _logger;

        /// <summary>
        /// All dependencies come from the container; the connection settings are unwrapped from
        /// IOptions once, here.
        /// </summary>
        public AccountController(IConfiguration aspConfiguration, 
            IOptions<DefaultConnectionSettings> connSettings,
            IHostEnvironment env,
            DrasaLioContext db,
            ILogger<AccountController> logger)
        {
            _aspConfiguration= aspConfiguration;
            _env= env;
            defaultConnectionSettings = connSettings.Value;
            _db= db;
            _logger= logger;
        }



        [AllowAnonymous]
        public ActionResult Login(string returnUrl)
        {
            //make sure the currentProject session setting has been initialized
            if (string.IsNullOrEmpty(SessionCache.GetString("CurrentProject")))
            {
                // GetValue<int> yields 0 when the key is absent, so an unconfigured site stores
                // "0" as the current project.
                SessionCache.SetString("CurrentProject", _aspConfiguration.GetValue<int>("CurrentProject").ToString());
            }

            //Check for a valid database connection
            if (string.IsNullOrEmpty(defaultConnectionSettings.DefaultConnectionString) || _db == null || !_db.Database.CanConnect())
            {
                LoginModel m = new LoginModel();
                m.UserName = "DefaultSettingsAdmin";
                // Signs the session in as a built-in "DefaultSettingsAdmin" identity holding the
                // Administrator role, using the configured logintimeout, before redirecting to
                // connection setup.
                IdentityHelper.Signin(this, m.UserName, HttpContext.Session.Id, _aspConfiguration.GetValue<int>("logintimeout"), new[] { "Administrator" });
                return RedirectToAction("Index", "SetupConnection");
            }

            // The database is reachable but holds no project rows, so the same administrator
            // sign-in is done and the user is sent to project creation instead.
            if (!_db.Projects.Any())
            {
                LoginModel m = new LoginModel();
                m.UserName = "DefaultSettingsAdmin";
                IdentityHelper.Signin(this, m.UserName, HttpContext.Session.Id, _aspConfiguration.GetValue<int>("logintimeout"), new[] { "Administrator" });
                return RedirectToAction("CreateProject", "SetupConnection");
            }



            //initialize ViewBag values
            InitializeViewBag(returnUrl);

            // Model for the rendered form only; the query-credential path builds its own model
            // below.
            LoginModel lm = new LoginModel();

            //First, check for and validate a raw query string for UN and PW information
            RequestParameterHelper requestParameters = new RequestParameterHelper(this, ProjectSettings, UserSettings);

            // Both values are needed. When present they bypass the ADFS and OpenID redirects, so
            // query credentials take precedence over external sign-in.
            bool hasUserInfoInQuery = !string.IsNullOrEmpty(requestParameters.UserName) && !string.IsNullOrEmpty(requestParameters.Password);

            // Case-insensitive match. A returnUrl containing "/account/logoff" is dropped by
            // redirecting to Login with no returnUrl, so a successful login never lands on the
            // logoff route.
            if (returnUrl is not null && returnUrl.ToLowerInvariant().Contains("/account/logoff"))
            {
                return RedirectToAction("Login");
            }

            // ADFS is tested before OpenID, so when both are configured WsFederation wins.
            if (!string.IsNullOrEmpty(ProjectSettings.ADFSMetadataAddress) && !hasUserInfoInQuery)
            {
                _logger.LogInformation("Redirecting to ExternalLogin route (ADFS)");
                // A direct method call, so ExternalLogin's HttpPost attribute plays no part; the
                // result is the Challenge it builds.
                return this.ExternalLogin("WsFederation");
            }

            if (!string.IsNullOrEmpty(ProjectSettings.OpenIdAuthority) && !hasUserInfoInQuery)
            {
                _logger.LogInformation("Redirecting to ExternalLogin route (Open Id Connect)");
                return this.ExternalLogin("OpenIdConnect");
            }


            //add custom parameters
            foreach (KeyValuePair<string, string> kvp in requestParameters.CustomParameters)
            {
                // Dictionary.Add throws ArgumentException if the same key is already present in
                // _loginParameters.
                _loginParameters.Add(kvp.Key, kvp.Value);
            }

            //Populate login model with DataSources
            IConnectionManager connManager = HttpContext.RequestServices.GetService<IConnectionManager>();
            // Select is deferred; the projection runs when the view enumerates the list.
            lm.Datasources = connManager.DataSources.Select(x => new SelectListItem
            {
                Value = x.Name,
                Text = x.Description
            });

            // Same test as hasUserInfoInQuery: both a user name and a password must be supplied.
            if (!string.IsNullOrEmpty(requestParameters.UserName) && !string.IsNullOrEmpty(requestParameters.Password))
            {
                LoginModel model = new LoginModel
                {
                    UserName = requestParameters.UserName,
                    Password = requestParameters.Password
                };

                // Without an explicit data source the first entry of DataSources is used, which
                // needs at least one configured data source.
                if (!string.IsNullOrEmpty(requestParameters.Datasource))
                {
                    model.Datasource = requestParameters.Datasource;
                }
                else
                {
                    //get the first data source item
                    model.Datasource = connManager.DataSources[0].Name;
                }

                // Guid.Empty means no report was requested.
                if (requestParameters.ReportToRun != Guid.Empty)
                {
                    model.ReportToRun = requestParameters.ReportToRun;

                    // Filter values are kept in SessionCache under ReportToRunValues so they
                    // survive until the report is opened after sign-in.
                    if (requestParameters.FilterValues.Count > 0)
                    {
                        //store the filter values for later
                        RequestHelper.SetContextPropertyValue<Dictionary<Guid, string>>(
                            SessionCache, User.Identity, requestParameters.FilterValues,
                            ContextPropertyTypes.ReportToRunValues, string.Empty);
                    }
                }

                // Calls the POST overload directly, so its redirect or Login view becomes this
                // response and _loginParameters filled above is still visible to it.
                return Login(model, returnUrl);
            }

            ILicenseManager licenseManager = HttpContext.RequestServices.GetService<ILicenseManager>();

            // A license problem only adds a warning; the form is still rendered. DemoExpired gets
            // its own message, every other non-Valid state the generic one.
            if (licenseManager.LicenseProblem is not Licensing.LicenseValidation.Valid)
            {
                string errMsg = licenseManager.LicenseProblem is Licensing.LicenseValidation.DemoExpired ? Localizer.LanguageResources["demoExpiredError"] : Localizer.LanguageResources["licenseProblemError"];
                ModelState.AddModelError("", errMsg);
            }

            return View(lm);
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult Login(LoginModel model, string returnUrl)
        {

            // The remote address is the key for ban tracking and failed-attempt recording below.
            IPAddress ipAddress = this.Request.HttpContext.Connection.RemoteIpAddress;
            this._logger.LogInformation($"Starting login process for user {model.UserName} and session {this.HttpContext.Session.Id} from IP Address {ipAddress}");

            // Validate the username/password parameters 
            if (this.Request.Headers.ContainsKey(HeaderNames.UserAgent))
            {
                StringValues ua = this.Request.Headers[HeaderNames.UserAgent];

                // Logs every User-Agent header value, passed as a string array.
                _logger.LogInformation("UA: {0}", (string[])ua);
            }

            InitializeViewBag(returnUrl);

            // Default message. Later branches overwrite it for known outcomes, and any path that
            // sets nothing shows this unknown-error text.
            string errMsg = Localizer.LanguageResources["unknownLoginError"];

            IConnectionManager connectionManager = HttpContext.RequestServices.GetService<IConnectionManager>();
            ILicenseManager licenseManager = HttpContext.RequestServices.GetService<ILicenseManager>();

            // Checked before any credential test, so a banned address never reaches Security.Login
            // and adds no further recorded attempts.
            if (LoginAttemptManager.IsIpAddressBanned(SessionCache, ipAddress, ProjectSettings.MaxLoginAttempts))
            {
                ModelState.AddModelError("", Localizer.LanguageResources["loginAttemptLimitReachedCaption"]);
                this._logger.LogError($"An attempt was made to log in from banned ip {ipAddress}");
                return View(model);
            }

            // ToUpper makes the check case-insensitive ("system", "System" and "SYSTEM" are all
            // refused); a null user name skips it.
            if (model.UserName?.ToUpper() == "SYSTEM")
            {
                ModelState.AddModelError("", errMsg);
                //Populate login model with DataSources
                model.Datasources = connectionManager.DataSources.Select(x => new SelectListItem
                {
                    Value = x.Name,
                    Text = x.Description
                });
                this._logger.LogError("An attempt was made to log in using the SYSTEM account.");
                return View(model);
            }

            // Abort if a fake password is used, which is how external accounts are signed in
            if (!string.IsNullOrWhiteSpace(model.Password) && model.Password.Contains(IdentityHelper.ExternalLoginUserIdentifier))
            {
                ModelState.AddModelError("", errMsg);
                model.Datasources = connectionManager.DataSources.Select(x => new SelectListItem
                {
                    Value = x.Name,
                    Text = x.Description
                });
                this._logger.LogError($"An invalid login request was made.");
                return View(model);
            }

            // An invalid model or null user name skips straight to the common error exit with the
            // unknown-error message.
            if (ModelState.IsValid && model.UserName is not null)
            {
                // User names are upper-cased before every Security.Users and UserSettings lookup,
                // e.g. "jdoe" becomes "JDOE".
                model.UserName = model.UserName.ToUpper();

                LoginResult loginResult = Security.Login(model.UserName, model.Password);

                // Only a wrong user name or password is recorded against the IP address; these
                // records feed IsIpAddressBanned together with MaxLoginAttempts.
                if (loginResult is LoginResult.UserNotFound or LoginResult.IncorrectPassword)
                {
                    errMsg = Localizer.LanguageResources["wrongUsernamePasswordError"];
                    LoginAttemptManager.RecordLoginAttempt(SessionCache, ipAddress);
                }

                if (loginResult is LoginResult.TooManyUsers)
                {
                    errMsg = Localizer.LanguageResources["maximumUsersError"];
                }

                // The existing session is logged out and the login retried once. If the retry
                // fails, errMsg still holds the already-logged-in text unless a later branch
                // replaces it.
                if (loginResult == LoginResult.UserAlreadyLoggedIn)
                {
                    this._logger.LogInformation($"User {model.UserName} is already logged in. Attempting logout. Note that logout will fail for users logged in under a different process.");
                    errMsg = Localizer.LanguageResources["userAlreadyLoggedInError"];
                    //force logout
                    Security.Logout(Security.Users[model.UserName]);
                    loginResult = Security.Login(model.UserName, model.Password);
                }

                User user = Security.Users[model.UserName];

                // Full sign-in needs both a successful result and a Valid license; anything else
                // falls through to the branches below.
                if (loginResult is LoginResult.Success && licenseManager.LicenseProblem is Licensing.LicenseValidation.Valid)
                {
                    foreach (string s in _loginParameters.Keys)
                    {
                        // Copies each custom request parameter into the user's settings, replacing
                        // any value already stored under the same key.
                        UserSettings[model.UserName].CustomSettings[s] = _loginParameters[s];
                    }

                    // For a two-factor account no auth cookie is issued here. The session records
                    // who passed the password step, and MFA(POST) later requires that name before
                    // signing in.
                    if (user is not null && !string.IsNullOrEmpty(user.TwoFactorAuthPSK))
                    {
                        HttpContext.Session.SetString("MFAUser", model.UserName);
                        return MFA(model.UserName);
                    }

                    // Issues the authentication identity with the user's role names and sets up
                    // the per-user request context.
                    CreateUserAuthCookie(model, user.Roles.Select(x => x.Name).ToArray());

                    //check to see if a report was specified via querystring and route to it if possible.
                    if (model.ReportToRun != Guid.Empty)
                    {
                        // The requested report id is stored so it can be routed to after sign-in.
                        RequestHelper.SetContextPropertyValue<Guid>(
                            SessionCache, User.Identity, model.ReportToRun, ContextPropertyTypes.ReportToRun, string.Empty);
                    }

                    if (!string.IsNullOrEmpty(Security.Users[model.UserName].TwoFactorAuthPSK))
                    {
                        return RedirectToAction("Start", "Home");
                    }

                    // LocalRedirect only accepts local URLs; ASP.NET Core throws
                    // InvalidOperationException for an absolute external returnUrl.
                    return returnUrl is null ? RedirectToAction("Start", "Home") : LocalRedirect(returnUrl);
                }

                // With a Valid license and UserLimitReached the user is signed in, but only
                // administrators are redirected to Studio. Others continue to the common error
                // exit with whatever errMsg holds.
                if (licenseManager.LicenseProblem is Licensing.LicenseValidation.Valid && loginResult is LoginResult.UserLimitReached)
                {
                    CreateUserAuthCookie(model, user.Roles.Select(x => x.Name).ToArray());

                    if (Security.CurrentUser.IsInRole(Security.AdministratorRole))
                    {
                        return RedirectToAction("Index", "Studio");
                    }
                }

                //The license is not valid.

                if (licenseManager.LicenseProblem is not Licensing.LicenseValidation.Valid)
                {
                    
                    // Under a non-Valid license, Success or TooManyUsers still signs the user in.
                    // Administrators are sent to Setup on an expired demo, or otherwise get the
                    // maximum-users message plus a setup link. Everyone else gets the license
                    // message.
                    if (loginResult is LoginResult.Success or LoginResult.TooManyUsers)
                    {
                        //only administrators can login in Invalid license state
                        CreateUserAuthCookie(model, user.Roles.Select(x => x.Name).ToArray());

                        if (Security.CurrentUser.IsInRole(Security.AdministratorRole))
                        {

                            if (licenseManager.LicenseProblem is Licensing.LicenseValidation.DemoExpired)
                            {
                                return RedirectToAction("Setup", "Setup");
                            }
                            errMsg = Localizer.LanguageResources["maximumUsersError"];

                            ViewBag.SetupLink = Url.Action("Setup", "Setup");
                            ViewBag.SetupCaption = Localizer.LanguageResources["goToSetupCaption"];

                        }
                        else
                        {
                            errMsg = licenseManager.LicenseProblem is Licensing.LicenseValidation.DemoExpired ? Localizer.LanguageResources["demoExpiredError"] : Localizer.LanguageResources["licenseProblemError"];
                        }

                    }
                }
            }


            // Common failure exit: adds errMsg and refills the data source list, which the form
            // needs to render again.
            ModelState.AddModelError("", errMsg);
            //Populate login model with DataSources
            model.Datasources = connectionManager.DataSources.Select(x => new SelectListItem
            {
                Value = x.Name,
                Text = x.Description
            });

            // The view is named explicitly and gets the same model back, so the entered user name
            // is kept on the form.
            return View("Login", model);
        }

        [HttpPost]
        public async Task LogOff()
        {
            // Ends the application session first, then signs out of the local cookie schemes.
            _logger.LogInformation("Standard logout requested for user {0}",User.Identity.Name);

            InitializeViewBag("");
            Security.Logout(Security.Users[User.Identity.Name]);
            // Default target is the app root under the path base, e.g. "/reports/" when hosted at
            // /reports; a configured LogOffRedirect replaces it.
            string redirect = Request.PathBase + "/";
            if (!string.IsNullOrEmpty(ProjectSettings.LogOffRedirect))
            {
                redirect = ProjectSettings.LogOffRedirect;
            }
            // The same RedirectUri goes to both cookie schemes, and to OpenIdConnect only when an
            // OpenID authority is configured.
            await HttpContext.SignOutAsync("Cookies", new AuthenticationProperties { RedirectUri = redirect});
            await HttpContext.SignOutAsync("ExternalCookie", new AuthenticationProperties { RedirectUri = redirect });

            if (!string.IsNullOrEmpty(ProjectSettings.OpenIdAuthority))
            {
                await HttpContext.SignOutAsync("OpenIdConnect", new AuthenticationProperties { RedirectUri = redirect });
            }
        }

        [AllowAnonymous]
        public ActionResult Error()
        {
            return View();
        }

        [AllowAnonymous]
        public ActionResult Register()
        {
            // Registration is refused with Forbid unless UsersCanRegister passes.
            if (!UsersCanRegister())
            {
                return Forbid();
            }

            ViewBag.Localizer = Localizer;
            RegisterModel model = new RegisterModel();
            return View(model);
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult Register(RegisterModel model)
        {
            ViewBag.Localizer = Localizer;

            if (!UsersCanRegister())
            {
                return Forbid();
            }

            // Default message, kept when saving or mailing throws.
            string errMsg = Localizer.LanguageResources["errorDuringRegistration"];

            if (ModelState.IsValid)
            {
                //check to see if the email is already registered
                User existingUser = Security.Users.Where(x => x.Name == model.EmailAddress).SingleOrDefault();

                if (existingUser is not null)
                {
                    errMsg = Localizer.LanguageResources["userAlreadyRegistered"];
                }
                else
                {
                    try
                    {
                        // A password rejected by CheckPassword stops registration with the
                        // leaked-password message before any user is created.
                        if (!SecurityFunctions.CheckPassword(model.Password))
                        {
                            ModelState.AddModelError("", Localizer.LanguageResources["leakedPasswordCaption"]);
                            return View(model);
                        }

                        // The user is created, given a license type, e-mail and password, and
                        // saved before any mail is sent.
                        User user = Security.Users.New(model.EmailAddress);
                        // Every self-registered account receives the UserWithMassEmail license
                        // type.
                        user.LicenseType = Licensing.UserLicenseType.UserWithMassEmail;
                        user.Email = model.EmailAddress;
                        user.SetPlainTextPassword(model.Password);
                        Security.Users.SaveItem(user);

                        #region notifications

                        //Email user that created the account

                        StringBuilder emailBody = new StringBuilder();
                        emailBody.AppendLine(Localizer.LanguageResources["userRegisteredEmailBody"]);
                        emailBody.AppendLine(Localizer.LanguageResources["usernameCaption"] + ": " + model.EmailAddress);

                        Mail.Mail mail = new Mail.Mail(ProjectSettings.DemoEmailFromAddress, ProjectSettings.DemoEmailFromName, ProjectSettings.DemoEmailSMTPServer, ProjectSettings.DemoEmailSMTPPort, ProjectSettings.DemoEmailUseSSL,
                            ProjectSettings.DemoEmailUserName, ProjectSettings.DemoEmailPassword, MailTransportType.SMTP) { Body = emailBody.ToString(), Subject = Localizer.LanguageResources["userRegisteredEmailSubject"] + ProjectSettings.ApplicationName };

                        mail.To.Add(model.EmailAddress);
                        // If this send throws, the sales mail and the redirect are skipped. The
                        // saved account remains and the form is shown with the registration error.
                        mail.Send();

                        //send sales an email
                        if (!string.IsNullOrWhiteSpace(ProjectSettings.SalesEmail))
                        {
                            StringBuilder salesEmailBody = new StringBuilder();
                            salesEmailBody.AppendLine(Localizer.LanguageResources["userRegisteredSalesEmailBody"]);
                            salesEmailBody.AppendLine(Localizer.LanguageResources["emailAddressCaption"] + ": " + model.EmailAddress);
                            salesEmailBody.AppendLine(Localizer.LanguageResources["companyCaption"] + ": " + model.Company);
                            salesEmailBody.AppendLine(Localizer.LanguageResources["contactCaption"] + ": " + model.Contact);
                            salesEmailBody.AppendLine(Localizer.LanguageResources["phoneNumberCaption"] + ": " + model.Phone);

                            Mail.Mail salesMail = new Mail.Mail(ProjectSettings.DemoEmailFromAddress, ProjectSettings.DemoEmailFromName, ProjectSettings.DemoEmailSMTPServer, ProjectSettings.DemoEmailSMTPPort, ProjectSettings.DemoEmailUseSSL,
                                ProjectSettings.DemoEmailUserName, ProjectSettings.DemoEmailPassword, MailTransportType.SMTP)
                            {
                                Body = salesEmailBody.ToString(),
                                Subject = Localizer.LanguageResources["userRegisteredEmailSubject"] + ProjectSettings.ApplicationName
                            };

                            salesMail.To.Add(ProjectSettings.SalesEmail);
                            salesMail.Send();

                        }

                        #endregion

                        return RedirectToAction("Login", "Account");
                    }
                    catch (Exception ex)
                    {
                        // The logged settings list sender, port, server, SSL flag and SMTP user
                        // name, but not the SMTP password.
                        _logger.LogError(ex, "An error occurred while trying to send a registration email to: " + model.EmailAddress);
                        _logger.LogError("Email settings: " + ProjectSettings.DemoEmailFromAddress + " " + ProjectSettings.DemoEmailFromName
                        + " " + ProjectSettings.DemoEmailSMTPPort.ToString() + " " + ProjectSettings.DemoEmailSMTPServer + " " + ProjectSettings.DemoEmailUseSSL.ToString() + " " + ProjectSettings.DemoEmailUserName);
                    }
                }
            }
            else
            {
                errMsg = Localizer.LanguageResources["requiredFieldsMissing"];
            }

            ModelState.AddModelError("", errMsg);
            return View(model);
        }

        private bool UsersCanRegister()
        {
            // Registration needs the feature flag plus a sender address and SMTP server, because
            // every registration sends mail.
            return ProjectSettings.UsersCanRegister && !string.IsNullOrWhiteSpace(ProjectSettings.DemoEmailFromAddress) && !string.IsNullOrWhiteSpace(ProjectSettings.DemoEmailSMTPServer);
        }

        /// <summary>
        /// Signs the user in, then sets up the session context in a fixed order. The first
        /// SetContextPropertiesForUser call passes an empty data source and "en-us" before
        /// SetManualRequestContext. The second passes the data source resolved by
        /// GetCurrentDatasourceForUser and the user's LocaleMainCulture.
        /// </summary>
        private void CreateUserAuthCookie(LoginModel model, string[] roles)
        {
            RequestHelper.Logger = _logger;

            IConnectionManager connectionManager = HttpContext.RequestServices.GetService<IConnectionManager>();

            // Uses the configured logintimeout and the current session id, like the setup-admin
            // sign-in in Login.
            IdentityHelper.Signin(this, model.UserName, HttpContext.Session.Id, _aspConfiguration.GetValue<int>("logintimeout"), roles);

            // Set the context properties for this user.
            RequestHelper.SetContextPropertiesForUser(SessionCache, model.UserName, string.Empty,
                HttpContext.Session.Id, "en-us");

            // The callback handed over here signs this controller's user out.
            RequestHelper.SetManualRequestContext(SessionCache, Security, model.UserName, HttpContext.Session.Id, () => IdentityHelper.Signout(this));

            // Set the specified datasource. Will be defaulted if not applicable.
            RequestHelper.SetContextPropertiesForUser(SessionCache, model.UserName, connectionManager.GetCurrentDatasourceForUser(model.UserName, model.Datasource),
                HttpContext.Session.Id, UserSettings[model.UserName].MainResourceSettings.LocaleMainCulture);

            //set the current project.

            try
            {
                // Any exception is swallowed, so a failed configuration read or cache write never
                // fails a sign-in that already succeeded.
                SessionCache.SetString("CurrentProject", _aspConfiguration.GetValue<int>("CurrentProject").ToString());
            }
            catch (Exception)
            { }
        }





        /// <summary>
        /// Every action that returns a view calls this first, so the layout always has the logo,
        /// localizer, registration flag and external-provider flags.
        /// </summary>
        private void InitializeViewBag(string returnUrl)
        {
            //initialize ViewBag values
            if (! string.IsNullOrEmpty(ProjectSettings.LogoImage))
            {
                // Path.GetFileName keeps only the file name, e.g. "branding/logo.png" becomes
                // "~/images/logo.png".
                _logoImagePath = "~/images/" + Path.GetFileName(ProjectSettings.LogoImage);
            }
            else
            {
                _logoImagePath = "~/images/hr-banner.png";
            }
            ViewBag.LogoImage = _logoImagePath;
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.Localizer = Localizer;
            ViewBag.UsersCanRegister = UsersCanRegister();
            ViewBag.ProjectSettings = ProjectSettings;

            ViewBag.ShowGoogleAuth = !string.IsNullOrEmpty(ProjectSettings.GoogleClientID);
            ViewBag.ShowFacebookAuth = !string.IsNullOrEmpty(ProjectSettings.FacebookAppID);
            ViewBag.ShowTwitterAuth = !string.IsNullOrEmpty(ProjectSettings.TwitterConsumerKey);

            // The combined flag is true when any one of the three providers has a configured key.
            ViewBag.ShowThirdPartyAuth = ViewBag.ShowGoogleAuth || ViewBag.ShowFacebookAuth || ViewBag.ShowTwitterAuth;
        }

        [AllowAnonymous]
        public ActionResult ForgotPassword()
        {

            InitializeViewBag(string.Empty);

            if (!ProjectSettings.AllowPasswordResets)
            {
                // Disabled resets throw instead of returning a view; the ViewBag is already
                // initialised at this point.
                throw new Exception("Password reset is not allowed");
            }

            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult ForgotPassword(ForgotPasswordModel model)
        {
            InitializeViewBag(string.Empty);

            // Upper-casing matches the stored user-name form used by Login.
            model.Username = model.Username.ToUpper();

            // Disabled resets, an unknown user, a user without e-mail and a failed send all end
            // with the same "Unable to complete request" message.
            if (ModelState.IsValid && ProjectSettings.AllowPasswordResets)
            {
                User user = Security.Users[model.Username];

                if (user is not null)
                {
                    if (!string.IsNullOrEmpty(user.Email))
                    {
                        // Send user an email with a token to reset password
                        try
                        {
                            string returnToken = user.GeneratePasswordResetToken();

                            // Passing "https" makes Url.Action return an absolute URL. The rt and
                            // user values match the parameters of the ResetPassword GET action.
                            string returnUrl = Url.Action("ResetPassword",
                                "Account",
                                new { rt = returnToken, user = model.Username }, "https");

                            string emailSubject = ProjectSettings.ApplicationName + " reset request";
                            string emailBody = "Click the following link to reset your password: " + returnUrl;

                            Mail.Mail mail = new Mail.Mail(ProjectSettings.DemoEmailFromAddress, ProjectSettings.DemoEmailFromName, ProjectSettings.DemoEmailSMTPServer, ProjectSettings.DemoEmailSMTPPort, ProjectSettings.DemoEmailUseSSL,
                                ProjectSettings.DemoEmailUserName, ProjectSettings.DemoEmailPassword, MailTransportType.SMTP) { Body = emailBody, Subject = emailSubject };

                            mail.To.Add(user.Email);
                            mail.Send();

                            return RedirectToAction("Login", "Account");
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex.ToString());
                            ModelState.AddModelError("", "Unable to complete request");
                            return View(model);
                        }

                    }
                }
            }

            ModelState.AddModelError("", "Unable to complete request");
            return View(model);
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult ResetPassword(ResetPasswordModel model)
        {
            InitializeViewBag(string.Empty);

            // Mismatch and empty-password checks run before the token is examined.
            if (model.Password != model.ConfirmPassword)
            {
                ModelState.AddModelError("", Localizer.LanguageResources["passwordsDoNotMatchError"]);
                return View(model);
            }

            if (string.IsNullOrEmpty(model.Password))
            {
                ModelState.AddModelError("", Localizer.LanguageResources["requiredFieldsMissing"]);
                return View(model);
            }

            if (ModelState.IsValid)
            {
                // An unknown user, a failed token check or a save exception all return the form
                // without an added error message.
                User returnedUser = Security.Users[model.User];

                if (returnedUser is not null)
                {
                    // Only a validated token lets the new password be checked and saved.
                    bool tokenValidated = returnedUser.ValidatePasswordResetToken(model.ReturnToken);

                    // If they match, then reset the password
                    bool passwordReset = false;
                    if (tokenValidated && model.Password == model.ConfirmPassword)
                    {
                        try
                        {
                            // A rejected password keeps the old one and shows the leaked-password
                            // message.
                            if (!SecurityFunctions.CheckPassword(model.Password))
                            {
                                ModelState.AddModelError("", Localizer.LanguageResources["leakedPasswordCaption"]);
                                return View(model);
                            }

                            returnedUser.SetPlainTextPassword(model.Password);
                            Security.Users.SaveItem(returnedUser);
                            passwordReset = true;
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex.ToString());
                        }
                    }

                    if (passwordReset)
                    {
                        return RedirectToAction("Login", "Account");
                    }
                }
            }

            return View(model);
        }

        [AllowAnonymous]
        public ActionResult ResetPassword(string rt, string user)
        {
            InitializeViewBag(string.Empty);

            // Carries rt and user from the e-mailed link into the model that the POST overload
            // reads as ReturnToken and User.
            ResetPasswordModel model = new() { User = user, ReturnToken = rt };


            return View(model);
        }

        /// <summary>
        /// NonAction keeps this off the routing table; it is only called from Login(POST) and
        /// ExternalLoginCallback after "MFAUser" has been set. An empty user name gives BadRequest.
        /// </summary>
        [AllowAnonymous]
        [NonAction]
        public ActionResult MFA(string username)
        {
            InitializeViewBag(string.Empty);

            if (!string.IsNullOrEmpty(username))
            {
                MFAModel model = new() { User = username };
                return View("MFA", model);
            }

            return BadRequest();
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult MFA(MFAModel model)
        {
            // The request context is built from the current identity, because no auth cookie has
            // been issued yet at this step.
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            User user = Security.Users[model.User];

            // Sign-in needs all three: a known user, a session "MFAUser" matching that user
            // case-insensitively, and a submitted code found in the list GetListOfOTPs returns for
            // the user's key.
            if (user is not null && string.Equals(HttpContext.Session.GetString("MFAUser"), user.Name, StringComparison.OrdinalIgnoreCase) && TimeSensitivePassCode.GetListOfOTPs(user.TwoFactorAuthPSK).Contains(model.TwoFactorAuthToken))
            {
                CreateUserAuthCookie(new LoginModel { UserName = model.User }, user.Roles.Select(x => x.Name).ToArray());
                return RedirectToAction("Start", "Home");
            }

            // Any failed check sends the user back to Login without an error message.
            return RedirectToAction("Login");
        }

        #region external auth support
        [AllowAnonymous]
        [HttpPost]
        public ActionResult ExternalLogin(string provider)
        {
            // External sign-ins always end at Home/Start, which is carried through the callback
            // URL as returnUrl.
            string returnUrl = Url.Action("Start", "Home");
            AuthenticationProperties properties = new AuthenticationProperties { RedirectUri = Url.Action("ExternalLoginCallback", new { returnUrl }) };

            // Challenge hands control to the named scheme's handler; the provider's response comes
            // back through ExternalLoginCallback.
            return Challenge(properties, provider);

        }

        [AllowAnonymous]
        public async Task<ActionResult> ExternalLoginCallback(string returnUrl)
        {
            // An empty returnUrl falls back to the app root.
            if (string.IsNullOrEmpty(returnUrl))
            {
                returnUrl = "~/";
            }

            // Reads the identity the external handler stored under the "ExternalCookie" scheme.
            AuthenticateResult u = await HttpContext.AuthenticateAsync("ExternalCookie");
            AuthenticateResult loginInfo = u;


            LoginModel lm = new LoginModel();

            if (loginInfo is null)
            {
                return RedirectToAction("Login");
            }

            // Sign in the user with this external login provider if the user already has a login.

            Claim claim = loginInfo.Principal.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");

            if (claim is not null)
            {
                lm.UserName = claim.Value.Replace(" ", "");
            }

            claim = loginInfo.Principal.FindFirst("name");

            if (claim is not null)
            {
                lm.UserName = claim.Value.Replace(" ", "");
            }

            claim = loginInfo.Principal.FindFirst("preferred_username");

            if (claim is not null)
            {
                lm.UserName = claim.Value;
            }

            string email = string.Empty;
            claim = loginInfo.Principal.FindFirst("email");
            if (claim is not null)
            {
                email = claim.Value;
            }



            string tenant  =string.Empty;
            // "reporting_tenant" takes precedence; "tenant" is read only when it is absent.
            claim = loginInfo.Principal.FindFirst("reporting_tenant");
            if (claim is null)
            {
                claim = loginInfo.Principal.FindFirst("tenant");
            }
            if (claim is not null)
            {
                tenant = claim.Value;
                _logger.LogInformation("Tenant value detected: {0}", tenant);
            }

           
            string[] roles = null;
            claim = loginInfo.Principal.FindFirst("reporting_roles");
            if (claim is not null && !string.IsNullOrEmpty(claim.Value))
            {
                _logger.LogInformation("Reporting roles detected: {0}", claim);
                // Split on commas without trimming: "Sales,Admin" gives ["Sales","Admin"], while
                // "Sales, Admin" keeps a leading space on " Admin". Roles stay null when the claim
                // is missing or empty.
                roles = claim.Value.Split(',');
            }
            else
            {
                _logger.LogInformation("No reporting_roles claim included.");
            }

            try
            {
                _logger.LogInformation("Logging in external user: {0}", lm.UserName);
                // Creates the user when needed and logs them into Security with the e-mail, tenant
                // and roles. Any exception ends at the Error view.
                IdentityHelper.CreateUserIfNecessaryAndLogin(lm.UserName, Security, ProjectSettings, _logger, email, tenant, roles);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during external authentication attempt");
                return RedirectToAction("Error");
            }

            User user = Security.Users[lm.UserName];
            // Two-factor accounts are diverted to the code prompt before any auth cookie is
            // issued, as in Login(POST).
            if (user is not null && !string.IsNullOrEmpty(user.TwoFactorAuthPSK))
            {
                HttpContext.Session.SetString("MFAUser", user.Name);
                return MFA(user.Name);
            }

            // The LoginModel here has no Datasource, so CreateUserAuthCookie lets
            // GetCurrentDatasourceForUser choose one.
            CreateUserAuthCookie(lm, user.Roles.Select(x => x.Name).ToArray());

            // Uses Redirect rather than LocalRedirect, so returnUrl is not limited to local URLs
            // here.
            return Redirect(returnUrl);


        }
        

        #endregion


    }

}
