using DrasaLio.Security;

namespace DrasaLio.Web
{
    /// <summary>
    /// The access a role has to an object, with the role given by its ID
    /// </summary>
    public class PermissionModel
    {
        public PermissionModel()
        {
        }

        public PermissionModel(IPermission underlyingmodel)
        {
            this.Role = underlyingmodel.Role?.ID.ToString();
            this.Access = underlyingmodel.Access;
        }

        /// <summary>
        /// The ID of the role
        /// </summary>
        public string Role { get; set; }

        public AccessRights Access { get; set; }
    }
}
