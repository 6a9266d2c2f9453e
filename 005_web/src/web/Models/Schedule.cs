using DrasaLio.Scheduling;
using DrasaLio.ReportEngine;
using System;
using System.Text.Json;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.Library;
using DrasaLio.Security;
using System.Text;

namespace DrasaLio.Web
{
    /// <summary>
    /// The header view for a schedule model for dispplay in the UI
    /// </summary>
    public class ScheduleHeaderModel : WrapperBase<ISchedule>
    {
        private const string _dateFormat = "yyyy-MM-ddTHH:mm:ssZ";

        public ScheduleHeaderModel(ISchedule underlyingmodel):base(underlyingmodel)
        {
            this.ReportTasks = underlyingmodel.ReportTasks.Select(x => new ReportTaskHeaderModel(x)).ToList();
            this.TriggerText = underlyingmodel.TriggerText;
            this.ID = underlyingmodel.ID;
            this.User = underlyingmodel.User;
            this.Name = underlyingmodel.Name;
            this.Datasource = underlyingmodel.Datasource;

            StringBuilder emails = new StringBuilder();
            underlyingmodel.ReportTasks.ForEach(x => { emails.Append(string.Join("", x.ExportOptions.Recipients)); });
            underlyingmodel.ReportTasks.ForEach(x => { emails.Append(string.Join("", x.ExportOptions.CCRecipients)); });
            underlyingmodel.ReportTasks.ForEach(x => { emails.Append(string.Join("", x.ExportOptions.BCCRecipients)); });
            this.EmailSearchString = emails.ToString();

            if (underlyingmodel.LastRun != DateTime.MinValue)
            {
                this.LastRun = underlyingmodel.LastRun.ToUniversalTime().ToString(_dateFormat);
            }

            if (underlyingmodel.NextRun != DateTime.MinValue)
            {
                this.NextRun = underlyingmodel.NextRun.ToUniversalTime().ToString(_dateFormat);
            }

            this.ScheduleNotRunYet = false;
            this.ScheduleStatusOK = true;

            if (!string.IsNullOrEmpty(underlyingmodel.ErrorMessage))
            {
                this.ScheduleStatusOK = false;
            }
            
            try
            {
                if (!string.IsNullOrEmpty(underlyingmodel.ErrorMessage))
                {
                    if (underlyingmodel.ErrorMessage.Contains(ReportResult.DeliveryFailed.ToString()))
                    {
                        this.ScheduleStatusOK = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public ScheduleHeaderModel()
        {
        }

        public void SetModelProperties()
        {
            throw new NotImplementedException("A schedule header cannot be converted back to a schedule.");
        }

        public List<ReportTaskHeaderModel> ReportTasks { get; set; }

        public string Name { get; set; }

        public string TriggerText { get; set; }

        public string Datasource { get; set; }

        public bool ScheduleStatusOK { get; set; }

        public bool ScheduleNotRunYet { get; set; }

        public bool ScheduleRunning { get; set; }

        public bool NoRecords { get; set; }

        public Guid ID { get; set; }

        public string User { get; set; }

        public string LastRun { get; set; }

        public string NextRun { get; set; }

        public string EmailSearchString { get; set; }
    }
}
