/*
 * Describes one custom setting defined for a project (name, caption, type and default value), with
 * an integer key and a link to its ProjectInstance. The Name setter throws ArgumentException
 * unless the value passes the XML element-name check below, so only names that XElement accepts
 * are ever stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using DrasaLio.EFModels;
using DrasaLio.Library;

namespace DrasaLio.ConfigurationManager
{
    public class CustomProjectSetting : ICustomProjectSetting
    {
        [Key]
        public int Id { get; set; }

        public int ProjectId { get; set; }

        public ProjectInstance Project { get; set; }

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                if (IsValidXMLElementName(value))
                {
                    _name = value;
                }
                else
                {
                    throw new ArgumentException("That is not a valid value for Name.");
                }
            }
        }

        private string _caption = string.Empty;
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        private string _type = string.Empty;
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }


        private string _defaultValue;
        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }


        /// <summary>
        /// Trims and lower-cases the name, rejects blank names and any starting with "xml" (a
        /// prefix XML reserves), then tries to build an XElement, which throws for illegal names.
        /// For example "Rate1" passes, "Rate 1" fails because of the space, and "XmlRate" is
        /// rejected.
        /// </summary>
        private static bool IsValidXMLElementName(string xmlName)
        {
            bool ret = false;

            if (!string.IsNullOrWhiteSpace(xmlName))
            {
                string name = xmlName.Trim().ToLower();
                // The length check comes first so that Substring(0, 3) cannot throw on one- or
                // two-character names such as "ab".
                if (name.Length < 3 || name.Substring(0, 3) != "xml")
                {
                    try
                    {
                        var _ = new XElement(name);
                        ret = true;
                    }
                    catch
                    {
                    }
                }
            }
            return ret;
        }
    }
}
