/*
 * Keeps a list of linked reports on a report and saves it to and loads it from XML. Each entry
 * ties an optional field and a target report to a location, a type and a list of parameters. The
 * list is built on first access, and its change events are raised as a "LinkedReports" property
 * change. SaveOtherProperties writes the entries under a "linkedreports" element, and
 * LoadOtherProperties clears the list and rebuilds it from that layout, so element names in both
 * methods must match. Loading stores report, field and condition IDs rather than the objects they
 * refer to.
 */
using DrasaLio.Library;
using System.Collections.Specialized;
using System.Xml;

namespace DrasaLio.ReportEngine
{
    public class ReportWithLinkedReport : Report
    {
        /// <summary>
        /// Stays null until the LinkedReports getter first runs.
        /// </summary>
        private LinkedReportCollection _linkedReports;
        private readonly List<string> _expandedValues = new();
        public List<string> ExpandedValues => _expandedValues;

        #region LinkedReports

        /// <summary>
        /// True when at least one linked report has a Field. Reading it creates the collection if
        /// it does not exist yet.
        /// </summary>
        [DontAutomaticallyTest]
        public override bool HasHyperlinks => LinkedReports.Where(r => r.Field != null).Any();

        public LinkedReportCollection LinkedReports
        {
            get
            {
                if (_linkedReports == null)
                {
                    // The collection is built over the base report's _reports. The handler is
                    // attached only here, so it is attached once per instance.
                    _linkedReports = new LinkedReportCollection(_reports);
                    _linkedReports.CollectionChanged += CollectionChanged;
                }
                return _linkedReports;
            }
        }

        /// <summary>
        /// Change events from the linked report collection become a "LinkedReports" property change
        /// and stop there. Events from any other sender go to the base handler.
        /// </summary>
        protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is LinkedReportCollection)
            {
                OnPropertyChanged("LinkedReports");
                return;
            }
            base.CollectionChanged(sender, e);
        }
        #endregion

        protected override void SaveOtherProperties(XmlElement root)
        {
            var doc = root.OwnerDocument;
            var lrsNode = doc.CreateElement("linkedreports");
            root.AppendChild(lrsNode);

            foreach (var item in this.LinkedReports)
            {
                // Entries with no Report are not written, so they are gone after a save and
                // reload.
                if (item.Report == null)
                    continue;
                var lrNode = doc.CreateElement("linkedreport");
                lrsNode.AppendChild(lrNode);

                // The field element is always written, and it stays empty when there is no Field.
                // Load treats empty or whitespace text as no field. Fieldname and reportname are
                // written for readers only; Load uses only the IDs.
                var node = doc.CreateElement("field");
                lrNode.AppendChild(node);

                if (item.Field != null)
                {
                    node.InnerText = item.Field.ID.ToString();
                    node = doc.CreateElement("fieldname");
                    node.InnerText = item.Field.Field.Name;
                    lrNode.AppendChild(node);
                }

                node = doc.CreateElement("report");
                node.InnerText = item.Report.ID.ToString();
                lrNode.AppendChild(node);

                node = doc.CreateElement("reportname");
                node.InnerText = item.Report.Name;
                lrNode.AppendChild(node);

                node = doc.CreateElement("location");
                node.InnerText = item.Location.ToString();
                lrNode.AppendChild(node);

                node = doc.CreateElement("type");
                node.InnerText = item.Type.ToString();
                lrNode.AppendChild(node);

                var pNode = doc.CreateElement("parameters");
                lrNode.AppendChild(pNode);

                // Each parameter writes the condition ID, the condition field name, the type and
                // the value. Load reads back only the condition, type and value.
                foreach (LinkedReportParameter p in item.Parameters.Cast<LinkedReportParameter>())
                {
                    var ppNode = doc.CreateElement("parameter");
                    pNode.AppendChild(ppNode);

                    node = doc.CreateElement("condition");
                    node.InnerText = p.Condition.ID.ToString();
                    ppNode.AppendChild(node);

                    node = doc.CreateElement("conditionfield");
                    node.InnerText = p.Condition.Field.Name;
                    ppNode.AppendChild(node);

                    node = doc.CreateElement("type");
                    node.InnerText = p.Type.ToString();
                    ppNode.AppendChild(node);

                    node = doc.CreateElement("value");
                    ppNode.AppendChild(node);
                    // Load reads this text with Guid.Parse, so the value's string form must be a
                    // Guid.
                    node.InnerText = p.Value.ToString();
                }
            }
        }

        protected override void LoadOtherProperties(XmlNode root)
        {
            var lrNodes = root.SelectNodes("linkedreports/linkedreport");

            // Clearing first means loading replaces entries instead of adding to them.
            LinkedReports.Clear();

            foreach (XmlNode n in lrNodes)
            {
                var current = new LinkedReport(_reports);
                LinkedReports.Add(current);

                // The type and report nodes, and each parameter's condition, type and value nodes,
                // must be present. A missing node throws when InnerText is read, and text that
                // does not parse throws from Parse.
                string s = n.SelectSingleNode("type").InnerText;
                current.Type = (LinkedReportTypes)Enum.Parse(typeof(LinkedReportTypes), s);
                Guid reportID = System.Guid.Parse(n.SelectSingleNode("report").InnerText);
                current._reportID = reportID;
                string fieldID = n.SelectSingleNode("field").InnerText;
                if (!string.IsNullOrWhiteSpace(fieldID))
                {
                    current.SetFieldID(System.Guid.Parse(fieldID), this);
                }
                // Picks a location from a "true" or other flag plus the type. For example, "true"
                // with a type other than HeaderOrFooter gives GroupFooter, and a non-"true" value
                // with HeaderOrFooter gives ReportHeader.
                XmlNode n2 = n.SelectSingleNode("showinfooter");
                if (n2 != null)
                {
                    string s2 = n2.InnerText;
                    if (s2 == "true" && current.Type != LinkedReportTypes.HeaderOrFooter)
                        current.Location = LinkedReportLocation.GroupFooter;
                    else if (current.Type != LinkedReportTypes.HeaderOrFooter)
                        current.Location = LinkedReportLocation.GroupHeader;
                    else if (s2 == "true")
                        current.Location = LinkedReportLocation.ReportFooter;
                    else
                        current.Location = LinkedReportLocation.ReportHeader;
                }
                // When a location node exists, it overrides any location set from showinfooter.
                n2 = n.SelectSingleNode("location");
                if (n2 != null)
                {
                    current.Location = (LinkedReportLocation)Enum.Parse(typeof(LinkedReportLocation), n2.InnerText);
                }

                var parameters = n.SelectNodes("parameters/parameter");

                foreach (XmlNode p in parameters)
                {
                    LinkedReportParameter parameter = new LinkedReportParameter(current);

                    current.Parameters.Add(parameter);

                    Guid conditionID = Guid.Parse(p.SelectSingleNode("condition").InnerText);
                    s = p.SelectSingleNode("type").InnerText;
                    // Each parameter keeps the owning entry's report ID together with its
                    // condition ID.
                    parameter.reportID = reportID;
                    parameter.conditionID = conditionID;
                    parameter.Type = (LinkedReportParameterTypes)Enum.Parse(typeof(LinkedReportParameterTypes), s);
                    string valueText = p.SelectSingleNode("value").InnerText;

                    parameter.Value = Guid.Parse(valueText);
                }
            }
        }
    }
}
