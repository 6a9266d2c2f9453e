using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.ReportEngine;

namespace DrasaLio.DataEngine {
    public interface IDataEngine {
        string Error { get; set; }

        DataTable GetEmptyDataTableForReport(IReport report);
        List<Join> GetJoinsForReport(IReport report);
        string GetJoinSQLStatementForReport(IReport report);
        ObservableCollection<ITableSQLStatement> GetNativeSQLStatementsForReport(IReport report);
        Task<IList> GetValuesForField(Field field);
        Task<IList> GetValuesForField(Field field, IFilterCondition condition);
        DataTable RetrieveDataForLinkedReport(ILinkedReport linkedreport, bool cacheresults);
        Task<DataTable> RetrieveDataForReportAsync(IReport report, CancellationToken ct = default(CancellationToken));
        DataTable RetrieveDataForFields(List<string> fieldIDs, string datasource);
        DataTable RetrieveDataForFieldsWithLimit(List<string> fieldIDs, string datasource, int recordstoretrieve);
        Task<DataTable> RetrieveDataForFieldsAsync(List<string> fieldIDs, string datasource);
        Task<DataTable> RetrieveDataForFieldsWithLimitAsync(List<string> fieldIDs, string datasource, int recordstoretrieve);
        DataTable RetrieveDataForSQLStatement(string SQLStatement, object[] parameters, string datasourcename);
        DataTable RetrieveDataForSQLStatement(object sql, object[] parameters, string datasourcename, Database database);
        DataTable CreateSummaryDataForReport(DataTable detailresults, IReport report);
        DataTable CreateSummaryDataForChart(DataTable detailresults, IReport report);
    }

    public interface IDataEngineManager {
        IDataEngine GetDataEngine();
    }
}
