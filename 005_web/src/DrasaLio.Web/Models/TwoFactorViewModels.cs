/*
 * Carries a one-time password, a pre-shared key and the enabled flag for two-factor
 * authentication.
 */
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Web
{
    public class TwoFactorAuthModel
    {
        /// <summary>
        /// Minimum and maximum length are both 6, so validation accepts exactly six characters.
        /// </summary>
        [StringLength(6,MinimumLength =6)]
        public string Otp { get; set; }
        public string Psk { get; set; }
        public bool Enabled { get; set; }


    }
}
