/*
 * Lets administrators view, reload and activate licenses. Each action first sets the request
 * context from the user and session IDs in the caller's identity, then requires the administrator
 * role. Post does nothing for a serial that is already held. With no activation code it activates
 * online; otherwise it adds the license offline. A failed activation is logged and answered with a
 * localized message for the activation result.
 */
using System;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.Localization;
using DrasaLio.Licensing;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class LicensesController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly ILicenseManager _licensemanager;
        private readonly ILogger _logger;

        public LicensesController(ISecurity security, ILocalizer localizer, ILicenseManager licensemanager, ILogger<LicensesController> logger)
        {
            _security = security;
            _localizer = localizer;
            _licensemanager = licensemanager;
            _logger = logger;
        }

        [HttpGet]
        public LicenseManagerModel Get()
        {
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => IdentityHelper.Signout(this));

            //Check Authorization
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                return null;

            // Non-administrators get null, which ASP.NET Core's default output formatters send as
            // 204 No Content.
            return new LicenseManagerModel(_licensemanager, _localizer);
        }

        [HttpGet("reload")]
        public IActionResult Reload()
        {
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => IdentityHelper.Signout(this));

            //Check Authorization
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                return Forbid();

            // Only the concrete LicenseManager can reload; any other ILicenseManager leaves its
            // licenses as they are and still answers 200.
            if(_licensemanager is DrasaLio.Licensing.LicenseManager)
                ((DrasaLio.Licensing.LicenseManager)_licensemanager).ReloadLicenses();

            return Ok();
        }

        /// <summary>
        /// AllowAnonymous only lifts the authentication requirement; the administrator check inside
        /// still decides access.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public IActionResult Post(LicenseModel licensemodel)
        {
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => IdentityHelper.Signout(this));

            try
            {
                //Check Authorization
                if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                    return Forbid();

                //Validate that we haven't recattached a valid license
                var license = _licensemanager.Licenses.Where(x => x.SerialNumber == licensemodel.SerialNumber).SingleOrDefault();
                // A serial already among the loaded licenses answers 200 without activating again;
                // SingleOrDefault throws if two licenses share it, and the catch turns that into a
                // 400.
                if (license != null)
                    return Ok();

                //Skip the checks for an online activation
                LicenseActivationResult result = LicenseActivationResult.TransmissionError;
                // A null or empty activation code means online activation; otherwise AddLicense
                // checks the code offline, and a false return is reported as ExpiredKey.
                if (String.IsNullOrEmpty(licensemodel.ActivationCode))
                {
                    result = _licensemanager.ActivateOnline(licensemodel.SerialNumber, "PLACEHOLDER Company", "PLACEHOLDER contact", "PLACEHOLDER email", ProjectSettings.ApplicationName, AppSettings.Version, true);
                }
                else if (_licensemanager.AddLicense(licensemodel.ActivationCode, licensemodel.SerialNumber))
                {
                    result = LicenseActivationResult.Success;
                }
                else
                {
                    result = LicenseActivationResult.ExpiredKey;
                }
                //Return the appropriate success or failure code
                if (result == LicenseActivationResult.Success)
                {
                    // Success answers 201 pointing at Get, with the serial number as the route
                    // value and the posted model as the body.
                    return CreatedAtAction("Get", new { id = licensemodel.SerialNumber }, licensemodel);
                }
                else
                {
                    _logger.Error("Activation failed for serial: " + licensemodel.SerialNumber + " Reason: " + result.ToString());

                    // Finds the localized text of the enum member equal to result; for ExpiredKey,
                    // that member's localized message becomes the 400 body.
                    string errormessage = _localizer.GetLocalizedEnumMembers(typeof(LicenseActivationResult)).Where(x => (LicenseActivationResult)x.Value == result).SingleOrDefault().LocalizedString;
                    return BadRequest(errormessage);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from activation, is answered with its message as a
                // 400.
                return BadRequest(e.Message);
            }
        }
    }
}
