using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace DrasaLio.Tests.Migrations
{
	/// <summary>
	/// The app database, migrated on a new file through DrasaLioAppContext configured the way
	/// Startup configures it (always SQLite, migrations in DrasaLio.MigrationsSQLite).
	/// </summary>
	public class AppDatabaseTests
	{
		[Fact]
		public void MigrateCreatesTheTablesAndStoresTheDefaultAdministrator()
		{
			string path = Path.Combine(Path.GetTempPath(), "DrasaLioAppData" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				var options = new DbContextOptionsBuilder<DrasaLioAppContext>()
					.UseSqlite(string.Format("Data Source={0};Pooling=False", path), x => x.MigrationsAssembly("DrasaLio.MigrationsSQLite"))
					.Options;
				var roleID = Guid.NewGuid();

				using (var context = new DrasaLioAppContext(options))
				{
					// Migrate() throws when the model holds changes that no migration holds.
					context.Database.Migrate();
					Assert.NotEmpty(context.Database.GetAppliedMigrations());
					Assert.Empty(context.Database.GetPendingMigrations());

					var tables = new List<string>();
					var connection = context.Database.GetDbConnection();
					connection.Open();
					using (var command = connection.CreateCommand())
					{
						command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
								tables.Add(reader.GetString(0));
						}
					}
					var needed = context.Model.GetEntityTypes().Select(x => x.GetTableName()).Distinct().ToList();
					Assert.Contains("Users", needed);
					Assert.Empty(needed.Except(tables));

					var role = new Role(SpecialNames.AdministratorRoleName, roleID) { Internal = true };
					var admin = new User() { Name = SpecialNames.DefaultAdminUserName };
					admin.SetPlainTextPassword(SpecialNames.DefaultAdminUserPassword);
					admin.Roles.Add(role);
					context.Users.Add(admin);
					context.SaveChanges();
				}

				using (var context = new DrasaLioAppContext(options))
				{
					var admin = context.Users.Include(x => x.Roles).Single(x => x.Name == SpecialNames.DefaultAdminUserName);
					Assert.True(admin.VerifyPassword("admin"));
					Assert.Equal(roleID, Assert.Single(admin.Roles).ID);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
