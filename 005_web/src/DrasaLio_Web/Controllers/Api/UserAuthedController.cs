/*
 * Tells the client whether the caller's identity belongs to a logged-in user. It returns 200 when
 * it does, and 400 when it does not or when any check throws. The action allows anonymous access,
 * so unauthenticated callers get this answer instead of being challenged.
 */
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using System;

namespace DrasaLio.Web
{
    [ApiController]
    public class UserAuthedController : SQBaseApiController
    {
        [Route("api/[controller]")]
        [AllowAnonymous]
        [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Get()
        {
            try
            {
                RequestHelper.SetRequestContext(SessionCache, this.Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

                //don't prevent tenant change here, because we are setting tenant already
                if (!String.IsNullOrEmpty(User.Identity.Name) && RequestHelper.UserLoggedIn(this.Security, User.Identity.Name))
                {
                    // The identity must have a non-empty name, and RequestHelper.UserLoggedIn must
                    // confirm it.
                    return Ok();
                }
                else
                {
                    return BadRequest();
                }
            }
            catch (Exception ex)
            {
                return BadRequest();
            }

        }
    }
}
