// Stand-in for Microsoft.AspNetCore.Authentication.Twitter (only ASP.NET Core 2 versions are
// served): AddTwitter registers the "Twitter" scheme with the options Startup sets.
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Twitter;
using Microsoft.AspNetCore.Http;

namespace Microsoft.AspNetCore.Authentication.Twitter
{
	public class TwitterOptions : RemoteAuthenticationOptions
	{
		public TwitterOptions()
		{
			CallbackPath = new PathString("/signin-twitter");
		}

		public string ConsumerKey { get; set; }
		public string ConsumerSecret { get; set; }
	}
}

namespace Microsoft.Extensions.DependencyInjection
{
	public static class TwitterExtensions
	{
		public static AuthenticationBuilder AddTwitter(this AuthenticationBuilder builder, Action<TwitterOptions> configureOptions)
		{
			return builder.AddRemoteScheme<TwitterOptions, UnservedRemoteAuthenticationHandler<TwitterOptions>>("Twitter", "Twitter", configureOptions);
		}
	}
}
