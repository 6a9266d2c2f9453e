/*
 * Lets a signed-in user turn time-based one-time-password two-factor sign-in on or off. Get
 * reports whether the user already has a preshared key and, if not, generates a fresh one for
 * setup. Post then accepts either that new key with a matching code to enable, or a code matching
 * the stored key to disable. The key is stored in or cleared from the user record and persisted
 * through _security.Users.SaveItem.
 */
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using DrasaLio.Collections;
using DrasaLio.Library;

namespace DrasaLio.Web
{
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class TwoFactorAuthController : SQBaseApiController
    {
        Security.ISecurity _security;
        Localization.ILocalizer _localizer;

        public TwoFactorAuthController(Security.ISecurity security, Localization.ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }

        public IActionResult Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

            Security.User user = _security.Users[User.Identity.Name];
            // Enabled defaults to true, so a user who already has a key, or who is not found, is
            // reported as enabled and receives no key.
            TwoFactorAuthModel model = new TwoFactorAuthModel() { Otp = string.Empty, Enabled=true };
            if (user != null)
            {
                // If user doesn't have token (pskhash), generate and return new secret
                if (String.IsNullOrEmpty(user.TwoFactorAuthPSK))
                {
                    // The generated key is only sent to the client here, not saved. It becomes the
                    // user's key only when Post receives it back together with a valid code.
                    model.Psk = TimeSensitivePassCode.GeneratePresharedKey();
                    model.Enabled = false;
                }
            }
            return Ok(model);
        }

        [HttpPost]
        public IActionResult Post(TwoFactorAuthModel model)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

            try
            {
                Security.User user = _security.Users[User.Identity.Name];
                if (user != null)
                {
                    // Enabling: the client sends the key from Get with a code, and the code must
                    // be one of those GetListOfOTPs yields for that key before the key is saved on
                    // the user.
                    if (!String.IsNullOrEmpty(model.Psk) && TimeSensitivePassCode.GetListOfOTPs(model.Psk).Contains(model.Otp))
                    {
                        user.TwoFactorAuthPSK = model.Psk;
                        if (!_security.Users.SaveItem(user))
                        {
                            return BadRequest("Invalid token.");
                        }
                    }
                    else if ((!model.Enabled) && String.IsNullOrEmpty(model.Psk) &&  TimeSensitivePassCode.GetListOfOTPs(user.TwoFactorAuthPSK).Contains(model.Otp))
                    {
                        user.TwoFactorAuthPSK = string.Empty;
                        if (!_security.Users.SaveItem(user))
                        {
                            return BadRequest("Invalid token.");
                        }
                    }
                    else
                    {
                        return BadRequest("Invalid token.");
                    }
                    // return token
                    return CreatedAtAction("Get", new { otp = model.Otp }, model);
                }
                return BadRequest();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
