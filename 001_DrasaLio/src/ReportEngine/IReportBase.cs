using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A report object that contains everything needed to describe a report excluding the report's layout.
/// </summary>
public interface IReportBase : Collections.INamedItemPersistent
{
	/// <summary>
	/// The comments for the report.
	/// </summary>
	string Comments { [Description("The comments for the report.")] get; set; }

	/// <summary>
	/// When the report was created.
	/// </summary>
	DateTime CreatedAt { [Description("When the report was created.")] get; set; }

	/// <summary>
	/// The user who owns the report.
	/// </summary>
	string Owner { [Description("The user who owns the report.")] get; set; }

	/// <summary>
	/// The title as displayed to the user.
	/// </summary>
	string DisplayTitle { [Description("The title as displayed to the user.")] get; }

	/// <summary>
	/// The full path for the report file.
	/// </summary>
	string FileName { [Description("The full path for the report file.")] get; }

	/// <summary>
	/// When the report was last modified.
	/// </summary>
	DateTime ModifiedAt { [Description("The user who last modified the report.")] get; set; }

	/// <summary>
	/// The user who last modified the report.
	/// </summary>
	string ModifiedBy { [Description("When the report was last modified.")] get; set; }

	/// <summary>
	/// A collection of Permission objects that define what roles have access to the report and what rights they have.
	/// </summary>
	ReadOnlyObservableCollection<Permission> Permissions { [Description("A collection of Permission objects that define what roles have access to the report and what rights they have.")] get; }

	/// <summary>
	/// A collection of tags for the report.
	/// </summary>
	ObservableCollection<ITag> Tags { [Description("A collection of tags for the report.")] get; }

	/// <summary>
	/// The tenant the report belongs to.
	/// </summary>
	Tenant Tenant { [Description("The tenant the report belongs to.")] get; set; }

	/// <summary>
	/// The report title. This can be an expression if it's surrounded with braces.
	/// </summary>
	string Title { [Description("The report title. This can be an expression if it's surrounded with braces.")] get; set; }

	/// <summary>
	/// The name of the user creating, editing, or running the report.
	/// </summary>
	string UserName { [Description("The name of the user creating, editing, or running the report.")] get; set; }

	/// <summary>
	/// True to render the report using table layout, false to use absolute positioning.
	/// </summary>
	bool UseTableLayout { [Description("True to render the report using table layout, false to use absolute positioning.")] get; set; }

	/// <summary>
	/// Adds a permission to this report.
	/// </summary>
	/// <param name="permission">The permission to add.</param>
	[Description("Adds a permission to this report.")]
	void AddPermission(Permission permission);

	/// <summary>
	/// Removes a permission from this report.
	/// </summary>
	/// <param name="permission">The permission to remove.</param>
	[Description("Removes a permission from this report.")]
	void RemovePermission(Permission permission);

	/// <summary>
	/// Checks whether the user can save the report.
	/// </summary>
	/// <returns></returns>
	[Description("Checks whether the user can save the report.")]
	bool CanSave();

	/// <summary>
	/// Checks whether the user can copy the report.
	/// </summary>
	/// <returns></returns>
	[Description("Checks whether the user can copy the report.")]
	bool CanCopy();

	/// <summary>
	/// Converts to a StoredReport.
	/// </summary>
	/// <returns></returns>
	StoredReport ToStoredReport();

	/// <summary>
	/// Saves the report to passed in stream.
	/// </summary>
	/// <param name="stream"></param>
	[Description("Saves the report to passed in stream.")]
	void Save(Stream stream);

	void SaveToFile(string fileName);

	/// <summary>
	/// Loads the report from the specified XML.
	/// </summary>
	/// <param name="doc">The XmlDocument containing the report.</param>
	[Description("Loads the report from the specified XML.")]
	void Load(XmlDocument doc);

	/// <summary>
	/// Clones the report.
	/// </summary>
	/// <returns></returns>
	[Description("Clones the report.")]
	IReportBase Clone();

	/// <summary>
	/// Creates a copy of the report with a new ID.
	/// </summary>
	/// <param name="name">The new name of the copied report.</param>
	/// <returns></returns>
	[Description("Creates a copy of the report with a new ID.")]
	IReportBase Copy(string name);

	/// <summary>
	/// Gets the tags for the report that the current user can access.
	/// </summary>
	/// <returns></returns>
	[Description("Gets the tags for the report that the current user can access.")]
	List<ITag> GetTags();

	/// <summary>
	/// Whether the report is a part of another one (a task of a batch report) and so cannot be deleted.
	/// </summary>
	[Description("Whether the report is a part of another one and so cannot be deleted.")]
	bool IsProtected();
}
