/*
 * Hooks into the report lifecycle. Most steps pass through by returning true or the statement
 * unchanged, while exports, saves, copies and deletions are logged. After data is retrieved, users
 * outside the administrator role have the Employees.HireDate column blanked in the result set.
 * Before a report is saved, it gets a tag named after the current user; if that tag is missing
 * from the engine's tag collection, it is created and stored there first.
 */
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using DrasaLio;
using DrasaLio.DataEngine;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;

namespace SamplePlugins
{
    [ReportEnginePlugin("{5E1C95FD-014F-4F5F-AE1A-F0D5C1E2FA13}", "SampleReportEnginePlugin", PluginSource.Custom, Version = "1.0.0.0", ExecutionPriority=5)]
    public class SampleReportEnginePlugin : IReportEnginePlugin
    {
        /// <summary>
        /// The DrasaLio application
        /// </summary>
        [Import]
        public IDrasaLioAppService Application { get; set; }

        /// <summary>
        /// Grants access to every report, because hasAccess is never changed.
        /// </summary>
        public bool CanUserAccessReport(IReportBase report)
        {
            bool hasAccess = true;
            
            return hasAccess;
        }

        /// <summary>
        /// The layout hooks and the pre-retrieval hook return true unconditionally and leave the
        /// report untouched.
        /// </summary>
        public bool BeforeCreateLayout(IReport report)
        {
            return true;
        }

        public bool AfterCreateLayout(IReport report)
        {
            return true;
        }

        public bool BeforeDataRetrieved(IReport report, IDataEngine dataEngine)
        {
            return true;
        }

        /// <summary>
        /// Blanks restricted data for non-administrators after retrieval. For example, a
        /// non-administrator runs a three-row report that includes HireDate, and all three rows get
        /// DBNull in that column, while an administrator sees the values. Any exception inside
        /// returns false instead of propagating.
        /// </summary>
        public bool AfterDataRetrieved(IReport report, IDataEngine dataEngine)
        {
            try
            {
                if (!Application.Security.IsCurrentUserInRole(new System.Collections.Generic.List<Role> { Application.Security.AdministratorRole }))
                {
                    // REDACT any data the user doesn't have access to
                    var fields = report.GetFields();

                    var restrictedField = Application.DataDictionary.Fields["Employees.HireDate"];
                    // A report field matches when its Field equals the dictionary's entry, and
                    // because of FirstOrDefault only the first matching report field is cleared.
                    var restrictedReportField = fields.Where(f => f.Field == restrictedField).FirstOrDefault();
                    if (restrictedReportField != null)
                    {
                        // The column is addressed by its result-set name rather than by the
                        // dictionary name.
                        var resultSetFieldName = restrictedReportField.ResultSetFieldName;
                        foreach (DataRow row in report.ResultSet.Rows)
                        {
                            row[resultSetFieldName] = DBNull.Value;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the generated statement unchanged; the other arguments are unused.
        /// </summary>
        public string AfterSQLStatementGenerated(IReport report, string sqlStatement, object[] parameters, string tablename, IDbConnection conn, IDbCommand cmd, string datasourcename)
        {
            return sqlStatement;
        }

        /// <summary>
        /// Both export overloads log the report name, the time and the current user, and the file
        /// overload also logs the target file name; both then return true.
        /// </summary>
        public bool BeforeExportReport(IReport report, Stream stream)
        {
            Application.Logger.InfoFormat("Report {0} was output to a stream at {1} by {2}", report.Name, DateTime.Now, Application.Security.CurrentUser.Name);
            return true;
        }

        public bool BeforeExportReport(IReport report, string fileName)
        {
            Application.Logger.InfoFormat("Report {0} was output to {1} at {2} by {3}", report.Name, fileName, DateTime.Now, Application.Security.CurrentUser.Name);
            return true;
        }

        /// <summary>
        /// Tags the report with a per-user tag, so user "admin" gives "admin's Reports". Because
        /// the report's own tags are checked first, saving the same report again adds no duplicate.
        /// </summary>
        public void BeforeReportSaved(IReportBase report)
        {
            var tagName = Application.Security.CurrentUser.Name + "'s Reports";
            // if the tag isn't already in the report
            var tagAdded = report.Tags.Any(t => t.Name == tagName);
            if (!tagAdded)
            {
                // see if the tag already exists in the collection
                var tag = Application.ReportEngine.Tags[tagName];
                // if not create the tag
                if (tag == null)
                {
                    // create the tag
                    tag = Application.ReportEngine.Tags.New(tagName);
                    // save the tag
                    Application.ReportEngine.Tags.SaveItem(tag);
                }
                // add the tag to the report
                report.Tags.Add(tag);
            }
        }

        public void AfterReportSaved(IReportBase report)
        {
            Application.Logger.InfoFormat("Report {0} was saved at {1}", report.Name, DateTime.Now);
        }

        public bool BeforeReportCopied(IReportBase report, string name)
        {
            Application.Logger.InfoFormat("Report {0} is about to be copied to {1}", report.Name, name);
            return true;
        }

        public void AfterReportCopied(IReportBase report, IReportBase copy)
        {
            Application.Logger.InfoFormat("Report {0} was copied to {1} at {2}", report.Name, copy.Name, DateTime.Now);
        }

        public bool BeforeReportDeleted(IReportBase report)
        {
            Application.Logger.InfoFormat("Report {0} is about to be deleted", report.Name);
            return true;
        }

        /// <summary>
        /// Logs only when reportWasDeleted is true, so a before-delete message may have no matching
        /// after-delete entry.
        /// </summary>
        public void AfterReportDeleted(IReportBase report, bool reportWasDeleted)
        {
            if (reportWasDeleted)
            {
                Application.Logger.InfoFormat("Report {0} was deleted at {1}", report.Name, DateTime.Now);
            }
        }

        /// <summary>
        /// This hook and ReportCreated take no action.
        /// </summary>
        public void BeforeSQLStatementSentToDatabase(IDbConnection conn)
        {
        }

        public void ReportCreated(IReportBase report)
        {
        }
    }
}
