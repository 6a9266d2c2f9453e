using System.Text;

namespace DrasaLio.Library
{
    public static class SecurityFunctions
    {
        /// <summary>
        /// The secret with which user tokens and encrypted query strings ("enc" parameter) are encrypted
        /// </summary>
        private const string SHARED_SECRET = "DrasaLio.SecurityFunctions";

        private const char TOKEN_SEPARATOR = '\n';

        private const int MINIMUM_PASSWORD_LENGTH = 8;

        /// <summary>
        /// Checks whether a password is strong enough: at least 8 characters and not made of one kind
        /// of character only (letters, digits, other characters).
        /// </summary>
        /// <returns>false when the password is weak</returns>
        public static bool CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < MINIMUM_PASSWORD_LENGTH)
            {
                return false;
            }
            var kinds = 0;
            if (password.Any(char.IsLetter)) kinds++;
            if (password.Any(char.IsDigit)) kinds++;
            if (password.Any(c => !char.IsLetterOrDigit(c))) kinds++;
            return kinds > 1;
        }

        /// <summary>
        /// Decrypts the value of an encrypted query string parameter to the query string it holds
        /// </summary>
        public static string DecryptQueryString(string encryptedQueryString)
        {
            if (string.IsNullOrWhiteSpace(encryptedQueryString))
            {
                return string.Empty;
            }
            return FromUrlSafe(encryptedQueryString).DecryptString(SHARED_SECRET) ?? string.Empty;
        }

        /// <summary>
        /// Creates a token that holds the user's credentials, for use in the token parameter of an url
        /// </summary>
        public static string GenerateUserToken(string username, string password)
        {
            var encrypted = (username + TOKEN_SEPARATOR + password).EncryptString(SHARED_SECRET);
            return encrypted.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string GetUserNameFromToken(string token)
        {
            var credentials = DecryptToken(token);
            var separator = credentials.IndexOf(TOKEN_SEPARATOR);
            return separator < 0 ? string.Empty : credentials.Substring(0, separator);
        }

        public static string GetPasswordFromToken(string token)
        {
            var credentials = DecryptToken(token);
            var separator = credentials.IndexOf(TOKEN_SEPARATOR);
            return separator < 0 ? string.Empty : credentials.Substring(separator + 1);
        }

        private static string DecryptToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return string.Empty;
            }
            return FromUrlSafe(token).DecryptString(SHARED_SECRET) ?? string.Empty;
        }

        /// <summary>
        /// Base64 from its url safe form (- and _ for + and /, no padding); a + that arrived as a space is restored
        /// </summary>
        private static string FromUrlSafe(string value)
        {
            var base64 = new StringBuilder(value.Trim().Replace(' ', '+').Replace('-', '+').Replace('_', '/'));
            while (base64.Length % 4 != 0)
            {
                base64.Append('=');
            }
            return base64.ToString();
        }
    }
}
