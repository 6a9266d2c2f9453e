// Stand-in for DevExpress.XtraReports.Web.ClientControls (not served): the logger the reporting
// controls write to; Startup installs the web's DevExpLogger.
using System;

namespace DevExpress.XtraReports.Web.ClientControls
{
	public class LoggerService
	{
		internal static LoggerService Current { get; private set; } = new LoggerService();

		public static void Initialize(LoggerService logger)
		{
			Current = logger ?? new LoggerService();
		}

		public virtual void Info(string message)
		{
			System.Diagnostics.Trace.WriteLine(message);
		}

		public virtual void Error(Exception exception, string message)
		{
			System.Diagnostics.Trace.WriteLine(message + ": " + exception);
		}
	}
}
