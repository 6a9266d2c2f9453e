using DrasaLio.ConnectionManagement;
using System.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;

using System.Runtime.InteropServices;
using System.Linq;
using DrasaLio.DataDictionary;
using DrasaLio.Localization;
using DrasaLio.Security;
using DrasaLio.Plugins;
using Microsoft.Extensions.Logging;
using System.Transactions;
using Microsoft.EntityFrameworkCore;
using DrasaLio.Connections;

namespace DrasaLio.ConnectionManagement
{
    [ClassInterface(ClassInterfaceType.None)]
    public class DataSourceCollection : List<IDataSource>, IDataSourceCollection
    {
        const string _datasourcerolesfile = "datasourceroles.exml";
        const string _datasourcesfile = "datasources.exml";
        private readonly DrasaLio.DataDictionary.IDataDictionary _datadictionary;
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly IProjectSettings _project;
        private readonly ILogger _logger;
        private readonly IApplicationSettings _appsettings;
        private readonly IDbContextFactory<DrasaLioAppContext> _dbContextFactory;
        private readonly IPluginRepository _plugins;
        private readonly Func<string> _getCurrentDatasource;

        private IDataSource _localCurrentDatasource;
        public IDataSource CurrentDatasource
        {
            get
            {
                if (_getCurrentDatasource == null)
                {
                    return _localCurrentDatasource;
                }
                else
                {
                    string currentconnection = _getCurrentDatasource();
                    if (string.IsNullOrEmpty(currentconnection) || this[currentconnection] == null)
                    {
                        return null;
                    }
                    else
                    {
                        return this[currentconnection];
                    }
                }
            }
        }

        public IDataSource New(string name)
        {
            DataSource ds = new DataSource() { Name = name };
            ds.SetReferences(_project, _datadictionary, _security, _localizer, _logger, _plugins);
            if (this.Count == 0)
            {
                _localCurrentDatasource = ds;
            }
            Add(ds);
            return ds;
        }

        public IDataSource this[string name]
        {
            get
            {
                return this.SingleOrDefault(x => x.Name == name);
            }

        }

        public DataSourceCollection(IProjectSettings project, IApplicationSettings appsettings, DrasaLio.DataDictionary.IDataDictionary datadictionary, ISecurity security, ILocalizer localizer, 
            ILogger logger, IPluginRepository plugins, Func<string> getCurrentDatasource, IDbContextFactory<DrasaLioAppContext> dbContextFactory)
        {
            _project = project;
            _datadictionary = datadictionary;
            _security = security;
            _localizer = localizer;
            _logger = logger;
            _plugins = plugins;
            _getCurrentDatasource = getCurrentDatasource;
            _appsettings = appsettings;
            _dbContextFactory = dbContextFactory;
        }

        public void DeserializeDataSources(XmlDocument document)
        {
            bool createnewitems = this.Count == 0;
            if (_datadictionary.Databases.Any(x => x.ConnectionType == ConnectionTypes.UserCanManage || x.ConnectionType == ConnectionTypes.UserCanManageConnectionString))
            {
                foreach (XmlNode node in document.SelectNodes("/DataSources/DataSource"))
                {
                    DeserializeDataSource(node, createnewitems);
                }
            }
        }

        private void DeserializeDataSource(XmlNode node, bool createnewitems)
        {
            string name = node.SelectSingleNode("Name").InnerText;
            string description = node.SelectSingleNode("Description").InnerText;
            IDataSource ds = null;
            if (createnewitems)
            {
                ds = this.New(string.Empty);
                ds.Name = name;
                ds.Description = description;
            }
            else
            {
                ds = this[name];
            }
            if (ds != null)
            {
                ds.DeserializeConnections(node);
            }
        }

        public void LoadCollection()
        {
            using (DrasaLioAppContext context = _dbContextFactory.CreateDbContext())
            {
                bool createnewitems = this.Count == 0;
                foreach (StoredDataSource source in context.DataSources)
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(source.DatasourceData);
                    XmlNode node = document.SelectSingleNode("DataSource");
                    DeserializeDataSource(node, createnewitems);
                    IDataSource ds = this[source.Name];
                    if (ds != null)
                    {
                        ds.DeserializeRoles(source.Roles);
                    }
                }
            }
            if (this.Count == 0)
            {
                string text = LoadLegacyDataSources();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    XmlReader reader = CreateReader(text);
                    XmlDocument document = new XmlDocument();
                    document.Load(reader);
                    DeserializeDataSources(document);
                    LoadLegacyDataSourceRoles();
                    foreach (IDataSource ds in this)
                    {
                        if (ds is DataSource)
                        {
                            SaveDataSource((DataSource)ds);
                        }
                    }
                }
            }
        }

        private string LoadLegacyDataSources()
        {
            string path = _appsettings.ApplicationDataDirectory;
            if (!File.Exists(Path.Combine(path, _datasourcesfile)))
            {
                return string.Empty;
            }
            string filestring = string.Empty;
            using (StreamReader reader = new StreamReader(Path.Combine(path, _datasourcesfile)))
            {
                string s = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(s))
                {
                    filestring = StringFunctions.DecryptString(s, CRC32.ComputeChecksum(_project.ProjectID.ToString()).ToString());
                    if (filestring == null)
                    {
                        _logger.Error("Could not decrypt datasources XML");
                    }
                }
            }
            try
            {
                string newfile = Path.ChangeExtension(Path.Combine(path, _datasourcesfile), ".bak");
                File.Move(Path.Combine(path, _datasourcesfile), newfile);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while trying to back up data sources file", ex);
            }
            return filestring;
        }

        private static XmlReader CreateReader(string streamdata)
        {
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                IgnoreWhitespace = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true
            };
            return XmlReader.Create(new StringReader(streamdata), settings);
        }

        private void LoadLegacyDataSourceRoles()
        {
            string path = _appsettings.ApplicationDataDirectory;
            if (!File.Exists(Path.Combine(path, _datasourcerolesfile)))
            {
                return;
            }
            string filestring = string.Empty;
            using (StreamReader reader = new StreamReader(Path.Combine(path, _datasourcerolesfile)))
            {
                string s = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(s))
                {
                    filestring = StringFunctions.DecryptString(s, CRC32.ComputeChecksum(_project.ProjectID.ToString()).ToString());
                    if (filestring == null)
                    {
                        _logger.Error("Could not decrypt datasource roles XML");
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(filestring))
            {
                XmlReader reader = CreateReader(filestring);
                DeserializeDataSourceRoles(reader);
            }
        }

        private void DeserializeDataSourceRoles(XmlReader reader)
        {
            if (Count == 0)
            {
                return;
            }
            bool isempty = reader.IsEmptyElement;
            reader.ReadStartElement("DataSourceRoles");
            if (!isempty)
            {
                while (reader.IsStartElement())
                {
                    reader.ReadStartElement("DataSourceRole");
                    string name = reader.ReadElementContentAsString("Name", "");
                    IDataSource datasource = this[name];
                    if (datasource != null)
                    {
                        var roles = new List<string>();
                        isempty = reader.IsEmptyElement;
                        reader.ReadStartElement("Roles");
                        if (!isempty)
                        {
                            while (reader.IsStartElement())
                            {
                                string role = reader.ReadElementContentAsString("Role", "");
                                roles.Add(role);
                            }
                            reader.ReadEndElement();
                        }
                        datasource.DeserializeRoles(roles);
                    }
                    else
                    {
                        isempty = reader.IsEmptyElement;
                        reader.ReadStartElement("Roles");
                        if (!isempty)
                        {
                            while (reader.IsStartElement())
                            {
                                string role = reader.ReadElementContentAsString("Role", "");
                            }
                            reader.ReadEndElement();
                        }
                    }
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
        }

        private XmlDocument SerializeDataSource(DataSource ds)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("DataSource");
            document.AppendChild(root);
            XmlElement node = document.CreateElement("Name");
            node.InnerText = ds.Name;
            root.AppendChild(node);
            node = document.CreateElement("Description");
            node.InnerText = ds.Description;
            root.AppendChild(node);
            ds.SerializeConnections(root);
            return document;
        }

        public void SaveDataSource(IDataSource ds)
        {
            if (_datadictionary.Databases.Any(x => x.ConnectionType == ConnectionTypes.UserCanManage || x.ConnectionType == ConnectionTypes.UserCanManageConnectionString))
            {
                using (DrasaLioAppContext context = _dbContextFactory.CreateDbContext())
                {
                    StoredDataSource source = context.DataSources.FirstOrDefault(x => x.Name == ds.Name);
                    if (source == null)
                    {
                        source = new StoredDataSource();
                    }
                    if (ds is DataSource)
                    {
                        source.DatasourceData = SerializeDataSource((DataSource)ds).OuterXml;
                    }
                    source.Name = ds.Name;
                    source.Roles = ds.SerializeRoles();
                    context.DataSources.Update(source);
                    context.SaveChanges();
                }
            }
        }

        public void DeleteDataSource(IDataSource ds)
        {
            if (_datadictionary.Databases.Any(x => x.ConnectionType == ConnectionTypes.UserCanManage || x.ConnectionType == ConnectionTypes.UserCanManageConnectionString))
            {
                using (DrasaLioAppContext context = _dbContextFactory.CreateDbContext())
                {
                    StoredDataSource source = context.DataSources.FirstOrDefault(x => x.Name == ds.Name);
                    if (source != null)
                    {
                        context.DataSources.Remove(source);
                        context.SaveChanges();
                        Remove(ds);
                    }
                }
            }
        }
       
    }
}
