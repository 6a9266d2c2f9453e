using DrasaLio.ConfigurationManager;
using DrasaLio.Mail;

namespace DrasaLio.Web;

/// <summary>
/// The e-mail settings of a user. The password never leaves the server: the client gets a placeholder
/// and sends it back unchanged unless the user typed a new password.
/// </summary>
public class EmailSettingsModel : WrapperBase<IEmailSettings>
{
    public const string PasswordPlaceholder = "PLACEHOLDER_PASSWORD";

    public EmailSettingsModel(IEmailSettings underlyingmodel) : base(underlyingmodel)
    {
        PasswordStore = string.IsNullOrEmpty(underlyingmodel.Password) ? string.Empty : PasswordPlaceholder;
    }

    public EmailSettingsModel()
    {
    }

    public override void SetModelProperties(IEmailSettings underlyingmodel)
    {
        base.SetModelProperties(underlyingmodel);
        if (PasswordStore != PasswordPlaceholder)
        {
            underlyingmodel.Password = PasswordStore;
        }
    }

    public string Address { get; set; }
    public string Name { get; set; }
    public string ServerAddress { get; set; }
    public int Port { get; set; }
    public bool UseSSL { get; set; }
    public string UserName { get; set; }
    public MailTransportType TransportType { get; set; }
    public string PasswordStore { get; set; }
    public bool GlobalDefaultSettings { get; set; }
    public bool HasDefaultSettings { get; set; }
}
