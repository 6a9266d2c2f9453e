/*
 * Tracks running reports in a concurrent dictionary keyed by report ID plus user, and pushes
 * changes to every SignalR client of ReportMonitorHub. Adding and removing a report each send one
 * message, and a timer started in the constructor rebroadcasts every entry every two seconds. The
 * hub lets clients list reports and cancel one. Cancelling marks the report and signals its token
 * source, but the report stays listed until RemoveRunningReport is called.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.SignalR;

namespace DrasaLio.Web
{

	/// <summary>
	/// Pings the clients every X number of seconds with a list of running reports
	/// </summary>
	public class ReportMonitor : IReportMonitor
	{
		private readonly IHubContext<ReportMonitorHub> _hub;
		private readonly ConcurrentDictionary<string, RunningReport> _runningReports = new ConcurrentDictionary<string, RunningReport>();

		private readonly TimeSpan _updateInterval = TimeSpan.FromMilliseconds(2000);

		private readonly Timer _timer;

		private readonly object _updateLock = new object();

		public ReportMonitor(IHubContext<ReportMonitorHub> hub)
		{
			_runningReports = new ConcurrentDictionary<string, RunningReport>();
			_hub = hub;
			_timer = new Timer(UpdateRunningReports, null, _updateInterval, _updateInterval);
		}

		public IEnumerable<RunningReport> GetRunningReports()
		{
			return _runningReports.Values.ToList();
		}

		public void AddRunningReport(Guid id, string user, string reportname, CancellationTokenSource tokensource)
		{
			var report = new RunningReport
			{
				ReportID = id,
				User = user,
				Name = reportname,
				StartedOn = DateTime.Now,
				Token = tokensource
			};

			// On a duplicate key the existing entry is kept, yet the new report is still broadcast
			// below.
			_runningReports.TryAdd(MakeKey(id, user), report);

			_hub.Clients.All.SendAsync("AddRunningReport", report);
		}

		public void CancelRunningReport(Guid id, string user)
		{
			try
			{
				// An unknown key throws here, and the empty catch turns the call into a no-op.
				var report = _runningReports[MakeKey(id, user)];

				report.Cancelled = true;
				report.Token.Cancel();
			}
			catch (Exception)
			{
			}

		}

		public void RemoveRunningReport(Guid id, string user)
		{
			RunningReport report;
			_runningReports.Remove(MakeKey(id, user), out report);

			if (report != null)
			{
				_hub.Clients.All.SendAsync("RemoveRunningReport", report);
			}
		}

		private static string MakeKey(Guid reportID, string user)
		{
			// The user text is appended directly to the GUID string, with no separator.
			return reportID.ToString() + user;
		}

		private void UpdateRunningReports(object state)
		{
			// Timer callbacks can overlap if a broadcast pass outlasts the interval, and the lock
			// runs them one at a time.
			lock (_updateLock)
			{
				foreach (var report in _runningReports.Values)
				{
					BroadcastRunningReport(report);
				}
			}
		}

		private void BroadcastRunningReport(RunningReport report)
		{
			_hub.Clients.All.SendAsync("UpdateRunningReport", report);
		}

	}

	public class ReportMonitorHub : Hub
	{
		readonly IReportMonitor _reportMonitor;

		public ReportMonitorHub(IReportMonitor reportMonitor)
		{
			_reportMonitor = reportMonitor;
		}

		public IEnumerable<RunningReport> GetRunningReports()
		{
			return _reportMonitor.GetRunningReports();
		}

		public void CancelReport(RunningReport report)
		{
			_reportMonitor.CancelRunningReport(report.ReportID, report.User);
		}
	}
}
