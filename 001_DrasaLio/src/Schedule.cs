/*
 * Holds a named list of report tasks together with a trigger, a datasource, an owning user and a
 * batch-email flag, and runs those tasks through a report engine resolved from the service
 * provider. The schedule is stored in two forms: as flat key/value entries in a Quartz JobDataMap
 * (Serialize/Deserialize) and as a standalone XML document (SerializeXml/DeserializeXml). Copy
 * round-trips through a JobDataMap to build an independent instance. RunSchedule sends email tasks
 * either one by one or grouped by recipient through SendBatches, then dispatches every other task
 * to RunIReport or RunIBatchReport. The read-only TriggerText, LastRun and NextRun properties ask
 * the attached Quartz scheduler about the job whose key is the schedule ID.
 */
using System.Collections;
using System.ComponentModel;
using System.Net.Mail;
using System.Xml;

using Quartz;
using Quartz.Util;

using Microsoft.Extensions.DependencyInjection;

using DrasaLio.ConfigurationManager;
using DrasaLio.Mail;
using DrasaLio.Plugins;
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Library;
using System.Collections.Concurrent;
using DrasaLio.Security;

using Microsoft.Extensions.Logging;


namespace DrasaLio.Scheduling
{
    /// <summary>
    /// A schedule keeps its own settings in memory, and its Quartz job is looked up by ID only when
    /// the trigger text, last run or next run is read.
    /// </summary>
    public class Schedule : BaseNamedItem, ISchedule, INotifyPropertyChanged
    {
        #region variables

        /// <summary>
        /// Set only through SetReferences; services are resolved from it each time a run or batch
        /// method executes.
        /// </summary>
        private IServiceProvider _services;
        private readonly IUserContextSettings _context;

        /// <summary>
        /// Public backing field for User; the constructor fills it from the context's current user,
        /// and otherwise it stays empty.
        /// </summary>
        public string _user = string.Empty;

        public List<IReportTask> ReportTasks { get; private set; }
        /// <summary>
        /// May be null, in which case TriggerText falls back to the in-memory trigger, and LastRun
        /// and NextRun return DateTime.MinValue.
        /// </summary>
        private global::Quartz.IScheduler _quartz;

        #endregion variables

        #region events
        #endregion events

        #region constructors

        /// <summary>
        /// A null context is accepted; only the initial user depends on it.
        /// </summary>
        public Schedule(IServiceProvider services, IUserContextSettings context, global::Quartz.IScheduler quartz)
        {
            _context = context;
            SetReferences(services, quartz);
            ReportTasks = new List<IReportTask>();
            // Default trigger built from the current clock time, e.g. a schedule created at 14:37
            // gets a daily trigger at the time span 14:37 starting now; Deserialize or
            // DeserializeXml replace it.
            Trigger = new ScheduleDailyTrigger(1, DateFunctions.CreateTimeSpanFromHoursMinutes(DateTime.Now.Hour, DateTime.Now.Minute), DateTime.Now, DateTime.MinValue, false, 0, 0);

            if (context != null)
            {
                _user = context.CurrentUser();
            }
        }

        #endregion constructors

        #region serialization

        /// <summary>
        /// Stores a schedule in a datamap for saving into scheduler.
        /// </summary>
        public void Serialize(JobDataMap dataMap)
        {
            // Every key written here is read back by Deserialize under the same name.
            dataMap.Add("Name", Name);
            dataMap.Add("ScheduleID", ID.ToString());

            // Stored as the enum member name so that Enum.Parse in Deserialize can turn it back
            // into the member.
            dataMap.Add("TriggerType", Trigger.GetTriggerType().ToString());

            // The trigger writes into a "Trigger" root element, which Deserialize selects by that
            // name before handing it to the matching trigger type.
            XmlDocument d = new XmlDocument();
            XmlElement root = d.CreateElement("Trigger");
            d.AppendChild(root);

            Trigger.Serialize(root);

            dataMap.Add("TriggerData", d.OuterXml);

            dataMap.Add("Datasource", Datasource);
            dataMap.Add("User", User);

            XmlDocument reportTasks = new XmlDocument();
            XmlElement tasksroot = reportTasks.CreateElement("ReportTasks");
            reportTasks.AppendChild(tasksroot);

            // Cast throws InvalidCastException if any task in the list is an IReportTask that is
            // not a ReportTask.
            foreach (ReportTask reporttask in ReportTasks.Cast<ReportTask>())
            {
                XmlElement reportTaskNode = tasksroot.OwnerDocument.CreateElement("ReportTask");
                reporttask.Serialize(reportTaskNode);
                tasksroot.AppendChild(reportTaskNode);
            }

            dataMap.Add("Tasks", reportTasks.OuterXml);
            // bool.ToString yields "True" or "False", which bool.Parse accepts on the way back.
            dataMap.Add("SendBatchEmails", SendBatchEmails.ToString());
        }

        /// <summary>
        /// Tasks are appended to ReportTasks, not swapped in, so this is meant for a freshly
        /// constructed schedule, as Copy uses it.
        /// </summary>
        public void Deserialize(JobDataMap dataMap)
        {
            Name = dataMap.GetString("Name");
            // Guid.Parse throws FormatException if the stored ID is malformed.
            ID = Guid.Parse(dataMap.GetString("ScheduleID"));

            // Enum.Parse throws on an unknown name; a parsed member that no case handles leaves
            // the constructor's default trigger in place.
            ScheduleTriggerType triggerType = (ScheduleTriggerType)Enum.Parse(typeof(ScheduleTriggerType), dataMap.GetString("TriggerType"));

            XmlDocument triggerData = new XmlDocument();
            triggerData.LoadXml(dataMap.GetString("TriggerData"));

            XmlNode triggerNode = triggerData.SelectSingleNode("Trigger");
            switch(triggerType)
            {
                case ScheduleTriggerType.Daily:
                Trigger = ScheduleDailyTrigger.Deserialize(triggerNode);
                break;
                case ScheduleTriggerType.Monthly:
                Trigger = ScheduleMonthlyTrigger.Deserialize(triggerNode);
                break;
                case ScheduleTriggerType.Weekly:
                Trigger = ScheduleWeeklyTrigger.Deserialize(triggerNode);
                break;
                // Monthly and MonthlyDayOfMonth share the same deserializer, so the trigger data
                // itself must tell the two forms apart.
                case ScheduleTriggerType.MonthlyDayOfMonth:
                Trigger = ScheduleMonthlyTrigger.Deserialize(triggerNode);
                break;
                case ScheduleTriggerType.Cron:
                Trigger = ScheduleCronTrigger.Deserialize(triggerNode);
                break;
            }

            Datasource = dataMap.GetString("Datasource");
            User = dataMap.GetString("User");

            XmlDocument tasks  = new XmlDocument();
            tasks.LoadXml(dataMap.GetString("Tasks"));

            foreach(XmlNode node in tasks.SelectSingleNode("ReportTasks").SelectNodes("ReportTask"))
            {
                ReportTask reporttask = new ReportTask();
                reporttask.Deserialize(node);
                ReportTasks.Add(reporttask);
            }

            // When the map has no such key, SendBatchEmails keeps its current value, which is
            // false on a new instance.
            if (dataMap.ContainsKey("SendBatchEmails"))
            {
                SendBatchEmails = bool.Parse(dataMap.GetString("SendBatchEmails"));
            }
        }

        /// <summary>
        /// Because the copy is rebuilt from serialized data, it gets its own trigger and task
        /// objects, while the ID, services, context and Quartz scheduler are the same. The user set
        /// by the constructor is then overwritten with the stored User.
        /// </summary>
        public Schedule Copy()
        {
            JobDataMap dataMap = new JobDataMap();
            Serialize(dataMap);
            var copy = new Schedule(_services, _context, _quartz);
            copy.Deserialize(dataMap);
            return copy;
        }

        #endregion serialization

        #region public methods

        /// <summary>
        /// Runs the reports stored in this schedule.
        /// </summary>
        public Task<ReportResult> RunSchedule()
        {
            // Runs on a thread-pool thread, and the blocking waits in the helper methods happen on
            // that thread.
            return Task.Run(() =>
            {
                IReportEngine reportengine = _services.GetService<IReportEngine>();
                ILogger<Schedule> logger = _services.GetService<ILogger<Schedule>>();

                // Set before any report runs, so every task in this run sees this schedule's
                // datasource.
                ContextHelper.SetContextValue("CurrentDatasource", Datasource);

                // The value returned is the one set by the last step that runs. If batching is off
                // and the list has no tasks, ErrorDuringRun is returned.
                ReportResult result = ReportResult.ErrorDuringRun;
                logger.InfoFormat("Starting schedule {0}", Name);

                try
                {
                    List<IReportTask> tasks = ReportTasks.ToList();
                    if (SendBatchEmails)
                    {
                        // With batching on, email tasks are split off and handled together, and
                        // only the remaining tasks go through the loop below.
                        List<ReportTask> batchTasks = ReportTasks.Where(x => x.OutputType == OutputTypes.Email).Select(y => (y as ReportTask)).ToList();
                        tasks = ReportTasks.Except(batchTasks).ToList();

                        foreach (var batchTask in batchTasks)
                        {
                            // Role names are expanded into addresses first, because SendBatches
                            // groups messages by individual address.
                            HandleAddingEmailRecipients(batchTask.ExportOptions.Recipients);
                            HandleAddingEmailRecipients(batchTask.ExportOptions.CCRecipients);
                            HandleAddingEmailRecipients(batchTask.ExportOptions.BCCRecipients);
                        }

                        // A later non-email task overwrites this batch result.
                        result = SendBatches(batchTasks, reportengine);
                    }
                    foreach (IReportTask task in tasks)
                    {
                        // The report is looked up by the task's ReportToRun key, and the returned
                        // Clone is what gets configured and run.
                        IReportBase reporttorun = reportengine.Reports[task.ReportToRun].Clone();

                        if (reporttorun != null)
                        {
                            // Batch reports go straight to output. Plain reports first have their
                            // data retrieved and are checked for empty results.
                            if (reporttorun is IBatchReport)
                            {
                                result = RunIBatchReport(reporttorun as IBatchReport, task);
                            }
                            else
                            {
                                result = RunIReport(reporttorun as IReport, task);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from batching or from RunIBatchReport end here. The message is
                    // kept in ErrorMessage, and result keeps whatever value it held last.
                    ErrorMessage = ex.Message;
                }

                logger.InfoFormat("Finished schedule {0}", Name);
                return result;
            });
        }

        /// <summary>
        /// Exports every task's report into memory, then sends one message per distinct address.
        /// Each message carries every report whose task lists that address in To, CC or BCC.
        /// Example: task A goes to X and task B goes to X with Y in CC, so X gets one message with
        /// A and B attached and Y gets one with B only. Every address is added to the To line of
        /// its own message.
        /// </summary>
        private ReportResult SendBatches(List<ReportTask> tasks, IReportEngine reportengine)
        {
            Mail.Mail mail = GetMailSenderForUser();
            ReportResult result = ReportResult.Success;

            // Keyed by task ID. Tasks skipped for having no records get no entry, so nothing of
            // theirs is attached.
            Dictionary<Guid, Stream> reports = new Dictionary<Guid, Stream>();
            foreach (ReportTask task in tasks)
            {
                IReport reporttorun = reportengine.Reports[task.ReportToRun].Clone() as IReport;
                reporttorun.ExportOptions = task.ExportOptions;

                if (reporttorun is Report r)
                {
                    // An empty filter set or "Default" keeps the report's own filter set.
                    if (!string.IsNullOrEmpty(task.FilterSet) && task.FilterSet != "Default")
                    {
                        r.FilterSet = task.FilterSet;
                    }
                }

                // Blocks until data retrieval finishes; a failure surfaces as an exception caught
                // in RunSchedule.
                reportengine.RetrieveDataForReportAsync(reporttorun).Wait();

                if (reporttorun.ResultSet == null || reporttorun.ResultSet.Rows.Count == 0)
                {
                    if (!reporttorun.AllowEmptyResultSet)
                    {
                        // Records NoRecords and moves on, but a later successful export overwrites
                        // this result.
                        result = ReportResult.NoRecords;
                        continue;
                    }
                }

                MemoryStream ms = new MemoryStream();
                // The result of each export replaces the previous one, so the method returns the
                // last outcome assigned.
                result = ((IExportable)reporttorun).Export(ms).Result;

                reports.Add(task.ID, ms);

            }

            // Addresses from all three recipient lists of all tasks, with each address appearing
            // once.
            List<string> recipients = tasks.SelectMany(x => x.ExportOptions.Recipients).Union(tasks.SelectMany(x => x.ExportOptions.CCRecipients)).Union(tasks.SelectMany(x => x.ExportOptions.BCCRecipients)).Distinct().ToList();

            foreach (var recipientgroup in recipients)
            {
                // One mail object is reused for every address, so fields left over from the
                // previous message are cleared first.
                mail.To.Clear();
                mail.Subject = "";
                mail.Body = "";
                mail.Attachments.Clear();

                // First cannot fail here, because every address in the list came from some task's
                // recipient lists. Subject and body come from the earliest task in list order that
                // names the address.
                IReportExportOptions exportsettings = tasks.First(x => BelongsTo(x, recipientgroup)).ExportOptions;
                mail.To.Add(recipientgroup);
                mail.Subject = exportsettings.Subject;
                mail.Body = exportsettings.EmailBody;

                foreach (var task in tasks.Where(x => BelongsTo(x, recipientgroup) && reports.ContainsKey(x.ID)))
                {
                    var ms = reports[task.ID];
                    // Rewound so the attachment reads from the start, since one stream can be
                    // attached to messages for several addresses.
                    ms.Seek(0, SeekOrigin.Begin);
                    mail.Attachments.Add(new System.Net.Mail.Attachment(ms, task.ExportOptions.ActualFileName));
                }
                // An address whose reports were all skipped for lack of records receives no
                // message.
                if (mail.Attachments.Count > 0)
                {
                    mail.Send();
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites a recipient list in place. Each entry that names a role becomes the non-empty
        /// emails of all users holding that role, and any other entry is kept as written. Example:
        /// a "Sales" role entry whose users are one with an email and one without, followed by a
        /// literal address entry, becomes that one email plus the literal address. Duplicates are
        /// not removed.
        /// </summary>
        private void HandleAddingEmailRecipients(SimpleObservableCollection<string> savedRecipients)
        {
            ISecurity security = _services.GetService<ISecurity>();
            List<string> addresses = new List<string>();
            foreach (string saved in savedRecipients)
            {
                // A null role means the entry is not a role name and is treated as an address.
                Role role = security.Roles[saved];
                if (role != null)
                {
                    IEnumerable<User> matchingUsers = security.Users.Where(x => x.Roles.Any(y => y.ID == role.ID));
                    foreach (var user in matchingUsers)
                    {
                        if (!string.IsNullOrEmpty(user.Email))
                        {
                            addresses.Add(user.Email);
                        }
                    }
                }
                else
                {
                    addresses.Add(saved);
                }
            }
            // The new entries are collected first and written back after the loop, so the
            // collection is not changed while it is being enumerated.
            savedRecipients.Clear();
            foreach (var address in addresses)
            {
                savedRecipients.Add(address);
            }
        }

        private bool BelongsTo(ReportTask task, string recipient)
        {
            return task.ExportOptions.Recipients.Contains(recipient) || task.ExportOptions.CCRecipients.Contains(recipient) || task.ExportOptions.BCCRecipients.Contains(recipient);
        }

        /// <summary>
        /// Builds the sender from the email settings of the schedule's User, which must have an
        /// entry in the user settings collection. The project's Demo settings replace the server
        /// details when the user's address or server is blank and a Demo SMTP server is configured.
        /// </summary>
        private Mail.Mail GetMailSenderForUser()
        {
            IUserSettingsCollection collection = _services.GetService<IUserSettingsCollection>();
            IProjectSettings project = _services.GetService<IProjectSettings>();

            IEmailSettings email = collection[User].Email;
            string fromaddress = email.Address;
            string fromname = email.Name;
            string replyaddress = email.ReplyAddress;
            string server = email.ServerAddress;
            int port = email.Port;
            bool usessl = email.UseSSL;
            string username = email.UserName;
            string password = email.Password;
            MailTransportType transportType = email.TransportType;

            // Example: the user has an address but no server, so the user's address stays as
            // sender and also becomes the reply address, while the server, port, SSL and
            // credentials come from the project. If the user has no address, the project's Demo
            // sender address and name are used instead.
            if (String.IsNullOrWhiteSpace(email.Address) || String.IsNullOrWhiteSpace(email.ServerAddress))
            {
                if (!string.IsNullOrEmpty(project.DemoEmailSMTPServer))
                {
                    if (string.IsNullOrEmpty(fromaddress))
                    {
                        fromaddress = project.DemoEmailFromAddress;
                        fromname = project.DemoEmailFromName;
                    }
                    else
                    {
                        replyaddress = fromaddress;
                    }
                    server = project.DemoEmailSMTPServer;
                    port = project.DemoEmailSMTPPort;
                    usessl = project.DemoEmailUseSSL;
                    username = project.DemoEmailUserName;
                    password = project.DemoEmailPassword;
                    // The fallback always uses SMTP, whatever transport the user's settings name.
                    transportType = MailTransportType.SMTP;
                }
            }

            Mail.Mail MailSender = new Mail.Mail(fromaddress, fromname, server, port, usessl, username, password, transportType) ;
            // Only a non-empty reply address is applied, so the sender's own default stays
            // otherwise.
            if (!string.IsNullOrEmpty(replyaddress))
            {
                MailSender.ReplyAddress = replyaddress;
            }

            return MailSender;
        }

        /// <summary>
        /// Sends a batch report without retrieving data or checking for empty results. The task's
        /// export options are swapped in for the call, and the report's own options are put back in
        /// the finally block. Exceptions are not caught here, so they reach RunSchedule's catch
        /// after the finally block runs.
        /// </summary>
        private ReportResult RunIBatchReport(IBatchReport reporttorun, IReportTask task)
        {
            ReportResult result = ReportResult.Success;
            // Saved so that the finally block can restore the report's options whatever the
            // outcome.
            IReportExportOptions exportOptions = reporttorun.ExportOptions;
            reporttorun.ExportOptions = task.ExportOptions;

            ILogger<Schedule> _logger = _services.GetService<ILogger<Schedule>>();
            IReportEngine reportengine = _services.GetService<IReportEngine>();

            try
            {
                // Output types without a case here, such as Plugin, leave result as Success.
                switch (task.OutputType)
                {
                    case OutputTypes.Email:
                        _logger.InfoFormat("Emailing report {0}", reporttorun.Name);
                        result = reporttorun.Email();
                        break;
                    case OutputTypes.File:
                        _logger.InfoFormat("Exporting report {0}", reporttorun.Name);
                        result = ((IExportable)reporttorun).Export().Result;
                        break;
                    case OutputTypes.FTP:
                        _logger.InfoFormat("Uploading report {0}", reporttorun.Name);
                        result = reporttorun.UploadExport();
                        break;
                }
            }
            finally
            {
                if (result != ReportResult.Success)
                {
                    _logger.ErrorFormat("An error occurred processing the schedule: {0}", result.ToString() + " " + reportengine.Error);
                }
                reporttorun.ExportOptions = exportOptions;
            }
            return result;
        }

        /// <summary>
        /// Applies the task's export options and filter set, retrieves data, skips empty results
        /// unless the report allows them, and then sends output by the task's output type.
        /// Exceptions are caught here, become ErrorDuringRun and set ErrorMessage, so RunSchedule's
        /// catch does not see them. The original export options are always restored.
        /// </summary>
        private ReportResult RunIReport(IReport reporttorun, IReportTask task)
        {
            ReportResult result = ReportResult.Success;
            IReportExportOptions exportOptions = reporttorun.ExportOptions;
            reporttorun.ExportOptions = task.ExportOptions;

            if (reporttorun is Report r)
            {
                if (!string.IsNullOrEmpty(task.FilterSet) && task.FilterSet != "Default")
                {
                    r.FilterSet = task.FilterSet;
                }
            }

            IReportEngine reportengine = _services.GetService<IReportEngine>();
            ILogger<Schedule> _logger = _services.GetService<ILogger<Schedule>>();
            IPluginRepository plugins = _services.GetService<IPluginRepository>();

            try
            {
                // Blocks until the report engine has filled the report's ResultSet.
                reportengine.RetrieveDataForReportAsync(reporttorun).Wait();

                if (reporttorun.ResultSet == null || reporttorun.ResultSet.Rows.Count == 0)
                {
                    if (!reporttorun.AllowEmptyResultSet)
                    {
                        _logger.InfoFormat("No records retrieved for report {0} in schedule {1}. This report isn't configured to run with no records, so it was skipped.", reporttorun.Name, this.Name);
                        // Returning from inside try still runs the finally block, which logs the
                        // non-success result and restores the export options.
                        return ReportResult.NoRecords;
                    }
                }

                switch (task.OutputType)
                {
                    case OutputTypes.Email:
                        _logger.InfoFormat("Emailing report {0}", reporttorun.Name);
                        result = reporttorun.Email();
                        break;
                    case OutputTypes.File:
                        _logger.InfoFormat("Exporting report {0}", reporttorun.Name);
                        result = ((IExportable)reporttorun).Export().Result;
                        break;
                    case OutputTypes.FTP:
                        _logger.InfoFormat("Uploading report {0}", reporttorun.Name);
                        result = reporttorun.UploadExport();
                        break;
                    case OutputTypes.Plugin:
                        if (plugins != null)
                        {
                            // Preset to ReportHalted so that a plugin that cannot be found is
                            // reported as halted.
                            result = ReportResult.ReportHalted;
                            // Plugins are matched by their metadata name. SingleOrDefault throws
                            // if two plugins share the name, and that exception ends up as
                            // ErrorDuringRun below.
                            var plugin = plugins.CustomReportOutput.FactoryInstances.Where(x => x.Metadata.Name == task.CustomPlugin).SingleOrDefault();
                            if (plugin == null)
                            {
                                _logger.ErrorFormat("Plugin {0} was not found", task.CustomPlugin);
                            }
                            else
                            {
                                var context = plugin.CreateExport();
                                _logger.InfoFormat("Calling plugin {0} for output with report {1}", task.CustomPlugin, reporttorun.Name);
                                MemoryStream ms = new MemoryStream();
                                result = ((IExportable)reporttorun).Export(ms).Result;
                                // Success requires both a successful export into the stream and a
                                // true return from the plugin's PerformOutput. Either failure
                                // gives ReportHalted.
                                if (result == ReportResult.Success && context.Value.PerformOutput(reporttorun, ms, reporttorun.ExportOptions.ActualFileName))
                                {
                                    result = ReportResult.Success;
                                }
                                else
                                {
                                    result = ReportResult.ReportHalted;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                result = ReportResult.ErrorDuringRun;
                this.ErrorMessage = e.Message;
            }
            finally
            {
                if (result != ReportResult.Success)
                {
                    _logger.ErrorFormat("An error occurred processing the schedule: {0}", result.ToString() + " " + reportengine.Error);
                }
                reporttorun.ExportOptions = exportOptions;
            }

            return result;
        }

        #endregion public methods

        #region Xml serialization

        /// <summary>
        /// Intended for generating the schedule from xml.
        /// </summary>
        public void DeserializeXml(string schedulexml)
        {
            XmlDocument schedulenode = new XmlDocument();
            schedulenode.LoadXml(schedulexml);
            XmlNode schedule = schedulenode.SelectSingleNode("schedule");

            this.Name = schedule.SelectSingleNode("Name").InnerText;

            this.ID = Guid.Parse(schedule.SelectSingleNode("ID").InnerText);

            // In this format the TriggerType element sits inside the trigger's own node, which is
            // passed whole to the trigger deserializer.
            XmlNode triggerNode = schedule.SelectSingleNode("ScheduleTrigger");
            ScheduleTriggerType type = (ScheduleTriggerType)Enum.Parse(typeof(ScheduleTriggerType), triggerNode.SelectSingleNode("TriggerType").InnerText);
            switch (type)
            {
                case ScheduleTriggerType.Daily:
                    this.Trigger = ScheduleDailyTrigger.Deserialize(triggerNode);
                    break;
                case ScheduleTriggerType.Monthly:
                    this.Trigger = ScheduleMonthlyTrigger.Deserialize(triggerNode);
                    break;
                case ScheduleTriggerType.Weekly:
                    this.Trigger = ScheduleWeeklyTrigger.Deserialize(triggerNode);
                    break;
                case ScheduleTriggerType.MonthlyDayOfMonth:
                    this.Trigger = ScheduleMonthlyTrigger.Deserialize(triggerNode);
                    break;
                case ScheduleTriggerType.Cron:
                    this.Trigger = ScheduleCronTrigger.Deserialize(triggerNode);
                    break;
		    }

            // Datasource is required, and a missing element throws NullReferenceException when
            // InnerText is read.
            Datasource = schedule.SelectSingleNode("Datasource").InnerText;
            // Without a User element the user taken from the constructor's context is kept.
            if (schedule.SelectSingleNode("User") != null)
                User = schedule.SelectSingleNode("User").InnerText;

            foreach (XmlNode taskNode in schedule.SelectSingleNode("ReportTasks").SelectNodes("ReportTask"))
            {
                ReportTask task = new ReportTask();
                task.Deserialize(taskNode);
                this.ReportTasks.Add(task);
            }

            if (schedule.SelectSingleNode("SendBatchEmails") != null)
            {
                SendBatchEmails = bool.Parse(schedule.SelectSingleNode("SendBatchEmails").InnerText);
            }
        }

        /// <summary>
        /// Returns an xml representation of this schedule.
        /// </summary>
        public string SerializeXml()
        {
            XmlDocument d = new XmlDocument();
            XmlElement root = d.CreateElement("schedule");
            d.AppendChild(root);

            XmlElement e = root.OwnerDocument.CreateElement("Name");
            e.InnerText = this.Name;
            root.AppendChild(e);

            e = root.OwnerDocument.CreateElement("ID");
            e.InnerText = this.ID.ToString();
            root.AppendChild(e);

            XmlElement tn = root.OwnerDocument.CreateElement("ScheduleTrigger");

            e = root.OwnerDocument.CreateElement("TriggerType");
            e.InnerText = this.Trigger.GetTriggerType().ToString();
            tn.AppendChild(e);

            // The trigger appends its own elements after TriggerType inside the same
            // ScheduleTrigger node.
            this.Trigger.Serialize(tn);

            root.AppendChild(tn);

            XmlElement ds = root.OwnerDocument.CreateElement("Datasource");
            ds.InnerText = this.Datasource;
            root.AppendChild(ds);

            XmlElement user = root.OwnerDocument.CreateElement("User");
            user.InnerText = this.User;
            root.AppendChild(user);

            XmlElement tl = root.OwnerDocument.CreateElement("ReportTasks");
            root.AppendChild(tl);

            foreach (ReportTask reporttask in this.ReportTasks)
            {
                XmlElement tn2 = tl.OwnerDocument.CreateElement("ReportTask");
                reporttask.Serialize(tn2);

                tl.AppendChild(tn2);
            }

            // Always written, so a round trip through DeserializeXml keeps the flag instead of
            // falling back to false.
            XmlElement sendbatch = root.OwnerDocument.CreateElement("SendBatchEmails");
            sendbatch.InnerText = SendBatchEmails.ToString();
            root.AppendChild(sendbatch);

            return d.OuterXml;
        }

        #endregion Xml serialization

        #region NotifyPropertyChanged

        /// <summary>
        /// Called by the constructor and internal virtual, so a subtype's override runs during
        /// construction, before the constructor body finishes.
        /// </summary>
        internal virtual void SetReferences(IServiceProvider services, global::Quartz.IScheduler quartz)
        {
            _services = services;
            _quartz = quartz;
        }

        public IScheduleTrigger Trigger { get; set; }

        /// <summary>
        /// Reads the first Quartz trigger of the job keyed by this schedule's ID in
        /// Scheduler.ScheduleGroup and blocks on the lookup with Result. The trigger's Description
        /// is preferred over the in-memory trigger's text.
        /// </summary>
        public string TriggerText
        {
            get
            {
                if (_quartz != null)
                {
                    var jobkey = new JobKey(this.ID.ToString(), Scheduler.ScheduleGroup);
                    var trigger = _quartz.GetTriggersOfJob(jobkey).Result.FirstOrDefault();

                    if (trigger != null)
                    {
                        return trigger.Description;
                    }
                    // Reached when the job has no trigger in Quartz, so the in-memory trigger's
                    // text is shown.
                    return Trigger.ToString();
                }
                else
                {
                    return Trigger.ToString();
                }
            }
        }
        public string Datasource { get; set; }

        public string ErrorMessage { get; set; }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        public bool SendBatchEmails { get; set; }

        /// <summary>
        /// Previous fire time of the job's first Quartz trigger, or DateTime.MinValue if there is
        /// no scheduler, no trigger or no earlier firing. DateTimeOffset.DateTime keeps the UTC
        /// clock time and drops the offset.
        /// </summary>
        public DateTime LastRun
        {
            get
            {
                if (_quartz != null)
                {
                    var jobkey = new JobKey(this.ID.ToString(), Scheduler.ScheduleGroup);
                    var trigger = _quartz.GetTriggersOfJob(jobkey).Result.FirstOrDefault();

                    if (trigger != null)
                    {
                        return trigger.GetPreviousFireTimeUtc() == null ? DateTime.MinValue : trigger.GetPreviousFireTimeUtc().Value.DateTime;
                    }
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Next firing of the job's first Quartz trigger after the current moment, taken as the
        /// clock time of the returned offset. Without a scheduler, a trigger or a future firing the
        /// result is DateTime.MinValue.
        /// </summary>
        public DateTime NextRun
        {
            get
            {
                if (_quartz != null)
                {
                    var jobkey = new JobKey(this.ID.ToString(), Scheduler.ScheduleGroup);
                    var trigger = _quartz.GetTriggersOfJob(jobkey).Result.FirstOrDefault();

                    if (trigger != null)
                    {
                        return trigger.GetFireTimeAfter(DateTimeOffset.Now) == null ? DateTime.MinValue : trigger.GetFireTimeAfter(DateTimeOffset.Now).Value.DateTime;
                    }
                }
                return DateTime.MinValue;
            }
        }

        #endregion NotifyPropertyChanged
    }
}
