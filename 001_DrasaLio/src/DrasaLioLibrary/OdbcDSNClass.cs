/*
 * Holds an ODBC data source name and its driver, which starts empty.
 */
namespace DrasaLio.Library
{
    public class OdbcDSN
    {
        public string Name { get; set; }

        public string Driver { get; set; }

        public OdbcDSN(string name) 
        {
            Name = name;
            Driver = string.Empty;
        }
    }
}
