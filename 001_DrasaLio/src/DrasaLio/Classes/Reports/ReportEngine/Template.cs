/*
 * Holds a report template whose stored text is a block of metadata lines prefixed with "/// "
 * followed by the layout XML. Load parses that header into name, ID, comment and creation and
 * modification fields, and keeps the full text. The ReportLayout is parsed lazily on the first
 * read of TemplateLayout, which also merges the layout's custom parameters into
 * TemplateParameters. ToStoredTemplate stamps authorship with UserName, rebuilds the header,
 * serialises the layout and places the header in front of the XML declaration. A lock around the
 * lazy parse keeps concurrent first reads, such as TemplateCollection's background preload, from
 * building two layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrasaLio.Collections;
using System.IO;
using System.Xml;
using System.Globalization;
using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine
{
    public class Template : BaseNamedItemPersistent, ITemplate
    {
        private readonly object _loadLock = new object();
        private string _comment = "";
        /// <summary>
        /// The complete stored text, header plus layout, assigned by Load and parsed again by the
        /// TemplateLayout getter.
        /// </summary>
        private string TemplateXml = "";
        private string _createdBy = "";
        private DateTime _createdAt;
        private DateTime _modifiedAt;
        private string _modifiedBy;
        /// <summary>
        /// Stays null until the first TemplateLayout read after Load, or until a caller sets a
        /// layout directly; Load resets it to null.
        /// </summary>
        private object _templateLayout;
        /// <summary>
        /// The start marker has no closing bracket, so it matches the opening tag even when it
        /// carries attributes.
        /// </summary>
        private const string TEMPLATE_START = "/// <template";
        private const string TEMPLATE_END = "/// </template>";
        private List<Parameter> _templateParameters = new List<Parameter>();


        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                // Raises the change notification only when the value actually differs.
                if (_comment != value)
                {
                    _comment = value;
                    this.OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Gets and sets when the template was created
        /// </summary>
        public DateTime CreatedAt
        {
            get
            {
                return _createdAt;
            }
            set
            {
                _createdAt = value;
            }
        }

        /// <summary>
        /// Gets and sets the template's creator
        /// </summary>
        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
                _createdBy = value;
            }
        }

        /// <summary>
        /// Gets and sets the date the template was last modified
        /// </summary>
        public DateTime ModifiedAt
        {
            get
            {
                return _modifiedAt;
            }
            set
            {
                _modifiedAt = value;
            }
        }

        /// <summary>
        /// Gets and sets the username that last modified the template
        /// </summary>
        public string ModifiedBy
        {
            get
            {
                return _modifiedBy;
            }
            set
            {
                _modifiedBy = value;
            }
        }

        public object TemplateLayout
        {
            get
            {
                lock (_loadLock)
                {
                    try
                    {
                        // When TemplateXml is blank, nothing is built and the getter returns null.
                        if (_templateLayout == null && !string.IsNullOrWhiteSpace(TemplateXml))
                        {
                            // Assigned before parsing. If the markers are missing or parsing
                            // throws, the empty ReportLayout stays cached, and later reads return
                            // it without another try.
                            _templateLayout = new ReportLayout();
                            string saveData = this.TemplateXml;
                            int start = saveData.IndexOf(TEMPLATE_START);
                            // Points just past the end marker. For example, if the header starts
                            // at index 0 and "/// </template>" (15 characters) starts at 185,
                            // trimEnd is 200, and Substring(0, 200) is the whole header.
                            int trimEnd = saveData.IndexOf(TEMPLATE_END) + TEMPLATE_END.Length;

                            if (start != -1 && trimEnd != -1)
                            {
                                string extractedSaveData = saveData.Substring(start, trimEnd - start);
                                // Removes the header and the line breaks after it so that the
                                // stream starts at the XML declaration.
                                saveData = saveData.Replace(extractedSaveData, "").TrimStart('\r', '\n');

                                MemoryStream memoryStream = new MemoryStream(Encoding.Default.GetBytes(saveData));
                                ((ReportLayout)_templateLayout).LoadLayoutFromXml(memoryStream, false);
                                // Runs only after a successful load, so TemplateParameters stays
                                // unchanged when the layout fails to parse.
                                HandleTemplateParameters((ReportLayout)_templateLayout);
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    return _templateLayout;
                }
            }

            set
            {
                _templateLayout = value;
            }
        }

        private void HandleTemplateParameters(ReportLayout template)
        {
            foreach (var param in template.Parameters)
            {
                // Parameters with these five names are left out. Any other parameter updates the
                // entry of the same name, or is added with type string, and its value is always
                // stored as text.
                if(param.Name != "ReportTitle" &&
                 param.Name != "UserName" &&
                 param.Name != "LogoPath" &&
                 param.Name != "ReportFilter" &&
                 param.Name != "ReportDatabase")
                {
                    var templateParam = TemplateParameters.FirstOrDefault(x => x.Name == param.Name);
                    if (templateParam != null)
                        templateParam.Value = param.Value.ToString();
                    else
                        TemplateParameters.Add(new Parameter() { Name = param.Name, Caption = param.Description, Type = typeof(string), Value = param.Value.ToString() });
                }
            }
        }

        /// <summary>
        /// Gets and sets the user's name (optional)
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Exposes the live list, so callers change parameters in place; HandleTemplateParameters
        /// merges into this same list.
        /// </summary>
        public List<Parameter> TemplateParameters
        {
            get
            {
                return _templateParameters;
            }
        }

        public Template()
        {
        }

        public void Load(StoredTemplate stored)
        {
            this.Loading = true;
            this.TemplateXml = stored.TemplateData;
            string templateXML = this.TemplateXml;
            int startTemplate = templateXML.IndexOf(TEMPLATE_START);
            int stopTemplate = templateXML.IndexOf(TEMPLATE_END) + TEMPLATE_END.Length;
            // The header runs from the first start marker to the end of the first end marker,
            // wherever they sit in the text.
            if (startTemplate != -1 && stopTemplate != -1)
            {
                string metadata = templateXML.Substring(startTemplate, stopTemplate - startTemplate);
                // Turns the comment lines into plain XML, for example "/// <comment/>" into
                // "<comment/>", so that XmlDocument can parse the block.
                metadata = metadata.Replace("/// ", "");  // strip comment markers
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(metadata);
                XmlNode node = doc.SelectSingleNode("template");
                // The name and id attributes and the comment element are required; if one is
                // missing, reading it throws, and an id that is not a GUID makes Guid.Parse throw.
                this.Name = node.Attributes["name"].Value;
                this.ID = Guid.Parse(node.Attributes["id"].Value);
                this.Comment = node.SelectSingleNode("comment").InnerText;
                // The invariant culture matches the "G" format used by ToStoredTemplate, so dates
                // read back the same on any machine culture.
                var culture = new System.Globalization.CultureInfo("");
                XmlNode createdNode = node.SelectSingleNode("created");
                // The created and modified elements must exist. Their attributes are read only
                // when the element has any, and then both "by" and "at" must be present.
                if (createdNode.Attributes.Count > 0)
                {
                    this.CreatedBy = createdNode.Attributes["by"].Value;
                    this.CreatedAt = DateTime.Parse(createdNode.Attributes["at"].Value, culture);
                }
                createdNode = node.SelectSingleNode("modified");
                if (createdNode.Attributes.Count > 0)
                {
                    this.ModifiedBy = createdNode.Attributes["by"].Value;
                    this.ModifiedAt = DateTime.Parse(createdNode.Attributes["at"].Value, culture);
                }
                // Clears any layout parsed from earlier text so that the next TemplateLayout read
                // parses the text just loaded.
                this._templateLayout = null;
            }
            else
            {
                throw new ArgumentException("Invalid template file specified.");
            }
            this.Loading = false;
        }

        public StoredTemplate ToStoredTemplate()
        {

            // An empty CreatedBy marks a template that has never been saved, so creation is
            // stamped only then. Every save restamps the modification fields with local time and
            // UserName.
            if (string.IsNullOrEmpty(this.CreatedBy))
            {
                this.CreatedAt = DateTime.Now;
                this.CreatedBy = this.UserName;
            }
            this.ModifiedAt = DateTime.Now;
            this.ModifiedBy = this.UserName;

            StringBuilder metadata = new StringBuilder();
            // The name is escaped for use as an XML attribute, and the ID is written in the
            // default Guid format that Load parses.
            metadata.AppendLine("/// <template name=\"" + System.Security.SecurityElement.Escape(this.Name) + "\" id=\"" + this.ID.ToString() + "\">");
            if (string.IsNullOrEmpty(this.Comment))
            {
                metadata.AppendLine("/// <comment/>");
            }
            else
            {
                // A "]]>" inside the comment is split across two CDATA sections: "a]]>b" becomes
                // "<![CDATA[a]]]]><![CDATA[>b]]>", which InnerText reads back as "a]]>b".
                metadata.AppendLine("/// <comment><![CDATA[" + this.Comment.Replace("]]>", "]]]]><![CDATA[>") + "]]></comment>");
            }
            var culture = new System.Globalization.CultureInfo("");
            metadata.AppendLine("/// <created by=\"" + System.Security.SecurityElement.Escape(this.CreatedBy) + "\" at=\"" + this.CreatedAt.ToString("G", culture) + "\"/>");
            metadata.AppendLine("/// <modified by=\"" + System.Security.SecurityElement.Escape(this.ModifiedBy) + "\" at=\"" + this.ModifiedAt.ToString("G", culture) + "\"/>");
            metadata.AppendLine(TEMPLATE_END);
            string outputMetadata = metadata.ToString();

            string saveData;
            using (var memStream = new MemoryStream())
            {
                ((ReportLayout)this.TemplateLayout).SaveLayoutToXml(memStream);
                memStream.Position = 0;
                using (var reader = new StreamReader(memStream))
                {
                    saveData = reader.ReadToEnd();
                }
            }
            // Puts the header in front of the XML declaration, which is the layout that Load and
            // the TemplateLayout getter expect.
            saveData = saveData.Replace("<?xml", outputMetadata + "<?xml");
            // Changed is cleared here, before the caller has persisted the returned item.
            this.Changed = false;
            // Updated is local time here; TemplateCollection.SaveTemplate replaces it with UTC
            // before writing.
            var saveItem = new StoredTemplate() { ID = this.ID, TemplateData = saveData, Updated = DateTime.Now, Name = this.Name };
            return saveItem;
        }
    }
}
