using System.Xml;
using System.Xml.Linq;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// The sign-in settings: session timeout, log off redirect and the keys of the external sign-in providers.
    /// </summary>
    public class AuthenticationSettings : IAuthenticationSettings
    {
        private static readonly string _xmlKeyAuthentication = "Authentication";

        public string ADFSMetadataAddress { get; set; } = string.Empty;
        public string ADFSRealm { get; set; } = string.Empty;
        public string LogOffRedirect { get; set; } = string.Empty;
        public string OpenIdAuthority { get; set; } = string.Empty;
        public string OpenIdClientId { get; set; } = string.Empty;
        public string OpenIdClientSecret { get; set; } = string.Empty;
        public string FacebookAppID { get; set; } = string.Empty;
        public string FacebookAppSecret { get; set; } = string.Empty;
        public string GoogleClientID { get; set; } = string.Empty;
        public string GoogleClientSecret { get; set; } = string.Empty;
        public string TwitterConsumerKey { get; set; } = string.Empty;
        public string TwitterConsumerSecret { get; set; } = string.Empty;

        /// <summary>
        /// The timeout period in minutes for the current logged in user.
        /// </summary>
        public int Timeout { get; set; } = 20;

        #region Serialization/Deserialization

        public void Serialize(XElement parent)
        {
            parent.Add(new XElement(_xmlKeyAuthentication,
                new XElement(nameof(ADFSMetadataAddress), ADFSMetadataAddress),
                new XElement(nameof(ADFSRealm), ADFSRealm),
                new XElement(nameof(LogOffRedirect), LogOffRedirect),
                new XElement(nameof(OpenIdAuthority), OpenIdAuthority),
                new XElement(nameof(OpenIdClientId), OpenIdClientId),
                new XElement(nameof(OpenIdClientSecret), OpenIdClientSecret),
                new XElement(nameof(FacebookAppID), FacebookAppID),
                new XElement(nameof(FacebookAppSecret), FacebookAppSecret),
                new XElement(nameof(GoogleClientID), GoogleClientID),
                new XElement(nameof(GoogleClientSecret), GoogleClientSecret),
                new XElement(nameof(TwitterConsumerKey), TwitterConsumerKey),
                new XElement(nameof(TwitterConsumerSecret), TwitterConsumerSecret),
                new XElement(nameof(Timeout), Timeout)));
        }

        public void Deserialize(XmlElement item)
        {
            XmlNode node = item.Name == _xmlKeyAuthentication ? item : item.SelectSingleNode(_xmlKeyAuthentication);
            if (node == null)
                return;

            ADFSMetadataAddress = GetValue(node, nameof(ADFSMetadataAddress), ADFSMetadataAddress);
            ADFSRealm = GetValue(node, nameof(ADFSRealm), ADFSRealm);
            LogOffRedirect = GetValue(node, nameof(LogOffRedirect), LogOffRedirect);
            OpenIdAuthority = GetValue(node, nameof(OpenIdAuthority), OpenIdAuthority);
            OpenIdClientId = GetValue(node, nameof(OpenIdClientId), OpenIdClientId);
            OpenIdClientSecret = GetValue(node, nameof(OpenIdClientSecret), OpenIdClientSecret);
            FacebookAppID = GetValue(node, nameof(FacebookAppID), FacebookAppID);
            FacebookAppSecret = GetValue(node, nameof(FacebookAppSecret), FacebookAppSecret);
            GoogleClientID = GetValue(node, nameof(GoogleClientID), GoogleClientID);
            GoogleClientSecret = GetValue(node, nameof(GoogleClientSecret), GoogleClientSecret);
            TwitterConsumerKey = GetValue(node, nameof(TwitterConsumerKey), TwitterConsumerKey);
            TwitterConsumerSecret = GetValue(node, nameof(TwitterConsumerSecret), TwitterConsumerSecret);
            if (int.TryParse(GetValue(node, nameof(Timeout), null), out int timeout))
                Timeout = timeout;
        }

        private static string GetValue(XmlNode node, string name, string defaultValue)
        {
            XmlNode valueNode = node.SelectSingleNode(name);
            return valueNode == null ? defaultValue : valueNode.InnerText;
        }

        #endregion //Serialization/Deserialization
    }
}
