/*
 * Middleware that finds an "enc" query parameter, decrypts it, and replaces the whole query string
 * with the result before calling the next component.
 */
using Microsoft.AspNetCore.Http;
using DrasaLio.Library;
using Microsoft.AspNetCore.Http.Extensions;

namespace DrasaLio.Web
{
	public class QueryDecryption
	{
		readonly RequestDelegate _next;
		private const string ENCRYPT_PARAMETER_NAME = "enc"; 

		public QueryDecryption(RequestDelegate next)
		{
			_next = next;
		}

		public async Task Invoke(HttpContext context)
		{
			if(context.Request.GetEncodedUrl().Contains('?'))
			{ 
				var urlpart = ExtractQuery(context.Request.GetEncodedUrl());

				// The substring test is only a pre-filter: "?reference=1" contains "enc", but
				// Query.ContainsKey finds no parameter with that name, so the query is left
				// unchanged.
				var idx = urlpart.IndexOf(ENCRYPT_PARAMETER_NAME, StringComparison.OrdinalIgnoreCase);
				if(idx > -1 && context.Request.Query.ContainsKey(ENCRYPT_PARAMETER_NAME))
                {
					var encparam = context.Request.Query[ENCRYPT_PARAMETER_NAME];
					// QueryString requires a leading "?", which the decrypted text lacks. Any
					// other original parameters are dropped.
					encparam = "?" + SecurityFunctions.DecryptQueryString(encparam);

					var qs = new QueryString(encparam);
					context.Request.QueryString = qs;
				}
			}

			await _next.Invoke(context);
		}

		private static string ExtractQuery(string url)
		{
			// Without a "?", IndexOf returns -1 and the whole URL comes back, but Invoke calls
			// this only when one exists.
			int index = url.IndexOf("?") + 1;
			return url.Substring(index);
		}
	}
}
