using DrasaLio.Localization;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{
    /// <summary>
    /// This is a low security API endpoint used to retrieve a list of localization resources.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class LanguageResourcesController : SQBaseApiController
    {
        private readonly ILocalizer _localizer;

        /// <summary>
        /// This constructor is called by the dependency injection system
        /// </summary>
        /// <param name="localizer">This is a parameter that is passed to the endpoint using dependency injection.</param>
        public LanguageResourcesController(ILocalizer localizer)
        {
            _localizer = localizer;
        }

        /// <summary>
        /// Returns the localization resources
        /// </summary>
        /// <returns>Return an array of string pairs that map string resource names to strings in the user's language if appropriate</returns>
        public IEnumerable<KeyValuePair<string, string>> Get()
        {
            //Identity management
            if (User.Identity is System.Security.Claims.ClaimsIdentity)
                RequestHelper.SetManualRequestContext(SessionCache, Security, IdentityHelper.GetUserID(User.Identity), IdentityHelper.GetSessionID(User.Identity), () => IdentityHelper.Signout(this));
            var resourcesList = _localizer.LanguageResources.GetAllResources().ToList();
            return resourcesList;
        }
    }
}
