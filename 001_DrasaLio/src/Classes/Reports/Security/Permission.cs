using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.Security
{
    public class Permission : SecurityObject, IPermission
    {
        private Role _role;

        /// <summary>
        /// The permitted role.
        /// </summary>
        [NotMapped]
        public Role Role
        {
            get { return _role; }
            set
            {
                if (_role != value)
                {
                    _role = value;
                    this.RoleID = value.ID;
                }
            }
        }

        public Guid RoleID { get; set; }

        public string ResourceID { get; set; }
        public string ResourceName { get; set; }
        /// <summary>
        /// The access rights defined for the role.
        /// </summary>
        public AccessRights Access { get; set; }

        public Permission()
        {
        }

        public Permission(Role role, AccessRights access)
        {
            this.Role = role;
            this.RoleID = role.ID;
            this.Access = access;
        }

        public override string ToString()
        {
            var roleName = "No role";
            if (Role != null) roleName = Role.Name;
            return string.Format("Role: {0}, Rights: {1}", roleName, Access.ToString());
        }
    }
}
