/*
 * Accepts an extension code in the request body and passes it to the license manager to extend the
 * unactivated period. A 201 response that echoes the code means the extension was accepted.
 * Rejection, an exception or a null body all end in a 400 response.
 */
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ExtensionCodeController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly ILicenseManager _licensemanager;

        public ExtensionCodeController(ISecurity security, ILocalizer localizer, ILicenseManager licensemanager)
        {
            _security = security;
            _localizer = localizer;
            _licensemanager = licensemanager;
        }

        [HttpPost]
        public IActionResult Post([FromBody] string extensioncode)
        {
            // The manual context takes the user and session ids read from the identity, unlike the
            // other controllers, which pass the identity object itself.
            RequestHelper.SetManualRequestContext(SessionCache, _security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity),
                                           () => IdentityHelper.Signout(this));

            try
            {
                // The code is upper-cased first, so case does not matter to the caller. A null
                // body throws here and is turned into a 400 by the catch block.
                bool activated = _licensemanager.ExtendUnactivatedPeriod(extensioncode.ToUpper());

                if (activated)
                {
                    return CreatedAtAction(nameof(Post), new { extensioncode }, extensioncode);
                }
            }
            catch (Exception)
            {
                return BadRequest();
            }

            return BadRequest();
        }
    }
}
