using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DrasaLio
{
    public class HRApplication : BaseApplication
    {
        public HRApplication(IServiceProvider services)
            : base(services)
        {
        }

        public void AfterSetup()
        {
            if(Plugins == null || Plugins.UDF == null || Logger == null)
            {
                return;
            }
            bool result = true;
            foreach (var hosting in Plugins.Application.Instances)
            {
                Logger.InfoFormat("Calling AfterSetup method of plugin {0}",hosting.Metadata.Name);
                try
                {
                    result = hosting.Value.AfterSetup() && result;
                    Logger.InfoFormat("Plugin AfterSetup method returned {0}",result.ToString());
                }
                catch(Exception ex)
                {
                    Logger.Error("Plugin method threw exception: {0}", ex);
                }
            }

            //copy the default mail settings into the project's demo e-mail settings
            var userSetup = _services.GetService<IUserSettingsCollection>();
            var context = _services.GetService<IDbContextFactory<DrasaLioContext>>();
            if (userSetup == null || userSetup.DefaultSettings == null || context == null) return;
            using (var db = context.CreateDbContext())
            {
                var pi = db.Projects.Find(db.CurrentProj);
                if(string.IsNullOrEmpty(pi.DemoEmailSMTPServer) && !string.IsNullOrEmpty(userSetup.DefaultSettings.ServerAddress))
                {
                    pi.DemoEmailFromAddress = userSetup.DefaultSettings.Address;
                    pi.DemoEmailFromName = userSetup.DefaultSettings.Name;
                    pi.DemoEmailSMTPPort = userSetup.DefaultSettings.Port;
                    pi.DemoEmailSMTPServer = userSetup.DefaultSettings.ServerAddress;
                    pi.DemoEmailUseSSL = userSetup.DefaultSettings.UseSSL;
                    pi.DemoEmailUserName = userSetup.DefaultSettings.UserName;
                    pi.DemoEmailPassword= userSetup.DefaultSettings.Password;
                    db.Projects.Update(pi);
                    db.SaveChanges();
                }
            }
        }

        public static List<IHelpMapping> GetHelpMappings()
        {
            List<IHelpMapping> mappings = new List<IHelpMapping>();
            Stream stream = System.Reflection.Assembly.GetAssembly(typeof(HRApplication)).GetManifestResourceStream("DrasaLio.Resources.helpmapping.xml");
            if (stream.Length > 0)
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(stream);
                foreach (XmlNode node in doc.SelectNodes("/help/topic"))
                {
                    HelpMapping map = new HelpMapping();
                    XmlNode element = node.SelectSingleNode("filename");
                    map.FileName = element.InnerText;
                    element = node.SelectSingleNode("wizardname");
                    map.WizardName = element.InnerText;
                    element = node.SelectSingleNode("step");
                    map.Step = Convert.ToInt32(element.InnerText);
                    mappings.Add(map);
                }
            }
            return mappings;
        }

        public override Stream CreateSupportPackage(IDbContextFactory<DrasaLioContext> projectContextFactory = null, IDbContextFactory<DrasaLioAppContext> appContextFactory = null)
        {
            MemoryStream stream = new MemoryStream();
            CreateSupportPackage(stream, projectContextFactory, appContextFactory);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        public override void CreateSupportPackage(Stream stream, IDbContextFactory<DrasaLioContext> projectContextFactory = null, IDbContextFactory<DrasaLioAppContext> appContextFactory = null)
        {
            string tempPath = Path.Combine(ApplicationSettings.ApplicationDataDirectory, "Tempfiles");
            if(!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);
            ZipLibrary archive = new ZipLibrary();
            //create a temporary database on the file system
            string tempdb = Path.Combine(tempPath, "drasalio.db");
            File.Delete(tempdb);
            try
            {
                SqliteConnection dbConnection = new SqliteConnection("Pooling=false;Data Source=" + tempdb);
                using (DrasaLioContext tempContext = new DrasaLioContext(
                    new DbContextOptionsBuilder<DrasaLioContext>()
                .UseSqlite(dbConnection,b => b.MigrationsAssembly("DrasaLio.MigrationsSQLite"))
#if DEBUG
                .EnableSensitiveDataLogging()
#endif
                    .Options))
                {
                    if(tempContext != null)
                    {
                        tempContext.Database.EnsureCreated();
                        using (var context = projectContextFactory.CreateDbContext())
                        {
                            tempContext.Projects.AddRange(context.Projects);
                            tempContext.ResourceSettings.AddRange(context.ResourceSettings);
                            tempContext.Databases.AddRange(context.Databases);
                            tempContext.DataGroups.AddRange(context.DataGroups);
                            tempContext.Tables.AddRange(context.Tables);
                            tempContext.Fields.AddRange(context.Fields);
                            tempContext.Joins.AddRange(context.Joins);
                            tempContext.CalculatedFields.AddRange(context.CalculatedFields);
                            tempContext.JoinTrees.AddRange(context.JoinTrees);
                            tempContext.MetaDataRoles.AddRange(context.MetaDataRoles);
                            tempContext.StoredProcedures.AddRange(context.StoredProcedures);
                            tempContext.Parameters.AddRange(context.Parameters);
                            tempContext.CustomSettings.AddRange(context.CustomSettings);
                            tempContext.SaveChanges();
                        }
                    }
                }
                archive.AddFile(tempdb);
                archive.AddDirectory(ApplicationSettings.ApplicationDataDirectory, "App_Data");
                string projectdirectory = Path.GetDirectoryName(ProjectSettings.ProjectFile);
                foreach (string file in Directory.EnumerateFiles(projectdirectory))
                {
                    archive.AddFile(file, "Project_Data");
                }
                if (Directory.Exists(Path.Combine(projectdirectory,"Functions")))
                    archive.AddDirectory(projectdirectory + @"\Functions", @"Project_Data\Functions");
                if (Directory.Exists(Path.Combine(projectdirectory, "Plugins")))
                    archive.AddDirectory(projectdirectory + @"\Plugins", @"Project_Data\Plugins");
                Stream zipStream = archive.GetZip();
                zipStream.Seek(0, SeekOrigin.Begin);
                zipStream.CopyTo(stream);
            }
            finally
            {
                File.Delete(tempdb);
            }
        }

        public void CreateCompleteBackup(Stream stream, string projfile, string appfile)
        {
            ZipLibrary archive = new ZipLibrary();
            archive.AddDirectory(Path.GetDirectoryName(appfile), "App_Data");
            string projectdirectory = Path.GetDirectoryName(projfile);
            archive.AddDirectory(projectdirectory, "Project_Data");
            Stream zipStream = archive.GetZip();
            zipStream.Seek(0, SeekOrigin.Begin);
            zipStream.CopyTo(stream);
        }

        public static Dictionary<string,string> GetCommonFunctions()
        {
            Dictionary<string, string> items = new Dictionary<string, string>();
            Type type = typeof(HRApplication);
            string xml;
            string functionsResource = "DrasaLio.Resources.commfunc.xml";
            using (var reader = new StreamReader(type.Assembly.GetManifestResourceStream(functionsResource)))
            {
                xml = reader.ReadToEnd();
            }
            var doc = XElement.Parse(xml);
            var functions = doc.Descendants("function");
            foreach(var function in functions)
            {
                string key = function.Element("description").Value;
                items.Add(key, function.Element("expression").Value);
            }
            return items;
        }
    }

}
