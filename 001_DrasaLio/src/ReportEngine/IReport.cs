using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.Filtering;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Threading;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a report.
/// </summary>
public interface IReport : IReportBase, IExportable
{
	/// <summary>
	/// Determines whether the DISTINCT clause is added to the query for the report.
	/// </summary>
	AddDistinctType AddDistinct { [Description("Determines whether the DISTINCT clause is added to the query for the report.")] get; set; }

	/// <summary>
	/// Code to execute after retrieving the data for the report.
	/// </summary>
	string AfterData { [Description("Code to execute after retrieving the data for the report.")] get; set; }

	/// <summary>
	/// Code to execute after running the report.
	/// </summary>
	string AfterRun { [Description("Code to execute after running the report.")] get; set; }

	/// <summary>
	/// True to allow a report to run when no records are returned.
	/// </summary>
	bool AllowEmptyResultSet { [Description("True to allow a report to run when no records are returned.")] get; set; }

	/// <summary>
	/// A list of reports to append to the output of this report.
	/// </summary>
	List<IReport> AppendedReports { [Description("A list of reports to append to the output of this report.")] get; }

	/// <summary>
	/// True to scale down the size of a report until it fits the page dimensions.
	/// </summary>
	bool AutofitToPage { [Description("True to scale down the size of a report until it fits the page dimensions.")] get; set; }

	/// <summary>
	/// A collection of custom joins for the report.
	/// </summary>
	ObservableCollection<ICustomJoin> CustomJoins { [Description("A collection of custom joins for the report.")] get; }

	/// <summary>
	/// The DataEngine used to retrieve data for the report.
	/// </summary>
	IDataEngine DataEngine { [Description("The DataEngine used to retrieve data for the report.")] get; set; }

	/// <summary>
	/// The data group for the report.
	/// </summary>
	IDataGroup DataGroup { [Description("The data group for the report.")] get; set; }

	/// <summary>
	/// The name of the data source(s) the report is running against.
	/// </summary>
	string DataSource { [Description("The name of the data source(s) the report is running against.")] get; }

	/// <summary>
	/// The names of data sources to run the report against.
	/// </summary>
	ObservableCollection<string> DataSources { [Description("The names of data sources to run the report against.")] get; }

	/// <summary>
	/// The default font for the report, which comes from the report's template.
	/// </summary>
	DXFont DefaultFont { [Description("The default font for the report, which comes from the report's template.")] get; }

	/// <summary>
	/// The default table for the report.
	/// </summary>
	Table DefaultTable { [Description("The default table for the report.")] get; }

	/// <summary>
	/// True if hyperlinks are enabled when the report layout is created.
	/// </summary>
	bool EnableHyperlinks { [Description("True if hyperlinks are enabled when the report layout is created.")] get; set; }

	/// <summary>
	/// A collection of FilterCondition objects that make up the exclusion filter for the report.
	/// </summary>
	IFilterConditions ExcludeConditions { [Description("A collection of FilterCondition objects that make up the exclusion filter for the report.")] get; }

	/// <summary>
	/// The table used to link to the subquery for the exclusion filter for the report.
	/// </summary>
	Table ExclusionTable { [Description("The table used to link to the subquery for the exclusion filter for the report.")] get; set; }

	/// <summary>
	/// A collection of FilterCondition objects that make up the filter for the report.
	/// </summary>
	IFilterConditions FilterConditions { [Description("A collection of FilterCondition objects that make up the filter for the report.")] get; }

	/// <summary>
	/// A collection of formulas that are applied to the report.
	/// </summary>
	List<CalculatedField> Formulas { get; }

	/// <summary>
	/// True to generate the layout every time the report is run or false to only generate it the first time.
	/// </summary>
	bool GenerateLayoutOnEachRun { [Description("True to generate the layout every time the report is run or false to only generate it the first time.")] get; set; }

	/// <summary>
	/// A collection of GroupFilterCondition objects that make up the group filter for the report.
	/// </summary>
	IGroupFilterCollection GroupFilterConditions { [Description("A collection of GroupFilterCondition objects that make up the group filter for the report.")] get; }

	/// <summary>
	/// True if the report has any hyperlinks.
	/// </summary>
	bool HasHyperlinks { [Description("True if the report has any hyperlinks.")] get; }

	/// <summary>
	/// True if the report has an advanced layout.
	/// </summary>
	bool HasLayout { [Description("True if the report has an advanced layout.")] get; }

	/// <summary>
	/// The join statement used if SQLStatement contains more than one SQL statement.
	/// </summary>
	string JoinStatement { [Description("The join statement used if SQLStatement contains more than one SQL statement.")] get; }

	/// <summary>
	/// The advanced layout for the report.
	/// </summary>
	object Layout { [Description("The advanced layout for the report.")] get; set; }

	/// <summary>
	/// True if the report is localized when it's run.
	/// </summary>
	bool Localizable { [Description("True if the report is localized when it's run.")] get; set; }

	/// <summary>
	/// The margins for the report.
	/// </summary>
	IMargin Margins { [Description("The margins for the report.")] get; }

	/// <summary>
	/// True if not all fields in the report are visible to the current user.
	/// </summary>
	bool NotAllFieldsVisibleToCurrentUser { [Description("True if not all fields in the report are visible to the current user.")] get; }

	/// <summary>
	/// The orientation of the report.
	/// </summary>
	OrientationType Orientation { [Description("The orientation of the report.")] get; set; }

	/// <summary>
	/// The kind of paper for the report.
	/// </summary>
	DXPaperKind PaperKind { [Description("The kind of paper for the report.")] get; set; }

	/// <summary>
	/// The paper size (only used if PaperKind is set to Custom).
	/// </summary>
	HRPaperSize PaperSize { [Description("The paper size (only used if PaperKind is set to Custom).")] get; set; }

	/// <summary>
	/// Parameters to prompt the user for when running the report.
	/// </summary>
	IParameterCollection Parameters { [Description("Parameters to prompt the user for when running the report.")] get; }

	/// <summary>
	/// True if the report was generated with the SQL Passthrough method.
	/// </summary>
	bool Passthrough { [Description("True if the report was generated with the SQL Passthrough method.")] get; set; }

	/// <summary>
	/// The platform the report is being run on.
	/// </summary>
	RenderPlatforms RenderOnPlatform { [Description("The platform the report is being run on.")] get; set; }

	/// <summary>
	/// The report layout.
	/// </summary>
	object ReportLayout { [Description("The report layout.")] get; set; }

	/// <summary>
	/// The report layout for data-only output.
	/// </summary>
	object ReportLayoutDataOnly { [Description("The report layout for data-only output.")] get; set; }

	/// <summary>
	/// The result set for the report.
	/// </summary>
	DataTable ResultSet { [Description("The result set for the report.")] get; set; }

	/// <summary>
	/// True to show the database in the report header.
	/// </summary>
	bool ShowDatabaseInHeader { [Description("True to show the database in the report header.")] get; set; }

	/// <summary>
	/// The custom SQL statements for the report.
	/// </summary>
	ObservableCollection<ITableSQLStatement> SQLStatements { [Description("The custom SQL statements for the report.")] get; }

	/// <summary>
	/// The template for the report.
	/// </summary>
	ITemplate Template { [Description("The template for the report.")] get; set; }

	/// <summary>
	/// The settings for the TOP clause for the report.
	/// </summary>
	TopOptions TopOptions { [Description("The settings for the TOP clause for the report.")] get; }

	/// <summary>
	/// Finds the specified field in the report by name or ID.
	/// </summary>
	/// <param name="name">The ReportField, DatabaseField, or CalculatedField name.</param>
	/// <returns></returns>
	[Description("Finds the specified field in the report by name or ID.")]
	IReportField GetField(string name);

	/// <summary>
	/// Finds the specified field in the report by ID.
	/// </summary>
	/// <param name="id">The ReportField, DatabaseField, or CalculatedField ID.</param>
	/// <returns></returns>
	[Description("Finds the specified field in the report by ID.")]
	IReportField GetField(Guid id);

	/// <summary>
	/// Returns the specified value for the specified condition.
	/// </summary>
	/// <param name="conditionIndex">The index of the condition.</param>
	/// <param name="valueIndex">The index of the value.</param>
	/// <returns></returns>
	[Description("Returns the specified value for the specified condition.")]
	string GetConditionValue(int conditionIndex, int valueIndex);

	/// <summary>
	/// Adds a field to the report.
	/// </summary>
	/// <param name="field">The field to add.</param>
	/// <returns></returns>
	[Description("Adds a field to the report.")]
	IReportField AddField(Field field);

	/// <summary>
	/// Returns the field collection for the report.
	/// </summary>
	/// <returns></returns>
	[Description("Returns the field collection for the report.")]
	List<IReportField> GetFields();

	/// <summary>
	/// Returns a list of formulas used in fields.
	/// </summary>
	/// <returns></returns>
	[Description("Returns a list of formulas used in fields.")]
	List<CalculatedField> GetFormulas();

	/// <summary>
	/// Creates the report layout. This doesn't normally need to be called because the various output methods, such as Preview, call it automatically.
	/// </summary>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	[Description("Creates the report layout. This doesn't normally need to be called because the various output methods, such as Preview, call it automatically.")]
	ReportResult CreateLayout(CancellationToken ct);

	/// <summary>
	/// Creates a data-only layout into ReportLayoutDataOnly.
	/// </summary>
	[Description("Creates a data-only layout into ReportLayoutDataOnly.")]
	ReportResult CreateDataOnlyLayout(CancellationToken ct);

	/// <summary>
	/// Creates the report layout. This doesn't normally need to be called because the various output methods, such as Preview, call it automatically.
	/// </summary>
	/// <param name="subreport">True if this report is a subreport.</param>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	[Description("Creates the report layout. This doesn't normally need to be called because the various output methods, such as Preview, call it automatically.")]
	ReportResult CreateLayout(bool subreport, CancellationToken ct);

	/// <summary>
	/// Sets the data group for this report.
	/// </summary>
	/// <param name="dataGroupID">The data group ID.</param>
	[Description("Sets the data group for this report.")]
	void SetDataGroup(Guid dataGroupID);
}
