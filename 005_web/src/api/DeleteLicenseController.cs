/*
 * Removes a license by serial number and is allowed only for the administrator role. Unlike the
 * other endpoints, it sets the request context manually from the user and session IDs read off the
 * identity, passing the injected security service.
 */
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class DeleteLicenseController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly ILicenseManager _licensemanager;

        public DeleteLicenseController(ISecurity security, ILocalizer localizer, ILicenseManager licensemanager)
        {
            _security = security;
            _localizer = localizer;
            _licensemanager = licensemanager;
        }

        [HttpPost]
        public IActionResult Post(LicenseModel licensemodel)
        {
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => { IdentityHelper.Signout(this); });

            // Non-administrators get 403 before the license manager is touched.
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                return Forbid();
            
            // A false result from RemoveLicense becomes 400; on success the posted model is echoed
            // back with 201.
            if (!_licensemanager.RemoveLicense(licensemodel.SerialNumber))
                return BadRequest();

            return CreatedAtAction(nameof(Post), new { licensemodel.SerialNumber }, licensemodel);
        }
    }
}
