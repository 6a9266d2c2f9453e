/*
 * Holds one mail account's settings (sender identity, SMTP server and port, optional
 * authentication, optional POP-before-SMTP login and reply address) and round-trips them through
 * XML. Serialize writes each backing field as a child element of an element the caller passes in,
 * and Deserialize reads the same element names back, leaving a field unchanged when its element is
 * absent. The password is held only in encrypted form: the Password property encrypts on set and
 * decrypts on get with a key derived from the owning project's ID, so the instance must be created
 * through the IProjectSettings constructor before a non-blank Password is set or read. Serialize
 * and Deserialize copy the encrypted text unchanged, and GetPassword decrypts it with an ID the
 * caller supplies instead of the project's.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.Library;
using DrasaLio.Mail;
using DrasaLio.Security;

namespace DrasaLio.ConfigurationManager
{
    public class EmailSettings : IEmailSettings
    {
        /// <summary>
        /// Serialize and Deserialize share these element names, so renaming one would stop existing
        /// XML from loading into that field.
        /// </summary>
        private static readonly string _xmlKeyName                  = "Name";
        private static readonly string _xmlKeyAddress               = "Address";
        private static readonly string _xmlKeyServerAddress         = "ServerAddress";
        private static readonly string _xmlKeyPort                  = "Port";
        private static readonly string _xmlKeyUseSSL                = "UseSSL";
        private static readonly string _xmlKeyRequiresAuthentication = "RequiresAuthentication";
        private static readonly string _xmlKeyUserName              = "UserName";
        private static readonly string _xmlKeyPassword              = "Password";
        private static readonly string _xmlKeyTransportType         = "TransportType";
        private static readonly string _xmlKeyPopBeforeSMTP         = "PopBeforeSMTP";
        private static readonly string _xmlKeyPopServer             = "PopServer";
        private static readonly string _xmlKeyPopPort               = "PopPort";
        private static readonly string _xmlKeyReplyAddress          = "ReplyAddress";
        private static readonly string _xmlKeyGlobalDefaultSettings = "GlobalDefaultSettings";

        /// <summary>
        /// A new Guid is assigned to every instance unless a caller overwrites it, and [Key] marks
        /// it as the data-annotation key.
        /// </summary>
        [Key]
        public Guid ID { get; set; } = Guid.NewGuid();

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; } set { _name = value; }
        }

        private string _address = string.Empty;
        public string Address
        {
            get { return _address; } set { _address = value; }
        }

        private string _serverAddress = string.Empty;
        public string ServerAddress
        {
            get { return _serverAddress; } set { _serverAddress = value; }
        }

        /// <summary>
        /// 25 is the standard SMTP port, used until a setter or Deserialize replaces it.
        /// </summary>
        private int _port = 25;
        public int Port
        {
            get { return _port; } set { _port = value; }
        }

        private bool _useSSL;
        public bool UseSSL
        {
            get { return _useSSL; } set { _useSSL = value; }
        }

        private bool _requiresAuthentication;
        public bool RequiresAuthentication
        {
            get { return _requiresAuthentication; } set { _requiresAuthentication = value; }
        }

        private string _userName = string.Empty;
        public string UserName
        {
            get { return _userName; } set { _userName = value; }
        }

        private string _popServer = string.Empty;
        public string PopServer
        {
            get { return _popServer; } set { _popServer = value; }
        }

        /// <summary>
        /// 110 is the standard POP3 port, used for the login that happens before sending when
        /// PopBeforeSMTP is set.
        /// </summary>
        private int _popPort = 110;
        public int PopPort
        {
            get { return _popPort; } set { _popPort = value; }
        }

        private string _replyAddress = string.Empty;
        public string ReplyAddress
        {
            get { return _replyAddress; } set { _replyAddress = value; }
        }

        private string _password = string.Empty;
        public string Password
        {
            get
            {
                // The value is encrypted so we will need to decrypt it before use.
                if (!string.IsNullOrWhiteSpace(_password))
                {
                    // The key is the decimal text of the CRC32 checksum of the project ID's string
                    // form. This needs _project to be set, which the parameterless constructor
                    // does not do.
                    var encryptionKey = _project.ProjectID.ToString();
                    var encryptionKeyValue = CRC32.ComputeChecksum(encryptionKey).ToString();
                    return _password.DecryptString(encryptionKeyValue);
                }
                // A blank or whitespace-only stored value reads back as an empty string, never as
                // null.
                return "";
            }
            set
            {
                // The value is encrypted so that the clear text password is not stored.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var encryptionKey = _project.ProjectID.ToString();
                    var encryptionKeyValue = CRC32.ComputeChecksum(encryptionKey).ToString();
                    _password = value.EncryptString(encryptionKeyValue);
                }
                else
                {
                    // Blank, whitespace or null input is stored exactly as given without
                    // encryption, and the getter turns any of these into an empty string.
                    _password = value;
                }
            }
        }

        private MailTransportType _transportType;
        public MailTransportType TransportType
        {
            get { return _transportType; } set { _transportType = value; }
        }


        private bool _popBeforeSMTP;
        public bool PopBeforeSMTP
        {
            get { return _popBeforeSMTP; } set { _popBeforeSMTP = value; }
        }

        private bool _globalDefaultSettings;
        public bool GlobalDefaultSettings
        {
            get { return _globalDefaultSettings; } set { _globalDefaultSettings = value; }
        }

        /// <summary>
        /// Serialize writes neither User nor ID, so both are lost in an XML round trip.
        /// </summary>
        public string User { get; set; }

        private readonly IProjectSettings _project;
        /// <summary>
        /// The project is kept only to derive the password encryption key.
        /// </summary>
        public EmailSettings(IProjectSettings project)
        {
            _project = project;
        }

        /// <summary>
        /// With this constructor _project stays null, so only GetPassword can decrypt a stored
        /// password.
        /// </summary>
        public EmailSettings()
        {
        }

        /// <summary>
        /// Decrypts with the same CRC32 key scheme as the Password getter but derives the key from
        /// the given id, so it gives the same result only when id.ToString() equals the project
        /// ID's string form.
        /// </summary>
        public string GetPassword(Guid id)
        {
            // The value is encrypted so we will need to decrypt it before use.
            if (!string.IsNullOrWhiteSpace(_password))
            {
                var encryptionKey = id.ToString();
                var encryptionKeyValue = CRC32.ComputeChecksum(encryptionKey).ToString();
                return _password.DecryptString(encryptionKeyValue);
            }
            return "";
        }

        #region Serialization/Deserialization

        /// <summary>
        /// Appends the elements in a fixed order. XElement turns bools into "true"/"false", ints
        /// into invariant digits and the enum into its member name, and the bool.Parse, int.Parse
        /// and Enum.Parse calls in Deserialize accept all of these.
        /// </summary>
        public void Serialize(XElement xe)
        {
            xe.Add(
                new XElement(_xmlKeyName, _name),
                new XElement(_xmlKeyAddress, _address),
                new XElement(_xmlKeyServerAddress, _serverAddress),
                new XElement(_xmlKeyPort, _port),
                new XElement(_xmlKeyUseSSL, _useSSL),
                new XElement(_xmlKeyRequiresAuthentication, _requiresAuthentication),
                new XElement(_xmlKeyUserName, _userName),
                new XElement(_xmlKeyPassword, _password),
                new XElement(_xmlKeyTransportType, _transportType),
                new XElement(_xmlKeyPopBeforeSMTP, _popBeforeSMTP),
                new XElement(_xmlKeyPopPort, _popPort),
                new XElement(_xmlKeyPopServer, _popServer),
                new XElement(_xmlKeyReplyAddress, _replyAddress),
                new XElement(_xmlKeyGlobalDefaultSettings, _globalDefaultSettings)
            );
        }

        /// <summary>
        /// SelectSingleNode with a bare name finds a direct child element of that name, so element
        /// order does not matter. A value that cannot be parsed as a number, bool or enum member
        /// throws and leaves the fields set before it already changed.
        /// </summary>
        public void Deserialize(XmlNode node)
        {
            XmlNode nameNode = node.SelectSingleNode(_xmlKeyName);
            if (nameNode != null)
                _name = nameNode.InnerText;

            XmlNode addressNode = node.SelectSingleNode(_xmlKeyAddress);
            if (addressNode != null)
                _address = addressNode.InnerText;

            XmlNode serverAddressNode = node.SelectSingleNode(_xmlKeyServerAddress);
            if (serverAddressNode != null)
                _serverAddress = serverAddressNode.InnerText;

            XmlNode portNode = node.SelectSingleNode(_xmlKeyPort);
            if (portNode != null)
                _port = int.Parse(portNode.InnerText);

            XmlNode useSSLNode = node.SelectSingleNode(_xmlKeyUseSSL);
            if (useSSLNode != null)
                _useSSL = bool.Parse(useSSLNode.InnerText);

            XmlNode requiresAuthenticationNode = node.SelectSingleNode(_xmlKeyRequiresAuthentication);
            if (requiresAuthenticationNode != null)
                _requiresAuthentication = bool.Parse(requiresAuthenticationNode.InnerText);

            XmlNode userNameNode = node.SelectSingleNode(_xmlKeyUserName);
            if (userNameNode != null)
                _userName = userNameNode.InnerText;

            XmlNode passwordNode = node.SelectSingleNode(_xmlKeyPassword);
            // Writes the stored ciphertext straight into the field, skipping the Password setter
            // so the value is not encrypted a second time.
            if (passwordNode != null)
                _password = passwordNode.InnerText;

            XmlNode transportTypeNode = node.SelectSingleNode(_xmlKeyTransportType);
            // Enum.Parse is case-sensitive here and also accepts a numeric string.
            if (transportTypeNode != null)
                _transportType = (MailTransportType) Enum.Parse(typeof(MailTransportType), transportTypeNode.InnerText);

            XmlNode popBeforeSMTPNode = node.SelectSingleNode(_xmlKeyPopBeforeSMTP);
            if (popBeforeSMTPNode != null)
                _popBeforeSMTP = bool.Parse(popBeforeSMTPNode.InnerText);

            XmlNode popPortNode = node.SelectSingleNode(_xmlKeyPopPort);
            if (popPortNode != null)
                _popPort = int.Parse(popPortNode.InnerText);

            XmlNode popServerNode = node.SelectSingleNode(_xmlKeyPopServer);
            if (popServerNode != null)
                _popServer = popServerNode.InnerText;

            XmlNode replyAddressNode = node.SelectSingleNode(_xmlKeyReplyAddress);
            if (replyAddressNode != null)
                _replyAddress = replyAddressNode.InnerText;

            XmlNode globalDefaultSettingsNode = node.SelectSingleNode(_xmlKeyGlobalDefaultSettings);
            if (globalDefaultSettingsNode != null)
                _globalDefaultSettings = bool.Parse(globalDefaultSettingsNode.InnerText);
        }

        #endregion //Serialization/Deserialization
    }
}
