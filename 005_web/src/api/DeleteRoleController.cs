/*
 * Deletes a security role by ID, allowed for administrators, and for tenant administrators when
 * the project supports tenants. Rights are checked before the lookup. A missing role answers 404
 * and a refused DeleteItem answers 400.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.ConnectionManagement;

namespace DrasaLio.Web
{
	[ApiController]
	[Route("api/[controller]")]
	[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
	public class DeleteRoleController : SQBaseApiController
	{
		private readonly ISecurity _security;
		private readonly IDataDictionary _datadictionary;
		private readonly IConnectionManager _connectionmanager;
		private readonly IReportEngine _reportengine;

		public DeleteRoleController(ISecurity security, IDataDictionary datadictionary, IConnectionManager connectionmanager, IReportEngine reportengine)
		{
			_security = security;
			_datadictionary = datadictionary;
			_connectionmanager = connectionmanager;
			_reportengine = reportengine;
		}

        [HttpPost("{id}")]
        public IActionResult Post(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });

            // An administrator always passes, and a tenant administrator passes only while
            // SupportTenants is true; anyone else gets 403.
            if (!_security.CurrentUser.IsInRole(_security.AdministratorRole) && !(ProjectSettings.SupportTenants && _security.CurrentUser.IsInRole(_security.TenantAdministratorRole)))
				return Forbid();

			// SingleOrDefault throws if two roles share the ID.
			var role = _security.Roles.Where(x => x.ID == id).SingleOrDefault();
			if (role == null)
				return NotFound();

			if (!_security.Roles.DeleteItem(role))
				return BadRequest();

			// 201 with the ID is returned only after DeleteItem reports success.
			return CreatedAtAction(nameof(Post), new { id }, id);
		}
	}
}
