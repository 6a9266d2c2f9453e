/*
 * Deletes a user by its Guid. Full administrators may delete anyone. Tenant administrators may
 * delete users only when the project supports tenants, and never a user who holds the
 * administrator role. A refused deletion returns a localized error.
 */
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class DeleteUserController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;

        public DeleteUserController(ISecurity security, ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }

        // POST: api/DeleteUser/id
        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));

            User user = _security.Users.Where(x => x.ID == id).SingleOrDefault();

            // Access rule: an administrator always passes. Anyone else passes only when
            // SupportTenants is on and they hold the tenant administrator role, and otherwise gets
            // 403.
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                if (!ProjectSettings.SupportTenants || !_security.CurrentUser.IsInRole(_security.TenantAdministratorRole))
                    return new ForbidResult();
            }

            if (user == null)
                return NotFound();

            bool userIsAdmin = user.Roles.Contains(_security.AdministratorRole);
            // A tenant administrator cannot remove a full administrator. The test does not exclude
            // callers who hold both roles, so such a caller is also refused when the target is an
            // administrator.
            if (ProjectSettings.SupportTenants && _security.CurrentUser.IsInRole(_security.TenantAdministratorRole) && userIsAdmin)
                return new ForbidResult();

            // DeleteItem returning false becomes a 400 with the localized CANNOT_REMOVE_USER text.
            if (!_security.Users.DeleteItem(user))
                return BadRequest(_localizer.LanguageResources["CANNOT_REMOVE_USER"]);

            return CreatedAtAction("Post", new { id }, id);
        }

    }
}
