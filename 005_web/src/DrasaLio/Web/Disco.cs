/*
 * Declares two enums: ContextPropertyTypes, which names a set of report-related context property
 * kinds, and ScheduleStatus, the states a schedule can report.
 */
using DrasaLio.Collections;
using System.Runtime.Serialization;
using DevExpress.XtraReports.UI;
using Microsoft.Extensions.Caching.Distributed;

namespace DrasaLio.Web
{
    public enum ContextPropertyTypes
    {
        CurrentReport,
        LastRunReport,
        SQLStatement,
        ReportToRun,
        ReportToRunValues,
        ChartPreview,
        DrilldownValues,
        AdvancedLayout,
        ExportOptions,
        ReportLock,
        AdvancedDashboardLayout,
        FilterSet
    }

    /// <summary>
    /// NotRunYet and Running sit apart from the outcome states OK, NoRecords and Error.
    /// </summary>
    public enum ScheduleStatus
    {
        OK,
        NotRunYet,
        Running,
        NoRecords,
        Error
    }

}
