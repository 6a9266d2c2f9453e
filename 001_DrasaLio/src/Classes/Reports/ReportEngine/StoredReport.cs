using System;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.ReportEngine
{
    public class StoredReport
    {
        [Key]
        public int key { get; set; }
        public Guid ID { get; set; } = Guid.NewGuid();
        public string? Name { get; set; }
        public string? ReportXml { get; set; }
    }
}
