using System;
using System.Linq;
using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
    /// <summary>
    /// A row of the tag management grid
    /// </summary>
    public class ManageTagModel
    {
        public ManageTagModel(ITag tag)
        {
            if (tag == null)
                return;
            id = tag.ID;
            name = tag.Name;
            tenant = tag.Tenant == null ? "No Tenant" : tag.Tenant.Name;
            roles = string.Join(",", tag.Permissions.Where(x => x.Role != null).Select(x => x.Role.Name));
        }

        public Guid id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// The name of the tenant, or "No Tenant"
        /// </summary>
        public string tenant { get; set; }
        /// <summary>
        /// The names of the roles with read access, separated by commas
        /// </summary>
        public string roles { get; set; }
    }
}
