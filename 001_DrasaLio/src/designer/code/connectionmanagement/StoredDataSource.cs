using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Connections
{
    /// <summary>
    /// A data source as stored in the app database: its XML and the roles that may use it.
    /// </summary>
    public class StoredDataSource
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string DatasourceData { get; set; }

        public List<string> Roles { get; set; } = new List<string>();
    }
}
