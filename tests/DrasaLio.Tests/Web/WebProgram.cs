using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The web program as a user starts it: the built DrasaLio.Web started on 127.0.0.1 in a new folder of its own
	/// (its content root, holding only its web root and the templates the program ships), driven over HTTP with a cookie-keeping client. The port stays
	/// the same when the program restarts itself after setup.
	/// </summary>
	public sealed class WebProgram : IDisposable
	{
		private readonly Process _process;

		/// <summary>The process of the program (its ID to signal it).</summary>
		public Process Process => _process;

		public WebProgram()
		{
			Root = Path.Combine(Path.GetTempPath(), "DrasaLioWeb" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Root, "wwwroot"));
			Directory.CreateDirectory(Path.Combine(Root, "Templates"));
			foreach (string template in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Templates")))
				File.Copy(template, Path.Combine(Root, "Templates", Path.GetFileName(template)));
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			BaseAddress = new Uri($"http://127.0.0.1:{port}/");

			var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Root, RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "DrasaLio.Web.dll"), "--contentRoot", Root, "--urls", BaseAddress.ToString() })
				start.ArgumentList.Add(argument);
			_process = Process.Start(start);
			_process.OutputDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); };
			_process.ErrorDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); };
			_process.BeginOutputReadLine();
			_process.BeginErrorReadLine();

			var cookies = new CookieContainer();
			Client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = BaseAddress, Timeout = TimeSpan.FromMinutes(2) };
			NoRedirectClient = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false }) { BaseAddress = BaseAddress, Timeout = TimeSpan.FromMinutes(2) };
			WaitUntilAnswering();
		}

		public string Root { get; }
		public Uri BaseAddress { get; }
		public HttpClient Client { get; }
		public HttpClient NoRedirectClient { get; }
		public System.Text.StringBuilder Log { get; } = new System.Text.StringBuilder();

		/// <summary>Waits until the program answers (after the start, or after a restart that setup asks for).</summary>
		public void WaitUntilAnswering()
		{
			var deadline = DateTime.UtcNow.AddMinutes(2);
			while (DateTime.UtcNow < deadline)
			{
				if (_process.HasExited)
					throw new InvalidOperationException("The web program ended: " + Log.ToString().Substring(Math.Max(0, Log.Length - 4000)));
				try
				{
					using (var probe = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
					{
						probe.GetAsync(BaseAddress).GetAwaiter().GetResult();
						return;
					}
				}
				catch (Exception)
				{
					Thread.Sleep(500);
				}
			}
			throw new TimeoutException("The web program did not answer: " + Log);
		}

		/// <summary>The anti-forgery token of the form on a page, to post the form back as a browser does.</summary>
		public static string FormToken(string html)
		{
			var match = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"");
			return match.Success ? match.Groups[1].Value : null;
		}

		public void Dispose()
		{
			Client.Dispose();
			NoRedirectClient.Dispose();
			try
			{
				if (!_process.HasExited)
					_process.Kill(true);
				_process.WaitForExit(10000);
			}
			catch (InvalidOperationException) { }
			try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
