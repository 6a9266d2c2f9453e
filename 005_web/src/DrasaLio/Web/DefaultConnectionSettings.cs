using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// The connection settings of the program (hrsettings.json): the project database, the app database,
    /// the current project and whether the scheduler runs. Bound from the configuration root.
    /// </summary>
    public class DefaultConnectionSettings
    {
        /// <summary>
        /// The kinds of project database the program can use, as ConnectionType takes them.
        /// </summary>
        public static List<string> ConnectionTypes => new List<string> { "SQLite", "SqlServer", "MySql" };

        /// <summary>
        /// The kind of the project database: SQLite, SqlServer or MySql.
        /// </summary>
        public string ConnectionType { get; set; } = "SQLite";

        /// <summary>
        /// The connection string of the project database.
        /// </summary>
        public string DefaultConnectionString { get; set; } = "Data Source=Project_Data/drasalio.db";

        /// <summary>
        /// The connection string of the app database (users, reports, schedules).
        /// </summary>
        public string AppDataConnectionString { get; set; } = "Data Source=Project_Data/drasalioapp.db";

        /// <summary>
        /// The provider of the app database.
        /// </summary>
        public string AppDataConnectionType { get; set; } = "System.Data.SQLite";

        /// <summary>
        /// The ID of the project opened by default.
        /// </summary>
        public int CurrentProject { get; set; } = 1;

        /// <summary>
        /// True if scheduled reports run in this program.
        /// </summary>
        public bool SchedulerEnabled { get; set; } = true;
    }
}
