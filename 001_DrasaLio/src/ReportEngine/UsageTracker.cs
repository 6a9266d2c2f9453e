namespace DrasaLio.ReportEngine
{
	/// <summary>
	/// The application-wide usage tracker, registered as a singleton service; no part of the program records through it yet.
	/// </summary>
	public class UsageTracker
	{
	}
}
