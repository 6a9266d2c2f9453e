// Stand-in for Microsoft.AspNetCore.Authentication.WsFederation (only ASP.NET Core 2 versions are
// served): AddWsFederation registers the "WsFederation" scheme with the options Startup sets.
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.WsFederation;
using Microsoft.AspNetCore.Http;

namespace Microsoft.AspNetCore.Authentication.WsFederation
{
	public class WsFederationOptions : RemoteAuthenticationOptions
	{
		public WsFederationOptions()
		{
			CallbackPath = new PathString("/signin-wsfed");
		}

		public string MetadataAddress { get; set; }
		public string Wtrealm { get; set; }
	}
}

namespace Microsoft.Extensions.DependencyInjection
{
	public static class WsFederationExtensions
	{
		public static AuthenticationBuilder AddWsFederation(this AuthenticationBuilder builder, Action<WsFederationOptions> configureOptions)
		{
			return builder.AddRemoteScheme<WsFederationOptions, UnservedRemoteAuthenticationHandler<WsFederationOptions>>("WsFederation", "WS-Federation", configureOptions);
		}
	}
}
