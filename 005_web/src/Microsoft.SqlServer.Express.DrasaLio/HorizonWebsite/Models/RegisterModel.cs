using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Web.Models
{
    /// <summary>
    /// The model behind the registration page
    /// </summary>
    public class RegisterModel
    {
        [Required]
        [EmailAddress]
        public string EmailAddress { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string Company { get; set; }

        public string Contact { get; set; }

        public string Phone { get; set; }
    }
}
