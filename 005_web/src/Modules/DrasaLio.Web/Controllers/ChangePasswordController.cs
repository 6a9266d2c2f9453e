/*
 * Lets the current user change their password, with response caching disabled. The request context
 * is set first. A missing current user or no access to the change-password resource gives a bare
 * 400. The new password is then checked before the old one is verified. A rejected new password
 * returns the localized "leakedPasswordCaption" text. Success gives 201, and any other outcome
 * gives 400.
 */
using DrasaLio.Library;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using DrasaLio.Localization;
using Microsoft.AspNetCore.Http;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ChangePasswordController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;

        public ChangePasswordController(ISecurity security, ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }

        [HttpPost()]
        public IActionResult Post(ChangePasswordModel changePassword)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            // Must follow SetRequestContext, which supplies the request's identity and session to
            // security.
            if (_security.CurrentUser == null)
            {
                return BadRequest();
            }

            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.ChangePasswordResourceName, _security, ProjectSettings))
            {
                return BadRequest();
            }

            try
            {
                // Runs before ChangePassword, so a rejected new password returns the message
                // without the old password being checked.
                var weak = !DrasaLio.Library.SecurityFunctions.CheckPassword(changePassword.NewPassword);
                if (weak)
                {
                    return BadRequest(_localizer.LanguageResources["leakedPasswordCaption"]);
                }

                if (_security.CurrentUser.ChangePassword(changePassword.OldPassword, changePassword.NewPassword))
                {
                    // No route values and no body, so the response is an empty 201.
                    return CreatedAtAction(nameof(Post), null, null);
                }
                else
                {
                    return BadRequest();
                }
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
