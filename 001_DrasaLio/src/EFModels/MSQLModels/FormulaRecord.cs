using System;
using System.ComponentModel.DataAnnotations;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;

namespace DrasaLio
{
    public class FormulaRecord
    {
        [Key]
        public int Uid { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Table { get; set; }
        public string DataType { get; set; }
        public int Order { get; set; }
        public string Caption { get; internal set; }
        public string Heading { get; internal set; }
        public string Expression { get; internal set; }
        public ExpressionTypes ExpressionType { get; internal set; }
        public string Format { get; internal set; }
        public bool Reportable { get; internal set; }
        public bool Sortable { get; internal set; }
        public bool Filterable { get; internal set; }
        public string Comments { get; internal set; }
        public bool AllowValues { get; internal set; }
        public string ValueConverter { get; internal set; }
        public string PluginData { get; internal set; }
        public string ValuesMethod { get; internal set; }
        public ContentTypes ContentType { get; internal set; }
        public string FieldList { get; internal set; }
        public string Roles { get; internal set; }
        public string UserDefined { get; internal set; }
        public string Version { get; internal set; }
        public DateTime Updated { get; internal set; }
        public SummaryTypes DefaultSummaryType { get; internal set; }
        public string FilterConditions { get; internal set; }
        public string GroupingFields { get; internal set; }
        public SummaryTypes SummaryType { get; internal set; }
        public string AppearsInTables { get; internal set; }
        public string OutputDataType { get; internal set; }
        public string TenantID { get; internal set; }
    }
}
