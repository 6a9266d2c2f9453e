using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Web.Models
{
    /// <summary>
    /// The model behind the password reset page
    /// </summary>
    public class ResetPasswordModel
    {
        public string User { get; set; }

        public string ReturnToken { get; set; }

        [DataType(DataType.Password)]
        public string Password { get; set; }

        [DataType(DataType.Password)]
        public string ConfirmPassword { get; set; }
    }
}
