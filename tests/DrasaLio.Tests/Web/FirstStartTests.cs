using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The web program started as a user starts it, in a folder of its own that holds only its web root.
	/// </summary>
	public class FirstStartTests : IDisposable
	{
		private const int SIGTERM = 15;
		private readonly string _folder;
		private Process _program;

		[DllImport("libc", SetLastError = true)]
		private static extern int kill(int pid, int sig);

		public FirstStartTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioFirstStart" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(_folder, "wwwroot"));
		}

		public void Dispose()
		{
			if (_program != null && !_program.HasExited)
			{
				_program.Kill(true);
				_program.WaitForExit();
			}
			_program?.Dispose();
			SqliteConnection.ClearAllPools();
			Directory.Delete(_folder, true);
		}

		[Fact]
		public async Task FirstStartCreatesBothDatabasesSendsTheVisitorToProjectSetupAndAStopSignalEndsIt()
		{
			var listening = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			var start = new ProcessStartInfo("dotnet") { WorkingDirectory = _folder, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "DrasaLio.Web.dll"), "--contentRoot", _folder, "--urls", "http://127.0.0.1:0" })
			{
				start.ArgumentList.Add(arg);
			}
			_program = new Process { StartInfo = start };
			_program.OutputDataReceived += (_, e) =>
			{
				int at = e.Data?.IndexOf("Now listening on: ") ?? -1;
				if (at >= 0)
				{
					listening.TrySetResult(e.Data.Substring(at + "Now listening on: ".Length).Trim());
				}
			};
			_program.ErrorDataReceived += (_, _) => { };
			_program.Start();
			_program.BeginOutputReadLine();
			_program.BeginErrorReadLine();

			Assert.Same(listening.Task, await Task.WhenAny(listening.Task, Task.Delay(TimeSpan.FromMinutes(2))));
			using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(await listening.Task) })
			{
				HttpResponseMessage login = await client.GetAsync("/Account/Login");
				Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
				Assert.Equal("/SetupConnection/CreateProject", login.Headers.Location.OriginalString);
			}

			Assert.Equal(0L, Count(Path.Combine(_folder, "Project_Data", "drasalio.db"), "SELECT COUNT(*) FROM Projects"));
			Assert.Equal(1L, Count(Path.Combine(_folder, "Project_Data", "drasalioapp.db"), "SELECT COUNT(*) FROM Users WHERE Name = 'ADMIN'"));

			Assert.Equal(0, kill(_program.Id, SIGTERM));
			Assert.True(_program.WaitForExit(60000));
		}

		private static long Count(string database, string query)
		{
			Assert.True(File.Exists(database), database);
			using var connection = new SqliteConnection("Data Source=" + database + ";Mode=ReadOnly");
			connection.Open();
			using var command = connection.CreateCommand();
			command.CommandText = query;
			return (long)command.ExecuteScalar();
		}
	}
}
