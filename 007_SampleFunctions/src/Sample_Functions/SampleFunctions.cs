/*
 * Static helpers that compute a flat 5% tax, build a postal address line ordered by country, and
 * format minutes as hours:minutes.
 */
using System;
using DrasaLio.Plugins;

namespace SampleFunctions
{
	public static class SampleFunctions
	{
		public static decimal GetTaxRate()
		{
			return 0.05m;
		}

		public static decimal GetTax(decimal amount)
		{
			return GetTaxRate() * amount;
		}

		public static string GetCSZ(string city, string region, string postalCode, string country)
		{
			// A null region becomes empty, so separators remain, e.g. "Austin,  78701".
			string regionString = region == null ? "" : region;

			// Output city, state zip
			if (country == "Germany")
			{
				return postalCode + " " + city + " " + regionString;
			}
			else
			{
				return city + ", " + regionString + " " + postalCode;
			}
		}

		[Formatter("HH:MM", new Type[] { typeof(short) })]
		public static string GetHHMM(object minutes)
		{
			int seconds = Convert.ToInt32(minutes);
			// "hh" shows only the hours within a day, so 1500 minutes gives "01:00".
			return TimeSpan.FromMinutes(seconds).ToString(@"hh\:mm");
		}
	}
}
