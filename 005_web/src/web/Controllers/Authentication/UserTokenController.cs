/*
 * Exchanges HTTP Basic credentials for a user token, and the caller does not need to be signed in
 * first. Get reads the Authorization header, strips the Basic prefix and passes the Base64 part to
 * GenerateTokenForCredentials. That method decodes the part as ISO-8859-1, splits the user name
 * from the password at the first colon and asks SecurityFunctions for a token. A missing or
 * non-Basic header answers 400, and so does any exception.
 */
using DrasaLio.Library;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Text;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class UserTokenController : SQBaseApiController
    {
        public UserTokenController()
        {
        }

        [AllowAnonymous]
        // GET api/usertoken
        public IActionResult Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            try
            {
                string authHeader = Request.Headers["Authorization"];
                if (authHeader != null && authHeader.StartsWith("Basic"))
                {
                    // Extract credentials
                    string encodedUsernamePassword = authHeader.Substring("Basic ".Length).Trim();
                    var tokenstring = GenerateTokenForCredentials(encodedUsernamePassword);                    
                    return Ok(tokenstring);
                }
            }
            catch (Exception)
            {
                return BadRequest();
            }

            return BadRequest();
        }        

        private static string GenerateTokenForCredentials(string credentials)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("iso-8859-1");
                credentials = encoding.GetString(Convert.FromBase64String(credentials));

                // The split happens at the first colon only, so a password may itself contain
                // colons. With no colon, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException, which Get's catch turns into a 400.
                int separator = credentials.IndexOf(':');
                string username = credentials.Substring(0, separator);
                string password = credentials.Substring(separator + 1);
                return SecurityFunctions.GenerateUserToken(username, password);
            }

            catch (FormatException)
            {
                // Input that is not valid Base64 yields an empty string, and Get still returns
                // that with 200.
                return string.Empty;
            }
        }
    }
}
