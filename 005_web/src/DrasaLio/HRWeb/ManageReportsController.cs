/*
 * Backs a report management grid with DevExtreme data endpoints. Reports gives the grid its rows,
 * and UpdateReport and DeleteReport apply edits and removals, but only for administrators.
 * Tenants, Users, Roles and ReportLookup fill the grid's dropdowns. The "No Tenant" name that
 * Tenants adds is the value UpdateReport turns back into a report with no tenant. The mutating
 * actions call RequestHelper.SetRequestContext before they read _security.CurrentUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DrasaLio.EFModels;
using DrasaLio.Security;
using DrasaLio.Scheduling;
using DrasaLio.ReportEngine;
using DrasaLio.Localization;
using DrasaLio.Collections;
using System.Security.Cryptography;

namespace DrasaLio.Web
{
	[Route("api/[controller]/[action]")]
	public class ManageReportsController : SQBaseApiController
	{
		private readonly IReportEngine _reportEngine;
		private readonly ISecurity _security;

		/// <summary>
		/// Tenants sends this name as the empty choice, and UpdateReport compares the posted tenant
		/// string against it.
		/// </summary>
		private readonly string _noTenant = "No Tenant";

		public ManageReportsController(IReportEngine reportengine, ISecurity security)
		{
			_reportEngine = reportengine;
			_security = security;
		}

		[HttpGet]
		public object Reports(DataSourceLoadOptions loadOptions)
		{
			// Rows are sorted by name first. DataSourceLoader then filters, sorts and pages them
			// according to loadOptions.
			IEnumerable<ManageReportModel> reports = _reportEngine.Reports.Select(x => new ManageReportModel(x)).OrderBy(y => y.name);
			return DataSourceLoader.Load(reports, loadOptions);
		}

		[HttpPut]
		public IActionResult UpdateReport(Guid key, string values)
		{
			// This sets up the request context before CurrentUser is checked, and passes a
			// sign-out callback.
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
				return BadRequest();

			IReportBase report = _reportEngine.Reports[key];
			// The model starts out holding the report's current values. PopulateObject then
			// overwrites only the fields present in the JSON, so {"owner":"bob"} leaves the tenant
			// and roles as they were read.
			ManageReportModel updateReportModel = new ManageReportModel(report);
			Newtonsoft.Json.JsonConvert.PopulateObject(values, updateReportModel);
			if(report != null)
			{
				if(updateReportModel.tenant == _noTenant)
				{
					report.Tenant = null;
				}
				else
				{
					// The tenant is looked up by name through the Tenants indexer.
					report.Tenant = _security.Tenants[updateReportModel.tenant];
				}
				// Roles is a comma-separated list of role names. A non-empty list replaces every
				// permission with one ModifySchema permission per known role. For "Admins,Sales",
				// where only Admins exists, one permission results. An empty list keeps the
				// permissions as they are.
				if (!string.IsNullOrEmpty(updateReportModel.roles))
				{
					// ToList takes a copy, so RemovePermission does not change the collection
					// being looped over.
					foreach(Permission perm in report.Permissions.ToList<Permission>())
					{
						report.RemovePermission(perm);
					}
					foreach(string str in updateReportModel.roles.Split(','))
					{
						Role role = _security.Roles[str];
						if(role != null)
							report.AddPermission(new Permission(role, AccessRights.ModifySchema));
					}
				}
				if (!string.IsNullOrEmpty(updateReportModel.owner))
				{
					// The owner changes only when a user with exactly that name exists. Otherwise
					// the change is dropped without an error.
					if(_security.Users.Any(x => x.Name == updateReportModel.owner))
					{
						report.Owner = updateReportModel.owner;
					}
				}
				_reportEngine.Reports.SaveReport(report);
			}
			return Ok();
		}

		[HttpDelete]
		public void DeleteReport(Guid key)
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			// A non-admin caller gets an empty response and nothing is removed.
			if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
				return;
			IReportBase deleteReport = _reportEngine.Reports[key];
			_reportEngine.Reports.Remove(deleteReport);
		}

		[HttpGet]
		public IEnumerable<object> Tenants()
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			List<TenantModel> tenants = _security.Tenants.Select(x => new TenantModel(x)).OrderBy(x => x.Name).ToList<TenantModel>();
			// This drops any tenant with an empty ID, so the appended "No Tenant" entry is the
			// only Guid.Empty entry and comes after the sorted names.
			tenants = tenants.Where(x => x.ID != Guid.Empty).ToList<TenantModel>();
			TenantModel no = new TenantModel() { ID = Guid.Empty, Name = @_noTenant };
			tenants.Add(no);
			return tenants.Select(x => new { id = x.ID, name = x.Name });
		}

		[HttpGet]
		public IEnumerable<object> Users()
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			return _security.Users.Select(x => new { id = x.ID, name = x.Name }).OrderBy(x => x.name).ToList();
		}

		[HttpGet]
		public IEnumerable<object> Roles()
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			// Unlike Users, roles are returned in collection order.
			return _security.Roles.Select(x => new { id = x.ID, name = x.Name });
		}

		[HttpGet]
		public object ReportLookup(DataSourceLoadOptions loadOptions)
		{
			// Gives id and name pairs for lookup dropdowns, with paging and filtering from
			// loadOptions.
			var users = _reportEngine.Reports.Select(x => new { name = x.Name, id = x.ID });
			return DataSourceLoader.Load(users, loadOptions);
		}
	}
}
