/*
 * Signs users in and out with cookie authentication and reads their claims back. Signin builds an
 * identity whose name, name identifier and session ID claims, plus any roles, go into a
 * persistent, refreshable cookie that expires after the given number of minutes. GetUserID and
 * GetSessionID later read those claims back. Signout clears the cookie and redirects to the
 * Account controller's Login action. CreateUserIfNecessaryAndLogin finds a user by name, ignoring
 * case, or creates one from external-login data, then logs in through ISecurity with a password
 * derived from the username.
 */
using System.Security.Claims;
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web;

public static class IdentityHelper
{
	/// <summary>
	/// Claim type under which Signin stores the session ID and GetSessionID reads it.
	/// </summary>
	public const string SessionIDKey = "SessionID";

	public static void Signin(this Controller controller, string username, string sessionID, int timeout, string[] roles = null)
	{
		if (controller == null)
		{
			throw new ArgumentNullException("controller");
		}

		// The username fills both the name identifier, which GetUserID reads, and the name claim.
		List<Claim> claims = new List<Claim>()
		{
				new Claim(ClaimTypes.NameIdentifier, username),
				new Claim(ClaimTypes.Name, username),
				new Claim(SessionIDKey, sessionID)
		};

		// A null roles array simply adds no role claims.
		foreach (string role in roles ?? Array.Empty<string>())
		{
			claims.Add(new Claim(ClaimTypes.Role, role));
		}

		ClaimsIdentity identity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);

		// Timeout is in minutes: a value of 20 gives a cookie expiring 20 minutes after now, in
		// UTC.
		AuthenticationProperties authenticationProperties = new AuthenticationProperties
		{
			AllowRefresh = true,
			ExpiresUtc = DateTimeOffset.UtcNow.AddMinutes(timeout),
			IsPersistent = true
		};

		controller.HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme,
															new ClaimsPrincipal(identity),
															authenticationProperties);
	}

	public static void Signout(this Controller controller)
	{
		controller.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
		var urlHelper =
			 controller.HttpContext.RequestServices.GetService<Microsoft.AspNetCore.Routing.LinkGenerator>();
		controller.Response.Redirect(urlHelper.GetPathByAction("Login", "Account", new { }));
	}

	/// <summary>
	/// Same behaviour for controllers deriving only from ControllerBase; Controller instances bind
	/// to the more specific overload above.
	/// </summary>
	public static void Signout(this ControllerBase controller)
	{
		controller.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
		var urlHelper =
			 controller.HttpContext.RequestServices.GetService<Microsoft.AspNetCore.Routing.LinkGenerator>();
		controller.HttpContext.Response.Redirect(urlHelper.GetPathByAction("Login", "Account", new { }));
	}

	public static string GetSessionID(this System.Security.Principal.IIdentity ident)
	{
		var claimsIdentity = ident as ClaimsIdentity;
		// No session claim yields an empty string; SingleOrDefault throws if there are two or
		// more.
		var result = claimsIdentity.Claims.Where(x => { return x.Type == SessionIDKey; }).SingleOrDefault();
		if (result == null)
			return string.Empty;

		return result.Value;
	}

	public static string GetUserID(this System.Security.Principal.IIdentity ident)
	{
		var claimsIdentity = ident as ClaimsIdentity;
		// Signin sets this claim to the username, so this normally returns the username.
		var result = claimsIdentity.Claims.Where(x => { return x.Type == ClaimTypes.NameIdentifier; }).SingleOrDefault();

		if (result == null)
		{
			return "";
		}

		return result.Value;
	}

	/// <summary>
	/// Appended to the username to form the password of externally created users; the same
	/// concatenation is used for the login below.
	/// </summary>
	internal static string ExternalLoginUserIdentifier = "D5A3C4E1-DB90-412F-B6A8-33F46C883F54";

	public static void CreateUserIfNecessaryAndLogin(string username, ISecurity security, IProjectSettings project, ILogger logger, string email = "", string tenantName = "", string[] roles = null)
	{
		User user = null;
		string upperName = username.ToUpper();
		try
		{
			// Single throws on zero matches and also on several case-insensitive matches; the
			// catch treats both as no existing user.
			user = security.Users.Where(u => u.Name.ToUpper() == upperName).Single();
		}
		catch (Exception)
		{
			// User does not exist
		}

		if (user == null)
		{
			logger.InfoFormat("Creating user: {0}", username);
			user = security.Users.New(username);

			// An explicit email wins; otherwise a username containing "@" is used as the email.
			if (!string.IsNullOrEmpty(email))
			{
				user.Email = email;
			}
			else if (string.IsNullOrEmpty(email) && username.Contains("@"))
			{
				user.Email = username;
			}

			// With tenant support on, a new user needs a named tenant that exists. Otherwise the
			// user is marked inactive and the exception stops the method before the user is saved
			// or logged in.
			if (project.SupportTenants)
			{
				// Validate the tenant
				// If none were passed, do not allow the authentication
				if (!string.IsNullOrEmpty(tenantName) && security.Tenants.Any(x => x.Name.ToUpper() == tenantName.ToUpper()))
				{
					var tenant = security.Tenants.FirstOrDefault(x => x.Name.ToUpper() == tenantName.ToUpper());
					user.Tenants.Add(tenant);
					logger.InfoFormat("Assigning user {0} to tenant {1}", username, tenant);
				}
				else
				{
					user.Active = false;
					logger.InfoFormat("An external login was attempted but the required tenant value was not provided.");
					throw new UnauthorizedAccessException("Tenant claim is required when tenant support is on, and the specified tenant must exist.");
				}

			}

			// Add roles to user if applicable
			if (roles != null)
			{
				logger.InfoFormat("Adding roles to user.");
				// The administrator role is removed, so an external login cannot grant it. For
				// example, ["admins","Editors"] with an administrator role named "Admins" leaves
				// ["EDITORS"].
				var roleList = roles.Where(x => x.ToUpper() != security.AdministratorRole.Name.ToUpper()).Select(y => y.ToUpper()).ToList();
				foreach (var rolename in roleList)
				{
					logger.InfoFormat("Attempting to add role: {0}", rolename);
					var role = security.Roles.FirstOrDefault(x => x.Name.ToUpper() == rolename.ToUpper() && x.Name.ToUpper() != security.AdministratorRole.Name.ToUpper());
					// Unknown role names are skipped, and a role the user already holds is not
					// added twice.
					if (role != null && !user.Roles.Any(x => x.Name.ToUpper() == role.Name.ToUpper()))
					{
						logger.InfoFormat("Role found, adding to user {0}", user.Name);
						user.AddRole(role.ID);
					}
				}

			}

			// Stores the derived password so the Login call below can authenticate with the same
			// value.
			user.SetPlainTextPassword(username + ExternalLoginUserIdentifier);

			security.Users.SaveItem(user);
		}

		// Whether a new user or not, we will try to login, otherwise bail.
		security.Login(user.Name, username + ExternalLoginUserIdentifier);
	}
}
