/*
 * Exposes role listing, lookup and saving over HTTP, narrowing what non-administrators can see and
 * change. Each action first sets the request context, then reads CurrentUser from the injected
 * security service and filters its Roles collection by administrator status, tenant membership or
 * role membership. Saving copies the posted model onto an existing or new Role. It then rewrites
 * that role's permission on every data group, its membership on every data source and its resource
 * permissions, and only then persists the role itself. The data dictionary, connection manager and
 * security service are shared by all three actions and by every RoleModel built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Collections;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Web
{
    /// <summary>
    /// Roles Used to retrieve roles from the system.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class RolesController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly IDataDictionary _datadictionary;
        private readonly IConnectionManager _connectionmanager;
        private readonly ILogger<RolesController> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RolesController"/> class.
        /// </summary>
        /// <param name="security">The security.</param>
        /// <param name="datadictionary">The datadictionary.</param>
        /// <param name="connectionmanager">The connectionmanager.</param>
        /// <param name="logger">The logger.</param>
        public RolesController(ISecurity security, IDataDictionary datadictionary, IConnectionManager connectionmanager, ILogger<RolesController> logger)
        {
            this._security = security;
            this._datadictionary = datadictionary;
            this._connectionmanager = connectionmanager;
            this._logger = logger;
        }

        /// <summary>
        /// Gets all the roles in the system.
        /// </summary>
        /// <returns>The roles available to the current user.</returns>
        public IEnumerable<RoleModel> Get()
        {
            // The request context is set up from the session cache, security and identity before
            // any CurrentUser check, with a callback that signs this controller's user out.
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this);});
            try
            {
                // Without a signed-in user this action returns null rather than an empty list.
                if (this._security.CurrentUser == null) { return null; }

                // The tenant branch applies only when tenants are enabled and the user is not a
                // full administrator; administrators skip it and get every role, sorted by name,
                // from the final return.
                if (ProjectSettings.SupportTenants && !_security.CurrentUser.IsInRole(_security.AdministratorRole))
                {
                    var foundroles = new List<Role>();
                    foreach (var role in _security.Roles)
                    {
                        // A role is kept if it is the everyone role or if it belongs to one of the
                        // current user's tenants.
                        if (role == _security.EveryoneRole) { foundroles.Add(role); }
                        if (_security.CurrentUser.HasTenant(role.Tenant)) { foundroles.Add(role); }
                    }

                    var returnmodels = new List<RoleModel>();
                    if (foundroles.Count > 0)
                    {
                        returnmodels = foundroles.Select(y => new RoleModel(y, this._datadictionary, this._connectionmanager, this._security, this.ProjectSettings)).ToList();
                    }
                    // The tenant administrator role is appended after the tenant filter, so a
                    // tenant administrator still sees it whatever tenant it carries.
                    if (this._security.CurrentUser.IsInRole(this._security.TenantAdministratorRole))
                    { // add tenant admin back into the list
                        returnmodels.Add(new RoleModel(this._security.TenantAdministratorRole, this._datadictionary, this._connectionmanager, this._security, this.ProjectSettings)); 
                    }
                    return returnmodels;
                }
                return this._security.Roles.Select(x => new RoleModel(x, this._datadictionary, this._connectionmanager, this._security, this.ProjectSettings)).OrderBy(x=>x.Name).ToList();
            }
            catch (Exception ex)
            {
                // Any failure while building models is logged and falls through to an empty list,
                // so the caller never receives the exception.
                this._logger.Error("Error getting roles.", ex);
            }

            return new List<RoleModel>();

        }

        /// <summary>
        /// Get a role by ID.
        /// </summary>
        /// <param name="id">The id of the role.</param>
        /// <returns>A RoleModel object.</returns>
        [HttpGet("{id}")]
        public ActionResult<RoleModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this); });

            Role role = null;
            if (this._security.CurrentUser == null) { return null; }

            // A non-administrator can only fetch a role they hold, so a role that exists but that
            // they lack yields 404 rather than 403.
            if (!this._security.CurrentUser.IsInRole(this._security.AdministratorRole))// not admin, find role in users roles
            {
                // This is to prevent non-admin users from getting to roles they're not in.
                role = this._security.Roles.Where(x => x.ID == id && this._security.CurrentUser.IsInRole(x)).SingleOrDefault();
            }
            else // admin, just find role
            {
                role = this._security.Roles.Where(x => x.ID == id).SingleOrDefault();
            }
            
            if (role == null)
            {
                return this.NotFound();
            }
            return new RoleModel(role, this._datadictionary, this._connectionmanager, this._security, ProjectSettings);
        }

        /// <summary>
        /// Post a role - this either updates or creates.
        /// </summary>
        /// <param name="rolemodel">A role model object.</param>
        /// <returns>An OK with the item.</returns>
        [HttpPost]
        public IActionResult Post(RoleModel rolemodel)
        {
            RequestHelper.SetRequestContext(this.SessionCache, this.Security, this.User.Identity, () => { IdentityHelper.Signout(this); });

            try
            {
                // A non-administrator passes only as a tenant administrator, with tenants enabled,
                // posting a model whose tenant they belong to; if any one of these fails the
                // result is 403.
                if (!this._security.CurrentUser.IsInRole(this._security.AdministratorRole))
                {
                    if (!ProjectSettings.SupportTenants || !_security.CurrentUser.IsInRole(_security.TenantAdministratorRole) || !_security.CurrentUser.HasTenant(rolemodel.Tenant))
                    {
                        return Forbid();
                    }
                }

                Role role = this._security.Roles.Where(x => x.ID == rolemodel.ID).SingleOrDefault();

                // Editing an existing role is further blocked for non-administrators when it is
                // the administrator role or its stored tenant is not theirs, so the posted tenant
                // cannot override the stored one.
                if (role != null && !this._security.CurrentUser.IsInRole(this._security.AdministratorRole)
                    && (role == this._security.AdministratorRole || !_security.CurrentUser.HasTenant(role.Tenant)))
                {
                    return Forbid();
                }

                if (role != null)
                {
                    rolemodel.SetModelProperties(role, this._security);
                }
                else
                {
                    // A new Role is filled from the model and added to the collection before the
                    // permission loops, so they refer to the same instance that is saved at the
                    // end.
                    role = new Role();
                    rolemodel.SetModelProperties(role, this._security);
                    _security.Roles.Add(role);
                }

                //Add permissions to data groups.
                foreach (DataGroup datagroup in this._datadictionary.DataGroups)
                {
                    // Guid.Parse throws on a malformed id, which the catch turns into 400. Any
                    // existing permission for this role is removed and re-added only if the model
                    // lists the group. For example, group A listed with new access gets its old
                    // permission replaced, while group B, not listed, is left with none for this
                    // role.
                    var dataGroupInRole = rolemodel.DatagroupsInRole.Where(x => Guid.Parse(x.Id) == datagroup.ID).SingleOrDefault();

                    // remove permission to this role
                    var rolePermission = datagroup.Permissions?.Where(x => x.Role == role).SingleOrDefault();
                    if (rolePermission != null) { datagroup.RemovePermission(rolePermission); }
                    
                    if (dataGroupInRole != null)
                    {
                        datagroup.AddPermission(new Permission(role, dataGroupInRole.Access));     
                    }
                }

                //Add or remove data sources.
                foreach (IDataSource datasource in this._connectionmanager.DataSources)
                {
                    // Data sources are matched by Name against the model's ids; a source whose
                    // Roles list is null is never given the role.
                    if (rolemodel.DatasourcesInRole.Where(x => x.Id == datasource.Name).SingleOrDefault() != null)
                    {
                        if(datasource.Roles != null && !datasource.Roles.Contains(role))
                        {
                            datasource.Roles.Add(role);
                        }
                    }
                    else
                    {
                        datasource.Roles?.Remove(role);
                    }
                }

                // Data source membership is persisted here, before the resource permissions and
                // before the role itself is saved.
                this._connectionmanager.SaveCollection();

                //Add Resource permissions to role.
                foreach (UserResourceModel roleResourceModel in rolemodel.UserResourceAccess)
                {
                    // SetRolePermission is called only when the requested access differs from what
                    // the role currently has.
                    if(roleResourceModel.Access != SecurityResources.RoleHasAccess(roleResourceModel.Name, role.ID, this._security, this.ProjectSettings))
                    {
                        SecurityResources.SetRolePermission(roleResourceModel.Name, role, this._security, roleResourceModel.Access);
                    }
                }

                // A false from SaveItem gives 400; success gives 201 pointing at Get with the
                // model's ID.
                if (this._security.Roles.SaveItem(role))
                {
                    return this.CreatedAtAction("Get", new { id = rolemodel.ID }, rolemodel.ID);
                }
                else {
                    return BadRequest();
                }
                
                
            }
            catch (Exception ex)
            {
                // Any exception during the update, including SingleOrDefault meeting duplicate
                // ids, is logged and answered with 400.
                this._logger.Error("Error saving role", ex);
                return BadRequest();
            }
        }
    }
}
