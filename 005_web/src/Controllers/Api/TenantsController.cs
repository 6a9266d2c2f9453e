/*
 * Serves the tenant list and single tenants from the security service as TenantModel objects, and
 * lets administrators create or update a tenant. Each action first sets the request context with a
 * sign-out callback, then works on _security.Tenants. Post finds an existing tenant by ID or adds
 * a new one, copies the model onto it and persists it with SaveItem.
 */
using DrasaLio.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class TenantsController : SQBaseApiController
    {
        Localization.ILocalizer _localizer;
        Security.ISecurity _security;

        public TenantsController(Security.ISecurity security, Localization.ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }
        
        public IEnumerable<TenantModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

            // Tenants are sorted by name, and any tenant with the empty GUID is then dropped. The
            // single localized no-tenant entry added next is the only item with that ID, and it
            // goes last, after the sorted names.
            List<TenantModel> tms = _security.Tenants.Select(x => new TenantModel(x)).OrderBy(x=>x.Name).ToList();
            tms = tms.Where(x => x.ID != Guid.Empty).ToList();
            TenantModel none = new TenantModel() { ID = Guid.Empty, Name = _localizer.LanguageResources["noTenantCaption"] };
            tms.Add(none);
            return tms;
        }

        [HttpGet("{id}")]
        public ActionResult<TenantModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });


            // SingleOrDefault gives null when no tenant has this ID, which becomes a 404, and it
            // throws if more than one matches.
            var item = _security.Tenants.Where(x => x.ID == id).SingleOrDefault();
            if (item == null)
            {
                return NotFound();
            }
            return new TenantModel(item);
        }

        [HttpPost]
        public IActionResult Post(TenantModel tenantmodel)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });
            try
            {
                // Only administrators may write. The empty GUID, which Get uses for the no-tenant
                // entry, is refused as well.
                if (!_security.CurrentUser.IsInRole(_security.AdministratorRole) || tenantmodel.ID == Guid.Empty)
                    return Forbid();

                Security.Tenant ten = _security.Tenants.Where(x => x.ID== tenantmodel.ID).SingleOrDefault();
                if (ten != null)
                {
                    tenantmodel.SetModelProperties(ten);
                }
                else
                {
                    ten = new Tenant();
                    tenantmodel.SetModelProperties(ten);
                    _security.Tenants.Add(ten);
                }
                if (!_security.Tenants.SaveItem(ten))
                {
                    return BadRequest();
                }
                // The response points at Get(id) for the saved tenant and carries only its ID.
                return CreatedAtAction("Get", new { id = tenantmodel.ID }, tenantmodel.ID);
            }
            catch (Exception ex)
            {
                // Any exception above, including one from SaveItem, ends as a 400 with no message.
                return BadRequest();
            }
        }
    }
}
