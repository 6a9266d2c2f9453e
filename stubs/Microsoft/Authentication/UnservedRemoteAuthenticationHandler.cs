// Stand-in for the sign-in handlers of Microsoft.AspNetCore.Authentication.Facebook, .Twitter and
// .WsFederation (only ASP.NET Core 2 versions are served): the scheme is registered so that the
// login page can list it, and a challenge answers that this sign-in is not available here.
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Microsoft.AspNetCore.Authentication
{
	public class UnservedRemoteAuthenticationHandler<TOptions> : RemoteAuthenticationHandler<TOptions>
		where TOptions : RemoteAuthenticationOptions, new()
	{
		public UnservedRemoteAuthenticationHandler(IOptionsMonitor<TOptions> options, ILoggerFactory logger, UrlEncoder encoder)
			: base(options, logger, encoder)
		{
		}

		protected override Task<HandleRequestResult> HandleRemoteAuthenticateAsync()
		{
			return Task.FromResult(HandleRequestResult.Fail(Scheme.Name + " sign-in is not available in this build."));
		}

		protected override async Task HandleChallengeAsync(AuthenticationProperties properties)
		{
			Response.StatusCode = StatusCodes.Status501NotImplemented;
			Response.ContentType = "text/plain";
			await Response.WriteAsync(Scheme.Name + " sign-in is not available in this build.");
		}
	}
}
