// Stand-in for the CronExpressionDescriptor package (not served for this framework): turns a
// Quartz cron expression (seconds minutes hours day-of-month month day-of-week [year]) into
// English words, as Scheduling/ScheduleTrigger.cs shows a schedule's trigger.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CronExpressionDescriptor
{
	public static class ExpressionDescriptor
	{
		static readonly string[] MonthNames = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12).ToArray();
		static readonly string[] DayNames = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;
		static readonly string[] MonthAbbreviations = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };
		static readonly string[] DayAbbreviations = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
		static readonly string[] Ordinals = { "", "first", "second", "third", "fourth", "fifth" };

		public static string GetDescription(string expression)
		{
			if (string.IsNullOrWhiteSpace(expression))
				throw new FormatException("Cron expression is empty");
			var parts = expression.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 5)
				parts = new[] { "0" }.Concat(parts).ToArray();
			if (parts.Length < 6 || parts.Length > 7)
				throw new FormatException("Cron expression '" + expression + "' has " + parts.Length + " parts; 5 to 7 expected");
			parts = parts.Select(p => p.ToUpperInvariant()).ToArray();

			var sentences = new List<string>();
			sentences.Add(DescribeTime(parts[0], parts[1], parts[2]));
			AddIfAny(sentences, DescribeDayOfMonth(parts[3]));
			AddIfAny(sentences, DescribeDayOfWeek(parts[5]));
			AddIfAny(sentences, DescribeMonth(parts[4]));
			if (parts.Length == 7)
				AddIfAny(sentences, DescribeYear(parts[6]));
			var text = string.Join(", ", sentences.Where(s => s.Length > 0));
			return char.ToUpperInvariant(text[0]) + text.Substring(1);
		}

		static void AddIfAny(List<string> list, string text)
		{
			if (!string.IsNullOrEmpty(text))
				list.Add(text);
		}

		static bool IsAny(string part) => part == "*" || part == "?";

		static bool IsPlainList(string part) => part.Split(',').All(p => p.All(char.IsDigit) && p.Length > 0);

		#region time

		static string DescribeTime(string seconds, string minutes, string hours)
		{
			// plain times: "At 08:30 AM" or "At 08:00 AM and 05:00 PM"
			if (IsPlainList(seconds) && !seconds.Contains(',') && IsPlainList(minutes) && IsPlainList(hours)
				&& (!minutes.Contains(',') || !hours.Contains(',')))
			{
				var times = new List<string>();
				foreach (var h in hours.Split(','))
					foreach (var m in minutes.Split(','))
						times.Add(FormatTime(Number(h, 0, 23), Number(m, 0, 59), Number(seconds, 0, 59)));
				return "at " + JoinAnd(times);
			}
			// otherwise each part in turn: "Every 5 minutes, between 08:00 AM and 05:59 PM"
			var texts = new List<string>();
			AddIfAny(texts, DescribeSegment(seconds, 0, 59, "second", "seconds", "past the minute", true));
			// "every 10 seconds" already runs every minute
			if (!(minutes == "*" && texts.Count > 0))
				AddIfAny(texts, DescribeSegment(minutes, 0, 59, "minute", "minutes", "past the hour", hours != "*"));
			AddIfAny(texts, DescribeHours(hours));
			if (texts.Count == 0)
				return "every second";
			return string.Join(", ", texts);
		}

		static string DescribeSegment(string part, int min, int max, string singular, string plural, string suffix, bool quietWhenZero)
		{
			if (part == "*")
				return "every " + singular;
			if (part == "0" && quietWhenZero)
				return "";
			if (part.Contains('/'))
			{
				var s = part.Split('/');
				var step = Number(s[1], 1, max + 1);
				var text = "every " + step + " " + (step == 1 ? singular : plural);
				if (s[0] != "*" && s[0] != "0" && s[0].Length > 0)
				{
					if (s[0].Contains('-'))
					{
						var r = s[0].Split('-');
						text += ", " + plural + " " + Number(r[0], min, max) + " through " + Number(r[1], min, max) + " " + suffix;
					}
					else
						text += ", starting at " + Number(s[0], min, max) + " " + plural + " " + suffix;
				}
				return text;
			}
			if (part.Contains('-') && !part.Contains(','))
			{
				var r = part.Split('-');
				return plural + " " + Number(r[0], min, max) + " through " + Number(r[1], min, max) + " " + suffix;
			}
			var items = part.Split(',').Select(p => DescribeListItem(p, min, max, v => v.ToString(CultureInfo.InvariantCulture))).ToList();
			if (items.Count == 1)
			{
				var n = Number(part, min, max);
				return "at " + n + " " + (n == 1 ? singular : plural) + " " + suffix;
			}
			return "at " + JoinAnd(items) + " " + plural + " " + suffix;
		}

		static string DescribeHours(string part)
		{
			if (part == "*")
				return "";
			if (part.Contains('/'))
			{
				var s = part.Split('/');
				var step = Number(s[1], 1, 24);
				var text = "every " + (step == 1 ? "hour" : step + " hours");
				if (s[0].Contains('-'))
				{
					var r = s[0].Split('-');
					text += ", between " + FormatTime(Number(r[0], 0, 23), 0, 0) + " and " + FormatTime(Number(r[1], 0, 23), 59, 0);
				}
				else if (s[0] != "*" && s[0] != "0" && s[0].Length > 0)
					text += ", starting at " + FormatTime(Number(s[0], 0, 23), 0, 0);
				return text;
			}
			if (part.Contains('-') && !part.Contains(','))
			{
				var r = part.Split('-');
				return "between " + FormatTime(Number(r[0], 0, 23), 0, 0) + " and " + FormatTime(Number(r[1], 0, 23), 59, 0);
			}
			var items = part.Split(',').Select(p => DescribeListItem(p, 0, 23, v => FormatTime(v, 0, 0))).ToList();
			return "at " + JoinAnd(items);
		}

		static string FormatTime(int hour, int minute, int second)
		{
			var time = new DateTime(2000, 1, 1, hour, minute, second);
			return time.ToString(second == 0 ? "hh:mm tt" : "hh:mm:ss tt", CultureInfo.InvariantCulture);
		}

		#endregion

		#region days, months, years

		static string DescribeDayOfMonth(string part)
		{
			if (IsAny(part))
				return "";
			if (part == "L")
				return "on the last day of the month";
			if (part == "LW" || part == "WL")
				return "on the last weekday of the month";
			if (part.StartsWith("L-"))
			{
				var n = Number(part.Substring(2), 0, 30);
				return n + (n == 1 ? " day" : " days") + " before the last day of the month";
			}
			if (part.EndsWith("W"))
			{
				var n = Number(part.TrimEnd('W'), 1, 31);
				return n == 1 ? "on the first weekday of the month" : "on the weekday nearest day " + n + " of the month";
			}
			if (part.Contains('/'))
			{
				var s = part.Split('/');
				var step = Number(s[1], 1, 31);
				var text = "every " + (step == 1 ? "day" : step + " days");
				if (s[0] != "*" && s[0] != "1" && s[0].Length > 0)
					text += ", starting on day " + Number(s[0], 1, 31) + " of the month";
				return text;
			}
			if (part.Contains('-') && !part.Contains(','))
			{
				var r = part.Split('-');
				return "between day " + Number(r[0], 1, 31) + " and " + Number(r[1], 1, 31) + " of the month";
			}
			var items = part.Split(',').Select(p => DescribeListItem(p, 1, 31, v => v.ToString(CultureInfo.InvariantCulture))).ToList();
			return "on day " + JoinAnd(items) + " of the month";
		}

		static string DescribeDayOfWeek(string part)
		{
			if (IsAny(part))
				return "";
			if (part.Contains('#'))
			{
				var s = part.Split('#');
				var nth = Number(s[1], 1, 5);
				return "on the " + Ordinals[nth] + " " + DayList(s[0]) + " of the month";
			}
			if (part.EndsWith("L") && part.Length > 1)
				return "on the last " + DayList(part.Substring(0, part.Length - 1)) + " of the month";
			if (part.Contains('/'))
			{
				var s = part.Split('/');
				var step = Number(s[1], 1, 7);
				var text = "every " + (step == 1 ? "day" : step + " days") + " of the week";
				if (s[0] != "*" && s[0].Length > 0)
					text += ", starting on " + DayName(s[0]);
				return text;
			}
			if (part == "L")
				return "only on " + DayNames[6];
			var items = part.Split(',').Select(p => p.Contains('-')
				? DayName(p.Split('-')[0]) + " through " + DayName(p.Split('-')[1])
				: DayName(p)).ToList();
			return "only on " + JoinAnd(items);
		}

		static string DescribeMonth(string part)
		{
			if (IsAny(part))
				return "";
			if (part.Contains('/'))
			{
				var s = part.Split('/');
				var step = Number(s[1], 1, 12);
				var text = "every " + (step == 1 ? "month" : step + " months");
				if (s[0] != "*" && s[0] != "1" && s[0].Length > 0)
					text += ", starting in " + MonthName(s[0]);
				return text;
			}
			var items = part.Split(',').Select(p => p.Contains('-')
				? MonthName(p.Split('-')[0]) + " through " + MonthName(p.Split('-')[1])
				: MonthName(p)).ToList();
			return "only in " + JoinAnd(items);
		}

		static string DescribeYear(string part)
		{
			if (IsAny(part))
				return "";
			if (part.Contains('/'))
			{
				var s = part.Split('/');
				var step = Number(s[1], 1, 9999);
				var text = "every " + (step == 1 ? "year" : step + " years");
				if (s[0] != "*" && s[0].Length > 0)
					text += ", starting in " + Number(s[0], 1970, 2199);
				return text;
			}
			var items = part.Split(',').Select(p => DescribeListItem(p, 1970, 2199, v => v.ToString(CultureInfo.InvariantCulture))).ToList();
			return "only in " + JoinAnd(items);
		}

		/// <summary>Days named before a # or L: one day, a list of days, or * for any day.</summary>
		static string DayList(string tokens) => JoinAnd(tokens.Split(',').Select(DayName).ToList());

		static string DayName(string token)
		{
			if (token == "*" || token == "?")
				return "day";
			var i = Array.IndexOf(DayAbbreviations, token.Length >= 3 ? token.Substring(0, 3) : token);
			if (i >= 0)
				return DayNames[i];
			// Quartz counts the days of the week from 1 (Sunday) to 7 (Saturday)
			return DayNames[Number(token, 1, 7) - 1];
		}

		static string MonthName(string token)
		{
			var i = Array.IndexOf(MonthAbbreviations, token.Length >= 3 ? token.Substring(0, 3) : token);
			if (i >= 0)
				return MonthNames[i];
			return MonthNames[Number(token, 1, 12) - 1];
		}

		#endregion

		static string DescribeListItem(string item, int min, int max, Func<int, string> format)
		{
			if (item.Contains('-'))
			{
				var r = item.Split('-');
				return format(Number(r[0], min, max)) + " through " + format(Number(r[1], min, max));
			}
			return format(Number(item, min, max));
		}

		static int Number(string text, int min, int max)
		{
			if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var value) || value < min || value > max)
				throw new FormatException("'" + text + "' is not a value between " + min + " and " + max + " in a cron expression");
			return value;
		}

		static string JoinAnd(IList<string> items)
		{
			if (items.Count == 1)
				return items[0];
			return string.Join(", ", items.Take(items.Count - 1)) + " and " + items[items.Count - 1];
		}
	}
}
