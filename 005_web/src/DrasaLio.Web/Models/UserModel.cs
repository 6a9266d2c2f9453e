/*
 * UserModel turns a User into role and tenant ID lists plus reflected properties, and writes edits
 * back only through SetModelProperties(User, ISecurity). The single-argument override throws.
 * UserResourceModel pairs a resource name with an access flag, checked either for the current user
 * or for a given role.
 */
using DrasaLio.Collections;
using DrasaLio.Localization;
using DrasaLio.Security;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DrasaLio.Web
{
    public class UserModel:WrapperBase<User>
    {
        public UserModel()
        {
        }

        public UserModel(User user, ISecurity security):base(user)
        {
            // Every role except the Everyone role is listed by ID.
            Roles = new ();
            foreach(var role in user.Roles)
            {
                if (role.ID != security.EveryoneRole.ID)
                {
                    Roles.Add(role.ID);
                }
            }
            
            Tenants=new List<Guid>();
            foreach (var tenant in user.Tenants)
            {
                Tenants.Add(tenant.ID);
            }

            LicenseType = user.LicenseType;
           
            if (user.LastLogin != null)
            {
                // When there is no last login, the current local time is shown instead.
                LastLogin = user.LastLogin.ToString();
            } else
            {
                LastLogin = DateTime.Now.ToString();
            }
        }

        public override void SetModelProperties(User underlyingmodel)
        {
            // Callers must use the two-argument overload; this one always throws.
            throw new NotImplementedException("Not supported for this type");  
        }

        public void SetModelProperties(User user, ISecurity security)
        {
            try
            {
                // Iterates over a ToList copy so that removing from user.Roles does not break the
                // enumeration. Only roles whose CanRemoveRole result is Allowed are removed. An
                // InvalidOperationException ends the removal pass early, and the roles that remain
                // stay on the user.
                foreach (var role in user.Roles.ToList())
                {
                    if (user.CanRemoveRole(role) == RemoveRoleStatus.Allowed)
                    {
                        user.Roles.Remove(role);
                    }
                }
                
            }
            catch(InvalidOperationException)
            {
            }
            // Every ID in Roles is then passed to AddRole, whether or not that role survived the
            // removal pass.
            foreach (Guid roleID in Roles)
            {
                user.AddRole(roleID);
            }
            // An empty list clears the user's tenants. Otherwise the user gets every tenant from
            // security whose ID is in Tenants, and IDs that security does not know are dropped.
            if (Tenants.Count == 0)
            {
                user.Tenants.Clear();
            }
            else
            {
                user.Tenants = security.Tenants.Where(x => Tenants.Contains(x.ID)).Select(c => c).ToList();
            }
            // Reflection copying runs after the roles and tenants are set. The password is then
            // changed through SetPlainTextPassword only when it differs from the user's current
            // one.
            base.SetModelProperties(user);
            if(user.Password != Password)
            {
                user.SetPlainTextPassword(Password);
            }
        }

        public string LastLogin { get; set; }
        public bool Active { get;  set; }
        public string Password { get; set;}
        public List<Guid> Tenants { get; set; }
        public List<Guid> Roles { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; }
        public Licensing.UserLicenseType LicenseType { get; set; }
        public string Email { get; set; }
        public bool CurrentlyLoggedIn { get; set; }
    }

    public class UserResourceModel:WrapperBase<ConfigurationManager.IUserResource>
    {
        public UserResourceModel() : base()
        {

        }
        public UserResourceModel(ConfigurationManager.IUserResource userResource, ISecurity security) : base(userResource)
        {
            Name = userResource.Name;
            // Access is computed for the current user against the resource's own Rights.
            Access = SecurityResources.CurrentUserHasAccess(userResource.Name, security,  userResource.Rights);
        }

        public UserResourceModel(ConfigurationManager.IUserResource userResource, Role role, ISecurity security) : base(userResource)
        {
            Name = userResource.Name;
            // Access is computed for the given role's ID rather than for the current user.
            Access = SecurityResources.RoleHasAccess(userResource.Name, role.ID, security, userResource.Rights);
        }

        public string? Name { get; set; }
        public bool Access { get; set; }
    }
}
