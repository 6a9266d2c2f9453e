/*
 * Carries a user's old and new password as one request body.
 */
namespace DrasaLio.Web
{
    public class ChangePasswordModel
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
