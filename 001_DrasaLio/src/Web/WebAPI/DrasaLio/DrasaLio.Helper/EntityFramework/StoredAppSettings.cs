using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DrasaLio.ConfigurationManager;
using Microsoft.EntityFrameworkCore;

namespace DrasaLio.EFData
{
    public class StoredAppSettings : IApplicationSettings
    {
        [Key]
        public int Id { get; set; }
        [NotMapped]
        public string ApplicationSettingsFile => throw new NotImplementedException();
        [NotMapped]
        public string ApplicationDataDirectory => throw new NotImplementedException();
        [NotMapped]
        public bool NeedSetup => throw new NotImplementedException();
        [NotMapped]
        public IResourceSettings MainResourceSettings => throw new NotImplementedException();
        public string ResourcePath { get; set; }
        public string ResourcePrefix { get; set; }
        public string ResourceMainCulture { get; set; }
        public string LocaleMainCulture { get; set; }
        public string ReportsDataFolder { get; set; }
        public string TemplatesDataFolder { get; set; }
        public string SchedulerDataFolder { get; set; }
        [NotMapped]
        public string SchedulerSettingsFile => throw new NotImplementedException();
        [NotMapped]
        public string SchedulerJobStore => throw new NotImplementedException();
        [NotMapped]
        public string SecurityProviderFile => throw new NotImplementedException();
        [NotMapped]
        public string FormulasProviderFile => throw new NotImplementedException();
        [NotMapped]
        public string TagsProviderFile => throw new NotImplementedException();
        [NotMapped]
        public string SecurityConnectionName => throw new NotImplementedException();
        [NotMapped]
        public string FormulasConnectionName => throw new NotImplementedException();
        [NotMapped]
        public string TagsConnectionName => throw new NotImplementedException();
        [NotMapped]
        public string PluginsFolder => throw new NotImplementedException();
        [NotMapped]
        public string FunctionsFolder => throw new NotImplementedException();
        public bool SendSummaryQueries { get; set; }
        [NotMapped]
        public IList<IConnectionSetting> ConnectionSettings => throw new NotImplementedException();
        [NotMapped]
        public string Version => throw new NotImplementedException();
        public string ConfigurationValue { get; set; }
        public string LogoPath { get; set; }
        public bool UseCachedReportData { get; set; }
        public bool UseActiveDirectoryAuthentication { get; set; }
        public string ActiveDirectoryDomain { get; set; }
        public int SplitQueryMemoryLimit { get; set; }
        [NotMapped]
        public string LicensesDirectory => throw new NotImplementedException();
        public bool EnableUsageTracking { get; set; }
        public bool StoreSettings()
        {
            throw new NotImplementedException();
        }
    }

    public class StoredUserSettings
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string SettingsXml { get; set; }
    }
}
