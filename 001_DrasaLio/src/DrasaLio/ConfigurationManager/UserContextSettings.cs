using System;

namespace DrasaLio.ConfigurationManager
{
    /// <summary>
    /// How the library learns the current user and data source from the program hosting it.
    /// </summary>
    public class UserContextSettings : IUserContextSettings
    {
        public Func<string> CurrentDatasource { get; set; }

        public Func<string> CurrentUser { get; set; }
    }
}
