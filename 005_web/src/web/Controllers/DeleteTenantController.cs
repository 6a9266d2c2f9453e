/*
 * Deletes a tenant by its Guid for users in the administrator role. It looks the tenant up in the
 * security tenant list, checks the role, and asks the list to delete the item. A refusal is
 * reported with a localized message.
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
    public class DeleteTenantController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;

        public DeleteTenantController(ISecurity security, ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }

        // POST: api/DeleteTenant/id
        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));

            // SingleOrDefault gives null when no tenant matches and throws if more than one tenant
            // shares the id.
            Tenant tenant = _security.Tenants.Where(x => x.ID == id).SingleOrDefault();

            // The role test comes before the null test, so a non-administrator gets 403 whether or
            // not the tenant exists.
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                return new ForbidResult();

            if (tenant == null)
                return NotFound();

            // DeleteItem returning false becomes a 400 whose text is the localized
            // CANNOT_REMOVE_TENANT resource.
            if (!_security.Tenants.DeleteItem(tenant))
                return BadRequest(_localizer.LanguageResources["CANNOT_REMOVE_TENANT"]);

            return CreatedAtAction("Post", new { id }, id);
        }

    }
}
