namespace DrasaLio.Web.Models
{
    /// <summary>
    /// The model behind the two factor authentication page
    /// </summary>
    public class MFAModel
    {
        public string User { get; set; }

        public string TwoFactorAuthToken { get; set; }
    }
}
