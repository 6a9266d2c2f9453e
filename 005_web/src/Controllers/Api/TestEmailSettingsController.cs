/*
 * Sends a test email using the mail settings posted by the client. The password comes either from
 * the request or, when the client sends the fixed literal value, from the current user's saved
 * email settings. A Mail object is built from the settings, addressed to the sender's own address
 * and sent with a localized subject and body. Any failure while building or sending returns 400
 * with the exception message.
 */
using DevExpress.Dashboard.Model;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class TestEmailSettingsController : SQBaseApiController
    {
        Localization.ILocalizer _localizer;
        Security.ISecurity _security;

        public TestEmailSettingsController(Security.ISecurity security, Localization.ILocalizer localizer)
        {
            _security = security;
            _localizer = localizer;
        }

        [HttpPost]
        public IActionResult Post(EmailSettingsModel emailSettings)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });
     
            try
            {
                //get the cached password which is kept in local storage so it doesn't appear inse network traffic.
                string actualPassword = "";
                // Any other value is used as the password exactly as sent.
                if (emailSettings.PasswordStore != "PLACEHOLDER_PASSWORD")
                {
                    actualPassword = emailSettings.PasswordStore;
                }
                else
                {
                    // The stored password is read from the settings kept under the current user's
                    // name.
                    actualPassword = UserSettings[_security.CurrentUser.Name].Email.Password;
                }
                Mail.Mail ml = new DrasaLio.Mail.Mail(emailSettings.Address, emailSettings.Name, emailSettings.ServerAddress, emailSettings.Port, emailSettings.UseSSL, emailSettings.UserName, actualPassword, emailSettings.TransportType);

                // The subject is the application name followed by the localized test subject text.
                ml.Subject=ProjectSettings.ApplicationName + " " + _localizer.LanguageResources["TEST_EMAIL_SUBJECT"];
                ml.Body=_localizer.LanguageResources["TEST_EMAIL_BODY"];
                // The test message goes to the same address it is sent from.
                ml.To.Add(emailSettings.Address);

                ml.Send();
                // On success the posted settings are echoed back in a 201 response.
                return CreatedAtAction("Post", new { email = emailSettings.Address }, emailSettings);
            }
            catch(Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
