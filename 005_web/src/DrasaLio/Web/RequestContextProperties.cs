/*
 * Holds the user name, data source, session ID and culture as a serializable property bag.
 */
namespace DrasaLio.Web
{
	[Serializable]
	public class RequestContextProperties
	{
		public string UserName { get; set; }
		public string Datasource { get; set; }
		public string SessionID { get; set; }
		public string MainCulture { get; set; }
	}
}
