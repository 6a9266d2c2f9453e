using System;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.Library;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// A named connection string and its provider.
    /// </summary>
    public class ConnectionSetting : IConnectionSetting
    {
        private static readonly string _xmlKeyConnection       = "Connection";
        private static readonly string _xmlKeyName             = "Name";
        private static readonly string _xmlKeyConnectionString = "ConnectionString";
        private static readonly string _xmlKeyProviderName     = "ProviderName";
        private static readonly string _xmlKeyEncrypt          = "Encrypt";
        private static readonly string _encryptedPrefix        = "enc";

        [Key]
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        public string ConnectionString { get; set; } = string.Empty;

        public string ProviderName { get; set; } = string.Empty;

        public bool Encrypt { get; set; }

        public ConnectionSetting()
        {
        }

        public ConnectionSetting(string name, string connectionString, string providerName, bool encrypt)
        {
            Name = name;
            ConnectionString = connectionString;
            ProviderName = providerName;
            Encrypt = encrypt;
        }

        #region Serialization/Deserialization

        public XElement Serialize()
        {
            string storedString = ConnectionString;
            if (Encrypt && !string.IsNullOrEmpty(ConnectionString))
            {
                storedString = _encryptedPrefix + StringFunctions.EncryptString(ConnectionString, Name);
            }

            return new XElement(_xmlKeyConnection,
                new XElement(_xmlKeyName, Name),
                new XElement(_xmlKeyConnectionString, storedString),
                new XElement(_xmlKeyProviderName, ProviderName),
                new XElement(_xmlKeyEncrypt, Encrypt));
        }

        public void Deserialize(XmlElement item)
        {
            XmlNode nameNode = item.SelectSingleNode(_xmlKeyName);
            if (nameNode != null)
                Name = nameNode.InnerText;

            XmlNode providerNode = item.SelectSingleNode(_xmlKeyProviderName);
            if (providerNode != null)
                ProviderName = providerNode.InnerText;

            XmlNode encryptNode = item.SelectSingleNode(_xmlKeyEncrypt);
            if (encryptNode != null)
                Encrypt = bool.Parse(encryptNode.InnerText);

            XmlNode connectionStringNode = item.SelectSingleNode(_xmlKeyConnectionString);
            if (connectionStringNode != null)
            {
                string storedString = connectionStringNode.InnerText;
                if (storedString.StartsWith(_encryptedPrefix, StringComparison.Ordinal))
                {
                    storedString = StringFunctions.DecryptString(storedString.Substring(_encryptedPrefix.Length), Name);
                }
                ConnectionString = storedString;
            }
        }

        #endregion //Serialization/Deserialization
    }
}
