using Microsoft.EntityFrameworkCore;
using Xunit;

namespace DrasaLio.Tests.Migrations
{
	/// <summary>
	/// The SQL Server migrations of the project database, read through DrasaLioContext configured the way Startup
	/// configures it for the SqlServer setting; no server is needed to list them or to compare them with the model.
	/// </summary>
	public class SqlServerMigrationsTests
	{
		[Fact]
		public void MigrationsListTheInitialMigrationAndHoldTheModel()
		{
			var options = new DbContextOptionsBuilder<DrasaLioContext>()
				.UseSqlServer("Server=127.0.0.1;Database=DrasaLio", x => x.MigrationsAssembly("DrasaLio.MigrationsSqlServer"))
				.Options;

			using (var context = new DrasaLioContext(options))
			{
				Assert.Contains("20220727204247_InitialMigration", context.Database.GetMigrations());
				Assert.False(context.Database.HasPendingModelChanges());
			}
		}
	}
}
