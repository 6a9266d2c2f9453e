using System;
using System.IO;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DrasaLio.Tests.Security
{
	/// <summary>
	/// Users and roles kept in a real SQLite app database and loaded back.
	/// </summary>
	public class UserStoreTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "DrasaLioUsers" + Guid.NewGuid().ToString("N"));
		private readonly ServiceProvider _services;

		public UserStoreTests()
		{
			Directory.CreateDirectory(_folder);
			var services = new ServiceCollection();
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "app.db")));
			_services = services.BuildServiceProvider();
			using (var ctx = Factory.CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
		}

		private IDbContextFactory<DrasaLioAppContext> Factory => _services.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>();

		private (RoleCollection roles, UserCollection users) Load()
		{
			ILocalizer localizer = new Localizer();
			var tenants = new TenantCollection(null, Factory, localizer);
			var roles = new RoleCollection(localizer, tenants, Factory);
			var users = new UserCollection(localizer, tenants, roles, null, new UserContextSettings { CurrentUser = () => null }, Factory);
			tenants.LoadCollection();
			roles.LoadCollection();
			users.LoadCollection();
			return (roles, users);
		}

		[Fact]
		public void UsersKeepTheirPasswordAndRoles()
		{
			var (roles, users) = Load();
			Role administrator = roles.New(SpecialNames.AdministratorRoleName, Guid.NewGuid(), true);
			roles.SaveItem(administrator);
			roles.SaveItem(roles.New(SpecialNames.EveryoneRoleName, Guid.NewGuid(), true));
			Role sales = roles.New("Sales");
			roles.SaveItem(sales);
			User user = users.New("ADMIN");
			user.SetPlainTextPassword("admin");
			user.Roles.Add(administrator);
			user.Roles.Add(sales);
			users.SaveItem(user);

			(roles, users) = Load();
			user = users["ADMIN"];
			Assert.True(user.VerifyPassword("admin"));
			Assert.False(user.VerifyPassword("Admin"));
			Assert.Equal(new[] { "Administrator", "Everyone", "Sales" }, user.Roles.Select(x => x.Name).OrderBy(x => x));

			user.Roles.Remove(user.Roles.Single(x => x.Name == "Sales"));
			users.SaveItem(user);
			Assert.True(roles.DeleteItem(roles["Sales"]));
			Assert.False(roles.DeleteItem(roles[SpecialNames.EveryoneRoleName]));

			(roles, users) = Load();
			Assert.Equal(new[] { "Administrator", "Everyone" }, users["ADMIN"].Roles.Select(x => x.Name).OrderBy(x => x));
			Assert.Null(roles["Sales"]);
		}

		public void Dispose()
		{
			_services.Dispose();
			try
			{
				Directory.Delete(_folder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
