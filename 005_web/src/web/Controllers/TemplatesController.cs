using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Security.Claims;

namespace DrasaLio.Web
{
    /// <summary>
    /// A RESTful service to provide Template models for transmission to a client.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class TemplatesController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatesController"/> class.
        /// </summary>
        /// <param name="reportengine">The report engine.</param>
        /// <param name="logger">The logger.</param>
        public TemplatesController(IReportEngine reportengine, ILogger<TemplatesController> logger)
        {
            _reportengine = reportengine;
            _logger = logger;
        }

        /// <summary>
        /// Retrieves a template
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>Returns a <see cref="TemplateModel" />.</returns>
        /// <remarks>
        /// A result of 404 is returned if the template is not found.
        /// </remarks>
        [HttpGet("{id}")]
        public ActionResult<TemplateModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            ITemplate template = _reportengine.Templates.Where(x => x.ID == id).SingleOrDefault();
            if (template == null)
            {
                _logger.Error("Failed getting template for ID: " + id);
                return NotFound();
            }
            try
            {
                return new TemplateModel(template, UserSettings[User.Identity.Name]);
            }
            catch(Exception e)
            {
                _logger.Error(e.ToString());
                throw;
            }
        }
        
        /// <summary>
        /// Clones a template
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>IActionResult.</returns>
        /// <remarks>
        /// 400 is returned if there was a problem cloning the template.
        /// </remarks>
        [HttpPost]
        public IActionResult Post(ReportCopyModel model)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            ITemplate original = _reportengine.Templates[model.ID];
            if (original == null)
            {
                _logger.Error("Template not found with ID: " + model.ID);
                return BadRequest();
            }
            ITemplate templatecopy = _reportengine.Templates.CopyTemplate(original, model.NewName);
            return CreatedAtAction(nameof(Get), new { id = templatecopy.ID }, templatecopy.ID);
        }
    }
}
