using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A dashboard for the dashboard editor: the reports it shows, where, and who may use it
    /// </summary>
    [Serializable()]
    public class DashboardModel
    {
        public DashboardModel()
        {
            this.DashboardReports = new List<DashboardReportModel>();
            this.Permissions = new List<PermissionModel>();
            this.Tags = new List<string>();
            this.RefreshInterval = 120;
        }

        public DashboardModel(IDashboard underlyingmodel, IReportEngine reportengine)
        {
            this.ID = underlyingmodel.ID;
            this.Name = underlyingmodel.Name;
            this.Title = underlyingmodel.Title;
            this.Comments = underlyingmodel.Comments;
            this.Owner = underlyingmodel.Owner;
            this.Legacy = underlyingmodel.Legacy;
            this.RefreshInterval = underlyingmodel.RefreshInterval;
            this.Rows = underlyingmodel.Rows;
            this.Columns = underlyingmodel.Columns;
            this.Tenant = underlyingmodel.Tenant?.ID ?? Guid.Empty;

            // a report deleted since the dashboard was saved is no longer shown
            this.DashboardReports = underlyingmodel.DashboardReports
                .Where(x => reportengine.Reports[x.Report] != null)
                .Select(x => new DashboardReportModel(x))
                .ToList();

            this.Permissions = underlyingmodel.Permissions.Select(x => new PermissionModel(x)).ToList();
            this.Tags = underlyingmodel.Tags.Select(x => x.ID.ToString()).ToList();

            this.ModelType = this.GetType().Name;
        }

        public void SetModelProperties(IDashboard underlyingmodel, List<Tag> tags, List<Permission> permissions, ISecurity security)
        {
            underlyingmodel.ID = this.ID;
            underlyingmodel.Name = this.Name;
            underlyingmodel.Title = this.Title;
            underlyingmodel.Comments = this.Comments;
            underlyingmodel.Legacy = this.Legacy;
            underlyingmodel.RefreshInterval = this.RefreshInterval;
            underlyingmodel.Tenant = security.Tenants.Where(x => x.ID == this.Tenant).SingleOrDefault();

            underlyingmodel.DashboardReports = this.DashboardReports.Select(x => x.ToDashboardReport()).ToList();

            foreach (var permission in underlyingmodel.Permissions.ToList())
            {
                if (!permissions.Any(p => p.Role.ID == permission.Role.ID))
                {
                    underlyingmodel.RemovePermission(permission);
                }
            }
            foreach (var permission in permissions)
            {
                underlyingmodel.AddPermission(permission);
            }

            underlyingmodel.Tags.Clear();
            foreach (var tag in tags)
            {
                underlyingmodel.Tags.Add(tag);
            }
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Comments { get; set; }

        public string Owner { get; set; }

        public bool Legacy { get; set; }

        /// <summary>
        /// The time in seconds to refresh the entire dashboard
        /// </summary>
        public int RefreshInterval { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public Guid Tenant { get; set; }

        public List<DashboardReportModel> DashboardReports { get; set; }

        public List<PermissionModel> Permissions { get; set; }

        public List<string> Tags { get; set; }

        public string ModelType { get; set; }
    }
}
