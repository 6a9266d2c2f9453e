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
        private static readonly string _xmlKeyAdd              = "add";
        private static readonly string _xmlKeyName             = "name";
        private static readonly string _xmlKeyConnectionString = "connectionString";
        private static readonly string _xmlKeyProviderName     = "providerName";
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

        // Stored as an entry of a connectionStrings section, the way Storage.Provider reads it back:
        // an encrypted connection string starts with "enc" and is encrypted with the connection name.
        public XElement Serialize()
        {
            string storedString = ConnectionString;
            if (Encrypt && !string.IsNullOrEmpty(ConnectionString))
            {
                storedString = _encryptedPrefix + StringFunctions.EncryptString(ConnectionString, Name);
            }

            return new XElement(_xmlKeyAdd,
                new XAttribute(_xmlKeyName, Name ?? string.Empty),
                new XAttribute(_xmlKeyConnectionString, storedString ?? string.Empty),
                new XAttribute(_xmlKeyProviderName, ProviderName ?? string.Empty));
        }

        public void Deserialize(XmlElement item)
        {
            Name = item.GetAttribute(_xmlKeyName);
            ProviderName = item.GetAttribute(_xmlKeyProviderName);

            string storedString = item.GetAttribute(_xmlKeyConnectionString);
            Encrypt = storedString.StartsWith(_encryptedPrefix, StringComparison.Ordinal);
            ConnectionString = Encrypt ? StringFunctions.DecryptString(storedString.Substring(_encryptedPrefix.Length), Name) : storedString;
        }

        #endregion //Serialization/Deserialization
    }
}
