using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using MySqlConnector;
using Xunit;

namespace DrasaLio.Tests.Migrations
{
	/// <summary>
	/// The MySQL migrations of the project database, applied to a new MariaDB database through DrasaLioContext
	/// configured the way Startup configures it for the MySql setting.
	/// The MariaDB server comes from DRASALIO_TEST_MYSQL (bash .ci/run starts one and sets it).
	/// </summary>
	public class MySqlMigrationsTests : IDisposable
	{
		private readonly string _connectionstring = ConnectionString("drasalio_migrations_" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// The connection string of the test MariaDB server, naming the given database
		/// </summary>
		internal static string ConnectionString(string database)
		{
			string server = Environment.GetEnvironmentVariable("DRASALIO_TEST_MYSQL");
			Assert.False(string.IsNullOrEmpty(server), "DRASALIO_TEST_MYSQL is not set: it holds the connection string of a MariaDB server for the MySQL tests, e.g. Server=127.0.0.1;Port=3306;User=test;Password=test (bash .ci/run starts one and sets it)");
			return new MySqlConnectionStringBuilder(server) { Database = database }.ConnectionString;
		}

		[Fact]
		public void MigrateCreatesEveryTableOfTheModel()
		{
			var options = new DbContextOptionsBuilder<DrasaLioContext>()
				.UseMySql(_connectionstring, ServerVersion.AutoDetect(_connectionstring), x => x.MigrationsAssembly("DrasaLio.MigrationsMySql"))
				.Options;

			using (var context = new DrasaLioContext(options))
			{
				// Migrate() throws when the model holds changes that no migration holds.
				context.Database.Migrate();

				Assert.Contains("20220728150213_InitialMigration", context.Database.GetAppliedMigrations());
				Assert.Empty(context.Database.GetPendingMigrations());

				var tables = context.Database.SqlQueryRaw<string>("SELECT TABLE_NAME AS Value FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()").ToList();
				var needed = context.Model.GetEntityTypes().Select(x => x.GetTableName()).Distinct().ToList();
				Assert.Contains("Projects", needed);
				Assert.Empty(needed.Except(tables, StringComparer.OrdinalIgnoreCase));

				var columns = context.Database.SqlQueryRaw<string>("SELECT CONCAT(TABLE_NAME, '.', COLUMN_NAME) AS Value FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()").ToList();
				var neededcolumns = context.Model.GetEntityTypes().Where(x => x.GetTableName() != null)
					.SelectMany(x => x.GetProperties().Select(p => x.GetTableName() + "." + p.GetColumnName(StoreObjectIdentifier.Table(x.GetTableName(), x.GetSchema())))).Distinct();
				Assert.Empty(neededcolumns.Except(columns, StringComparer.OrdinalIgnoreCase));
			}
		}

		public void Dispose()
		{
			using (var conn = new MySqlConnection(new MySqlConnectionStringBuilder(_connectionstring) { Database = "" }.ConnectionString))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "DROP DATABASE IF EXISTS `" + new MySqlConnectionStringBuilder(_connectionstring).Database + "`";
					cmd.ExecuteNonQuery();
				}
			}
		}
	}
}
