using System;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.ReportEngine
{
    public class StoredTemplate
    {
        [Key]
        public int key { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();
        
        /// <summary>
        /// Name of the template
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Xml data for the template
        /// </summary>
        public string? TemplateData { get; set; }

        public DateTime Updated { get; set; }
    }
}
