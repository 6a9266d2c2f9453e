using System;
using System.Xml;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// A report to run in a schedule, with where its output goes.
    /// </summary>
    public class ReportTask : IReportTask
    {
        public ReportTask()
        {
            ID = Guid.NewGuid();
            ExportOptions = new ReportExportOptions();
            OutputType = OutputTypes.Email;
        }

        public Guid ID { get; set; }

        public IReportExportOptions ExportOptions { get; set; }

        public OutputTypes OutputType { get; set; }

        public string CustomPlugin { get; set; }

        public Guid ReportToRun { get; set; }

        public string FilterSet { get; set; }

        public void Serialize(XmlNode root)
        {
            XmlDocument doc = root.OwnerDocument;
            XmlElement node = doc.CreateElement("ID");
            node.InnerText = ID.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("ReportToRun");
            node.InnerText = ReportToRun.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("OutputType");
            node.InnerText = OutputType.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("CustomPlugin");
            node.InnerText = CustomPlugin ?? "";
            root.AppendChild(node);
            node = doc.CreateElement("FilterSet");
            node.InnerText = FilterSet ?? "";
            root.AppendChild(node);
            node = doc.CreateElement("ExportOptions");
            ExportOptions.Serialize(node);
            root.AppendChild(node);
        }

        public void Deserialize(XmlNode root)
        {
            ID = Guid.Parse(root.SelectSingleNode("ID").InnerText);
            ReportToRun = Guid.Parse(root.SelectSingleNode("ReportToRun").InnerText);
            OutputType = (OutputTypes)Enum.Parse(typeof(OutputTypes), root.SelectSingleNode("OutputType").InnerText);
            CustomPlugin = root.SelectSingleNode("CustomPlugin")?.InnerText;
            string filterset = root.SelectSingleNode("FilterSet")?.InnerText;
            FilterSet = string.IsNullOrEmpty(filterset) ? null : filterset;
            XmlNode options = root.SelectSingleNode("ExportOptions");
            if (options != null)
            {
                ExportOptions.Deserialize(options);
            }
        }
    }
}
