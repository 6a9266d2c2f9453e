using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFModels;
using DrasaLio.Licensing;
using DrasaLio.Security;
using DrasaLio.Tests.Mail;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using DrasaLio.Web.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using OtpNet;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The account pages and APIs: log in, register, forgot and reset password (mailed through a test SMTP server),
	/// change password, two-factor log in and the user token, called as the program calls them for an anonymous
	/// browser or the logged in ADMIN.
	/// </summary>
	public class AccountTests : IDisposable
	{
		private readonly string _folder;
		private WebApiHost _host;
		private readonly SmtpTestServer _smtp = new SmtpTestServer();
		// the routes of the program, for the way back to the login page
		private readonly ServiceProvider _routing = new ServiceCollection().AddLogging().AddRouting().BuildServiceProvider();

		public AccountTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioAccount" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			Globals.Themes ??= new List<Theme>();
			_host = new WebApiHost(_folder);
		}

		public void Dispose()
		{
			_host.Dispose();
			_smtp.Dispose();
			_routing.Dispose();
			try { Directory.Delete(_folder, true); } catch (IOException) { }
		}

		/// <summary>
		/// The account controller for a browser that has not logged in; signing in is recorded in SignedIn.
		/// </summary>
		private AccountController Account(string query = "")
		{
			var account = _host.Controller<AccountController>();
			var program = _host.Get<IServiceProvider>();
			var authentication = Fake.Of<IAuthenticationService>(new()
			{
				["SignInAsync"] = args => { SignedIn = ((ClaimsPrincipal)args[2]).Identity.Name; return Task.CompletedTask; },
				["SignOutAsync"] = _ => Task.CompletedTask
			});
			var request = new DefaultHttpContext
			{
				RequestServices = Fake.Of<IServiceProvider>(new() { ["GetService"] = args => (Type)args[0] == typeof(IAuthenticationService) ? authentication : program.GetService((Type)args[0]) ?? _routing.GetService((Type)args[0]) }),
				User = new ClaimsPrincipal(new ClaimsIdentity())
			};
			request.Connection.RemoteIpAddress = IPAddress.Loopback;
			request.Request.QueryString = new QueryString(query);
			var session = Fake.Of<ISession>(new()
			{
				["get_Id"] = _ => "session2",
				["get_IsAvailable"] = _ => true,
				["Set"] = args => _session[(string)args[0]] = (byte[])args[1],
				["TryGetValue"] = args => { bool found = _session.TryGetValue((string)args[0], out byte[] value); args[1] = value; return found; },
				["Remove"] = args => _session.Remove((string)args[0])
			});
			request.Features.Set(Fake.Of<ISessionFeature>(new() { ["get_Session"] = _ => session }));
			account.ControllerContext = new ControllerContext { HttpContext = request };
			account.TempData = new TempDataDictionary(request, Fake.Of<ITempDataProvider>());
			account.Url = Fake.Of<IUrlHelper>(new()
			{
				["Action"] = args =>
				{
					var action = (UrlActionContext)args[0];
					return $"{action.Protocol}://localhost/{action.Controller}/{action.Action}?" + string.Join("&", new RouteValueDictionary(action.Values).Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value.ToString())));
				}
			});
			return account;
		}

		private string SignedIn { get; set; }

		/// <summary>
		/// The session of the browser, kept from one request to the next.
		/// </summary>
		private readonly Dictionary<string, byte[]> _session = new Dictionary<string, byte[]>();

		private User AddUser(string name, string password, string email = null)
		{
			var security = _host.Get<ISecurity>();
			User user = security.Users.New(name);
			user.Email = email;
			user.SetPlainTextPassword(password);
			security.Users.SaveItem(user);
			return user;
		}

		/// <summary>
		/// The mail settings of the project, posted from the Studio's configuration page; the program reads them when it starts again.
		/// </summary>
		private void MailSettings(bool usersCanRegister, bool allowPasswordResets)
		{
			var hub = Fake.Of<IHubContext<MessageHub>>(new()
			{
				["get_Clients"] = _ => Fake.Of<IHubClients>(new() { ["get_All"] = _ => Fake.Of<IClientProxy>(new() { ["SendCoreAsync"] = _ => Task.CompletedTask }) })
			});
			var studio = new StudioController(_host.Get<IDbContextFactory<DrasaLioContext>>(), _host.Get<IServiceProvider>(), _host.Get<ILicenseManager>(), hub, _host.Get<IConfiguration>(), _host.Get<IHostEnvironment>(), _host.Get<IDistributedCache>());
			studio.ControllerContext = _host.Controller<ChangePasswordController>().ControllerContext;
			studio.TempData = new TempDataDictionary(studio.HttpContext, Fake.Of<ITempDataProvider>());
			// as logging in keeps it in the session
			_host.Get<IDistributedCache>().SetString("CurrentProject", "1");
			var settings = (ProjectInstance)Assert.IsType<ViewResult>(studio.ConfigSettings().Result).Model;
			settings.DemoEmailFromAddress = "reports@example.com";
			settings.DemoEmailFromName = "Reports";
			settings.DemoEmailSMTPServer = "127.0.0.1";
			settings.DemoEmailSMTPPort = _smtp.Port;
			settings.DemoEmailUseSSL = false;
			settings.DemoEmailUserName = "reports";
			settings.DemoEmailPassword = "secret";
			settings.UsersCanRegister = usersCanRegister;
			settings.AllowPasswordResets = allowPasswordResets;
			Assert.IsType<CreatedResult>(studio.ConfigSettingsEditor(settings).Result);

			_host.Dispose();
			_host = new WebApiHost(_folder);
		}

		private static void AssertRedirect(IActionResult result, string controller, string action)
		{
			var redirect = Assert.IsType<RedirectToActionResult>(result);
			Assert.Equal(controller, redirect.ControllerName);
			Assert.Equal(action, redirect.ActionName);
		}

		[Fact]
		public void LogInSignsInTheUserAndAWrongPasswordShowsTheLoginAgain()
		{
			AddUser("JANE", "Jane-Pass-2024");

			var refused = Assert.IsType<ViewResult>(Account().Login(new LoginModel { UserName = "jane", Password = "wrong" }, null));
			Assert.Equal("Login", refused.ViewName);
			Assert.Null(SignedIn);

			AssertRedirect(Account().Login(new LoginModel { UserName = "jane", Password = "Jane-Pass-2024" }, null), "Home", "Start");
			Assert.Equal("JANE", SignedIn);
		}

		[Fact]
		public void AWrongPasswordIsAnsweredWithTheEnglishTextNotTheKey()
		{
			AddUser("JANE", "Jane-Pass-2024");

			var account = Account();
			Assert.IsType<ViewResult>(account.Login(new LoginModel { UserName = "jane", Password = "wrong" }, null));
			Assert.Equal("The user name or password is incorrect.", Assert.Single(account.ModelState[""].Errors).ErrorMessage);
		}

		[Fact]
		public void RegisteringNeedsTheSettingAndMailsTheNewUser()
		{
			Assert.IsType<ForbidResult>(Account().Register());

			MailSettings(usersCanRegister: true, allowPasswordResets: false);
			Assert.IsType<ViewResult>(Account().Register());
			AssertRedirect(Account().Register(new RegisterModel { EmailAddress = "new@example.com", Password = "New-User-Pass-77", Company = "Acme" }), "Account", "Login");

			var mail = _smtp.Received.Take(new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
			Assert.Equal("new@example.com", mail.To.Mailboxes.Single().Address);
			Assert.Contains("reports:secret", _smtp.Logins);
			// the address is the user name
			AssertRedirect(Account().Login(new LoginModel { UserName = "new@example.com", Password = "New-User-Pass-77" }, null), "Home", "Start");

			// the same address again, in any case, is refused and mails nothing
			foreach (string address in new[] { "new@example.com", "NEW@Example.com" })
			{
				var again = Assert.IsType<ViewResult>(Account().Register(new RegisterModel { EmailAddress = address, Password = "Other-User-Pass-78" }));
				Assert.False(again.ViewData.ModelState.IsValid);
			}
			Assert.Empty(_smtp.Received);
			AssertRedirect(Account().Login(new LoginModel { UserName = "new@example.com", Password = "New-User-Pass-77" }, null), "Home", "Start");
		}

		[Fact]
		public void AForgottenPasswordIsResetThroughTheMailedLink()
		{
			AddUser("JANE", "Jane-Pass-2024", "jane@example.com");
			// with the mail settings but without resets allowed, no link is mailed
			MailSettings(usersCanRegister: false, allowPasswordResets: false);
			Assert.ThrowsAny<Exception>(() => Account().ForgotPassword());
			Assert.IsType<ViewResult>(Account().ForgotPassword(new ForgotPasswordModel { Username = "JANE" }));
			Assert.Empty(_smtp.Received);

			MailSettings(usersCanRegister: false, allowPasswordResets: true);
			Assert.IsType<ViewResult>(Account().ForgotPassword());
			AssertRedirect(Account().ForgotPassword(new ForgotPasswordModel { Username = "jane" }), "Account", "Login");

			var mail = _smtp.Received.Take(new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
			Assert.Equal("jane@example.com", mail.To.Mailboxes.Single().Address);
			var link = Regex.Match(mail.TextBody ?? mail.HtmlBody, @"https://\S+/Account/ResetPassword\?(\S+)");
			Assert.True(link.Success);
			var query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(link.Groups[1].Value);
			var page = Assert.IsType<ResetPasswordModel>(Assert.IsType<ViewResult>(Account().ResetPassword(query["rt"], query["user"])).Model);

			// a wrong token or unequal passwords change nothing
			Assert.IsType<ViewResult>(Account().ResetPassword(new ResetPasswordModel { User = page.User, ReturnToken = Guid.NewGuid().ToString(), Password = "Jane-New-Pass-99", ConfirmPassword = "Jane-New-Pass-99" }));
			Assert.IsType<ViewResult>(Account().ResetPassword(new ResetPasswordModel { User = page.User, ReturnToken = page.ReturnToken, Password = "Jane-New-Pass-99", ConfirmPassword = "other" }));
			Assert.IsType<ViewResult>(Account().Login(new LoginModel { UserName = "JANE", Password = "Jane-New-Pass-99" }, null));

			// the wrong token cleared the one mailed, so ask again
			AssertRedirect(Account().ForgotPassword(new ForgotPasswordModel { Username = "JANE" }), "Account", "Login");
			mail = _smtp.Received.Take(new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
			query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Regex.Match(mail.TextBody ?? mail.HtmlBody, @"ResetPassword\?(\S+)").Groups[1].Value);
			AssertRedirect(Account().ResetPassword(new ResetPasswordModel { User = query["user"], ReturnToken = query["rt"], Password = "Jane-New-Pass-99", ConfirmPassword = "Jane-New-Pass-99" }), "Account", "Login");

			Assert.IsType<ViewResult>(Account().Login(new LoginModel { UserName = "JANE", Password = "Jane-Pass-2024" }, null));
			AssertRedirect(Account().Login(new LoginModel { UserName = "JANE", Password = "Jane-New-Pass-99" }, null), "Home", "Start");
			// the link serves once
			Assert.IsType<ViewResult>(Account().ResetPassword(new ResetPasswordModel { User = query["user"], ReturnToken = query["rt"], Password = "Jane-Third-Pass-7", ConfirmPassword = "Jane-Third-Pass-7" }));
		}

		[Fact]
		public void ChangePasswordNeedsTheOldPassword()
		{
			var api = _host.Controller<ChangePasswordController>();
			Assert.IsType<BadRequestResult>(api.Post(new ChangePasswordModel { OldPassword = "wrong", NewPassword = "Admin-New-Pass-1" }));
			Assert.IsType<CreatedAtActionResult>(api.Post(new ChangePasswordModel { OldPassword = "admin", NewPassword = "Admin-New-Pass-1" }));

			Assert.IsType<ViewResult>(Account().Login(new LoginModel { UserName = "ADMIN", Password = "admin" }, null));
			AssertRedirect(Account().Login(new LoginModel { UserName = "ADMIN", Password = "Admin-New-Pass-1" }, null), "Home", "Start");
		}

		[Fact]
		public void ChangePasswordRefusesAWeakNewPassword()
		{
			Assert.IsType<BadRequestObjectResult>(_host.Controller<ChangePasswordController>().Post(new ChangePasswordModel { OldPassword = "admin", NewPassword = "password" }));
			AssertRedirect(Account().Login(new LoginModel { UserName = "ADMIN", Password = "admin" }, null), "Home", "Start");
		}

		[Fact]
		public void TwoFactorLogInAsksForTheCodeOfTheSharedKey()
		{
			var api = _host.Controller<TwoFactorAuthController>();
			var offered = Assert.IsType<TwoFactorAuthModel>(Assert.IsType<OkObjectResult>(api.Get()).Value);
			Assert.False(offered.Enabled);
			string code = new Totp(Base32Encoding.ToBytes(offered.Psk)).ComputeTotp();
			string wrong = ((int.Parse(code) + 500000) % 1000000).ToString("D6");

			Assert.IsType<BadRequestObjectResult>(api.Post(new TwoFactorAuthModel { Psk = offered.Psk, Otp = wrong }));
			Assert.IsType<CreatedAtActionResult>(api.Post(new TwoFactorAuthModel { Psk = offered.Psk, Otp = code, Enabled = true }));
			Assert.True(Assert.IsType<TwoFactorAuthModel>(Assert.IsType<OkObjectResult>(api.Get()).Value).Enabled);

			// the code alone, without the password step, does not log in
			AssertRedirect(Account().MFA(new MFAModel { User = "ADMIN", TwoFactorAuthToken = code }), null, "Login");
			Assert.Null(SignedIn);
			// the password alone leads to the code step, not in
			var step = Assert.IsType<ViewResult>(Account().Login(new LoginModel { UserName = "ADMIN", Password = "admin" }, null));
			Assert.Equal("MFA", step.ViewName);
			Assert.Null(SignedIn);
			AssertRedirect(Account().MFA(new MFAModel { User = "ADMIN", TwoFactorAuthToken = wrong }), null, "Login");
			Assert.Null(SignedIn);
			AssertRedirect(Account().MFA(new MFAModel { User = "ADMIN", TwoFactorAuthToken = code }), "Home", "Start");
			Assert.Equal("ADMIN", SignedIn);
		}

		[Fact]
		public void TwoFactorLogInServesAUserWithALowerCaseName()
		{
			User bob = AddUser("bob@shop.example", "Bob-Pass-2024");
			bob.TwoFactorAuthPSK = DrasaLio.Library.TimeSensitivePassCode.GeneratePresharedKey();
			Assert.True(_host.Get<ISecurity>().Users.SaveItem(bob));

			var step = Assert.IsType<ViewResult>(Account().Login(new LoginModel { UserName = "bob@shop.example", Password = "Bob-Pass-2024" }, null));
			Assert.Equal("MFA", step.ViewName);
			string code = new Totp(Base32Encoding.ToBytes(bob.TwoFactorAuthPSK)).ComputeTotp();
			AssertRedirect(Account().MFA(new MFAModel { User = ((MFAModel)step.Model).User, TwoFactorAuthToken = code }), "Home", "Start");
			Assert.Equal("BOB@SHOP.EXAMPLE", SignedIn);
		}

		[Fact]
		public void TheUserTokenLogsInFromTheLink()
		{
			AddUser("JANE", "Jane-Pass-2024");
			var api = _host.Controller<UserTokenController>();
			Assert.IsType<BadRequestResult>(api.Get());

			api.Request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes("JANE:Jane-Pass-2024"));
			string token = Assert.IsType<string>(Assert.IsType<OkObjectResult>(api.Get()).Value);

			AssertRedirect(Account("?token=" + token).Login((string)null), "Home", "Start");
			Assert.Equal("JANE", SignedIn);
		}

		[Fact]
		public void ADirectLinkRefusesThePasswordOfAnAccountMadeAtAnExternalSignIn()
		{
			// the password the program gives such an account: its name and a fixed identifier
			AddUser("JANE", "JANE" + "D5A3C4E1-DB90-412F-B6A8-33F46C883F54");
			var accessor = new HttpContextAccessor();
			var direct = ActivatorUtilities.CreateInstance<ReportPreviewDirectController>(_host.Get<IServiceProvider>(), accessor);
			var browser = Account("?username=JANE&password=JANED5A3C4E1-DB90-412F-B6A8-33F46C883F54");
			(direct.ControllerContext, direct.Url) = (browser.ControllerContext, browser.Url);
			accessor.HttpContext = direct.HttpContext;

			Assert.IsType<BadRequestResult>(direct.Report());
			Assert.Null(SignedIn);
		}
	}
}
