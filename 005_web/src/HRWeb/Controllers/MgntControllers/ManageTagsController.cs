/*
 * Serves grid and editor endpoints for report-engine tags: it lists, updates and deletes tags, and
 * supplies tenant, user, role and tag-name lookup lists for the editor's drop-downs. UpdateTag,
 * DeleteTag and the tenant, user and role lists first set the request context from the session
 * cache, passing a callback that signs the caller out. The two write actions then require the
 * administrator role. UpdateTag turns the editor's tenant name and comma-separated role names back
 * into security objects, so the Tenants and Roles lists supply the values it can resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DrasaLio;
using DrasaLio.Security;
using DrasaLio.ReportEngine;
using Newtonsoft.Json;

namespace DrasaLio.Web
{
    /// <summary>
    /// The action name is part of the route, for example api/ManageTags/UpdateTag.
    /// </summary>
    [Route("api/[controller]/[action]")]
    public class ManageTagsController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        /// <summary>
        /// Display name for "no tenant". Tenants lists it with Guid.Empty, and UpdateTag maps it
        /// back to a null tenant, so both must use this same string.
        /// </summary>
        private readonly string _noTenant = "No Tenant";


        public ManageTagsController(ISecurity security, IReportEngine reportEngine)
        {
            _reportengine = reportEngine;
            _security = security;            
        }

        // GET: api/ManageTags/Tags
        [HttpGet]
        public object Tags(DataSourceLoadOptions loadOptions)
        {
            var query = from x in _reportengine.Tags select new ManageTagModel(x);
            // Sorts by name before DevExtreme applies the client's paging, filtering and sorting
            // options.
            IEnumerable<ManageTagModel> loadResult = query.OrderBy(x => x.name);
            return DataSourceLoader.Load(loadResult, loadOptions);
        }

        [HttpPut]
        public IActionResult UpdateTag(Guid key, string values)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });

            // A non-administrator gets 400 here, while DeleteTag returns with no error for the
            // same case.
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                return BadRequest();
            }

            var item = _reportengine.Tags[key];
            var model = new ManageTagModel(item);
            // Starts from the tag's current values and overlays only the JSON fields sent, so
            // fields the client left out keep their stored values.
            JsonConvert.PopulateObject(values, model);
            if (item != null)
            {
                if(model.tenant == _noTenant)
                {
                    item.Tenant = null;
                }
                else
                {
                    // Tenants are looked up by the name the editor sent, not by ID.
                    item.Tenant = _security.Tenants[model.tenant];
                }

                // An empty or missing roles string leaves the existing permissions as they are. A
                // non-empty string replaces them completely.
                if(!String.IsNullOrEmpty(model.roles))
                {
                    // Copies the permissions into a list first, so RemovePermission does not
                    // change the collection being enumerated.
                    var permissions = item.Permissions.ToList();
                    foreach(var p in permissions)
                    {
                        item.RemovePermission(p);
                    }

                    // For example, "Admins,Unknown" adds Read for Admins and skips Unknown because
                    // no role has that name. Names are not trimmed, so "A, B" looks up " B".
                    foreach(var role in model.roles.Split(","))
                    {
                        var roleFound = _security.Roles[role];
                        if(roleFound != null)
                        {
                            item.AddPermission(new Permission(roleFound, AccessRights.Read));
                        }
                    }
                }
                // Stores the tenant and permission changes made above on the tag.
                _reportengine.Tags.SaveItem(item);
            }

            return Ok();
        }

        [HttpDelete]
        public void DeleteTag(Guid key)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });

            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                return;
            }

            var item = _reportengine.Tags[key];
            _reportengine.Tags.Remove(item);
        }

        [HttpGet]
        public IEnumerable<object> Tenants()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            var tenants = (from x in _security.Tenants select new TenantModel(x))
                .OrderBy(x=> x.Name).ToList();

            // Drops any real tenant with an empty ID, so the synthetic "No Tenant" entry is the
            // only one with Guid.Empty.
            tenants = tenants.Where(x=> x.ID != Guid.Empty).ToList();
            TenantModel defaultTenant = new TenantModel()
            {
                ID = Guid.Empty,
                Name = _noTenant,
            };
            // Added after sorting, so "No Tenant" always comes last.
            tenants.Add(defaultTenant);

            // Returns uid and name pairs in the shape the editor's lookup expects.
            return (from x in tenants select new { uid = x.ID, name = x.Name});
        }

        [HttpGet]
        public IEnumerable<object> Users()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            return (from x in _security.Users select new { uid = x.ID, name = x.Name}).OrderBy(x=> x.name).ToList();
        }

        [HttpGet]
        public IEnumerable<object> Roles()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            return (from x in _security.Roles select new { uid = x.ID, name = x.Name});
        }

        [HttpGet]
        public object TagLookup(DataSourceLoadOptions loadOptions)
        {
            // Not ordered here, so any ordering comes from the client's load options.
            var lookupItems = from i in _reportengine.Tags select new { name = i.Name, uid = i.ID };

            return DataSourceLoader.Load(lookupItems, loadOptions);
        }
    }
}
