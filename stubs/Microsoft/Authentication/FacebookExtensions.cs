// Stand-in for Microsoft.AspNetCore.Authentication.Facebook (only ASP.NET Core 2 versions are
// served): AddFacebook registers the "Facebook" scheme with the options Startup sets.
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Facebook;
using Microsoft.AspNetCore.Http;

namespace Microsoft.AspNetCore.Authentication.Facebook
{
	public class FacebookOptions : RemoteAuthenticationOptions
	{
		public FacebookOptions()
		{
			CallbackPath = new PathString("/signin-facebook");
		}

		public string AppId { get; set; }
		public string AppSecret { get; set; }
	}
}

namespace Microsoft.Extensions.DependencyInjection
{
	public static class FacebookAuthenticationOptionsExtensions
	{
		public static AuthenticationBuilder AddFacebook(this AuthenticationBuilder builder, Action<FacebookOptions> configureOptions)
		{
			return builder.AddRemoteScheme<FacebookOptions, UnservedRemoteAuthenticationHandler<FacebookOptions>>("Facebook", "Facebook", configureOptions);
		}
	}
}
