using System;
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
	public class FirstStartTests
	{
		private const int SIGTERM = 15;

		[DllImport("libc", SetLastError = true)]
		private static extern int kill(int pid, int sig);

		[Fact]
		public async Task FirstStartCreatesBothDatabasesSendsTheVisitorToProjectSetupAndAStopSignalEndsIt()
		{
			using var program = new WebProgram();
			HttpResponseMessage login = await program.NoRedirectClient.GetAsync("/Account/Login");
			Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
			Assert.Equal("/SetupConnection/CreateProject", login.Headers.Location.OriginalString);

			Assert.Equal(0L, Count(Path.Combine(program.Root, "Project_Data", "drasalio.db"), "SELECT COUNT(*) FROM Projects"));
			Assert.Equal(1L, Count(Path.Combine(program.Root, "Project_Data", "drasalioapp.db"), "SELECT COUNT(*) FROM Users WHERE Name = 'ADMIN'"));
			SqliteConnection.ClearAllPools();

			Assert.Equal(0, kill(program.Process.Id, SIGTERM));
			Assert.True(program.Process.WaitForExit(60000));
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
