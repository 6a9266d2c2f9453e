using System.Collections.Generic;

namespace DrasaLio.Web {
    /// <summary>
    /// The parts of a connection string entered in the connection string builder
    /// </summary>
    public class BuildConnectionStringModel {
        /// <summary>
        /// The ADO.NET provider the connection string is built for
        /// </summary>
        public string Provider { get; set; }
        /// <summary>
        /// The OLE DB provider, when the provider is OLE DB
        /// </summary>
        public string OleProvider { get; set; }
        /// <summary>
        /// The ODBC driver, when the provider is ODBC
        /// </summary>
        public string Driver { get; set; }
        /// <summary>
        /// The ODBC drivers installed on the server to choose from
        /// </summary>
        public List<string> Drivers { get; set; } = new List<string>();
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Further settings appended to the connection string as they are
        /// </summary>
        public string Other { get; set; }
    }
}
