using System;
using System.IO;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace DrasaLio.Tests.Security
{
	/// <summary>
	/// Logs in through Security on a real SQLite app database, inside the product's own trial
	/// (no licence installed, no licence server called).
	/// </summary>
	public class LoginTests : IDisposable
	{
		private readonly string _folder;
		private ServiceProvider _services;

		public LoginTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioSecurity" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
		}

		private ServiceProvider Start(Action<IServiceProvider> beforeLicensing = null)
		{
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "app.db")));
			services.AddSingleton<ILocalizer, Localizer>();
			services.AddSingleton<IEnvironmentSettings>(new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + _folder }));
			services.AddSingleton<IApplicationSettings, ApplicationSettings>();
			services.AddSingleton<IProjectSettings>(new ProjectInstance());
			services.AddSingleton<IUserContextSettings>(new UserContextSettings { CurrentUser = () => ContextHelper.GetContextValue(ContextHelper.CurrentUser) });
			services.AddSingleton<IPluginRepository>(x => new PluginRepository(x.GetRequiredService<IProjectSettings>(), x.GetRequiredService<IApplicationSettings>(), x.GetRequiredService<ILogger<PluginRepository>>(), null));
			services.AddSingleton<ILicenseLockProvider, LicenseFileLocker>();
			services.AddSingleton<ILicenseManager, LicenseManager>();
			services.AddSingleton<ITenantCollection, TenantCollection>();
			services.AddSingleton<IRoleCollection, RoleCollection>();
			services.AddSingleton<IUserCollection, UserCollection>();
			services.AddSingleton<ISecurity, DrasaLio.Security.Security>();
			var provider = services.BuildServiceProvider();

			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
			beforeLicensing?.Invoke(provider);
			return provider;
		}

		[Fact]
		public void AdminLogsInInsideTheTrialAsAdministrator()
		{
			_services = Start();
			var licenses = _services.GetRequiredService<ILicenseManager>();
			var security = _services.GetRequiredService<ISecurity>();

			Assert.True(licenses.Unactivated);
			Assert.Equal(LicenseValidation.Valid, licenses.LicenseProblem);
			Assert.Equal(DateTime.Today.AddDays(30), licenses.UnactivatedExpiry);

			Assert.Equal(LoginResult.Success, security.Login(SpecialNames.DefaultAdminUserName, "admin"));
			Assert.True(security.CurrentUser.IsInRole(security.AdministratorRole));
			Assert.Equal(new[] { "ADMIN" }, security.GetLoggedInUsers());
			Assert.Equal(LoginResult.UserAlreadyLoggedIn, security.Login("ADMIN", "admin"));

			security.Logout(security.Users["ADMIN"]);
			Assert.Empty(security.GetLoggedInUsers());

			// the roles come back from the database
			_services.Dispose();
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			_services = Start();
			security = _services.GetRequiredService<ISecurity>();
			Assert.Equal(new[] { "Administrator", "Everyone" }, security.Users["ADMIN"].Roles.Select(x => x.Name).OrderBy(x => x));
		}

		[Fact]
		public void WrongPasswordAndUnknownUserAreRefused()
		{
			_services = Start();
			var security = _services.GetRequiredService<ISecurity>();

			Assert.Equal(LoginResult.IncorrectPassword, security.Login("ADMIN", "wrong"));
			Assert.Equal(LoginResult.UserNotFound, security.Login("NOBODY", "admin"));
			Assert.Null(security.CurrentUser);
			Assert.Empty(security.GetLoggedInUsers());
		}

		[Fact]
		public void OnlyTheFirstLoginOfAUserIsAFirstLogin()
		{
			_services = Start();
			var security = _services.GetRequiredService<ISecurity>();

			Assert.Equal(LoginResult.Success, security.Login("ADMIN", "admin"));
			Assert.True(security.CurrentUser.IsFirstLogin);
			security.Logout(security.Users["ADMIN"]);

			Assert.Equal(LoginResult.Success, security.Login("ADMIN", "admin"));
			Assert.False(security.CurrentUser.IsFirstLogin);
		}

		[Fact]
		public void AfterTheTrialOnlyAdministratorsGetIn()
		{
			// the trial ended yesterday
			_services = Start(provider =>
			{
				string projectID = provider.GetRequiredService<IProjectSettings>().ProjectID.ToString();
				provider.GetRequiredService<IApplicationSettings>().ConfigurationValue = DateTime.Today.AddDays(-1).ToString("d").EncryptString(projectID);
			});
			var licenses = _services.GetRequiredService<ILicenseManager>();
			var security = _services.GetRequiredService<ISecurity>();
			User user = security.Users.New("VIEWER");
			user.SetPlainTextPassword("viewer");
			security.Users.SaveItem(user);

			Assert.Equal(LicenseValidation.DemoExpired, licenses.CheckValidLicenses());
			Assert.Equal(LoginResult.TooManyUsers, security.Login("VIEWER", "viewer"));
			Assert.Equal(LoginResult.Success, security.Login("ADMIN", "admin"));
		}

		public void Dispose()
		{
			_services?.Dispose();
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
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
