using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace DrasaLio.Web
{
    /// <summary>
    /// A RESTful service to provide Tag models for transmission to a client.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class TagsController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly Security.ISecurity _security; 
        private readonly ILogger _logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="TagsController" /> class.
        /// </summary>
        /// <param name="reportengine">The report engine.</param>
        public TagsController(IReportEngine reportengine, Security.ISecurity security, ILogger<TagsController> logger)
        {
            _reportengine = reportengine;
            _security = security;
            _logger = logger;
        }
        /// <summary>
        /// Retrieves tags
        /// </summary>
        /// <returns>A collection of <see cref="TagModel" />.</returns>
        public IEnumerable<TagModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            Dictionary<Guid, TagModel> Tags = new Dictionary<Guid, TagModel>();
            List<Tag> TagItems = _reportengine.Tags.Where(CanCurrentUserSee).ToList();
            foreach (Tag tag in TagItems)
            {
                if (tag != null)
                {
                    TagModel model = new TagModel(tag);
                    Tags.Add(tag.ID, model);
                    model.ContainingReports = _reportengine.Reports.GetReportsForTag(tag).Select(x => x.Name).ToList();
                }
            }

            return Tags.Values;
        }

        /// <summary>
        /// Retrieves a tag
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>Returns a <see cref="TagModel" />.</returns>
        /// <remarks>
        /// A result of 404 is returned if the tag is not found.
        /// </remarks>
        [HttpGet("{id}")]
        public ActionResult<TagModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            ITag item = _reportengine.Tags.Where(x => x.ID == id && CanCurrentUserSee(x)).SingleOrDefault();
            if (item == null)
                return NotFound();
            TagModel model = new TagModel(item);
            return model;
        }

        /// <summary>
        /// Adds or updates a tag
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>IActionResult.</returns>
        /// <remarks>
        /// 401 is returned if the current logged in user doesn't have access to edit tags.
        /// 400 is returned if there was a problem saving the tag.
        /// </remarks>
        [HttpPost]
        public IActionResult Post(TagModel tag)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.TagEditorResourceName, _security, ProjectSettings))
                return Forbid();
            try
            {
                Tag Tag = _reportengine.Tags.Where(x => x.ID == Guid.Parse(tag.ID)).SingleOrDefault();
                if (Tag != null && !CanCurrentUserSee(Tag))
                    return Forbid();
                if (Tag == null)
                {
                    _logger.InfoFormat("Creating new tag {0} ({1}) for user {2}", tag.Name, tag.ID, _security.CurrentUser.Name);
                    Tag = new Tag() { ID = Guid.Parse(tag.ID) };
                    Tag.SetReferences(_security);
                    //this is a new item, add it to the collection of tags.  we don't have to do this for reports
                    //because when an item is saved, and if it's not already found in the database, it is inserted
                    _reportengine.Tags.Add(Tag);
                }
                var permissions = tag.Permissions.Select(x => new DrasaLio.Security.Permission(_security.Roles[Guid.Parse(x.Role)], x.Access)).ToList();


                if (string.IsNullOrEmpty(tag.ParentTag))
                    tag.SetModelProperties(Tag, permissions, null, _security);
                else
                    tag.SetModelProperties(Tag, permissions, _reportengine.Tags.Where(x => x.ID == Guid.Parse(tag.ParentTag)).SingleOrDefault(), _security);

                //update the tenant of a tag depending if the user is an administrator
                var IsAdmin = _security.CurrentUser.IsInRole(_security.AdministratorRole);
                if (!IsAdmin && ProjectSettings.SupportTenants)
                    Tag.Tenant = _security.CurrentUser.Tenants[0];

                if (Tag.CanUserAccess())   //probably don't need to run this but do it anyway
                    _reportengine.Tags.SaveItem(Tag);

                return CreatedAtAction(nameof(Get), new { id = tag.ID }, tag.ID);
            }
            catch(Exception e)
            {
                _logger.Error(e.ToString());
                return BadRequest();
            }
        }

        private bool CanCurrentUserSee(Tag t)
        {
            if (_security.CurrentUser.IsInRole(_security.AdministratorRole))
                return true;
            if (ProjectSettings.SupportTenants && !(t.Tenant == null || _security.CurrentUser.HasTenant(t.Tenant)))
                return false;
            return t.CanUserAccess();
        }
    }
}
