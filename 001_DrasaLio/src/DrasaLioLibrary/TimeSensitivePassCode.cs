using OtpNet;

namespace DrasaLio.Library
{
    /// <summary>
    /// Time based one time passwords (TOTP, RFC 6238) for two factor authentication:
    /// the preshared key is shared with the user's authenticator app as Base32.
    /// </summary>
    public static class TimeSensitivePassCode
    {
        /// <summary>
        /// Number of 30 second steps before and after the current one that are still accepted (clock drift)
        /// </summary>
        private const int ALLOWED_STEPS = 1;

        public static string GeneratePresharedKey()
        {
            return Base32Encoding.ToString(KeyGeneration.GenerateRandomKey(20));
        }

        /// <summary>
        /// The one time passwords that are valid now for the given preshared key
        /// </summary>
        public static List<string> GetListOfOTPs(string presharedKey)
        {
            var otps = new List<string>();
            if (string.IsNullOrWhiteSpace(presharedKey))
            {
                return otps;
            }
            byte[] key;
            try
            {
                key = Base32Encoding.ToBytes(presharedKey.Trim());
            }
            catch (ArgumentException)
            {
                return otps;
            }
            var totp = new Totp(key);
            var now = DateTime.UtcNow;
            for (int step = -ALLOWED_STEPS; step <= ALLOWED_STEPS; step++)
            {
                otps.Add(totp.ComputeTotp(now.AddSeconds(step * 30)));
            }
            return otps;
        }
    }
}
