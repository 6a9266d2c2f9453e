/*
 * Toggles one drilldown key for the current user and keeps the set of expanded keys in the session
 * cache for five minutes. Each POST adds the key if it is absent and removes it if it is present,
 * so repeated calls flip the same key on and off.
 */
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class DrilldownController : SQBaseApiController
    {
        private readonly ILocalizer _localizer;

        public DrilldownController(ILocalizer localizer)
        {
            _localizer = localizer;
        }

        // POST: api/Drilldown
        [HttpPost]
        public IActionResult Post([FromBody] string togglekey)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));
            try
            {
                Guid reportId = RequestHelper.GetContextPropertyValue<Guid>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.CurrentReport);
                var drillDownValues = RequestHelper.GetContextPropertyValue<List<string>>(SessionCache, HttpContext.RequestServices, User.Identity, ContextPropertyTypes.DrilldownValues);
                // With no stored list, which is the first toggle or the case after the 300-second
                // expiry, the toggle starts from an empty set.
                if (drillDownValues == null)
                    drillDownValues = new List<string>();

                // This is a toggle on a string key, compared case-sensitively. From ["A"], posting
                // "B" gives ["A","B"], and posting "A" then gives ["B"]. Because a present key is
                // never added again, the list holds no duplicates that this method created.
                if (drillDownValues.Contains(togglekey))
                    drillDownValues.Remove(togglekey);
                else
                    drillDownValues.Add(togglekey);

                // Writing the list back resets its expiry to 300 seconds, so the expanded state
                // lasts as long as the user keeps toggling within five minutes.
                RequestHelper.SetContextPropertyValue<List<string>>(SessionCache, User.Identity, drillDownValues, ContextPropertyTypes.DrilldownValues, expiryseconds: 300);

                return CreatedAtAction("Post", new { togglekey }, togglekey);
            }
            catch (System.Exception e)
            {
                // Any failure gives a 400 with the localized DRILLDOWN_ERROR text followed by the
                // exception message.
                return BadRequest(_localizer.LanguageResources["DRILLDOWN_ERROR"] + ": " + e.Message);
            }
        }

    }
}
