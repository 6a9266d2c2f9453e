using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{

    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ResetCacheExpiryController : SQBaseApiController
    {
        [AllowAnonymous]
        [Route("api/[controller]")]
        public IActionResult Get()
        {
            try
            {
                RequestHelper.SetManualRequestContext(SessionCache, Security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => IdentityHelper.Signout(this));

                System.Guid reportID = RequestHelper.GetContextPropertyValue<System.Guid>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport);
                var report = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, reportID);

                return Ok();
            }
            catch (System.Exception)
            {
                return Ok();
            }
        }
    }
}
