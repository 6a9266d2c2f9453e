/*
 * Holds one entry of a batch run: a reference to a report by its GUID plus the filter, exclude,
 * group-filter and parameter values supplied at run time, and writes and reads them as XML. The
 * report is resolved through the shared report collection on each read of Report. Serialize writes
 * id, reportid, reportname, the three filter collections, then a parameters element; Deserialize
 * reads the same nodes except reportname, so it expects a node shaped as Serialize writes it.
 */
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Localization;
using System;
using System.Xml;

namespace DrasaLio.ReportEngine
{
    public class BatchReportTask : IBatchReportTask
    {
        private readonly IReportCollection _reports;
        /// <summary>
        /// Only the report's GUID is kept, so Report reflects whatever the collection holds for it
        /// at the time of each read.
        /// </summary>
        private Guid _reportID;
        public Guid ID { get; set; }
        public IReport Report
        {
            get
            {
                // Yields null when no report is set, no collection was supplied, or the entry is
                // not an IReport.
                if (_reportID != Guid.Empty && _reports != null) return _reports[_reportID] as IReport;
                return null;
            }
            // Needs a non-null report, since only its ID is read and stored.
            set => _reportID = value.ID;
        }
        public IFilterConditions AskAtRuntimeFilterValues { get; set; }
        public IFilterConditions AskAtRuntimeExcludeValues { get; set; }
        public IFilterConditions AskAtRuntimeGroupValues { get; set; }
        public IParameterCollection AskAtRuntimeParameterValues { get; set; }

        internal BatchReportTask(IFieldCollection fields, ILocalizer localizer, IContextFactory contextfactory, ITableCollection tables, IReportCollection reports)
        {
            ID = Guid.NewGuid();
            // The three filter collections share one root element when saved and loaded and differ
            // only in nodeName.
            AskAtRuntimeFilterValues = new FilterConditions(fields, localizer, contextfactory, tables) { nodeName = "filters" };
            AskAtRuntimeExcludeValues = new FilterConditions(fields, localizer, contextfactory, tables) { nodeName = "excludes"};
            AskAtRuntimeGroupValues = new FilterConditions(fields, localizer, contextfactory, tables) { nodeName = "groupfilters" };
            AskAtRuntimeParameterValues = new ParameterCollection();
            _reports = reports;
        }

        public void Serialize(XmlElement root)
        {
            var doc = root.OwnerDocument;
            var node = doc.CreateElement("id");
            node.InnerText = ID.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("reportid");
            node.InnerText = _reportID.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("reportname");
            // Informational only: Deserialize never reads it back, and it is empty when the report
            // cannot be resolved.
            node.InnerText = Report?.Name ?? string.Empty;
            root.AppendChild(node);
            ((FilterConditions)AskAtRuntimeFilterValues).SaveCollection(root);
            ((FilterConditions)AskAtRuntimeExcludeValues).SaveCollection(root);
            ((FilterConditions)AskAtRuntimeGroupValues).SaveCollection(root);
            var parametersElement = doc.CreateElement("parameters");
            root.AppendChild(parametersElement);
            foreach (var param in AskAtRuntimeParameterValues)
            {
                var parameterElement = doc.CreateElement("parameter");
                node = doc.CreateElement("id");
                node.InnerText = param.ID.ToString();
                parameterElement.AppendChild(node);
                node = doc.CreateElement("name");
                node.InnerText = param.Name;
                parameterElement.AppendChild(node);
                node = doc.CreateElement("type");
                // Type.ToString() gives a name such as System.Int32, which Deserialize passes to
                // Type.GetType.
                node.InnerText = param.Type.ToString();
                parameterElement.AppendChild(node);
                node = doc.CreateElement("value");
                node.InnerText = param.Value.ToString();
                parameterElement.AppendChild(node);
                parametersElement.AppendChild(parameterElement);
            }
        }
        public void Deserialize(XmlNode root)
        {
            // A missing element throws NullReferenceException and malformed GUID text throws
            // FormatException.
            ID = Guid.Parse(root.SelectSingleNode("id").InnerText);
            _reportID = Guid.Parse(root.SelectSingleNode("reportid").InnerText);

            ((FilterConditions)AskAtRuntimeFilterValues).LoadCollection(root);
            ((FilterConditions)AskAtRuntimeExcludeValues).LoadCollection(root);
            ((FilterConditions)AskAtRuntimeGroupValues).LoadCollection(root);
            // Clearing first means repeated calls replace rather than append parameters.
            AskAtRuntimeParameterValues.Clear();
            foreach (XmlNode paramNode in root.SelectNodes("parameters/parameter"))
            {
                var param = new Parameter
                {
                    Name = paramNode.SelectSingleNode("name").InnerText,
                    ID = Guid.Parse(paramNode.SelectSingleNode("id").InnerText),
                    Type = Type.GetType(paramNode.SelectSingleNode("type").InnerText),
                    _deserializedValue = paramNode.SelectSingleNode("value").InnerText
                };
                AskAtRuntimeParameterValues.Add(param);
            }
        }

    }
}
