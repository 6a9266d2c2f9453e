/*
 * Builds and reads activation codes that pack a registration number, license type, seat count and
 * expiry into 25 letters. The letters are shifted against a serial-number key and followed by a
 * 5-letter checksum. Each field holds a length letter counting down from 'Z', then base-26
 * letters, then random filler. CreateActivationCode pads the fields and calls Encode, while each
 * Get...FromActivation method calls Decode and slices its own field at fixed offsets. Decode
 * returns an empty string when the checksum does not match, and the getters then fall back to an
 * empty string or zero.
 */
using System.Text;
using System;

namespace DrasaLio.Licensing;

public static class LicenseParser
{
    /// <summary>
    /// Expiry is stored as a count of days from this date.
    /// </summary>
    const string BASE_EXPIRY = "2000-01-01";

    /// <summary>
    /// Start offsets and widths of the fields in the 25-letter decoded string.
    /// </summary>
    const int PRODUCT_CODE_START = 0;
    const int PRODUCT_CODE_LEN = 5;

    const int REGISTRATION_START = 5;
    const int REGISTRATION_LEN = 7;

    const int LEVEL_START = 12;
    const int LEVEL_LEN = 3;

    const int LICENSES_START = 15;
    const int LICENSES_LEN = 5;

    const int EXPIRY_START = 20;
    const int EXPIRY_LEN = 5;

    const int CHECKSUM_START = 25;
    const int CHECKSUM_LEN = 5;

    #region Public Interface

    public static string GetRegistrationFromActivation(string activationCode, string serialNumber)
    {
        string result = Decode(activationCode, serialNumber);
        var registrationNumber = "";
        if (!string.IsNullOrEmpty(result))
        {
            // Rebuilds the registration number as the letter prefix followed by the numeric
            // suffix, in the same split that CreateActivationCode makes.
            var prefix = GetStringFromActivation(result.Substring(PRODUCT_CODE_START, PRODUCT_CODE_LEN));
            var suffix = Convert.ToString(GetNumberFromActivation(result.Substring(REGISTRATION_START, REGISTRATION_LEN)));
            registrationNumber = prefix + suffix;
        }
        return registrationNumber;
    }

    public static LicenseType GetLicenseTypeFromActivation(string activationCode, string serialNumber)
    {
        string result = Decode(activationCode, serialNumber);
        var value = 0;
        if (!string.IsNullOrEmpty(result))
        {
            // The decoded number is cast straight to LicenseType; a failed decode gives 0.
            value = GetNumberFromActivation(result.Substring(LEVEL_START, LEVEL_LEN));
        }
        return (LicenseType)value;
    }

    public static int GetSeatsFromActivation(string activationCode, string serialNumber)
    {
        string result = Decode(activationCode, serialNumber);
        var value = 0;
        if (!string.IsNullOrEmpty(result))
        {
            value = GetNumberFromActivation(result.Substring(LICENSES_START, LICENSES_LEN));
        }
        return value;
    }

    public static DateTime GetExpiryFromActivation(string activationCode, string serialNumber)
    {
        string result = Decode(activationCode, serialNumber);
        var value = 0;
        if (!string.IsNullOrEmpty(result))
        {
            value = GetNumberFromActivation(result.Substring(EXPIRY_START, EXPIRY_LEN));
        }
        // A failed decode gives 0 days, which yields the base date itself.
        return DateTime.Parse(BASE_EXPIRY) + TimeSpan.FromDays(value);
    }

    public static string CreateActivationCode(string registrationNumber, string serialNumber, LicenseType type, int seats, DateTime expiry)
    {
        TimeSpan ts = expiry - DateTime.Parse(BASE_EXPIRY);
        int expiryDays = ts.Days;
        string prefix = "";
        int suffix = 0;
        // The registration number is split at its first digit, so "AB123" gives prefix "AB" and
        // suffix 123. With no digit the prefix stays empty and the suffix stays 0.
        if (registrationNumber != string.Empty)
        {
            char[] characters = registrationNumber.ToCharArray();
            for (int i = 0; i < characters.Length; i++)
            {
                if (char.IsDigit(characters[i]))
                {
                    prefix = registrationNumber.Substring(0, i);
                    suffix = Convert.ToInt32(registrationNumber.Substring(i));
                    break;
                }
            }
        }
        // Fields are appended in the order and widths of the offset constants: 5+7+3+5+5 = 25
        // letters.
        StringBuilder value = new StringBuilder();
        value.Append(GetPaddedString(prefix, 5));
        value.Append(GetPaddedNumber(suffix, 7));
        value.Append(GetPaddedNumber((int)type, 3));
        value.Append(GetPaddedNumber(seats, 5));
        value.Append(GetPaddedNumber(expiryDays, 5));
        return Encode(value.ToString(), serialNumber);
    }

    public static bool IsActivationValid(string activationCode)
    {
        string strCode = activationCode.Replace("-", "");
        // Only the checksum is tested, recomputed from the first 25 letters once the dashes are
        // removed, so no key is needed.
        var checkSum = GetCheckSum(strCode.Substring(0, CHECKSUM_START));
        return checkSum == strCode.Substring(CHECKSUM_START, CHECKSUM_LEN);
    }

    #endregion

    #region Private Methods

    private static string GetStringFromActivation(string value)
    {
        // The first letter gives the payload length as 'Z' minus that letter, so 'X' means 2. The
        // letters after the payload are filler.
        char len = Convert.ToChar(value.Substring(0, 1));
        var count = Convert.ToInt32('Z') - Convert.ToInt32(len);
        return value.Substring(1, count);
    }

    private static int GetNumberFromActivation(string value)
    {
        // Letters are read as base-26 digits with 'A' as 0 and the most significant first, so "BC"
        // is 1*26+2 = 28.
        var digits = GetStringFromActivation(value).ToCharArray();
        double base26Value = 0;
        int numDigits = digits.Length;
        for (int i = numDigits - 1; i >= 0; i--)
        {
            char digit = digits[i];
            var power = Math.Pow(26, numDigits - i - 1);
            base26Value = base26Value + (Convert.ToInt16(digit) - Convert.ToInt16('A')) * power;
        }
        return Convert.ToInt32(base26Value);
    }

    private static string GetPaddedString(string value, int length)
    {
        // Random letters follow the payload to fill the field. The first character is the length
        // marker, so payload letters beyond length-1 are cut off.
        var strRandom = value + GetRandomString(length - 1);
        char c = Convert.ToChar(Convert.ToInt16('Z') - value.Length);
        return c + strRandom.Substring(0, length - 1);
    }

    private static string GetPaddedNumber(int value, int length)
    {
        string pad = GetBase26Value(value);
        return GetPaddedString(pad, length);
    }

    private static string GetBase26Value(int value)
    {
        StringBuilder strBase26 = new StringBuilder();
        double n = value;
        // Digits are emitted from 26^5 down, skipping only the leading powers larger than value.
        // So 28 gives "BC", and 0 gives an empty payload that reads back as 0.
        for (double power = 5; power >= 0; power--)
        {
            double factor = Math.Pow(26, power);
            if (factor <= value)
            {
                var digit = Convert.ToInt16(Math.Floor(n / factor));
                strBase26.Append(Convert.ToChar(Convert.ToInt16('A') + digit));
                n -= digit * factor;
            }
        }
        if (n > 0)
        {
            strBase26.Append(Convert.ToChar(Convert.ToInt16('A') + Convert.ToInt16(n)));
        }
        return strBase26.ToString();
    }

    private static string GetRandomString(int length)
    {
        Random rnd = new Random();
        StringBuilder strRandom = new StringBuilder();
        for (int i = 0; i < length; i++)
            strRandom.Append(Convert.ToChar(rnd.Next(Convert.ToInt16('A'), Convert.ToInt16('Z'))));
        return strRandom.ToString();
    }

    private static string GetCheckSum(string value)
    {
        // The CRC16 is written in decimal, right-padded with '9' to six digits, and stored like a
        // number field in 5 letters; for example 1234 becomes 123499.
        return GetPaddedNumber(Convert.ToInt32(Convert.ToString(Library.CRC16.ComputeChecksum(value)).PadRight(6, '9')), 5);
    }

    #endregion

    #region Encode/Decode

    public static string Encode(string value, string key)
    {
        // The trimmed key is repeated ten times and indexed by position, so it needs at least 3
        // characters to cover a 25-letter value.
        StringBuilder strRepeatKey = new StringBuilder().Insert(0, key.Trim(), 10);
        char[] arrKey = strRepeatKey.ToString().ToCharArray();
        char[] arrValue = value.Trim().ToCharArray();

        var strEncoded = new StringBuilder();
        
        int newChar;
        for (int i = 0; i < arrValue.Length; i++)
        {
            char c = arrValue[i];
            char k = arrKey[i];
            // Each letter shifts by its key letter: for c='A' and k='A', calc = 65+65-130+2 = 2,
            // giving 'C'. Decode's inverse on 'C' gives -130, which maps back to 'A'.
            var calc = Convert.ToInt16(c) + Convert.ToInt16(k) - 2 * Convert.ToInt16('A') + 2;
            if (calc < 0)
            {
                // Negative sums are brought into the range 0..25, because C# % keeps the sign of
                // the dividend.
                newChar = (26 - Math.Abs(calc) % 26) % 26;
            }
            else
            {
                newChar = calc % 26;
            }
            char newValue = Convert.ToChar(newChar + Convert.ToInt16('A'));
            strEncoded.Append(newValue);
        }

        var encodedString = strEncoded.ToString();
        // The checksum covers the encoded letters, which is what Decode and IsActivationValid
        // recompute.
        var checkSum = GetCheckSum(encodedString);
        var finalString = encodedString + checkSum;

        // Splits the 30 letters into six dash-separated groups of five; the constants reused here
        // serve only as the offsets 15, 20 and 25.
        return finalString.Substring(0, 5) + "-" + finalString.Substring(5, 5) + "-" + finalString.Substring(10, 5) + "-" + finalString.Substring(LICENSES_START, 5) + "-" + finalString.Substring(EXPIRY_START, 5) + "-" + finalString.Substring(CHECKSUM_START, 5);
    }

    public static string Decode(string value, string key)
    {
        string strCode = value.Replace("-", "").Trim();
        StringBuilder strRepeatKey = new StringBuilder().Insert(0, key.Trim(), 10);
        char[] arrKey = strRepeatKey.ToString().ToCharArray();

        var strDecoded = new StringBuilder();
        
        // The last five letters are the checksum. On a mismatch the loop is skipped and an empty
        // string is returned.
        string strCheckSum = strCode.Substring(strCode.Length - CHECKSUM_LEN);
        string strValue = strCode.Substring(0, strCode.Length - CHECKSUM_LEN);
        string compareCheckSum = GetCheckSum(strValue);

        char[] arrValue = strValue.ToCharArray();
        if (strCheckSum == compareCheckSum)
        {
            int newChar;
            for (int i = 0; i < strValue.Length; i++)
            {
                char c = arrValue[i];
                char k = arrKey[i];
                var calc = Convert.ToInt16(c) - Convert.ToInt16(k) - 2 * Convert.ToInt16('A') - 2;
                if (calc < 0)
                {
                    newChar = (26 - Math.Abs(calc) % 26) % 26;
                }
                else
                {
                    newChar = calc % 26;
                }
                char newValue = Convert.ToChar(newChar + Convert.ToInt16('A'));
                strDecoded.Append(newValue);
            }
        }
        return strDecoded.ToString();
    }

    #endregion
}
