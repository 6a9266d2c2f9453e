using DrasaLio.ConnectionManagement;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// The full model for a schedule for interactions with the server
    /// </summary>
    public class ScheduleModel : WrapperBase<ISchedule>
    {
        public ScheduleModel()
        {
            this.ReportTasks = new List<ReportTaskModel>();
        }

        public ScheduleModel(ISchedule underlyingmodel, List<IReportBase> reportsInSchedule, ISecurity security) : base(underlyingmodel)
        {
            this.ReportTasks = underlyingmodel.ReportTasks.Select(x => new ReportTaskModel(x, reportsInSchedule, security)).ToList();
        }

        /// <summary>
        /// Writes the model into the schedule: its own properties, its user, its data source and its report tasks
        /// </summary>
        public void SetModelProperties(ISchedule underlyingmodel, IConnectionManager connectionmanager, ISecurity security)
        {
            if (this.ID == Guid.Empty)
            {
                this.ID = underlyingmodel.ID; // a new schedule keeps the ID it was made with
            }
            base.SetModelProperties(underlyingmodel);

            if (string.IsNullOrEmpty(this.User) || !security.Users.Any(x => x.Name == this.User))
            {
                underlyingmodel.User = security.CurrentUser?.Name;
            }
            underlyingmodel.Datasource = connectionmanager.GetCurrentDatasourceForUser(underlyingmodel.User, this.Datasource);

            underlyingmodel.ReportTasks.Clear();
            foreach (ReportTaskModel taskmodel in this.ReportTasks)
            {
                var task = new ReportTask();
                taskmodel.SetModelProperties(task);
                underlyingmodel.ReportTasks.Add(task);
            }
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string User { get; set; }

        public string Datasource { get; set; }

        public bool SendBatchEmails { get; set; }

        public List<ReportTaskModel> ReportTasks { get; set; }
    }
}
