/*
 * Wraps the application settings for the web layer. SplitQueryMemoryLimit is copied in explicitly
 * on construction and copied back out in SetModelProperties, after the base wrapper has copied its
 * own members.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using System;

namespace DrasaLio.Web
{
    public class ApplicationSettingsModel : WrapperBase<IApplicationSettings>
    {
        public ApplicationSettingsModel(IApplicationSettings underlyingmodel)
            : base(underlyingmodel)
        {
            SplitQueryMemoryLimit = underlyingmodel.SplitQueryMemoryLimit;
        }

        public ApplicationSettingsModel() : base()
        {
        }

        public override void SetModelProperties(IApplicationSettings underlyingmodel)
        {
            base.SetModelProperties(underlyingmodel);
            // This assignment comes after the base copy, so its value wins over anything the base
            // copy wrote to the same property.
            underlyingmodel.SplitQueryMemoryLimit = SplitQueryMemoryLimit;            
        }

        public string Version { get; set; }
        public bool UseActiveDirectoryAuthentication { get; set; }
        public string ActiveDirectoryDomain { get; set; }
        public int SplitQueryMemoryLimit { get; set; }
    }
}
