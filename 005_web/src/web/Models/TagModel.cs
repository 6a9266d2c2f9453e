using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A tag for the tag editor
    /// </summary>
    public class TagModel : WrapperBase<ITag>
    {
        public TagModel()
        {
            this.Permissions = new List<PermissionModel>();
            this.ContainingReports = new List<string>();
        }

        public TagModel(ITag underlyingmodel) : base(underlyingmodel)
        {
            this.ID = underlyingmodel.ID.ToString();
            this.ParentTag = underlyingmodel.ParentTag?.ID.ToString();
            this.Permissions = underlyingmodel.Permissions.Select(x => new PermissionModel(x)).ToList();
            this.ContainingReports = new List<string>();
        }

        /// <summary>
        /// Writes the model into the tag: its own properties, its parent tag and its permissions
        /// </summary>
        public void SetModelProperties(Tag underlyingmodel, List<Permission> permissions, ITag parentTag, ISecurity security)
        {
            underlyingmodel.SetReferences(security);
            base.SetModelProperties(underlyingmodel);
            underlyingmodel.ParentTag = parentTag;

            foreach (Permission permission in underlyingmodel.Permissions.ToList())
            {
                if (!permissions.Any(x => x.Role?.ID == permission.Role?.ID))
                {
                    underlyingmodel.RemovePermission(permission);
                }
            }
            foreach (Permission permission in permissions)
            {
                underlyingmodel.AddPermission(permission);
            }
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// The ID of the parent tag, empty for a top level tag
        /// </summary>
        public string ParentTag { get; set; }

        public List<PermissionModel> Permissions { get; set; }

        /// <summary>
        /// The names of the reports in this tag
        /// </summary>
        public List<string> ContainingReports { get; set; }
    }
}
