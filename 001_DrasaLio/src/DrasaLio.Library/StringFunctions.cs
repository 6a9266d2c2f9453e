/*
 * Static and extension helpers for version strings, text replacement, file paths, qualified column
 * names, text measurement and string encryption. The path helpers share AddBS, which trims a
 * directory and ends it with exactly one separator before names are appended or URIs are built.
 * GetTableName and GetFieldName split a name using the same quoting checks in the same order.
 * FindWidestValueInField picks a formatter by column type, FindMaxSizeForColumn measures every row
 * with it, and MaxValue returns the widest. EncryptString and DecryptString derive key and IV the
 * same way from the shared secret and the class salt, so a value decrypts only with the secret
 * that encrypted it.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DevExpress.Drawing;

#endregion

namespace DrasaLio.Library;

public static class StringFunctions
{
    #region Properties, Indexers

    /// <summary>
    /// Salt used by both EncryptString and DecryptString; changing it makes every earlier
    /// ciphertext undecryptable.
    /// </summary>
    private static readonly byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

    #endregion

    /// <summary>
    /// Compares two dotted version numbers part by part, numerically where both parts are numbers; a missing part counts as 0.
    /// </summary>
    public static int CompareVersions(string left, string right)
    {
        var leftParts = left.Split('.');
        var rightParts = right.Split('.');
        // Loops to the longer part count, with a missing part read as "0": "1.0" against "1"
        // compares 0 with 0 and returns 0.
        for (int index = 0; index < Math.Max(leftParts.Length, rightParts.Length); index++)
        {
            var leftPart = index < leftParts.Length ? leftParts[index] : "0";
            var rightPart = index < rightParts.Length ? rightParts[index] : "0";
            // Parts are compared as integers only when both parse, so "1.10" against "1.9"
            // compares 10 with 9 and is positive; otherwise ordinal text order applies. Callers
            // should test only the sign, because the ordinal branch can return a magnitude other
            // than 1.
            int compared = int.TryParse(leftPart, out var leftNumber) && int.TryParse(rightPart, out var rightNumber)
                ? leftNumber.CompareTo(rightNumber) : string.CompareOrdinal(leftPart, rightPart);
            if (compared != 0)
            {
                return compared;
            }
        }
        return 0;
    }

    /// <summary>
    /// Converts a string to an Url encoded string.
    /// </summary>
    public static string UrlEncode(this string s)
    {
        return HttpUtility.UrlEncode(s);
    }

    /// <summary>
    /// Converts a string from an Url encoded string back to normal.
    /// </summary>
    public static string UrlDecode(this string s)
    {
        return HttpUtility.UrlDecode(s);
    }

    /// <summary>
    /// Determines the index of the "Nth" instance of the character.
    /// </summary>
    public static int NthIndexOf(this string s, char c, int n)
    {
        // n is decremented at each match, and TakeWhile stops on the match that brings it to 0, so
        // the count is that match's index: "a.b.c" with '.' and n = 2 counts 'a', '.', 'b' and
        // gives 3. An n of zero or less stops at the first character and gives 0.
        int start = s.TakeWhile(x => (n -= x == c ? 1 : 0) > 0).Count();
        // When there are fewer than n matches, every character is taken and the count equals the
        // length, which maps to -1. An empty string also gives -1.
        return start == s.Length ? -1 : start;
    }

    /// <summary>
    /// Replaces a string using a specific string comparison.
    /// </summary>
    /// <param name="originalString">The original string.</param>
    /// <param name="oldValue">The value to replace.</param>
    /// <param name="newValue">The new value.</param>
    /// <param name="comparison">The comparison type.</param>
    public static string Replace(this string originalString, string oldValue, string newValue, StringComparison comparison)
    {
        var sb = new StringBuilder();

        int previousIndex = 0;
        // Unmatched segments are copied unchanged, and each search resumes after the replaced
        // text, so newValue is never searched again. "aAa" with "a" → "x" and OrdinalIgnoreCase
        // gives "xxx".
        int index = originalString.IndexOf(oldValue, comparison);
        while (index != -1)
        {
            sb.Append(originalString.AsSpan(previousIndex, index - previousIndex));
            sb.Append(newValue);
            index += oldValue.Length;

            previousIndex = index;
            index = originalString.IndexOf(oldValue, index, comparison);
        }
        sb.Append(originalString.AsSpan(previousIndex));

        return sb.ToString();
    }

    /// <summary>
    /// Adds a trailing backslash to a path.
    /// </summary>
    public static string AddBS(this string path)
    {
        // Null and empty both give "". A whitespace-only path trims to "" and then gets a
        // separator, so it returns the separator alone.
        if (string.IsNullOrEmpty(path))
        {
            return "";
        }
        // The trimmed path gets a separator only when it lacks one: " C:\data " becomes "C:\data\"
        // on Windows.
        return (path.Trim().EndsWith(Path.DirectorySeparatorChar) ? path.Trim() : path.Trim() + Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// Adds a suffix to the file name in the specified path.
    /// </summary>
    public static string AddSuffixToFileName(string path, string suffix)
    {
        var invalidFileNameChars = new string(Path.GetInvalidFileNameChars());
        var invalidPathChars = new string(Path.GetInvalidPathChars());
        // Invalid characters are removed from the suffix only. The directory and file name from
        // path are kept as they are.
        var rm = new Regex(string.Format("[{0}]", Regex.Escape(invalidFileNameChars + invalidPathChars)));
        string cleanSuffix = rm.Replace(suffix, "");
        // "C:\docs\report.pdf" with "_v2" gives "C:\docs\report_v2.pdf". A bare "report.pdf" has
        // an empty directory, which AddBS keeps empty.
        return AddBS(Path.GetDirectoryName(path)) + Path.GetFileNameWithoutExtension(path) + cleanSuffix + Path.GetExtension(path);
    }

    /// <summary>
    /// Replaces the file name in the specified path with the one supplied in newFilename, keeping the original extension
    /// </summary>
    public static string ReplaceFilenameInPath(string path, string newFilename)
    {
        string dir = Path.GetDirectoryName(path);
        string ext = Path.GetExtension(path);
        // newFilename should be given without an extension, because the original extension is
        // appended: "C:\a\b.txt" with "c" gives "C:\a\c.txt".
        return string.Format("{0}{1}{2}{3}",
            dir,Path.DirectorySeparatorChar,newFilename,ext);
        
    }

    /// <summary>
    /// Makes a absolute path to a relative path
    /// </summary>
    /// <param name="fromPath">The path from which to make it relative</param>
    public static string MakeRelativePath(string fromPath, string pathRelativeTo)
    {
        return MakeRelativePath(fromPath, pathRelativeTo, false);
    }

    /// <summary>
    /// Makes a absolute path to a relative path
    /// </summary>
    /// <param name="fromPath">The path from which to make it relative</param>
    /// <param name="isFile">Removes the trailing backslash when the result points to a file</param>
    public static string MakeRelativePath(string fromPath, string pathRelativeTo, bool isFile)
    {
        if (string.IsNullOrEmpty(fromPath))
        {
            // An empty string is rejected here too, with the same exception type as null.
            throw new ArgumentNullException("fromPath");
        }
            
        if (string.IsNullOrEmpty(pathRelativeTo))
        {
            throw new ArgumentNullException("pathRelativeTo");
        }

        // Both paths get a trailing separator so Uri treats them as directories. Without it,
        // MakeRelativeUri would resolve against the parent of the last segment.
        var fromUri = new Uri(AddBS(fromPath));
        var relativeTo = new Uri(AddBS(pathRelativeTo));
        // The result is relative from fromPath to pathRelativeTo, and unescaping turns sequences
        // such as %20 back into characters: "C:\a\b" to "C:\a\c\d" gives "../c/d/".
        string res = Uri.UnescapeDataString(fromUri.MakeRelativeUri(relativeTo).ToString());

        res = res.Replace('/', Path.DirectorySeparatorChar);

        // Only a literal backslash is stripped, and only when isFile is set, so "..\c\d\" becomes
        // "..\c\d".
        if (isFile && res.Length > 0 && res[res.Length - 1] == '\\')
        {
            res = res.Substring(0, res.Length - 1);
        }

        return res;
    }

    /// <summary>
    /// Makes a relative path to a absolute path
    /// </summary>
    public static string MakeAbsolutePath(string path, string relativePath)
    {
        // If relativePath is rooted, Path.Combine ignores path. GetFullPath then resolves ".."
        // segments, so "C:\a\b" with "..\c" gives "C:\a\c".
        return Path.GetFullPath(Path.Combine(path, relativePath));
    }

    /// <summary>
    /// Given a string containing the fieldname, returns the table name only
    /// </summary>
    public static string GetTableName(string fieldname)
    {
        // The quoting styles are tried in a fixed order: brackets, then backticks, then double
        // quotes. A closing quote before the dot is kept in the result, while a dot before an
        // opening quote cuts at the dot. Matches at index 0 are ignored because of i > 0. The
        // first match wins, so "[Orders].[Id]" gives "[Orders]" and "Orders.[Id]" gives "Orders".
        int i = fieldname.IndexOf("].");
        if (i > 0)
        {
            return fieldname.Substring(0, i + 1);
        }

        i = fieldname.IndexOf(".[");
        if (i > 0)
        {
            return fieldname.Substring(0, i);
        }
        i = fieldname.IndexOf("`.");
        if (i > 0) // MySQL
        {
            return fieldname.Substring(0, i + 1);
        }
        i = fieldname.IndexOf(".`");
        if (i > 0) // MySQL
        {
            return fieldname.Substring(0, i);
        }
        i = fieldname.IndexOf("\".");
        if (i > 0) // Postgres
        {
            return fieldname.Substring(0, i + 1);
        }
        i = fieldname.IndexOf(".\"");
        if (i > 0) // Postgres
        {
            return fieldname.Substring(0, i);
        }

        // Unquoted names split at the last dot, so "dbo.Orders.Id" gives "dbo.Orders". A name
        // without a dot has no table and gives "".
        return !fieldname.Contains('.') ? "" : fieldname.Substring(0, fieldname.LastIndexOf('.'));
    }

    /// <summary>
    /// Given a string containing the fieldname, returns the field name only
    /// </summary>
    public static string GetFieldName(string fieldname)
    {
        // Mirrors GetTableName's checks and order, taking the text after the separator:
        // "[Orders].[Id]" gives "[Id]" and "Orders.[Id]" gives "[Id]".
        int i = fieldname.IndexOf("].");
        if (i > 0)
        {
            return fieldname.Substring(i + 2);
        }
        i = fieldname.IndexOf(".[");
        if (i > 0)
        {
            return fieldname.Substring(i + 1);
        }
        i = fieldname.IndexOf("`.");
        if (i > 0) // MySQL
        {
            return fieldname.Substring(i + 2);
        }
        i = fieldname.IndexOf(".`");
        if (i > 0) // MySQL
        {
            return fieldname.Substring(i + 1);
        }
        i = fieldname.IndexOf("\".");
        if (i > 0) // Postgres
        {
            return fieldname.Substring(i + 2);
        }
        i = fieldname.IndexOf(".\"");
        if (i > 0) // Postgres
        {
            return fieldname.Substring(i + 1);
        }

        // LastIndexOf returns -1 when there is no dot, so adding 1 returns the whole string.
        return fieldname.Substring(fieldname.LastIndexOf('.') + 1);
    }

    /// <summary>
    /// Removes non-alphanumerical characters from the supplied string
    /// </summary>
    public static string CleanName(string name)
    {
        // Spaces become underscores before the filter so they survive it: "Order Date (UTC)" gives
        // "Order_Date_UTC". IsLetterOrDigit keeps non-ASCII letters as well.
        return new string(name.Replace(' ', '_').Where(x => char.IsLetterOrDigit(x) || x == '_').ToArray());
    }

    /// <summary>
    /// Each invalid character is replaced by an underscore rather than removed, so the length stays
    /// the same.
    /// </summary>
    public static string ValidFileName(string name)
    {
        string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
        return Regex.Replace(name, "[" + invalidChars + "]", "_");
    }

    public static TextSize FindWidestValueInField(DataTable table, string fieldName, DXFont font, DXGraphicsUnit units, string format)
    {
        var text = new TextMeasurer(font, units);

        // Font is set before the early return, so invalid input still yields a result that carries
        // the font.
        var widest = new TextSize
        {
            Font = font
        };
        if (table == null || string.IsNullOrEmpty(fieldName) || font == null)
        {
            return widest;
        }

        var fieldType = table.Columns[fieldName].DataType;

        // A composite format such as "{0:N2}" is cut to "N2" by dropping its first three
        // characters and its last one. This assumes a single-digit placeholder index.
        if (format.Contains('{', StringComparison.InvariantCulture))
        {
            format = format.Substring(3, format.Length - 4);
        }

        if (table.Rows.Count == 0)
        {
            // An empty table gives a blank TextSize. The font is restored below.
            widest = new TextSize();
        }
        else if (fieldType == typeof(string))
        {
            // DBNull is not null, so it reaches ToString(), which gives an empty string.
            widest = FindMaxSizeForColumn(table, fieldName, text, val => val != null ? val.ToString() : string.Empty);
        }
        else if (fieldType == typeof(decimal))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                // Each typed branch returns an empty string for DBNull or any other value of a
                // different type, so such cells measure as empty text. Column types not listed
                // here leave widest unmeasured.
                return val is decimal @decimal ? @decimal.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(float))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is float @float ? @float.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(double))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is double @double ? @double.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(short))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is short @short ? @short.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(int))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is int @int ? @int.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(long))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is long @long ? @long.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(DateTime))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is DateTime time ? time.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(TimeSpan))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is TimeSpan span ? span.ToString(format) : string.Empty;
            });
        }
        else if (fieldType == typeof(bool))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                // Booleans ignore format and always print as True or False.
                return val is bool flag ? flag.ToString() : string.Empty;
            });
        }

        else if (fieldType == typeof(Guid))
        {
            widest = FindMaxSizeForColumn(table, fieldName, text, val =>
            {
                return val is Guid guid ? guid.ToString(format) : string.Empty;
            });
        }
 
        widest.Font = font;
        return widest;
    }

    /// <summary>
    /// Every row is formatted and measured, and the results are kept in a list. MaxValue then picks
    /// the widest, keeping the earliest row on a tie.
    /// </summary>
    private static TextSize FindMaxSizeForColumn(this DataTable table, string fieldName, TextMeasurer text, Func<object, string> GetFormattedValue)
    {
        var textsizes = new List<TextSize>();

        for (int i = 0; i < table.Rows.Count; i ++)
        {
            var row = table.Rows[i];
            string value = GetFormattedValue.Invoke(row[fieldName]);
            var ts = new TextSize
            {
                Text = value,
                Length = value.Length,
                Size = text.MeasureString(value)
            };
            textsizes.Add(ts);
        }

        return textsizes.MaxValue(item => item.Size.Width);
    }


    /// <summary>
    /// Unlike the overload above, the caller's formatter decides the text, and a null result skips
    /// that row. The widest value is tracked as rows are read, without building a list.
    /// </summary>
    public static TextSize FindWidestValueInField(DataTable table, string fieldName, DXFont font, DXGraphicsUnit units,
        Func<object, string> formatter)
    {
        var text = new TextMeasurer(font,units);
        var widest = new TextSize();

        foreach (DataRow row in table.Rows)
        {
            object value = row[fieldName];
            string formattedValue = formatter.Invoke(value);
            if (formattedValue == null)
            {
                continue;
            }
            var size = text.MeasureString(formattedValue);
            // Only a strictly wider value replaces the current one, so ties keep the earliest row.
            // A value no wider than the initial empty size is never taken.
            if (!(size.Width > widest.Size.Width))
            {
                continue;
            }

            widest.Length = formattedValue.Length;
            widest.Size = size;
            widest.Text = formattedValue;
        }

        widest.Font = font;
        return widest;
    }

    /// <summary>
    /// Returns the item with the largest key, or default(T) for an empty collection. For reference
    /// types the first item is always taken, because maxItem is still null. After that, only a
    /// strictly greater key replaces it, so the earliest maximum wins.
    /// </summary>
    public static T MaxValue<T, TCompare>(this IEnumerable<T> collection, Func<T, TCompare> func) where TCompare : IComparable<TCompare>
    {
        var maxItem = default(T);
        var maxValue = default(TCompare);

        foreach (var item in collection)
        {
            var value = func.Invoke(item);
            if (maxItem != null && !(value.CompareTo(maxValue) > 0))
            {
                continue;
            }
            maxValue = value;
            maxItem = item;
        }
        return maxItem;
    }


    /// <summary>
    /// Replaces a word with the matching case
    /// </summary>
    public static string ReplaceWord(this string replacein, string oldvalue, string newvalue)
    {
        // oldvalue is used as a regular expression, unescaped, and \b limits matches to whole
        // words. Matching is case-sensitive, and newvalue may contain $ substitutions. "cat
        // catalog" with "cat" → "dog" gives "dog catalog".
        return Regex.Replace(replacein, @"\b" + oldvalue + @"\b", newvalue);
    }

    /// <summary>
    /// Finds the value between two strings
    /// </summary>
    public static string Between(this string src, string findfrom, string findto)
    {
        int s = src.IndexOf(findfrom);
        // findto is searched only after the end of findfrom, so "a[b]c" with "[" and "]" gives
        // "b". A missing delimiter gives "".
        int e = s < 0 ? -1 : src.IndexOf(findto, s + findfrom.Length);

        if (s < 0 || e < 0)
        {
            return "";
        }
        return src.Substring(s + findfrom.Length, e - s - findfrom.Length);
    }

    /// <exception cref="ArgumentNullException"></exception>
    public static string? EncryptString(this string plainText, string sharedSecret)
    {
        if (string.IsNullOrEmpty(plainText))
        {
            throw new ArgumentNullException(nameof(plainText));
        }
        if (string.IsNullOrEmpty(sharedSecret))
        {
            throw new ArgumentNullException(nameof(sharedSecret));
        }

        string? outStr = null;
        Aes? aesAlg = null;
        try
        {
            // Key and IV are drawn in this order from one derivation stream, and DecryptString
            // must use the same secret, salt, iteration count, hash and order to reproduce them.
            var key = new Rfc2898DeriveBytes(sharedSecret, _salt, 1000,HashAlgorithmName.SHA1);
            aesAlg = Aes.Create();
            // KeySize and BlockSize are in bits, so dividing by 8 gives byte counts: 32 key bytes
            // and 16 IV bytes with the Aes defaults.
            aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
            aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
            using var msEncrypt = new MemoryStream();
            // The writers must be disposed before msEncrypt is read. Disposing flushes the final
            // padded block, and without it the Base64 output would be truncated.
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            using (var swEncrypt = new StreamWriter(csEncrypt))
            {
                swEncrypt.Write(plainText);
            }

            outStr = Convert.ToBase64String(msEncrypt.ToArray());
        }
        finally
        {
            // Clear runs on every path, including when derivation or encryption throws.
            aesAlg?.Clear();
        }

        return outStr;
    }

    public static string? DecryptString(this string cipherText, string sharedSecret)
    {

        if (string.IsNullOrEmpty(cipherText))
        {
            throw new ArgumentNullException(nameof(cipherText));
        }
        if (string.IsNullOrEmpty(sharedSecret))
        {
            throw new ArgumentNullException(nameof(sharedSecret));
        }

        Aes? aesAlg = null;
        string? plaintext = null;
        try
        {
                // Any exception in this block, such as invalid Base64 or a padding error from a
                // wrong secret, is swallowed, and the method returns null instead of throwing.
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt, 1000, HashAlgorithmName.SHA1);
                aesAlg = Aes.Create();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText));
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                {

                    // The reader decodes the bytes written by EncryptString's StreamWriter back
                    // into the original text.
                    plaintext = srDecrypt.ReadToEnd();
                }
            }
        	catch
        	{
                // ignored
            }
        finally
        {
            aesAlg?.Clear();
        }

        return plaintext;
    }
}
