using DevExpress.Drawing;
using DrasaLio.Collections;
using System;
using System.ComponentModel;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Implements the report export interface.
/// </summary>
public interface IReportExportOptions : INotifyPropertyChanged
{
	/// <summary>
	/// The full path and file name.
	/// </summary>
	string ActualFileName { get; }

	/// <summary>
	/// If true, add a timestamp to the file name.
	/// </summary>
	bool AddTimestamp { get; set; }

	/// <summary>
	/// The author property in the file.
	/// </summary>
	string Author { get; set; }

	/// <summary>
	/// A list of email BCC recipients.
	/// </summary>
	SimpleObservableCollection<string> BCCRecipients { get; }

	/// <summary>
	/// A list of email CC recipients.
	/// </summary>
	SimpleObservableCollection<string> CCRecipients { get; }

	/// <summary>
	/// De-serializes export options from the specified XML.
	/// </summary>
	/// <param name="root">The root node for the export options.</param>
	void Deserialize(XmlNode root);

	/// <summary>
	/// True to display the file after it's created.
	/// </summary>
	bool DisplayAfterCreation { get; set; }

	/// <summary>
	/// The body of the email (use {} for expressions).
	/// </summary>
	string EmailBody { get; set; }

	/// <summary>
	/// The file name (use {} for expressions).
	/// </summary>
	string FileName { get; set; }

	/// <summary>
	/// Name of the FTP server to upload this report to.
	/// </summary>
	string FTPFolder { get; set; }

	/// <summary>
	/// The FTP password.
	/// </summary>
	string FTPPassword { get; set; }

	/// <summary>
	/// Name of the FTP server.
	/// </summary>
	string FTPServer { get; set; }

	/// <summary>
	/// The FTP user name.
	/// </summary>
	string FTPUserName { get; set; }

	/// <summary>
	/// The field to get the email address from if we're emailing the report to a lookup value.
	/// </summary>
	Guid? GetEmailAddressFrom { get; set; }

	/// <summary>
	/// If type is Image, this specifies which image type to use.
	/// </summary>
	DXImageFormat ImageFormat { get; set; }

	/// <summary>
	/// The keywords property in the file.
	/// </summary>
	string Keywords { get; set; }

	/// <summary>
	/// True if the report is grouped and the user wants to output each group to a separate file.
	/// </summary>
	bool OutputEachGroupToSeparateFile { get; set; }

	/// <summary>
	/// The password to protect the document with, if supported by the export format.
	/// </summary>
	string Password { get; set; }

	/// <summary>
	/// The printer name.
	/// </summary>
	string PrinterName { get; set; }

	/// <summary>
	/// The producer property in the file.
	/// </summary>
	string Producer { get; set; }


	/// <summary>
	/// A list of email recipients.
	/// </summary>
	SimpleObservableCollection<string> Recipients { get; }

	/// <summary>
	/// The character to separate fields with if CSV is selected.
	/// </summary>
	string SeparatorCharacter { get; set; }

	/// <summary>
	/// Serializes export options to the specified node.
	/// </summary>
	/// <param name="root">The node to serialize export options to.</param>
	void Serialize(XmlNode root);

	/// <summary>
	/// The subject of the email (use {} for expressions).
	/// </summary>
	string Subject { get; set; }

	/// <summary>
	/// The title property in the file.
	/// </summary>
	string Title { get; set; }

	/// <summary>
	/// The type of output to create.
	/// </summary>
	FileTypes Type { get; set; }

	/// <summary>
	/// The name of the group to use when splitting the output.
	/// </summary>
	string GroupName { get; set; }

	/// <summary>
	/// Indicates whether to create the report as multiple tabs in a single document.
	/// </summary>
	bool CreateTabbedDocument { get; set; }
}
