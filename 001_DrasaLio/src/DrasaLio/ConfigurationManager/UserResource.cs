using System;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.EFModels;
using DrasaLio.Security;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// A part of the program (a dialog, a page or an action) and the access users have to it by default.
    /// </summary>
    public class UserResource : IUserResource
    {
        private static readonly string _xmlKeyResource = "Resource";
        private static readonly string _xmlKeyName     = "Name";
        private static readonly string _xmlKeyRights   = "Rights";

        [Key]
        public int Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public AccessRights Rights { get; set; }

        public int ProjectId { get; set; }

        public ProjectInstance Project { get; set; }

        public UserResource()
        {
        }

        public UserResource(string name, AccessRights rights)
        {
            Name = name;
            Rights = rights;
        }

        #region Serialization/Deserialization

        public XElement Serialize()
        {
            return new XElement(_xmlKeyResource,
                new XElement(_xmlKeyName, Name),
                new XElement(_xmlKeyRights, Rights));
        }

        public void Deserialize(XmlElement item)
        {
            XmlNode nameNode = item.SelectSingleNode(_xmlKeyName);
            if (nameNode != null)
                Name = nameNode.InnerText;

            XmlNode rightsNode = item.SelectSingleNode(_xmlKeyRights);
            if (rightsNode != null)
                Rights = (AccessRights)Enum.Parse(typeof(AccessRights), rightsNode.InnerText);
        }

        #endregion //Serialization/Deserialization
    }
}
