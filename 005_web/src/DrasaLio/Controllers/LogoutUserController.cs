/*
 * Logs out a user chosen by ID. Administrators may log out anyone. When tenants are supported, a
 * tenant administrator may log out only a user whose tenants the caller holds. Success returns 201
 * with the ID, and any exception inside the try returns 400.
 */
using System;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.Localization;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    public class LogoutUserController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;

        public LogoutUserController(ISecurity security, ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }

        [HttpPost]
        public IActionResult Post(UserModel usermodel)
        {
            // This runs outside the try, so a failure here is not turned into BadRequest.
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            try
            {
                // SingleOrDefault gives null when no user matches and throws on duplicates, which
                // ends in BadRequest.
                var user = _security.Users.Where(x => x.ID == usermodel.ID).SingleOrDefault();

                //Check Authorization
                if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                    if (!(ProjectSettings.SupportTenants && _security.CurrentUser.IsInRole(_security.TenantAdministratorRole) && user != null && _security.CurrentUser.HasTenants(user.Tenants.Select(x => x.ID).ToList())))
                        return Forbid();

                _security.Logout(user);
                // The response is 201 Created, pointing back at this Post action, with the ID as
                // body.
                return CreatedAtAction("Post", new { id = usermodel.ID }, usermodel.ID);
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
