/*
 * Maps a batch report between its domain object and a flat web model. The constructor turns tasks
 * into BatchReportTaskModel, tags into their IDs, permissions into PermissionModel and the tenant
 * into its ID. SetModelProperties goes the other way. It takes tag and permission objects that are
 * already resolved, plus the report engine and data dictionary, so each task can be rebuilt
 * against its report.
 */
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    public class BatchReportModel : WrapperBase<IBatchReport>
    {
        public BatchReportModel(IBatchReport underlyingmodel, ISecurity security)
            : base(underlyingmodel)
        {
            BatchReportTasks = underlyingmodel.BatchReportTasks.Select(x => new BatchReportTaskModel(x)).ToList();
            ExportOptions = new ReportExportOptionsModel(underlyingmodel.ExportOptions, underlyingmodel, security);
            Tags = new List<Guid>();
            foreach (var tag in underlyingmodel.Tags)
            {
                Tags.Add(tag.ID);
            }
            Permissions = new List<PermissionModel>();
            foreach (var permission in underlyingmodel.Permissions)
            {
                Permissions.Add(new PermissionModel(permission));
            }
            // Guid.Empty stands for no tenant, and SetModelProperties looks the tenant up again by
            // this ID.
            Tenant = Guid.Empty;
            if (underlyingmodel.Tenant != null)
            {
                Tenant = underlyingmodel.Tenant.ID;
            }
        }

        public BatchReportModel() : base()
        {
            BatchReportTasks = new List<BatchReportTaskModel>();
            Tags = new List<Guid>();
            Permissions = new List<PermissionModel>();
        }

        public void SetModelProperties(IBatchReport underlyingmodel, List<Tag> tags, List<Permission> permissions, ISecurity security, IReportEngine reportengine, DataDictionary.IDataDictionary dataDictionary)
        {
            // Tasks are rebuilt rather than merged: the old list is cleared, and each model task
            // gets a new task created for the report found by its ReportID.
            underlyingmodel.BatchReportTasks.Clear();
            foreach (var task in BatchReportTasks)
            {
                // The "as" cast yields null when the engine entry is not an IReport.
                var newtask = underlyingmodel.NewTask(reportengine.Reports[task.ReportID] as IReport);
                task.SetModelProperties(newtask, dataDictionary);
                underlyingmodel.BatchReportTasks.Add(newtask);
            }
            underlyingmodel.Tags.Clear();
            foreach (var tag in tags)
            {
                underlyingmodel.Tags.Add(tag);
            }
            underlyingmodel.Name = Name;

            // Existing permissions are dropped when their role is absent from the supplied list,
            // and the match is made by role ID.
            foreach (var permission in underlyingmodel.Permissions)
            {
                var exists = permissions.Any(p => p.Role.ID == permission.Role.ID);

                if (!exists)
                {
                    underlyingmodel.RemovePermission(permission);
                }
            }

            // Every supplied permission is then added, including those whose role was already
            // present.
            foreach (var permission in permissions)
            {
                underlyingmodel.AddPermission(permission);
            }

            // SingleOrDefault gives null when no tenant has the model's ID, and it throws if more
            // than one tenant does.
            underlyingmodel.Tenant = security.Tenants.Where(x => x.ID == this.Tenant).SingleOrDefault();
            //set the file name to the name if its empty.
            if (string.IsNullOrEmpty(ExportOptions.FileNameNoType))
            {
                ExportOptions.FileNameNoType = Name;
            }

            // This runs after the file-name default above, so an empty FileNameNoType is written
            // out as the report name.
            ExportOptions.SetModelProperties(underlyingmodel.ExportOptions);
            base.SetModelProperties(underlyingmodel);
        }

        public IList<BatchReportTaskModel> BatchReportTasks { get; set; }

        public string Name { get; set; }

        public Guid ID { get; set; }

        public ReportExportOptionsModel ExportOptions { get; set; }

        public List<Guid> Tags { get; set; }

        public List<PermissionModel> Permissions { get; set; }

        public string Comments { get; set; }

        public string Owner { get; set; }

        public Guid Tenant { get; set; }

        public bool UseTableLayout { get; set; }
    }
}
