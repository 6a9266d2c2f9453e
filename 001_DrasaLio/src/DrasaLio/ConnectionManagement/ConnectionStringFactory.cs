using System;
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
	/// Creates connections from a connection string, which is stored encrypted with the project
	/// </summary>
	public abstract class ConnectionStringFactory : ConnectionFactory
	{
		protected ConnectionStringFactory(IProjectSettings project, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins, IDataSource datasource, IDataDictionary datadictionary)
			: base(project, security, localizer, logger, plugins, datasource, datadictionary)
		{
		}

		/// <summary>
		/// Writes the connection string (encrypted) after the common connection information
		/// </summary>
		public override void Serialize(XmlElement parent)
		{
			base.Serialize(parent);
			XmlElement xe = parent.OwnerDocument.CreateElement("ConnectionString");
			xe.InnerText = StringFunctions.EncryptString(this.ConnectionString ?? string.Empty, _project.ProjectID.ToString());
			parent.AppendChild(xe);
		}

		public override void Deserialize(XmlNode node)
		{
			base.Deserialize(node);
			this.Database = node.SelectSingleNode("Database")?.InnerText;
			this.UserDefined = node.SelectSingleNode("UserDefined")?.InnerText;
			XmlNode xn = node.SelectSingleNode("ConnectionString");
			if (xn != null && !string.IsNullOrEmpty(xn.InnerText))
			{
				this.ConnectionString = StringFunctions.DecryptString(xn.InnerText, _project.ProjectID.ToString());
			}
		}
	}
}
