using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using DrasaLio.Tests.Migrations;
using MySqlConnector;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The connection setup pointed at a MariaDB database (the MySql setting): after the restart the program
	/// creates the project database there through the MySQL migrations and goes on to project setup.
	/// </summary>
	public class MySqlSettingTests
	{
		[Fact]
		public void TheMySqlSettingCreatesTheProjectDatabaseOnMariaDB()
		{
			string database = "drasalio_web_" + Guid.NewGuid().ToString("N");
			string connectionstring = MySqlMigrationsTests.ConnectionString(database);
			Execute(MySqlMigrationsTests.ConnectionString(null), "CREATE DATABASE " + database);
			try
			{
				using (var program = new WebProgram())
				{
					program.Client.GetAsync("/").Wait();
					string page = program.Client.GetStringAsync("/SetupConnection/Index").Result;
					var form = new Dictionary<string, string>
					{
						["ConnectionType"] = "MySql",
						["DefaultConnectionString"] = connectionstring,
						["SchedulerEnabled"] = "false",
						["__RequestVerificationToken"] = WebProgram.FormToken(page),
					};
					Assert.Equal(HttpStatusCode.Redirect, program.NoRedirectClient.PostAsync("/SetupConnection/Index", new FormUrlEncodedContent(form)).Result.StatusCode);
					System.Threading.Thread.Sleep(3000);
					program.WaitUntilAnswering();

					Assert.Equal("/SetupConnection/CreateProject", program.Client.GetAsync("/").Result.RequestMessage.RequestUri.AbsolutePath);
				}
				using (var connection = new MySqlConnection(connectionstring))
				{
					connection.Open();
					using var command = connection.CreateCommand();
					command.CommandText = "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name IN ('Projects', 'Tables', 'Fields', '__EFMigrationsHistory')";
					Assert.Equal(4L, Convert.ToInt64(command.ExecuteScalar()));
				}
			}
			finally
			{
				Execute(MySqlMigrationsTests.ConnectionString(null), "DROP DATABASE IF EXISTS " + database);
			}
		}

		private static void Execute(string connectionstring, string sql)
		{
			using var connection = new MySqlConnection(connectionstring);
			connection.Open();
			using var command = connection.CreateCommand();
			command.CommandText = sql;
			command.ExecuteNonQuery();
		}
	}
}
