/*
 * Exposes one object data source per engine report, named after the report, and limits which names
 * a user may see. The XML for every source is built once in the constructor. GetDataSource only
 * looks it up, and GetDataSourcesID filters by administrator role, ownership or granted access.
 */
using DevExpress.DashboardCommon;
using DevExpress.DashboardWeb;
using DrasaLio.ReportEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DrasaLio.Web;

public class SQCustomDataSourceStorage : IDataSourceStorage
{
    private readonly IReportEngine _reportEngine;
    private readonly Security.ISecurity _security;
    /// <summary>
    /// Keyed by report name; reports that share a name overwrite each other's entry.
    /// </summary>
    private readonly Dictionary<String, XDocument> documents = [];

    public SQCustomDataSourceStorage(IReportEngine reportEngine, Security.ISecurity security)
    {
        _reportEngine = reportEngine;
        _security = security;

        IEnumerable<IReportBase> reports = reportEngine.Reports.Where(x => x is IReport);
        foreach (IReportBase report in reports)
        {
            DashboardObjectDataSource dataSource = new(report.Name);
            documents[report.Name] = new XDocument(dataSource.SaveToXml());
        }
    }

    public XDocument GetDataSource(string dataSourceID)
    {
        
        // Throws KeyNotFoundException for a name that was not present when the storage was built.
        return documents[dataSourceID];
    }

    public IEnumerable<String> GetDataSourcesID()
    {

        // Administrators see every stored name without further checks.
        if (_security.CurrentUser.IsInRole(_security.AdministratorRole))
            return documents.Keys;

        // Non-administrators get a name only if they own the report or hold any access other than
        // None to it.
        List<String> returnValue = [.. _reportEngine.Reports.Where(x => documents.ContainsKey(x.Name)
            && (_security.CurrentUser.Name == x.Owner || _security.GetCurrentUserAccess(x.Permissions, Security.AccessRights.None) != Security.AccessRights.None)).Select(x => x.Name)];
        return returnValue;
    }
}
