/*
 * Builds one snapshot of every option list a report-design web client needs, all filled in by the
 * constructor from a localizer, the report engine, the connection manager, the plugin repository,
 * the security context, user settings and field formats. Most lists come from
 * localizer.GetLocalizedEnumMembers on an enum type, narrowed with Where filters, sorted, or
 * extended with plugin-supplied entries. The three private helpers feed it: AddLocalizedOperators
 * writes the LocalizedOperators property, AddStaticFunctions appends built-in function
 * descriptions, and GetFormulaDataTypes supplies the data type names. Nothing is shared or
 * recalculated after construction, so a new instance reflects the current user and installed
 * plugins.
 */
#nullable disable
namespace DrasaLio.Web;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using DevExpress.Drawing.Printing;
using DevExpress.XtraCharts;

using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Mail;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;

/// <summary>
/// Each property is set once in the constructor, and several are lazy LINQ queries whose filter
/// runs each time the property is enumerated; only LinkActionPlugins is left null when the plugin
/// repository or its link actions are null.
/// </summary>
public class EnumerationsCollectionModel
{
    public IEnumerable<ILocalizedEnumMember> AccessRights { get; set; }
    public IEnumerable<ILocalizedEnumMember> AddDistinctTypes { get; set; }
    public IEnumerable<KeyValuePair<string, string>> AvailableLanguages { get; set; }
    public IEnumerable<ILocalizedEnumMember> BarCodeTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> ConditionValueTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> ControlTypes { get; set; }
    /// <summary>
    /// Holds anonymous objects with only Name and Description, materialised with ToList at
    /// construction so the current user's filtering is fixed at that moment.
    /// </summary>
    public IEnumerable<object> DataSources { get; set; }
    /// <summary>
    /// Plugin UDF functions come first, followed by the four entries from AddStaticFunctions.
    /// </summary>
    public List<FunctionModel> ExpressionFunctions { get; set; }
    public IEnumerable<FieldFormatModel> FieldFormats { get; set; }
    public IEnumerable<ILocalizedEnumMember> FileTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> BatchFileTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> FilterShowFieldsOptions { get; set; }
    public IEnumerable<string> Fonts { get; set; }
    public IEnumerable<ILocalizedEnumMember> FontStyles { get; set; }
    public IEnumerable<string> FormulaTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> GroupStartTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> JoinTypes { get; set; }
    public IEnumerable<LabelStyleModel> LabelStyles { get; set; }
    public IEnumerable<ILocalizedEnumMember> LicenseTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> LinkActions { get; set; }
    public IEnumerable<ILocalizedEnumMember> LinkedReportTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> LinkedReportParameterTypes { get; set; }
    /// <summary>
    /// Holds anonymous objects with OperatorName, PositiveForm and NegativeForm, built by
    /// AddLocalizedOperators.
    /// </summary>
    public IEnumerable<object> LocalizedOperators { get; set; }
    public IEnumerable<ILocalizedEnumMember> MailTransportTypes { get; set; }
    public List<OperatorModel> OperatorsBoolean { get; set; }
    public List<OperatorModel> OperatorsDateTime { get; set; }
    /// <summary>
    /// Filled from the operators for int, which stands for every numeric type.
    /// </summary>
    public List<OperatorModel> OperatorsNumeric { get; set; }
    public List<OperatorModel> OperatorsString { get; set; }
    public IEnumerable<ILocalizedEnumMember> OrientationTypes { get; set; }
    /// <summary>
    /// Built as a List so plugin report outputs can be appended; plugin entries carry a string
    /// Value, not an OutputTypes member.
    /// </summary>
    public IEnumerable<ILocalizedEnumMember> OutputTypes { get; set; }
    /// <summary>
    /// Raw DXPaperKind member names, not localized.
    /// </summary>
    public IEnumerable<string> PaperKinds { get; set; }
    public IEnumerable<ILocalizedEnumMember> ScheduleTriggerTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> MonthsOfYear { get; set; }
    public IEnumerable<ILocalizedEnumMember> WeeksOfMonth { get; set; }
    public IEnumerable<ILocalizedEnumMember> DaysOfWeek { get; set; }
    public IEnumerable<ILocalizedEnumMember> PercentOfTotalTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> SortDirections { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesGeneral { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesDateTime { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesNumeric { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesGeneralCrosstab { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesNumericCrosstab { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesGeneralGrouping { get; set; }
    public IEnumerable<ILocalizedEnumMember> SummaryTypesNumericGrouping { get; set; }
    public IEnumerable<TemplateHeaderModel> Templates { get; set; }
    public IEnumerable<ILocalizedEnumMember> TextAlignments { get; set; }
    public IEnumerable<ILocalizedEnumMember> CrosstabTextAlignments { get; set; }
    public IEnumerable<ILocalizedEnumMember> TotalLocations { get; set; }
    public IEnumerable<ILocalizedEnumMember> TopTypes { get; set; }
    /// <summary>
    /// These three chart lists are List so the shared None entry can be appended after sorting.
    /// </summary>
    public List<ILocalizedEnumMember> ChartViewTypes { get; set; }
    public List<ILocalizedEnumMember> SeriesChartViewTypes { get; set; }
    public List<ILocalizedEnumMember> MultiDataFieldChartViewTypes { get; set; }
    public IEnumerable<string> AppearanceNames { get; set; }
    public IEnumerable<string> PaletteNames { get; set; }
    public IEnumerable<ILocalizedEnumMember> LegendHorizontalAlignments { get; set; }
    public IEnumerable<ILocalizedEnumMember> LegendVerticalAlignments { get; set; }
    public IEnumerable<ILocalizedEnumMember> DashStyles { get; set; }
    public IEnumerable<ILocalizedEnumMember> StringAlignments { get; set; }
    public IEnumerable<ILocalizedEnumMember> ChartTitleDockStyles { get; set; }
    public IEnumerable<ILocalizedEnumMember> HatchStyles { get; set; }
    public IEnumerable<ILocalizedEnumMember> GradientModes { get; set; }
    public IEnumerable<ILocalizedEnumMember> FillModes { get; set; }
    public IEnumerable<string> AvailableDataTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> AxisLocations { get; set; }
    public IEnumerable<IHelpMapping> HelpMappings { get; set; }
    public IEnumerable<ILocalizedEnumMember> LinkedReportLocations { get; set; }
    public IEnumerable<ILocalizedEnumMember> GroupLinkedReportLocations { get; set; }
    public IEnumerable<ILocalizedEnumMember> FilterUnfavoredTableLocations { get; set; }
    public IEnumerable<ILocalizedEnumMember> LengthUnits { get; set; }
    public IEnumerable<ILocalizedEnumMember> ResolveOverlappingModes { get; set; }
    public IEnumerable<ILocalizedEnumMember> PointLabelPositions { get; set; }
    public IEnumerable<ILocalizedEnumMember> BarLabelPositions { get; set; }
    public IEnumerable<ILocalizedEnumMember> PieLabelPositions { get; set; }
    public IEnumerable<ILocalizedEnumMember> LegendDisplayTypes { get; set; }
    public IEnumerable<ILocalizedEnumMember> ReportTypesSQLPassthrough { get; set; }
    /// <summary>
    /// Key is the plugin metadata Guid and Value its caption.
    /// </summary>
    public IEnumerable<KeyValuePair<string, string>> LinkActionPlugins { get; set; }
    public IEnumerable<KeyValuePair<string, string>> CommonFunctions { get; set; }

    /// <summary>
    /// Requires non-null localizer, reportengine, connectionmanager, security, config and
    /// fieldformats, because each is dereferenced without a check; plugins alone may be null, which
    /// skips every plugin step.
    /// </summary>
    public EnumerationsCollectionModel(ILocalizer localizer, IReportEngine reportengine, IConnectionManager connectionmanager, IPluginRepository plugins, ISecurity security, IUserSettings config, FieldFormats fieldformats)
    {
        // InstalledFontCollection is used only on Windows 6.1 or later, and this branch keeps the
        // family order as enumerated, without removing repeats or sorting.
        if (OperatingSystem.IsWindows() && OperatingSystem.IsWindowsVersionAtLeast(6, 1))
        {
            InstalledFontCollection installedFonts = new();
            List<string> fonts = new();
            foreach (FontFamily family in installedFonts.Families)
            {
                fonts.Add(family.Name);
            }

            Fonts = fonts;
        }
        else
        {
            // On other platforms the DevExpress font repository supplies the fonts; repeated names
            // are dropped and the rest sorted, because several font entries can share one family
            // name.
            IList<DevExpress.Drawing.DXFontData> fonts = DevExpress.Drawing.DXFontRepository.Instance.GetFonts();
            // The projection is deferred, so Distinct and OrderBy run again on each enumeration of
            // Fonts.
            Fonts = fonts.Select(x => x.Name).Distinct().OrderBy(x => x);
        }

        FontStyles = localizer.GetLocalizedEnumMembers(typeof(ReportFontStyles));

        // Each of the four operator lists wraps the operators returned for one representative CLR
        // type in an OperatorModel, keeping their returned order.
        OperatorsBoolean = new List<OperatorModel>();
        IList<IOperator> operatorsForDataType = Operators.GetOperatorsForDataType(typeof(bool));
        foreach (IOperator op in operatorsForDataType)
        {
            OperatorsBoolean.Add(new OperatorModel(op));
        }

        OperatorsDateTime = new List<OperatorModel>();
        operatorsForDataType = Operators.GetOperatorsForDataType(typeof(System.DateTime));
        foreach (IOperator op in operatorsForDataType)
        {
            OperatorsDateTime.Add(new OperatorModel(op));
        }

        OperatorsNumeric = new List<OperatorModel>();
        operatorsForDataType = Operators.GetOperatorsForDataType(typeof(int));
        foreach (IOperator op in operatorsForDataType)
        {
            OperatorsNumeric.Add(new OperatorModel(op));
        }

        OperatorsString = new List<OperatorModel>();
        operatorsForDataType = Operators.GetOperatorsForDataType(typeof(string));
        foreach (IOperator op in operatorsForDataType)
        {
            OperatorsString.Add(new OperatorModel(op));
        }

        // Each summary list starts from the full SummaryTypes set and removes what does not fit;
        // this general list drops Sum, Average, Min, Max and Last, so only the members left after
        // those five are offered.
        SummaryTypesGeneral = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.Sum && (SummaryTypes)x.Value != SummaryTypes.Average && (SummaryTypes)x.Value != SummaryTypes.Min && (SummaryTypes)x.Value != SummaryTypes.Max && (SummaryTypes)x.Value != SummaryTypes.Last);
        // Date and time values keep Min and Max but lose Sum, Average and Last.
        SummaryTypesDateTime = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.Sum && (SummaryTypes)x.Value != SummaryTypes.Average && (SummaryTypes)x.Value != SummaryTypes.Last);
        // Numeric fields get every summary type except Last.
        SummaryTypesNumeric = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.Last);
        // Crosstab variants filter differently: the general one drops Sum, Average, First and
        // Last, and the numeric one drops First, Last and DistinctCount.
        SummaryTypesGeneralCrosstab = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.Sum && (SummaryTypes)x.Value != SummaryTypes.Average && (SummaryTypes)x.Value != SummaryTypes.First && (SummaryTypes)x.Value != SummaryTypes.Last);
        SummaryTypesNumericCrosstab = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.First && (SummaryTypes)x.Value != SummaryTypes.Last && (SummaryTypes)x.Value != SummaryTypes.DistinctCount);
        // Grouping variants exclude First rather than Last; the general one also drops Sum and
        // Average.
        SummaryTypesGeneralGrouping = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.Sum && (SummaryTypes)x.Value != SummaryTypes.Average && (SummaryTypes)x.Value != SummaryTypes.First);
        SummaryTypesNumericGrouping = localizer.GetLocalizedEnumMembers(typeof(SummaryTypes)).Where(x => (SummaryTypes)x.Value != SummaryTypes.First);

        TextAlignments = localizer.GetLocalizedEnumMembers(typeof(TextAlignment));
        // Crosstab cells offer every alignment except TopJustify.
        CrosstabTextAlignments = localizer.GetLocalizedEnumMembers(typeof(TextAlignment)).Where(x => (TextAlignment)x.Value != TextAlignment.TopJustify);

        SortDirections = localizer.GetLocalizedEnumMembers(typeof(SortDirection));
        LinkActions = localizer.GetLocalizedEnumMembers(typeof(LinkedActionTypes));
        LinkedReportTypes = localizer.GetLocalizedEnumMembers(typeof(LinkedReportTypes));
        LinkedReportParameterTypes = localizer.GetLocalizedEnumMembers(typeof(LinkedReportParameterTypes));

        // None is removed, so a right always has to be chosen.
        AccessRights = localizer.GetLocalizedEnumMembers(typeof(AccessRights)).Where(x => (AccessRights)x.Value != DrasaLio.Security.AccessRights.None);
        // Each template is wrapped with the localizer and sorted by Name; the query is deferred,
        // so wrapping repeats on each enumeration.
        Templates = reportengine.Templates.Select(x => new TemplateHeaderModel(x, localizer)).OrderBy(o => o.Name);
        // Administrators see every data source; the role check needs a current user, so a null
        // user falls through to the role-based branch at the end.
        if (security.CurrentUser != null && security.CurrentUser.IsInRole(security.AdministratorRole))
        {
            DataSources = connectionmanager.DataSources.Select(x => new { x.Name, x.Description }).ToList();
        }
        else
        {
            // A user with tenants sees only data sources whose Name equals some tenant's
            // DataSource; for example, tenants pointing at "Sales" and "HR" leave only those two
            // sources.
            if (security.CurrentUser != null && security.CurrentUser.Tenants.Count > 0)
            {
                DataSources = connectionmanager.DataSources.Where(y => security.CurrentUser.Tenants.Any(x => y.Name == x.DataSource)).Select(x => new { x.Name, x.Description }).ToList();
            }
            else
            {
                // Without tenants (or without a current user) each data source is kept only when
                // IsCurrentUserInRole accepts its Roles.
                DataSources = connectionmanager.DataSources.Where(y => security.IsCurrentUserInRole(y.Roles)).Select(x => new { x.Name, x.Description }).ToList();
            }
        }

        PaperKinds = Enum.GetNames(typeof(DXPaperKind));
        OrientationTypes = localizer.GetLocalizedEnumMembers(typeof(OrientationType));
        TotalLocations = localizer.GetLocalizedEnumMembers(typeof(TotalLocations));
        PercentOfTotalTypes = localizer.GetLocalizedEnumMembers(typeof(PercentOfTotalTypes));

        // FileTypes comes from the localizer's dedicated output type list rather than from an
        // enum.
        FileTypes = localizer.GetLocalizedOutputTypes();
        // Batch output is limited to the XLSX and DOCX entries of that list.
        BatchFileTypes = localizer.GetLocalizedOutputTypes().Where(x => (FileTypes)x.Value == DrasaLio.ReportEngine.FileTypes.XLSX || (FileTypes)x.Value == DrasaLio.ReportEngine.FileTypes.DOCX);
        // OPEN and EMAIL are removed, and ToList is needed so plugin outputs can be appended.
        List<ILocalizedEnumMember> outputTypes = localizer.GetLocalizedEnumMembers(typeof(OutputTypes)).Where(x => (OutputTypes)x.Value != DrasaLio.ReportEngine.OutputTypes.OPEN && (OutputTypes)x.Value != DrasaLio.ReportEngine.OutputTypes.EMAIL).ToList();
        if (plugins != null)
        {
            if (plugins.CustomReportOutput != null)
            {
                // Each custom report output plugin becomes an entry whose Key and Value are the
                // plugin metadata Name and whose LocalizedString is its Caption, added after the
                // built-in outputs.
                List<KeyValuePair<string, string>> pluginreportoutput = plugins.CustomReportOutput.Instances.Select(x => new KeyValuePair<string, string>(x.Metadata.Name, x.Value.Caption)).ToList();
                foreach (KeyValuePair<string, string> pluginname in pluginreportoutput)
                {
                    outputTypes.Add(new LocalizedEnumMember() { Key = pluginname.Key, LocalizedString = pluginname.Value, Value = pluginname.Key });
                }
            }
        }

        OutputTypes = outputTypes;

        ScheduleTriggerTypes = localizer.GetLocalizedEnumMembers(typeof(ScheduleTriggerType));
        // The All and None members are removed, leaving only the individual entries for the
        // schedule pickers; WeeksOfMonth likewise drops None and DaysOfWeek drops None and All.
        MonthsOfYear = localizer.GetLocalizedEnumMembers(typeof(ScheduleMonthsOfYear)).Where(x => (ScheduleMonthsOfYear)x.Value != ScheduleMonthsOfYear.All && (ScheduleMonthsOfYear)x.Value != ScheduleMonthsOfYear.None);
        WeeksOfMonth = localizer.GetLocalizedEnumMembers(typeof(ScheduleWeeksOfMonth)).Where(x => (ScheduleWeeksOfMonth)x.Value != ScheduleWeeksOfMonth.None);
        DaysOfWeek = localizer.GetLocalizedEnumMembers(typeof(ScheduleDaysOfWeek)).Where(x => (ScheduleDaysOfWeek)x.Value != ScheduleDaysOfWeek.None && (ScheduleDaysOfWeek)x.Value != ScheduleDaysOfWeek.All);
        MailTransportTypes = localizer.GetLocalizedEnumMembers(typeof(MailTransportType));
        GroupStartTypes = localizer.GetLocalizedEnumMembers(typeof(GroupStartTypes));
        AddDistinctTypes = localizer.GetLocalizedEnumMembers(typeof(AddDistinctType));
        TopTypes = localizer.GetLocalizedEnumMembers(typeof(TopTypes));
        ControlTypes = localizer.GetLocalizedEnumMembers(typeof(SQControlTypes));
        BarCodeTypes = localizer.GetLocalizedEnumMembers(typeof(BarCodeTypes));
        ConditionValueTypes = localizer.GetLocalizedEnumMembers(typeof(ConditionValueTypes));
        // Sets LocalizedOperators as a side effect rather than returning a value.
        AddLocalizedOperators();
        // The Excluded license type is not offered.
        LicenseTypes = localizer.GetLocalizedEnumMembers(typeof(UserLicenseType)).Where(x => ((UserLicenseType)x.Value != UserLicenseType.Excluded));
        FilterShowFieldsOptions = localizer.GetLocalizedEnumMembers(typeof(FilterShowFieldsOptions));
        JoinTypes = localizer.GetLocalizedEnumMembers(typeof(JoinTypes));

        // Label styles are sorted by Product and Name joined without a separator, so product "A"
        // with name "B" sorts as "AB".
        LabelStyles = DrasaLio.ReportEngine.LabelStyles.GetStyles().Select(x => new LabelStyleModel(x, config)).OrderBy(y => y.Product + y.Name);
        FormulaTypes = Enum.GetNames(typeof(FormulaTypes)).ToList();

        // Must be created before the plugin loop and AddStaticFunctions, which both append to it.
        ExpressionFunctions = new List<FunctionModel>();

        if (plugins != null)
        {
            if (plugins.UDF != null)
            {
                // Each plugin UDF type contributes its static methods.
                foreach (IUDFType type in plugins.UDF.FunctionTypes)
                {
                    foreach (MethodInfo method in type.StaticMethods)
                    {
                        // Inherited attributes are included; a method is listed unless it carries
                        // Browsable(false).
                        BrowsableAttribute attrib = method.GetCustomAttribute<BrowsableAttribute>(true);
                        if (attrib == null || attrib.Browsable)
                        {
                            ExpressionFunctions.Add(new FunctionModel(method));
                        }
                    }
                }
            }
        }

        // Built-in functions are appended after the plugin functions, so they appear at the end.
        AddStaticFunctions(ExpressionFunctions);
        List<FieldFormatModel> ffs = new();
        // The CUSTOM entry is added first, so it leads the FieldFormats list ahead of every
        // library format.
        FieldFormatModel custom = new()
        {
            Caption = localizer.LanguageResources["customFormatCaption"],
            Format = "CUSTOM"
        };
        // Types are stored as CLR short names, so bool is added as "Boolean", int as "Int32" and
        // byte[] as "Byte[]".
        custom.Types.Add(typeof(bool).Name);
        custom.Types.Add(typeof(byte).Name);
        custom.Types.Add(typeof(byte[]).Name);
        custom.Types.Add(typeof(System.DateTime).Name);
        custom.Types.Add(typeof(decimal).Name);
        custom.Types.Add(typeof(double).Name);
        custom.Types.Add(typeof(Guid).Name);
        custom.Types.Add(typeof(short).Name);
        custom.Types.Add(typeof(int).Name);
        custom.Types.Add(typeof(long).Name);
        custom.Types.Add(typeof(object).Name);
        custom.Types.Add(typeof(float).Name);
        custom.Types.Add(typeof(string).Name);
        custom.Types.Add(typeof(TimeSpan).Name);
        custom.ReportTypes.Add(ReportTypes.Label);
        custom.ReportTypes.Add(ReportTypes.QuickReport);
        custom.ReportTypes.Add(ReportTypes.QuickReport);
        custom.ReportTypes.Add(ReportTypes.QuickReport);
        ffs.Add(custom);
        // Library formats follow the custom entry in the order GetFieldFormats returns them.
        ffs.AddRange(fieldformats.GetFieldFormats().Select(x => new FieldFormatModel(x)).ToList());
        FieldFormats = ffs;

        ChartReport chartReport = new();
        List<ViewType> nonseriescharts = ChartReport.GetNonSeriesChartTypes();
        List<ViewType> seriescharts = ChartReport.GetSeriesChartTypes();
        List<ViewType> multidatafieldcharts = ChartReport.GetMultiDataFieldChartTypes();
        // One None entry uses "None" as Key and Value, with its text read from the language
        // resources under the same key.
        LocalizedEnumMember noneChartType = new()
        {
            Key = "None"
        };
        noneChartType.Value = noneChartType.Key;
        noneChartType.LocalizedString = localizer.LanguageResources[noneChartType.Key];
        // Chart types are sorted by localized text, then filtered to the chart category; None is
        // appended afterwards and so always comes last, and the same instance is shared by all
        // three lists.
        ChartViewTypes = localizer.GetLocalizedEnumMembers(typeof(ViewType)).OrderBy(x => x.LocalizedString).Where(y => nonseriescharts.Contains((ViewType)y.Value)).ToList();
        ChartViewTypes.Add(noneChartType);
        SeriesChartViewTypes = localizer.GetLocalizedEnumMembers(typeof(ViewType)).OrderBy(x => x.LocalizedString).Where(y => seriescharts.Contains((ViewType)y.Value)).ToList();
        SeriesChartViewTypes.Add(noneChartType);
        MultiDataFieldChartViewTypes = localizer.GetLocalizedEnumMembers(typeof(ViewType)).OrderBy(x => x.LocalizedString).Where(y => multidatafieldcharts.Contains((ViewType)y.Value)).ToList();
        MultiDataFieldChartViewTypes.Add(noneChartType);

        // An XRChart instance is created only to read the built-in appearance and palette names,
        // which are then sorted.
        DevExpress.XtraReports.UI.XRChart chart = new();
        AppearanceNames = chart.GetAppearanceNames().OrderBy(x => x);
        PaletteNames = chart.GetPaletteNames().OrderBy(x => x);
        LegendHorizontalAlignments = localizer.GetLocalizedEnumMembers(typeof(LegendAlignmentHorizontal));
        LegendVerticalAlignments = localizer.GetLocalizedEnumMembers(typeof(LegendAlignmentVertical));
        // These chart styling lists are ordered by their localized text, not by enum value.
        DashStyles = localizer.GetLocalizedEnumMembers(typeof(DashStyle)).OrderBy(x => x.LocalizedString);
        StringAlignments = localizer.GetLocalizedEnumMembers(typeof(StringAlignment)).OrderBy(x => x.LocalizedString);
        ChartTitleDockStyles = localizer.GetLocalizedEnumMembers(typeof(ChartTitleDockStyle)).OrderBy(x => x.LocalizedString);
        // System.Drawing.Drawing2D.HatchStyle has several names sharing one value, such as Min and
        // Horizontal; Distinct relies on the equality of the localized member type before sorting
        // by text.
        HatchStyles = localizer.GetLocalizedEnumMembers(typeof(System.Drawing.Drawing2D.HatchStyle)).Distinct().OrderBy(x => x.LocalizedString);
        GradientModes = localizer.GetLocalizedEnumMembers(typeof(RectangleGradientMode)).OrderBy(x => x.LocalizedString);
        FillModes = localizer.GetLocalizedEnumMembers(typeof(FillMode)).OrderBy(x => x.LocalizedString);

        // Sorted CLR short names, so for example "Boolean", "Byte" and "Byte[]" come first.
        AvailableDataTypes = GetFormulaDataTypes();

        AxisLocations = localizer.GetLocalizedEnumMembers(typeof(AxisLocation));

        HelpMappings = HRApplication.GetHelpMappings();

        // Report-level linked reports may go Above or Below, while group-level ones use
        // AboveChildren or BelowChildren.
        LinkedReportLocations = localizer.GetLocalizedEnumMembers(typeof(LinkedReportLocation)).Where(x => (LinkedReportLocation)x.Value == LinkedReportLocation.Above || (LinkedReportLocation)x.Value == LinkedReportLocation.Below);
        GroupLinkedReportLocations = localizer.GetLocalizedEnumMembers(typeof(LinkedReportLocation)).Where(x => (LinkedReportLocation)x.Value == LinkedReportLocation.AboveChildren || (LinkedReportLocation)x.Value == LinkedReportLocation.BelowChildren);

        FilterUnfavoredTableLocations = localizer.GetLocalizedEnumMembers(typeof(FilterUnfavoredTableLocation));
        LengthUnits = localizer.GetLocalizedEnumMembers(typeof(LengthUnit));
        ResolveOverlappingModes = localizer.GetLocalizedEnumMembers(typeof(ResolveOverlappingMode));
        PointLabelPositions = localizer.GetLocalizedEnumMembers(typeof(PointLabelPosition));
        BarLabelPositions = localizer.GetLocalizedEnumMembers(typeof(BarSeriesLabelPosition));
        PieLabelPositions = localizer.GetLocalizedEnumMembers(typeof(PieSeriesLabelPosition));
        LegendDisplayTypes = localizer.GetLocalizedEnumMembers(typeof(LegendDisplayTypes));
        // SQL passthrough reports exclude both crosstab report types.
        ReportTypesSQLPassthrough = localizer.GetLocalizedEnumMembers(typeof(ReportTypes)).Where(x => (ReportTypes)x.Value != ReportTypes.CrossTabReport && (ReportTypes)x.Value != ReportTypes.Crosstab);

        if (plugins != null)
        {
            if (plugins.LinkActions != null)
            {
                // Link action plugins are keyed by their metadata Guid and sorted by caption.
                List<KeyValuePair<string, string>> linkactionplugins = plugins.LinkActions.Instances.Select(x => new KeyValuePair<string, string>(x.Metadata.Guid, x.Value.Caption)).ToList();
                LinkActionPlugins = linkactionplugins.OrderBy(x => x.Value);
                // With no link action plugins installed, the ActionPlugin choice is removed from
                // LinkActions, which is why this runs after LinkActions is first set.
                if (!LinkActionPlugins.Any())
                {
                    LinkActions = LinkActions.Where(x => (LinkedActionTypes)x.Value != LinkedActionTypes.ActionPlugin);
                }
            }
        }

        // Each common function keeps its value, but its key is replaced by the language resource
        // stored under that key; the Select is deferred, so lookups run on each enumeration.
        CommonFunctions = HRApplication.GetCommonFunctions().Select(x => KeyValuePair.Create(localizer.LanguageResources[x.Key], x.Value));
    }

    /// <summary>
    /// Pairs each operator with its negated form so the client can show one entry with both display
    /// names.
    /// </summary>
    private void AddLocalizedOperators()
    {
        List<object> options = new();
        ObservableCollection<IOperator> operators = Operators.GetOperators();
        // Only non-negated operators start an entry; negated ones are reached only through the
        // lookup below.
        foreach (IOperator op in operators.Where(x => x.Not == false))
        {
            // The negated partner is the operator with the same runtime type name and Not set;
            // SingleOrDefault throws if more than one matches.
            IOperator negatedOperator = operators.Where(x => x.GetType().Name == op.GetType().Name && x.Not).SingleOrDefault();
            if (negatedOperator == null)
            {
                // Without a negated partner, both forms show the positive display name.
                options.Add(new
                {
                    OperatorName = op.GetType().Name,
                    PositiveForm = op.DisplayName,
                    NegativeForm = op.DisplayName
                });
            }
            else
            {
                options.Add(new
                {
                    OperatorName = op.GetType().Name,
                    PositiveForm = op.DisplayName,
                    NegativeForm = negatedOperator.DisplayName
                });
            }
        }

        LocalizedOperators = options;
    }

    /// <summary>
    /// Lists the data types a formula may return as CLR short names, such as "Int32" for int.
    /// </summary>
    private static List<string> GetFormulaDataTypes()
    {
        List<string> textValues = new()
        {
            typeof(bool).Name,
            typeof(System.DateTime).Name,
            typeof(decimal).Name,
            typeof(double).Name,
            typeof(short).Name,
            typeof(int).Name,
            typeof(long).Name,
            typeof(string).Name,
            typeof(byte[]).Name,
            typeof(byte).Name,
            typeof(Guid).Name,
            typeof(object).Name,
            typeof(float).Name,
            typeof(TimeSpan).Name
        };
        return textValues.OrderBy(x => x).ToList();
    }

    /// <summary>
    /// Appends four built-in expression functions, Cast, If, GetParameter and GetConditionValue, in
    /// that order, to the list passed in.
    /// </summary>
    private static void AddStaticFunctions(List<FunctionModel> functionModels)
    {
        FunctionModel castFM = new()
        {
            DescriptionKey = "functionDescriptionCast",
            Name = "Cast",
            ReturnType = "Object"
        };
        // Parameter positions are 1-based and follow the order in which parameters are added.
        FunctionParameterModel castVP = new()
        {
            Name = "value",
            Position = 1,
            Type = "Object"
        };
        FunctionParameterModel castTP = new()
        {
            Name = "type",
            Position = 2,
            Type = "Type"
        };

        castFM.Parameters.Add(castVP);
        castFM.Parameters.Add(castTP);
        functionModels.Add(castFM);

        // If takes a bool expression followed by the results for true and false.
        FunctionModel ifFM = new()
        {
            DescriptionKey = "functionDescriptionIf",
            Name = "If",
            ReturnType = "Object"
        };
        FunctionParameterModel ifEP = new()
        {
            Name = "expression",
            Position = 1,
            Type = "bool"
        };
        FunctionParameterModel itrP = new()
        {
            Name = "true_result",
            Position = 2,
            Type = "Object"
        };
        FunctionParameterModel ifrP = new()
        {
            Name = "false_result",
            Position = 3,
            Type = "Object"
        };

        ifFM.Parameters.Add(ifEP);
        ifFM.Parameters.Add(itrP);
        ifFM.Parameters.Add(ifrP);
        functionModels.Add(ifFM);

        // GetParameter takes a name, caption, type and default value, in positions 1 to 4.
        FunctionModel paraFM = new()
        {
            DescriptionKey = "functionDescriptionGetParameter",
            Name = "GetParameter",
            ReturnType = "Object"
        };
        FunctionParameterModel nameP = new()
        {
            Name = "name",
            Position = 1,
            Type = "string"
        };
        FunctionParameterModel captionP = new()
        {
            Name = "caption",
            Position = 2,
            Type = "string"
        };
        FunctionParameterModel typeP = new()
        {
            Name = "type",
            Position = 3,
            Type = "Type"
        };
        FunctionParameterModel defaultP = new()
        {
            Name = "default",
            Position = 4,
            Type = "Object"
        };

        paraFM.Parameters.Add(nameP);
        paraFM.Parameters.Add(captionP);
        paraFM.Parameters.Add(typeP);
        paraFM.Parameters.Add(defaultP);
        functionModels.Add(paraFM);

        // GetConditionValue takes a field name and an int value number.
        FunctionModel gcvFM = new()
        {
            DescriptionKey = "functionDescriptionGetConditionValue",
            Name = "GetConditionValue",
            ReturnType = "Object"
        };
        FunctionParameterModel fieldP = new()
        {
            Name = "fieldname",
            Position = 1,
            Type = "string"
        };
        FunctionParameterModel numberP = new()
        {
            Name = "valuenumber",
            Position = 2,
            Type = "int"
        };

        gcvFM.Parameters.Add(fieldP);
        gcvFM.Parameters.Add(numberP);
        functionModels.Add(gcvFM);
    }
}
