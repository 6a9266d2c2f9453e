using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Xunit;

namespace DrasaLio.Tests.Migrations
{
	/// <summary>
	/// The SQLite migrations of the project database, applied to a new file through DrasaLioContext
	/// configured the way Startup configures it for the SQLite setting.
	/// </summary>
	public class SQLiteMigrationsTests
	{
		[Fact]
		public void MigrateCreatesEveryTableOfTheModel()
		{
			string path = Path.Combine(Path.GetTempPath(), "DrasaLioMigrations" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				var options = new DbContextOptionsBuilder<DrasaLioContext>()
					.UseSqlite(string.Format("Data Source={0};Pooling=False", path), x => x.MigrationsAssembly("DrasaLio.MigrationsSQLite"))
					.Options;

				using (var context = new DrasaLioContext(options))
				{
					// Migrate() throws when the model holds changes that no migration holds.
					context.Database.Migrate();

					Assert.Contains("20220521155622_InitialMigration", context.Database.GetAppliedMigrations());
					Assert.Empty(context.Database.GetPendingMigrations());

					var tables = new List<string>();
					var connection = context.Database.GetDbConnection();
					connection.Open();
					using (var command = connection.CreateCommand())
					{
						command.CommandText = "SELECT m.name || '.' || c.name FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type = 'table'";
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
								tables.Add(reader.GetString(0));
						}
					}

					var needed = context.Model.GetEntityTypes().Where(x => x.GetTableName() != null)
						.SelectMany(x => x.GetProperties().Select(p => x.GetTableName() + "." + p.GetColumnName(StoreObjectIdentifier.Table(x.GetTableName(), x.GetSchema())))).Distinct().ToList();
					Assert.Contains("Projects.ApplicationName", needed);
					Assert.Empty(needed.Except(tables));
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
