using DrasaLio.Plugins;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFModels;
using DrasaLio.Security;
using DrasaLio.Storage;
using DrasaLio.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DrasaLio.DataDictionary
{
    public class DataDictionaryEF : IDataDictionary
    {
        private readonly IPluginRepository _plugins;

        private readonly IProjectSettings _projsettings;

        private readonly IServiceProvider _services;

        private readonly ILogger _logger;

        private readonly IDbContextFactory<DrasaLioContext> _dbFactory;

        private IProvider _provider;

        public IApplicationViewCollection ApplicationViews { get { return null; } } 

        public IApplicationViewFieldCollection ApplicationViewFields { get { return null; } } 

        public IDatabaseCollection Databases  { get; set; }

        public IDataGroupCollection DataGroups  { get; set; }

        public string DefaultConnectionName { get { return Provider.DefaultConnectionName; } set { Provider.DefaultConnectionName = value; } }

        public IFieldCollection Fields { get; set; }

        public IJoinCollection Joins  { get; set; }

        public IJoinTreeCollection JoinTrees  { get; set; }

        public IProvider Provider { get { return _provider; } set { _provider = value; } }

        public IMetaDataRoleCollection Roles { get; set; }

        public IStoredProcedureCollection StoredProcedures { get; set; }

        public ITableCollection Tables { get; set; }

        public DataDictionaryEF(IDbContextFactory<DrasaLioContext> dbFactory, IServiceProvider services, IPluginRepository plugins, ILogger<DataDictionary> logger, IConfiguration config)
        {
            _dbFactory = dbFactory;

            using (var context = dbFactory.CreateDbContext())
            {
                if (!context.Database.CanConnect())
                {
                    throw new ApplicationException("DB Not ready");
                }
            }

            _plugins = plugins;
            _projsettings = services.GetRequiredService<IProjectSettings>();
            _logger = logger;
            _services = services;
            ConnectToMetaData();
        }

        private void ConnectToMetaData()
        {

            if (_plugins != null && _plugins.DataDictionary != null)
            {
                foreach (var plugin in _plugins.DataDictionary.Instances)
                {
                    _logger.InfoFormat("Calling BeforeLoaded method of plugin {0}", plugin.Metadata.Name);
                    try
                    {
                        plugin.Value.DataDictionary = this;
                        plugin.Value.BeforeLoaded();
                        _logger.Info("Plugin BeforeLoaded finished");
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                        throw;
                    }
                }
            }

            DataGroups = _services.GetService<IDataGroupCollection>();
            Roles = _services.GetService<IMetaDataRoleCollection>();
            Databases = _services.GetService<IDatabaseCollection>();
            Tables = _services.GetService<ITableCollection>();
            Fields = _services.GetService<IFieldCollection>();
            Joins = _services.GetService<IJoinCollection>();
            JoinTrees = _services.GetService<IJoinTreeCollection>();
            StoredProcedures = _services.GetService<IStoredProcedureCollection>();

            if (_plugins != null && _plugins.DataDictionary != null)
            {
                foreach (var plugin in _plugins.DataDictionary.Instances)
                {
                    _logger.InfoFormat("Calling AfterLoaded method of plugin {0}", plugin.Metadata.Name);
                    try
                    {                        
                        plugin.Value.AfterLoaded();
                        _logger.Info("Plugin AfterLoaded finished");
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                        throw;
                    }
                }
            }

            if (_projsettings != null && _projsettings.AllowMultipleDataSources == true && _projsettings.SupportTenants == false && _projsettings.DisplaySourceDatabaseField == true)
            {
                foreach (Table tb in Tables)
                {

                    CalculatedField op = new CalculatedField(tb.Name + ".SourceDatabase");

                    op.AllowValues = false;

                    op.Caption = "Source Database";
               
                    op.Expression = @"SourceDatabase";

                    op.Table = tb;
                    op.Order = 999;
                    Fields.Add(op);
                }
            }

        }


        public void ReloadDataDictionary()
        {
            Databases.LoadCollection();
            DataGroups.LoadCollection();
            Fields.LoadCollection();
            Joins.LoadCollection();
            JoinTrees.LoadCollection();
            Roles.LoadCollection();
            StoredProcedures.LoadCollection();
            Tables.LoadCollection();

        }

        public void DeleteDatabase(Database database)
        {
            foreach (Table table in Tables.Where(x => x.DatabaseUId == database.UId))
            {
                Tables.Remove(table);
            }

            Databases.Remove(database);

            Tables.LoadCollection();
            Fields.LoadCollection();
            Joins.LoadCollection();
        }

        public void DeleteDataGroup(DataGroup datagroup)
        {
            foreach (Table table in Tables)
            {
                DataGroup rl = table.DataGroups.FirstOrDefault(x => x.ID == datagroup.ID);

                if (rl != null)
                {
                    table.DataGroups.Remove(rl);
                    Tables.SaveItem(table);
                }
            }

            DataGroups.Remove(datagroup);
        }

        public bool DeleteField(Field field)
        {

            // First remove the join
            IEnumerable<Join> joins = (Joins as JoinCollectionEF).GetJoinsForField(field);

            foreach (Join jn in joins)
            {
                Joins.DeleteItem(jn);
            }

            Fields.Remove(field);

            Joins.LoadCollection(); // After removing the join this will remove the fields from Joins.

            return true;
        }

        public void DeleteJoin(Join join)
        {
            foreach (var jt in JoinTrees.Where(x => x.Joins.Contains(join)).ToList())
            {
                jt.Joins.Remove(join);
                JoinTrees.SaveItem(jt);
            }
            Joins.Remove(join);
        }

        public void DeleteRole(MetaDataRole role)
        {
            foreach (Field field in Fields)
            {
                Role rl = field.Roles.FirstOrDefault(x => x.ID == role.ID); // delete local roles first

                bool save = false;

                if (rl != null)
                {
                    field.Roles.Remove(rl);
                    save = true;
                }

                Guid gd = field.MetaDataRoles.FirstOrDefault(x => x == role.ID); // and local metadata roles first

                if (gd != default(Guid))
                {
                    field.MetaDataRoles.Remove(gd);
                    save = true;
                }

                if (save == true)   // this save happens if local role is deleted from this field
                {
                    Fields.SaveItem(field);
                }
            }

            foreach (Table table in Tables) // delete local roles of the tables
            {
                Role rl = table.Roles.FirstOrDefault(x => x.ID == role.ID);

                if (rl != null)
                {
                    table.Roles.Remove(rl);
                    Tables.SaveItem(table);
                }
            }

            Roles.Remove(role);

        }

        public void DeleteStoredProcedure(StoredProcedure sproc)
        {
            using (var db = _dbFactory.CreateDbContext())
            {
                foreach (Parameter param in sproc.Parameters)
                {
                    db.Remove(param);
                }
                db.SaveChanges();
        
                StoredProcedures.Remove(sproc);
            }
        }  

        public bool DeleteTable(Table table)
        {
            // First remove the joins
            IEnumerable<Join> joins = (Joins as JoinCollectionEF).GetJoinsForTable(table);

            foreach (Join jn in joins)
            {
                Joins.DeleteItem(jn);
            }

            foreach (DataGroup dg in DataGroups)
            {
                if (dg.DefaultTable == table.ID)
                {
                    dg.DefaultTable = Guid.Empty;
                    DataGroups.SaveItem(dg);
                }
            }


            foreach (JoinTree td in JoinTrees)
            {
                if (td.Tables.Contains(table))
                {
                    td.Tables.Remove(table);
                }

                JoinTrees.SaveItem(td);
            }

            Tables.Remove(table);

            Fields.LoadCollection(); // After removing the table this will remove the fields from Tables.
            Joins.LoadCollection(); // and joins also

            return true;
        }

        public void CreateSQLitePackage(string path)
        {
            File.Delete(path);

            var optionsBuilder = new DbContextOptionsBuilder<DrasaLioContext>();
            optionsBuilder.UseSqlite(string.Format("Data Source={0}", path),
                x => x.MigrationsAssembly("DrasaLio.MigrationsSQLite"));

            var sqliteDbContext = new DrasaLioContext(optionsBuilder.Options);

            sqliteDbContext.Database.Migrate();

            using (var efDbContext = _dbFactory.CreateDbContext())
            {
                sqliteDbContext.AddRange(efDbContext.Projects);
                sqliteDbContext.AddRange(efDbContext.ResourceSettings);

                sqliteDbContext.SaveChanges();
                sqliteDbContext.Database.CloseConnection();
            }
        }

        public void CreateSQLitePackageForFormulas(string path)
        {
            File.Delete(path);

            var optionsBuilder = new DbContextOptionsBuilder<DrasaLioAppContext>();
            optionsBuilder.UseSqlite(string.Format("Data Source={0}", path));

            using (var sqliteDbContext = new DrasaLioAppContext(optionsBuilder.Options))
            {
                sqliteDbContext.Database.EnsureCreated();

                using (var appDbContext = _services.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
                {
                    sqliteDbContext.Formulas.AddRange(appDbContext.Formulas.AsNoTracking());
                    sqliteDbContext.SaveChanges();
                }
                sqliteDbContext.Database.CloseConnection();
            }
        }

        public Task ReloadDataDictionaryAsync()
        {
            return Task.Run(() => ReloadDataDictionary());

        }
    }
}
