/*
 * Deletes a report template by its Guid, and only users in the administrator role may do it. The
 * template is looked up before the role is checked, so an unknown id gives 404 to any caller. A
 * known id gives a non-administrator a 400 with a fixed English message.
 */
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using System;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class DeleteTemplateController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ILocalizer _localizer;
        private readonly ISecurity _security;

        public DeleteTemplateController(IReportEngine reportengine, ILocalizer localizer, ISecurity security)
        {
            _reportengine = reportengine;
            _localizer = localizer;
            _security = security;
        }

        // POST: api/DeleteTemplate/5
        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                IdentityHelper.Signout(this));

            ITemplate template = _reportengine.Templates[id];
            if (template == null)
                return NotFound();

            // A rejected caller gets BadRequest rather than Forbid here, so clients see status 400
            // with this text instead of 403.
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                return BadRequest("The current user doesn't have permission to delete templates");

            // The return value of Remove is ignored, so the caller gets 201 once the template has
            // been found and the role check has passed.
            _reportengine.Templates.Remove(template);

            return CreatedAtAction("Post", new { id }, id);
        }
    }
}
