/*
 * Static helper functions for numbers, strings, dates and conditional choices; they keep no state,
 * so any of them can be called in any order. Each method is self-contained or forwards to another
 * member here. Most members marked with the Obsolete category forward unchanged to a preferred
 * function. DateTime.MinValue serves as the empty date: date functions return 0, an empty string
 * or the input unchanged for it, and DateValue produces it when parsing fails. Most string
 * functions turn null or empty input into String.Empty instead of throwing, while Mid, Replace and
 * Text(value, format) pass bad ranges or formats through to the framework, which throws.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using DevExpress.XtraReports;
using DevExpress.XtraReports.Parameters;

namespace DrasaLio
{
    public static class Functions
    {
        public static decimal Abs(decimal value)
        {
            return Math.Abs(value);
        }

        public static double Abs(double value)
        {
            return Math.Abs(value);
        }

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// For int, long, sbyte and short, Math.Abs throws OverflowException on the type's
        /// MinValue, because its positive counterpart does not fit; for example, int.MinValue
        /// cannot become 2147483648.
        /// </summary>
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static long Abs(long value)
        {
            return Math.Abs(value);
        }

        public static sbyte Abs(sbyte value)
        {
            return Math.Abs(value);
        }

        public static short Abs(short value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// Leaves the empty date untouched so it stays empty instead of becoming a real date. A
        /// result past the DateTime range makes AddDays throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime AddDays(DateTime value, Int32 days)
        {
            if (value != null && value != DateTime.MinValue)
            {
                return value.AddDays(days);
            }
            return value;
        }

        [Category("Obsolete")]
        public static String AllTrim(String value)
        {
            // Trim already maps null or empty to String.Empty, so the outcome matches calling Trim
            // directly: only spaces and '\0' are stripped.
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            return Trim(value);
        }

        [Category("Obsolete")]
        public static int AScan(String[] array, String value)
        {
            return Match(value, array);
        }

        [Category("Obsolete")]
        public static int At(String stringToFind, String stringToSearch)
        {
            return Find(stringToFind, stringToSearch);
        }

        [Category("Obsolete")]
        public static int Atc(String stringToFind, String stringToSearch)
        {
            return Find(stringToFind.ToUpper(), stringToSearch.ToUpper());
        }

        public static decimal Ceiling(decimal value)
        {
            return Math.Ceiling(value);
        }

        public static double Ceiling(double value)
        {
            return Math.Ceiling(value);
        }

        /// <summary>
        /// The cast keeps the low 16 bits of the int as a UTF-16 code unit; for example, 65 gives
        /// "A".
        /// </summary>
        public static String Char(int value)
        {
            return ((char)value).ToString();
        }

        [Category("Obsolete")]
        public static String Chr(int value)
        {
            return Char(value);
        }

        [Category("Obsolete")]
        public static String CMonth(DateTime date)
        {
            return MonthName(date);
        }

        [Category("Obsolete")]
        public static DateTime CToD(String dateText)
        {
            return DateValue(dateText);
        }

        [Category("Obsolete")]
        public static DateTime Date()
        {
            return Now();
        }

        [Description("functionDescriptionDate_1")]
        public static DateTime Date(int year, int month, int day)
        {
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Compares only the date parts, so the time of day is ignored: an end at 01:00 on the day
        /// after a start at 23:00 gives 1, not 0. The result is negative when endDate is before
        /// startDate, and 0 if either date is the empty date.
        /// </summary>
        public static int DateDiff(DateTime endDate, DateTime startDate)
        {
            if (endDate != null && endDate != DateTime.MinValue && startDate != null && startDate != DateTime.MinValue)
            {
                return endDate.Date.Subtract(startDate.Date).Days;
            }
            return 0;
        }

        /// <summary>
        /// Parses with the current culture's rules. On failure it returns new DateTime(), which
        /// equals DateTime.MinValue, the empty date that the other date functions recognise.
        /// </summary>
        public static DateTime DateValue(String dateText)
        {
            DateTime retdate;
            if (DateTime.TryParse(dateText, out retdate))
            {
                return retdate;
            }
            return new DateTime();
        }

        public static int Day(DateTime date)
        {
            if (date == null || date == DateTime.MinValue)
            {
                return 0;
            }
            return date.Day;
        }

        [Description("functionDescriptionEDate")]
        public static DateTime EDate(DateTime date, int months)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return date.AddMonths(months);
            }
            return date;
        }

        [Description("functionDescriptionEDate")]
        public static DateTime GoMonthDay(DateTime date, int months, int day)
        {
            if (date != null && date != DateTime.MinValue)
            {
                DateTime tempDate = date.AddMonths(months);
                var lastDay = LastDayOfMonth(tempDate);
                int useDay = lastDay < day ? lastDay : day;
                return new DateTime(tempDate.Year, tempDate.Month, useDay);
            }
            return date;
        }
        
        /// <summary>
        /// DayOfWeek numbers Sunday as 0, so adding 1 gives Sunday 1 through Saturday 7, leaving 0
        /// free to mean the empty date.
        /// </summary>
        public static int Dow(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return (int)date.DayOfWeek + 1;
            }
            return 0;
        }

        /// <summary>
        /// Only null and "" count as empty; a string of spaces is not empty here.
        /// </summary>
        public static bool Empty(String stringText)
        {
            return String.IsNullOrEmpty(stringText);
        }

        /// <summary>
        /// Moving back to the 1st, forward one month and back one day lands on the last day of the
        /// date's own month. For example, the 15th of a 30-day month goes to the 1st, then to the
        /// 1st of the next month, then to the 30th. The time of day is kept.
        /// </summary>
        public static DateTime EndOfMonth(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return date.AddDays(1 - date.Day).AddMonths(1).AddDays(-1);
            }
            return date;
        }

        public static int Find(String stringToFind, String stringToSearch)
        {
            return Find(stringToFind, stringToSearch, 0);
        }

        /// <summary>
        /// String.IndexOf throws ArgumentOutOfRangeException if startPosition is negative or beyond
        /// the length of stringToSearch.
        /// </summary>
        public static int Find(String stringToFind, String stringToSearch, int startPosition)
        {
            if (String.IsNullOrEmpty(stringToFind) || String.IsNullOrEmpty(stringToSearch))
            {
                return -1;
            }
            return stringToSearch.IndexOf(stringToFind, startPosition);
        }

        /// <summary>
        /// Unlike EndOfMonth, the result is at midnight because it is rebuilt from year and month
        /// only.
        /// </summary>
        public static DateTime FirstOfMonth(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return new DateTime(date.Year, date.Month, 1);
            }
            return date;
        }

        public static decimal Floor(decimal value)
        {
            return Math.Floor(value);
        }

        public static double Floor(double value)
        {
            return Math.Floor(value);
        }

        [Category("Obsolete")]
        public static DateTime GoMonth(DateTime date, int months)
        {
            return EDate(date, months);
        }

        /// <summary>
        /// Midnight also yields 0, so 0 does not by itself show that the date was empty.
        /// </summary>
        public static int Hour(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return date.Hour;
            }
            return 0;
        }

        /// <summary>
        /// Conditions are tested in order and the first true one wins. Every argument is evaluated
        /// by the caller before the call, so each result expression runs even when it is not
        /// chosen. The overloads with three to five pairs follow the same rule.
        /// </summary>
        public static Object ICase(bool expression1, Object trueResult1, bool expression2, Object trueResult2, Object falseResult)
        {
            if (expression1)
            {
                return trueResult1;
            }
            if (expression2)
            {
                return trueResult2;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static Object ICase(bool expression1, Object trueResult1, bool expression2, Object trueResult2, bool expression3, Object trueResult3, Object falseResult)
        {
            if (expression1)
            {
                return trueResult1;
            }
            if (expression2)
            {
                return trueResult2;
            }
            if (expression3)
            {
                return trueResult3;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static Object ICase(bool expression1, Object trueResult1, bool expression2, Object trueResult2, bool expression3, Object trueResult3, bool expression4, Object trueResult4, Object falseResult)
        {
            if (expression1)
            {
                return trueResult1;
            }
            if (expression2)
            {
                return trueResult2;
            }
            if (expression3)
            {
                return trueResult3;
            }
            if (expression4)
            {
                return trueResult4;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static Object ICase(bool expression1, Object trueResult1, bool expression2, Object trueResult2, bool expression3, Object trueResult3, bool expression4, Object trueResult4, bool expression5, Object trueResult5, Object falseResult)
        {
            if (expression1)
            {
                return trueResult1;
            }
            if (expression2)
            {
                return trueResult2;
            }
            if (expression3)
            {
                return trueResult3;
            }
            if (expression4)
            {
                return trueResult4;
            }
            if (expression5)
            {
                return trueResult5;
            }
            return falseResult;
        }

        /// <summary>
        /// These typed overloads return the branch with its own type instead of Object. As with
        /// ICase, both results are evaluated before the choice is made.
        /// </summary>
        [Browsable(false)]
        public static Byte IIf(bool expression, Byte trueResult, Byte falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static Byte[] IIf(bool expression, Byte[] trueResult, Byte[] falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static DateTime IIf(bool expression, DateTime trueResult, DateTime falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static decimal IIf(bool expression, decimal trueResult, decimal falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static double IIf(bool expression, double trueResult, double falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static Guid IIf(bool expression, Guid trueResult, Guid falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static float IIf(bool expression, float trueResult, float falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static String IIf(bool expression, String trueResult, String falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        [Browsable(false)]
        public static TimeSpan IIf(bool expression, TimeSpan trueResult, TimeSpan falseResult)
        {
            if (expression)
            {
                return trueResult;
            }
            return falseResult;
        }

        /// <summary>
        /// Only valueToFind is trimmed of white space; the list items are compared as given and
        /// case-sensitively. For example, " A " matches "A" but not "a" or " A". A null or empty
        /// value is never found, even if the list holds "".
        /// </summary>
        public static bool InList(String valueToFind, params String[] values)
        {
            if (String.IsNullOrEmpty(valueToFind))
            {
                return false;
            }
            return values.Contains(valueToFind.Trim());
        }

        public static bool InList(int valueToFind, params int[] values)
        {
            return values.Contains(valueToFind);
        }

        /// <summary>
        /// Math.Truncate drops the fraction toward zero, so -2.7 gives -2, not -3. Convert.ToInt32
        /// throws OverflowException when the truncated value is outside the int range.
        /// </summary>
        public static int Int(decimal value)
        {
            return Convert.ToInt32(Math.Truncate(value));
        }

        public static int Int(double value)
        {
            return Convert.ToInt32(Math.Truncate(value));
        }

        /// <summary>
        /// Treats a boxed DateTime.MinValue as null as well, matching the empty-date convention of
        /// the date functions.
        /// </summary>
        public static bool ISNull(Object value)
        {
            bool retVal = value == null || value == DBNull.Value;
            if (value is DateTime)
            {
                DateTime dtValue = (DateTime)value;
                if (!retVal)
                {
                    retVal = (dtValue == DateTime.MinValue);
                }
            }
            return retVal;
        }

        /// <summary>
        /// A count larger than the string returns the whole string, but a negative count makes
        /// Substring throw.
        /// </summary>
        public static String Left(String value, int numberOfCharacters)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            if (numberOfCharacters > value.Length)
            {
                return value;
            }
            return value.Substring(0, numberOfCharacters);
        }

        public static int Len(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return 0;
            }
            return value.Length;
        }

        public static String Lower(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            return value.ToLower();
        }

        public static String LTrim(String value)
        {
            return LTrim(value, ' ');
        }

        /// <summary>
        /// The one-argument overload passes only a space. Calling this overload with no characters
        /// makes TrimStart remove all leading white space instead.
        /// </summary>
        public static String LTrim(String value, params char[] parseChars)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            return value.TrimStart(parseChars);
        }

        /// <summary>
        /// Uses the current culture and ignores case. A null array makes Array.FindIndex throw, and
        /// the lambda calls Equals on each element.
        /// </summary>
        public static int Match(String value, String[] array)
        {
            return Array.FindIndex(array, s => s.Equals(value, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// LINQ Max and Min throw InvalidOperationException on an empty array of a value type. The
        /// String overloads instead return null for an empty array, skip null entries and order
        /// strings by the default culture-sensitive comparer.
        /// </summary>
        public static decimal Max(params decimal[] values)
        {
            return values.Max();
        }

        public static double Max(params double[] values)
        {
            return values.Max();
        }

        public static float Max(params float[] values)
        {
            return values.Max();
        }

        public static int Max(params int[] values)
        {
            return values.Max();
        }

        public static sbyte Max(params sbyte[] values)
        {
            return values.Max();
        }

        public static short Max(params short[] values)
        {
            return values.Max();
        }

        public static String Max(params String[] values)
        {
            return values.Max();
        }

        /// <summary>
        /// Takes everything from the zero-based startPosition to the end. There are no range or
        /// null guards, so bad input throws from Substring or Length.
        /// </summary>
        public static String Mid(String value, int startPosition)
        {
            return Mid(value, startPosition, value.Length - startPosition);
        }

        [Description("functionDescriptionMid_1")]
        public static String Mid(String value, int startPosition, int numberOfCharacters)
        {
            return value.Substring(startPosition, numberOfCharacters);
        }

        public static decimal Min(params decimal[] values)
        {
            return values.Min();
        }

        public static double Min(params double[] values)
        {
            return values.Min();
        }

        public static float Min(params float[] values)
        {
            return values.Min();
        }

        public static int Min(params int[] values)
        {
            return values.Min();
        }

        public static sbyte Min(params sbyte[] values)
        {
            return values.Min();
        }

        public static short Min(params short[] values)
        {
            return values.Min();
        }

        public static String Min(params String[] values)
        {
            return values.Min();
        }

        public static int Month(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return date.Month;
            }
            return 0;
        }

        /// <summary>
        /// The "MMMM" format gives the full month name in the current culture.
        /// </summary>
        public static String MonthName(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return date.ToString("MMMM");
            }
            return String.Empty;
        }

        public static DateTime Now()
        {
            return DateTime.Now;
        }

        public static String PadL(Object value, int width)
        {
            return PadL(value, width, ' ');
        }

        [Description("functionDescriptionPadL_1")]
        public static String PadL(Object value, int width, char paddingChar)
        {
            if (value == null)
            {
                return String.Empty;
            }
            return value.ToString().PadLeft(width, paddingChar);
        }

        public static String PadR(Object value, int width)
        {
            return PadR(value, width, ' ');
        }

        [Description("functionDescriptionPadR_1")]
        public static String PadR(Object value, int width, char paddingChar)
        {
            if (value == null)
            {
                return String.Empty;
            }
            return value.ToString().PadRight(width, paddingChar);
        }

        public static String Proper(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            // Lowercasing first is needed because ToTitleCase leaves words that are entirely
            // uppercase unchanged; with it, "JOHN SMITH" becomes "John Smith".
            return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
        }

        /// <summary>
        /// Removes numberOfCharacters starting at the zero-based startPosition and inserts newText
        /// there; for example, "abcdef", 2, 2, "XY" gives "abXYef". A range outside oldText makes
        /// AsSpan throw ArgumentOutOfRangeException. An empty oldText returns String.Empty even
        /// when newText is not empty.
        /// </summary>
        public static String Replace(String oldText, int startPosition, int numberOfCharacters, String newText)
        {
            if (String.IsNullOrEmpty(oldText))
            {
                return String.Empty;
            }
            if (String.IsNullOrEmpty(newText))
            {
                newText = String.Empty;
            }
            return String.Concat(oldText.AsSpan(0, startPosition), newText, oldText.AsSpan(startPosition + numberOfCharacters));
        }

        [Category("Obsolete")]
        public static String Replicate(String value, int numberOfTimes)
        {
            return Rept(value, numberOfTimes);
        }

        /// <summary>
        /// A count of zero or less returns String.Empty, and appending a null value adds nothing.
        /// </summary>
        public static String Rept(String value, int numberOfTimes)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < numberOfTimes; i++)
            {
                sb.Append(value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the last numberOfCharacters characters; a count larger than the string returns
        /// the whole string.
        /// </summary>
        public static String Right(String value, int numberOfCharacters)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            if (numberOfCharacters > value.Length)
            {
                return value;
            }
            return value.Substring((value.Length - numberOfCharacters));
        }

        /// <summary>
        /// Math.Round defaults to rounding half to even, so 2.5m at 0 places gives 2 and 0.125m at
        /// 2 places gives 0.12, not 0.13.
        /// </summary>
        public static decimal Round(decimal value, int places)
        {
            return Math.Round(value, places);
        }

        public static double Round(double value, int places)
        {
            return Math.Round(value, places);
        }

        public static int Search(String stringToFind, String stringToSearch)
        {
            return Search(stringToFind, stringToSearch, 0);
        }

        /// <summary>
        /// Same as Find but ignores case under the current culture.
        /// </summary>
        public static int Search(String stringToFind, String stringToSearch, int startPosition)
        {
            if (String.IsNullOrEmpty(stringToSearch) || String.IsNullOrEmpty(stringToFind))
            {
                return -1;
            }
            return stringToSearch.IndexOf(stringToFind, startPosition, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// For example, "a,b,c" with ',' and 1 gives "b". A null or empty input is returned as it
        /// was, so null stays null. An index past the last part gives String.Empty.
        /// </summary>
        public static String Split(String stringToSplit, char separator, int substringToReturn)
        {  // subscript is 0 based
            try
            {
                if (String.IsNullOrEmpty(stringToSplit)) return stringToSplit;
                if (stringToSplit.Split(separator).Length <= substringToReturn) return String.Empty;
                return stringToSplit.Split(separator)[substringToReturn];
            }
            catch (Exception)
            {
                // A negative index throws inside the indexer and ends up here as String.Empty.
                return String.Empty;
            }
        }

        public static String Str(Object value)
        {
            // With a single argument only the one-argument Text overload fits at run time, so null
            // gives String.Empty and any other value its ToString.
            return Text((dynamic)value);
        }

        public static String StrTran(String text, String oldText)
        {
            return StrTran(text, oldText, "");
        }

        /// <summary>
        /// StringBuilder.Replace matches ordinally and case-sensitively and replaces every
        /// occurrence. The empty-oldText guard is needed because StringBuilder.Replace throws on an
        /// empty old value. A null newText deletes the matches.
        /// </summary>
        [Description("functionDescriptionStrTran_1")]
        public static String StrTran(String text, String oldText, String newText)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }
            if (String.IsNullOrEmpty(oldText))
            {
                return text;
            }
            string replacement = newText ?? String.Empty;

            StringBuilder sb = new StringBuilder(text);
            return sb.Replace(oldText, replacement).ToString();
        }

        [Description("functionDescriptionStrTran_1")]
        public static String StrTran(String text, String oldText, String newText, int startOccurrence, int numberOfOccurrences, int flags)
        {
            // The manual loop runs only when ignoring case or limiting occurrences; otherwise the
            // three-argument version does the same full replacement.
            if (!String.IsNullOrEmpty(text) && !String.IsNullOrEmpty(oldText) && (flags > 0 || startOccurrence > 1 || numberOfOccurrences > 0))
            { // case insensitive match when flags are set, honouring occurrence limits
                newText ??= String.Empty;
                int copyIdx = 0;
                int i = 0;
                int occurrence = 0;
                // A startOccurrence of 0 or less is treated as 1.
                int firstOccurrence = Math.Max(1, startOccurrence);

                // At most text.Length / oldText.Length non-overlapping matches fit, and each
                // changes the length by newText.Length - oldText.Length. For example, a
                // 10-character text, a 2-character oldText and a 5-character newText give 5 * 3 =
                // 15 extra slots, for a buffer of 25. When newText is shorter, the text's own
                // length suffices.
                int extraChars = (text.Length / oldText.Length) * (newText.Length - oldText.Length);
                char[] targetChars = new char[text.Length + Math.Max(0, extraChars)];

                // Matching runs on uppercased copies, but characters are always copied from the
                // original text, so unreplaced parts keep their case.
                string testString = flags > 0 ? text.ToUpper() : text;
                string matchString = flags > 0 ? oldText.ToUpper() : oldText;

                int idx;
                while ((idx = testString.IndexOf(matchString, i)) != -1)
                {
                    occurrence++;
                    // Occurrences are counted from 1, and those from firstOccurrence up to
                    // firstOccurrence + numberOfOccurrences - 1 are replaced; a count of 0 or less
                    // means every occurrence from firstOccurrence on. For example, "a-a-a-a" with
                    // "a" to "b", start 2 and count 2 replaces the 2nd and 3rd, giving "a-b-b-a".
                    bool replaceThis = occurrence >= firstOccurrence && (numberOfOccurrences <= 0 || occurrence < firstOccurrence + numberOfOccurrences);

                    for (int j = i; j < idx; j++)
                    { targetChars[copyIdx++] = text[j]; }

                    if (replaceThis)
                    {
                        for (int j = 0; j < newText.Length; j++)
                        { targetChars[copyIdx++] = newText[j]; }
                    }
                    else
                    {
                        for (int j = idx; j < idx + oldText.Length; j++)
                        { targetChars[copyIdx++] = text[j]; }
                    }

                    // Searching resumes after the match, so matches never overlap.
                    i = idx + oldText.Length;
                }

                // i stays 0 only if no match was found, because any match moves it past at least
                // one character; the text is then returned as it was.
                if (i == 0)
                {
                    return text;
                }

                // Copies the text after the last match.
                for (int j = i; j < text.Length; j++)
                {
                    targetChars[copyIdx++] = text[j];
                }

                return new String(targetChars, 0, copyIdx);
            }
            else
            { // just call the 3 parameter version
                return StrTran(text, oldText, newText);
            }

        }

        [Category("Obsolete")]
        public static String Stuff(String oldText, int startPosition, int numberOfCharacters, String newText)
        {
            return Replace(oldText, startPosition, numberOfCharacters, newText);
        }

        public static String Substitute(String text, String oldText, String newText)
        {
            return StrTran(text, oldText, newText);
        }

        [Category("Obsolete")]
        public static String Substr(String value, int startPosition)
        {
            return Mid(value, startPosition);
        }

        [Category("Obsolete")]
        public static String Substr(String value, int startPosition, int numberOfCharacters)
        {
            return Mid(value, startPosition, numberOfCharacters);
        }

        /// <summary>
        /// A null value gives String.Empty instead of throwing.
        /// </summary>
        public static String Text(Object value)
        {
            if (value == null)
            {
                return String.Empty;
            }
            return value.ToString();
        }

        [Description("functionDescriptionText_1")]
        public static String Text(Object value, String format)
        {
            return String.Format(format, value);
        }

        public static decimal ToDecimal(double value)
        {
            return Convert.ToDecimal(value);
        }

        public static double ToDouble(decimal value)
        {
            return Convert.ToDouble(value);
        }

        public static String Trim(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            // Only '\0' and spaces are removed; tabs and line breaks at either end stay.
            return value.Trim('\0', ' ');
        }

        public static String Upper(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            return value.ToUpper();
        }

        [Category("Obsolete")]
        public static decimal Val(String value)
        {
            return Value(value);
        }

        /// <summary>
        /// Parses with the current culture. Any failure, including null or trailing text such as
        /// "12abc", gives 0 rather than a partial number.
        /// </summary>
        public static decimal Value(String value)
        {
            decimal retValue;
            if (decimal.TryParse(value, out retValue))
            {
                return retValue;
            }
            return decimal.Zero;
        }

        public static int Year(DateTime date)
        {
            if (date != null && date != DateTime.MinValue)
            {
                return date.Year;
            }
            return 0;
        }

        /// <summary>
        /// Private helper for GoMonthDay; for February of a leap year it returns 29.
        /// </summary>
        static int LastDayOfMonth(this DateTime dt)
        {
            return DateTime.DaysInMonth(dt.Year, dt.Month);
        }
    }
}
