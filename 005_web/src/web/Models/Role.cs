using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using System.Linq;
using DrasaLio.Library;
using DrasaLio.Security;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    public class RoleModel : WrapperBase<Role>
    {
        public RoleModel ()
        {

        }

        public RoleModel(Role role, IDataDictionary datadictionary, IConnectionManager connectionmanager, ISecurity security, IProjectSettings project) : base(role)
        {
            try
            {
                this.DatagroupsInRole = datadictionary.DataGroups.Where(y => y != null && y.Permissions != null && y.Permissions.Where(z => z.Role.ID == role.ID).SingleOrDefault() != null).OrderBy(x => x.Name).Select(x => new RoleOwnerObjectModel { Id = x.ID.ToString(), Caption = x.DisplayCaption, Access = x.Permissions.Where(permis => permis.Role.ID == role.ID).SingleOrDefault().Access }).ToList();
                this.DatasourcesInRole = connectionmanager.DataSources.Where(y => y != null && y.Roles != null && y.Roles.Where(z => z.ID == role.ID).SingleOrDefault() != null).OrderBy(x => x.Name).Select(x => new RoleOwnerObjectModel { Id = x.Name, Caption = x.Name }).ToList();
            }
            catch (Exception)
            {

            }

            this.IsAdministrator = security.AdministratorRole.ID == role.ID;
            this.IsEveryone = security.EveryoneRole.ID == role.ID;

            this.UserResourceAccess = new List<UserResourceModel>();
            foreach (KeyValuePair<string, IUserResource> res in project.UserResources)
            {
                if (project.SupportTenants && security.CurrentUser != null && security.CurrentUser.IsInRole(security.TenantAdministratorRole) )
                {
                    if (SecurityResources.RoleHasAccess(res.Value.Name, security.TenantAdministratorRole.ID, security, res.Value.Rights))
                    {
                        this.UserResourceAccess.Add(new UserResourceModel(res.Value, role, security));
                    }
                }
                else
                {
                    this.UserResourceAccess.Add(new UserResourceModel(res.Value, role, security));
                }
            }

            if (role.Tenant != null)
            {
                this.Tenant = role.Tenant.ID;
            }
            else
            {
                this.Tenant = Guid.Empty;
            }

            if (project.SupportTenants)
            {
                this.CurrentUserCanEdit = security.CurrentUser.IsInRole(security.AdministratorRole) ||
                                              (security.CurrentUser.IsInRole(security.TenantAdministratorRole) && security.CurrentUser.Tenants.Any() && security.CurrentUser.Tenants[0].ID == this.Tenant);
            }
            else
            {
                this.CurrentUserCanEdit = security.CurrentUser.IsInRole(security.AdministratorRole);
            }

            this.CurrentUserCanEdit = this.CurrentUserCanEdit && this.IsAdministrator == false;
        }

        public override void SetModelProperties(Role underlyingmodel)
        {
            throw new NotImplementedException("Not supported for this type");
        }

        public void SetModelProperties(Role role, ISecurity security)
        {
            if (this.Tenant == Guid.Empty)
            {
                role.Tenant = null;
            }
            else
            {
                role.Tenant = security.Tenants.Where(x => x.ID == this.Tenant).SingleOrDefault();
            }

            base.SetModelProperties(role);
        }

        public string DisplayName { get; set; }

        public bool IsAdministrator { get; set; }

        public bool IsEveryone { get; set; }

        public bool Internal { get; set; }

        public bool MetaData { get; set; }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public List<RoleOwnerObjectModel> DatagroupsInRole { get; set; }

        public List<RoleOwnerObjectModel> DatasourcesInRole { get; set; }

        public Guid Tenant { get; set; }

        public bool CurrentUserCanEdit { get; set; }

        public List<UserResourceModel> UserResourceAccess { get; set; }
    }

    public class RoleOwnerObjectModel
    {
        public string Id { get; set; }
        public AccessRights Access { get; set; }
        public string Caption { get; set; }
    }
}
