using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// Where the language resource files of a project or of the application are and which cultures they hold.
    /// </summary>
    public class ResourceSettings : IResourceSettings
    {
        private static readonly string _xmlKeyResourcePrefix       = "ResourcePrefix";
        private static readonly string _xmlKeyResourceMainCulture  = "ResourceMainCulture";
        private static readonly string _xmlKeyLocaleMainCulture    = "LocaleMainCulture";

        [Key]
        public int Id { get; set; }

        public string ResourcePath { get; private set; } = string.Empty;

        public string ResourcePrefix { get; set; } = Defaults.ResourcePrefix;

        public string ResourceMainCulture { get; set; } = Defaults.MainCulture;

        public string LocaleMainCulture { get; set; } = Defaults.MainCulture;

        public ResourceSettings()
        {
        }

        public ResourceSettings(string path)
        {
            ResourcePath = path;
        }

        #region Serialization/Deserialization

        public void Serialize(XElement xe)
        {
            xe.Add(
                new XElement(_xmlKeyResourcePrefix, ResourcePrefix),
                new XElement(_xmlKeyResourceMainCulture, ResourceMainCulture),
                new XElement(_xmlKeyLocaleMainCulture, LocaleMainCulture)
            );
        }

        public void Deserialize(XmlNode node)
        {
            XmlNode prefixNode = node.SelectSingleNode(_xmlKeyResourcePrefix);
            if (prefixNode != null)
                ResourcePrefix = prefixNode.InnerText;

            XmlNode resourceCultureNode = node.SelectSingleNode(_xmlKeyResourceMainCulture);
            if (resourceCultureNode != null)
                ResourceMainCulture = resourceCultureNode.InnerText;

            XmlNode localeCultureNode = node.SelectSingleNode(_xmlKeyLocaleMainCulture);
            if (localeCultureNode != null)
                LocaleMainCulture = localeCultureNode.InnerText;
        }

        #endregion //Serialization/Deserialization
    }
}
