using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Web.Models
{
    /// <summary>
    /// The model behind the forgotten password page
    /// </summary>
    public class ForgotPasswordModel
    {
        [Required]
        public string Username { get; set; }
    }
}
