using System;
using System.Collections.Generic;
using System.Xml;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;

namespace DrasaLio.ConnectionManagement
{
	/// <summary>
	/// Creates ODBC connections, either from a connection string or from a DSN / driver with its login
	/// </summary>
	public class SQOdbcConnectionFactory : ConnectionFactory, IOdbcConnectionFactory
	{
		public SQOdbcConnectionFactory(IProjectSettings project, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins, IDataSource datasource, IDataDictionary datadictionary)
			: base(project, security, localizer, logger, plugins, datasource, datadictionary)
		{
			this.Type = ConnectionSource.ODBC;
		}

		public string Driver { get; set; }
		public string DSN { get; set; }
		public string OtherConnectInfo { get; set; }
		public string Password { get; set; }
		public string Server { get; set; }
		public string Specifier { get; set; }
		public string UserName { get; set; }

		/// <summary>
		/// The connection string of the DSN or driver settings; the ConnectionString itself when neither is given
		/// </summary>
		private string GetConnectionString()
		{
			if (string.IsNullOrWhiteSpace(this.DSN) && string.IsNullOrWhiteSpace(this.Driver))
			{
				return this.ConnectionString;
			}
			List<string> parts = new List<string>();
			if (!string.IsNullOrWhiteSpace(this.DSN))
				parts.Add("DSN=" + this.DSN);
			if (!string.IsNullOrWhiteSpace(this.Driver))
				parts.Add("Driver={" + this.Driver + "}");
			if (!string.IsNullOrWhiteSpace(this.Server))
				parts.Add("Server=" + this.Server);
			if (!string.IsNullOrWhiteSpace(this.Database))
				parts.Add((string.IsNullOrWhiteSpace(this.Specifier) ? "Database" : this.Specifier) + "=" + this.Database);
			if (!string.IsNullOrWhiteSpace(this.UserName))
				parts.Add("UID=" + this.UserName);
			if (!string.IsNullOrWhiteSpace(this.Password))
				parts.Add("PWD=" + this.Password);
			if (!string.IsNullOrWhiteSpace(this.OtherConnectInfo))
				parts.Add(this.OtherConnectInfo.Trim(';'));
			return HandleCustomConnectionStringProperties(string.Join(";", parts));
		}

		public override IConnection CreateConnection()
		{
			this.CheckCanConnect();
			return new SQOdbcConnection(this.GetConnectionString(), _localizer, _logger, _project, _plugins, _security, this.Datasource, this.CommandTimeout, this.DatabaseAliases);
		}

		/// <summary>
		/// Writes the connection string and the DSN settings (encrypted) after the common connection information
		/// </summary>
		public override void Serialize(XmlElement parent)
		{
			base.Serialize(parent);
			AddElement(parent, "ConnectionString", this.ConnectionString);
			AddElement(parent, "Driver", this.Driver);
			AddElement(parent, "DSN", this.DSN);
			AddElement(parent, "OtherConnectInfo", this.OtherConnectInfo);
			AddElement(parent, "Password", this.Password);
			AddElement(parent, "Server", this.Server);
			AddElement(parent, "Specifier", this.Specifier);
			AddElement(parent, "UserName", this.UserName);
		}

		public override void Deserialize(XmlNode node)
		{
			base.Deserialize(node);
			this.Database = node.SelectSingleNode("Database")?.InnerText;
			this.UserDefined = node.SelectSingleNode("UserDefined")?.InnerText;
			string connectionstring = ReadElement(node, "ConnectionString");
			if (!string.IsNullOrEmpty(connectionstring))
			{
				this.ConnectionString = connectionstring;
			}
			this.Driver = ReadElement(node, "Driver");
			this.DSN = ReadElement(node, "DSN");
			this.OtherConnectInfo = ReadElement(node, "OtherConnectInfo");
			this.Password = ReadElement(node, "Password");
			this.Server = ReadElement(node, "Server");
			this.Specifier = ReadElement(node, "Specifier");
			this.UserName = ReadElement(node, "UserName");
		}

		private void AddElement(XmlElement parent, string name, string value)
		{
			XmlElement xe = parent.OwnerDocument.CreateElement(name);
			xe.InnerText = string.IsNullOrEmpty(value) ? string.Empty : StringFunctions.EncryptString(value, _project.ProjectID.ToString());
			parent.AppendChild(xe);
		}

		private string ReadElement(XmlNode node, string name)
		{
			XmlNode xn = node.SelectSingleNode(name);
			if (xn == null || string.IsNullOrEmpty(xn.InnerText))
			{
				return null;
			}
			return StringFunctions.DecryptString(xn.InnerText, _project.ProjectID.ToString());
		}
	}
}
