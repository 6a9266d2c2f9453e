/*
 * Builds one dashboard object data source XML document per report when constructed, keyed by
 * report name. Lookups return the stored document, while the ID list gives administrators every
 * key and other users only reports they own or can access.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.DataAccess.ConnectionParameters;
using System.Xml.Linq;
using DevExpress.DashboardWeb;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DevExpress.DashboardWeb.Native;

public class SQCustomDataSourceStorage : IDataSourceStorage {
    private IReportEngine _reportEngine;
    private ISecurity _security;
    readonly Dictionary<string, XDocument> documents = new Dictionary<string, XDocument>();
    public SQCustomDataSourceStorage(DrasaLio.ReportEngine.IReportEngine reportEngine, DrasaLio.Security.ISecurity security) {
        _reportEngine = reportEngine;
        _security = security;

        // Keeps only non-null entries that are IReport.
        var rpts = reportEngine.Reports.Where(x => (x as IReport) is IReport);

        foreach (var r in rpts) {
            DevExpress.DashboardCommon.DashboardObjectDataSource dataSource = new DevExpress.DashboardCommon.DashboardObjectDataSource(r.Name);
            // A repeated report name overwrites the earlier entry.
            documents[r.Name] = new XDocument(new XNode[1] { dataSource.SaveToXml() });
        }
    }
    public XDocument GetDataSource(string dataSourceID) {
        // An ID not stored by the constructor throws KeyNotFoundException.
        return documents[dataSourceID];
    }
    public IEnumerable<string> GetDataSourcesID()
    {
        if (_security.CurrentUser.IsInRole(_security.AdministratorRole))
        {
            return documents.Keys;
        } else
        {
            // Only reports that already have a stored document are listed; access counts when the
            // user owns the report or GetCurrentUserAccess returns anything but None.
            var rpts = _reportEngine.Reports.Where(x => documents.ContainsKey(x.Name)
                && (_security.CurrentUser.Name == x.Owner || _security.GetCurrentUserAccess(x.Permissions, AccessRights.None) != AccessRights.None)).Select(x => {
                return x.Name;
            }).ToList();
            return rpts;
        }
    }
}
