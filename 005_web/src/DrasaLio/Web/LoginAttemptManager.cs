/*
 * Counts login attempts per IP address in a distributed cache and reports an address as banned
 * once its stored count exceeds a given limit. RecordLoginAttempt writes the count that
 * IsIpAddressBanned reads, both under the same address-based key.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using System.Net;

namespace DrasaLio.Web
{
	public static class LoginAttemptManager
	{
		// Ban / block the IP address if more than maxattempts failed login attempts are recorded in the cache.
		public static bool IsIpAddressBanned(IDistributedCache SessionCache, IPAddress ip, int maxattempts)
		{
			var key = "MAXATTEMPTBAN_" + ip.ToString();
			if (!string.IsNullOrEmpty(SessionCache.GetString(key)))
			{
				var attempts = int.Parse(SessionCache.GetString(key));
				if (attempts > maxattempts)
				{
					return true;
				}
			}

			return false;
		}

		public static void RecordLoginAttempt(IDistributedCache SessionCache, IPAddress ip)
		{
			var key = "MAXATTEMPTBAN_" + ip.ToString();

			// The count is dropped after 300 seconds without access to the entry.
			var options = new DistributedCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromSeconds(300));

			// The first recorded attempt stores 2. With maxattempts 3, successive records store 2,
			// 3 and 4, so after the third record IsIpAddressBanned returns true.
			var attempts = 1;
			if (!string.IsNullOrEmpty(SessionCache.GetString(key)))
			{
				attempts = int.Parse(SessionCache.GetString(key));
			}

			attempts++;
			SessionCache.SetString(key, attempts.ToString(), options);
		}
	}
}
