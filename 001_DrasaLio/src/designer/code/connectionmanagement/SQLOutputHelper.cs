using System;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.DataDictionary;
using DrasaLio.ConfigurationManager;
using DrasaLio.SQLServices;
using DrasaLio.Security;

namespace DrasaLio.ConnectionManagement
{
    public class SQLOutputHelper
    {
        public Dictionary<Database, string> DatabaseAliases;

        public virtual void SetOutputOptions(SQLStatement sqlstatement, ISecurity security, IProjectSettings projsettings)
        {
            if (sqlstatement.NeedDatabasePrefix)
            {
                sqlstatement.OutputOptions.DbAliasList = ConvertDictionary(this.DatabaseAliases);
                sqlstatement.OutputOptions.UseDatabasePrefix = true;
            }
            else
            {
                sqlstatement.OutputOptions.UseDatabasePrefix = false;
            }
            if (projsettings.SupportTenants && security != null && security.CurrentUser != null && security.CurrentUser.Tenants.Count > 0)
            {
                if (string.IsNullOrWhiteSpace(security.CurrentUser.Tenants[0].DataSource) && security.CurrentUser.Tenants[0].TenantID == null)
                {
                    throw new InvalidOperationException("Tenant support requires either a data source or a tenant ID be set for the current user");
                }
                sqlstatement.OutputOptions.SupportTenants = true;
                sqlstatement.OutputOptions.TenantField = projsettings.TenantIDField;
                sqlstatement.OutputOptions.TenantValues = security.CurrentUser.Tenants.Select(x => x.TenantID).ToList();
            }
        }

        private Dictionary<string, string> ConvertDictionary(Dictionary<Database, string> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }
            Dictionary<string, string> newdictionary = new Dictionary<string, string>();
            foreach (Database db in DatabaseAliases.Keys)
            {
                newdictionary.Add(db.Name, dictionary[db]);
            }
            return newdictionary;
        }
    }
}
