using System.Data;
using System.IO;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;

namespace DrasaLio.Plugins {
    public interface IReportEnginePlugin : IBasePlugin {
        bool CanUserAccessReport(IReportBase report);
        bool BeforeCreateLayout(IReport report);
        bool AfterCreateLayout(IReport report);
        string AfterSQLStatementGenerated(IReport report, string sqlStatement, object[] parameters, string tablename, IDbConnection conn, IDbCommand cmd, string datasourcename);
        bool BeforeDataRetrieved(IReport report, IDataEngine dataEngine);
        bool AfterDataRetrieved(IReport report, IDataEngine dataEngine);
        void BeforeSQLStatementSentToDatabase(IDbConnection conn);
        void BeforeReportSaved(IReportBase report);
        void AfterReportSaved(IReportBase report);
        bool BeforeExportReport(IReport report, string fileName);
        bool BeforeExportReport(IReport report, Stream stream);
        bool BeforeReportDeleted(IReportBase report);
        void AfterReportDeleted(IReportBase report, bool reportWasDeleted);
        bool BeforeReportCopied(IReportBase report, string name);
        void AfterReportCopied(IReportBase report, IReportBase copy);
        void ReportCreated(IReportBase report);
    }
}
