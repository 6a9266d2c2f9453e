using System;

namespace DrasaLio.Web {
    /// <summary>
    /// A join of the data dictionary for the lists of the studio, named after its parent and child tables
    /// </summary>
    public class JoinModel {
        public Guid id { get; set; }
        public string name { get; set; }
    }
}
