/*
 * Removes one tag, found by its GUID, from the report engine's tag collection. Before that it sets
 * up the request context and checks that the current user has tag-editor access.
 */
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
    public class DeleteTagController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;

        public DeleteTagController(IReportEngine reportengine, ISecurity security)
        {
            _reportengine = reportengine;
            _security = security;
        }

        // POST: api/DeleteTag/5
        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            try
            {

                RequestHelper.SetRequestContext(SessionCache, this.Security, this.User.Identity, () =>
                    IdentityHelper.Signout(this));

                // The access check runs before the tag lookup, so a user without tag-editor access
                // gets Forbid even for an id that matches no tag.
                if (!SecurityResources.CurrentUserHasAccess(SecurityResources.TagEditorResourceName, _security, this.ProjectSettings))
                    return this.Forbid();

                Tag tag = _reportengine.Tags[id];
                if (tag == null)
                    return NotFound();

                // A successful Remove echoes the id back in a created-style response, and a false
                // return gives BadRequest. Any exception in the block also ends as BadRequest, not
                // a server error.
                if (_reportengine.Tags.Remove(tag))
                    return CreatedAtAction("Post", new { id }, id);
                else
                    return BadRequest();

            }
            catch (System.Exception e)
            {
                return BadRequest();
            }
        }
    }
}
