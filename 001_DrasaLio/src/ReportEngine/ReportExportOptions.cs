using DevExpress.Drawing;
using DrasaLio.Collections;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// The settings used to export, e-mail or upload a report.
/// </summary>
public class ReportExportOptions : IReportExportOptions
{
	private bool _addTimestamp;
	private string _author;
	private bool _createTabbedDocument;
	private bool _displayAfterCreation;
	private string _emailBody;
	private string _fileName;
	private string _ftpFolder;
	private string _ftpPassword;
	private string _ftpServer;
	private string _ftpUserName;
	private Guid? _getEmailAddressFrom;
	private string _groupName;
	private DXImageFormat _imageFormat = DXImageFormat.Png;
	private string _keywords;
	private bool _outputEachGroupToSeparateFile;
	private string _password;
	private string _printerName;
	private string _producer;
	private string _separatorCharacter = ",";
	private string _subject;
	private string _title;
	private FileTypes _type = FileTypes.PDF;

	public event PropertyChangedEventHandler PropertyChanged;

	public ReportExportOptions()
	{
		Recipients = new SimpleObservableCollection<string>();
		CCRecipients = new SimpleObservableCollection<string>();
		BCCRecipients = new SimpleObservableCollection<string>();
		Recipients.CollectionChanged += (s, e) => OnPropertyChanged(nameof(Recipients));
		CCRecipients.CollectionChanged += (s, e) => OnPropertyChanged(nameof(CCRecipients));
		BCCRecipients.CollectionChanged += (s, e) => OnPropertyChanged(nameof(BCCRecipients));
	}

	#region properties

	/// <summary>
	/// The file name to write: FileName with the timestamp (if AddTimestamp) and the extension of Type (of ImageFormat for an image collection).
	/// </summary>
	public string ActualFileName
	{
		get
		{
			string name = string.IsNullOrWhiteSpace(FileName) ? "Report" : FileName;
			string extension = Type == FileTypes.ImageCollection ? "." + ImageFormat.ToString().ToLower() : GetExtension(Type);
			if (!string.IsNullOrEmpty(extension) && string.Equals(Path.GetExtension(name), extension, StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(0, name.Length - extension.Length);
			}

			if (AddTimestamp)
			{
				name += DateTime.Now.ToString("_yyyyMMdd_HHmmss");
			}

			return name + extension;
		}
	}

	/// <summary>
	/// The file name, with its folder, without extension (the web edits it this way).
	/// </summary>
	public string FileNameNoType
	{
		get => string.IsNullOrEmpty(FileName) ? FileName : Path.ChangeExtension(FileName, null);
		set => FileName = value;
	}

	public bool AddTimestamp { get => _addTimestamp; set => Set(ref _addTimestamp, value); }

	public string Author { get => _author; set => Set(ref _author, value); }

	public SimpleObservableCollection<string> BCCRecipients { get; }

	public SimpleObservableCollection<string> CCRecipients { get; }

	public bool CreateTabbedDocument { get => _createTabbedDocument; set => Set(ref _createTabbedDocument, value); }

	public bool DisplayAfterCreation { get => _displayAfterCreation; set => Set(ref _displayAfterCreation, value); }

	public string EmailBody { get => _emailBody; set => Set(ref _emailBody, value); }

	public string FileName { get => _fileName; set => Set(ref _fileName, value); }

	public string FTPFolder { get => _ftpFolder; set => Set(ref _ftpFolder, value); }

	public string FTPPassword { get => _ftpPassword; set => Set(ref _ftpPassword, value); }

	public string FTPServer { get => _ftpServer; set => Set(ref _ftpServer, value); }

	public string FTPUserName { get => _ftpUserName; set => Set(ref _ftpUserName, value); }

	public Guid? GetEmailAddressFrom { get => _getEmailAddressFrom; set => Set(ref _getEmailAddressFrom, value); }

	public string GroupName { get => _groupName; set => Set(ref _groupName, value); }

	public DXImageFormat ImageFormat { get => _imageFormat; set => Set(ref _imageFormat, value); }

	public string Keywords { get => _keywords; set => Set(ref _keywords, value); }

	public bool OutputEachGroupToSeparateFile { get => _outputEachGroupToSeparateFile; set => Set(ref _outputEachGroupToSeparateFile, value); }

	public string Password { get => _password; set => Set(ref _password, value); }

	public string PrinterName { get => _printerName; set => Set(ref _printerName, value); }

	public string Producer { get => _producer; set => Set(ref _producer, value); }

	public SimpleObservableCollection<string> Recipients { get; }

	public string SeparatorCharacter { get => _separatorCharacter; set => Set(ref _separatorCharacter, value); }

	public string Subject { get => _subject; set => Set(ref _subject, value); }

	public string Title { get => _title; set => Set(ref _title, value); }

	public FileTypes Type { get => _type; set => Set(ref _type, value); }

	#endregion properties

	#region methods

	/// <summary>
	/// Returns the file extension (with the dot) for a file type.
	/// </summary>
	public static string GetExtension(FileTypes type)
	{
		switch (type)
		{
			case FileTypes.CSV: return ".csv";
			case FileTypes.HTML: return ".html";
			case FileTypes.BMP: return ".bmp";
			case FileTypes.GIF: return ".gif";
			case FileTypes.JPG: return ".jpg";
			case FileTypes.PNG: return ".png";
			case FileTypes.TIFF: return ".tiff";
			case FileTypes.MHT: return ".mht";
			case FileTypes.PDF: return ".pdf";
			case FileTypes.RTF: return ".rtf";
			case FileTypes.Text: return ".txt";
			case FileTypes.XLS:
			case FileTypes.XLSFullFormat: return ".xls";
			case FileTypes.XLSX:
			case FileTypes.XLSXFullFormat: return ".xlsx";
			case FileTypes.XML: return ".xml";
			case FileTypes.DOCX:
			case FileTypes.DOCXFullFormat: return ".docx";
			default: return "";
		}
	}

	public void Serialize(XmlNode root)
	{
		XmlDocument doc = root as XmlDocument ?? root.OwnerDocument;
		void Add(string name, string value)
		{
			XmlElement node = doc.CreateElement(name);
			node.InnerText = value ?? "";
			root.AppendChild(node);
		}
		void AddList(string name, SimpleObservableCollection<string> values)
		{
			XmlElement list = doc.CreateElement(name);
			foreach (string value in values)
			{
				XmlElement node = doc.CreateElement("recipient");
				node.InnerText = value;
				list.AppendChild(node);
			}
			root.AppendChild(list);
		}

		Add("type", Type.ToString());
		Add("filename", FileName);
		Add("addtimestamp", AddTimestamp.ToString().ToLower());
		Add("author", Author);
		Add("title", Title);
		Add("subject", Subject);
		Add("keywords", Keywords);
		Add("producer", Producer);
		Add("password", Password);
		Add("emailbody", EmailBody);
		Add("displayaftercreation", DisplayAfterCreation.ToString().ToLower());
		Add("outputeachgrouptoseparatefile", OutputEachGroupToSeparateFile.ToString().ToLower());
		Add("createtabbeddocument", CreateTabbedDocument.ToString().ToLower());
		Add("groupname", GroupName);
		Add("printername", PrinterName);
		Add("separatorcharacter", SeparatorCharacter);
		Add("imageformat", ImageFormat.ToString());
		Add("ftpserver", FTPServer);
		Add("ftpfolder", FTPFolder);
		Add("ftpusername", FTPUserName);
		Add("ftppassword", FTPPassword);
		Add("getemailaddressfrom", GetEmailAddressFrom?.ToString());
		AddList("recipients", Recipients);
		AddList("ccrecipients", CCRecipients);
		AddList("bccrecipients", BCCRecipients);
	}

	public void Deserialize(XmlNode root)
	{
		string Get(string name) => root.SelectSingleNode(name)?.InnerText;
		bool GetBool(string name) => bool.TryParse(Get(name), out bool b) && b;
		void GetList(string name, SimpleObservableCollection<string> values)
		{
			values.Clear();
			XmlNode list = root.SelectSingleNode(name);
			if (list != null)
			{
				foreach (XmlNode node in list.SelectNodes("recipient"))
				{
					values.Add(node.InnerText);
				}
			}
		}

		if (Enum.TryParse(Get("type"), out FileTypes type))
		{
			Type = type;
		}
		FileName = Get("filename");
		AddTimestamp = GetBool("addtimestamp");
		Author = Get("author");
		Title = Get("title");
		Subject = Get("subject");
		Keywords = Get("keywords");
		Producer = Get("producer");
		Password = Get("password");
		EmailBody = Get("emailbody");
		DisplayAfterCreation = GetBool("displayaftercreation");
		OutputEachGroupToSeparateFile = GetBool("outputeachgrouptoseparatefile");
		CreateTabbedDocument = GetBool("createtabbeddocument");
		GroupName = Get("groupname");
		PrinterName = Get("printername");
		SeparatorCharacter = Get("separatorcharacter") ?? ",";
		if (Enum.TryParse(Get("imageformat"), out DXImageFormat format))
		{
			ImageFormat = format;
		}
		FTPServer = Get("ftpserver");
		FTPFolder = Get("ftpfolder");
		FTPUserName = Get("ftpusername");
		FTPPassword = Get("ftppassword");
		GetEmailAddressFrom = Guid.TryParse(Get("getemailaddressfrom"), out Guid id) ? id : null;
		GetList("recipients", Recipients);
		GetList("ccrecipients", CCRecipients);
		GetList("bccrecipients", BCCRecipients);
	}

	protected virtual void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		if (!Equals(field, value))
		{
			field = value;
			OnPropertyChanged(propertyName);
		}
	}

	#endregion methods
}
