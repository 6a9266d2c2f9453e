/*
 * Backs a schedule management grid, following the same pattern as the report endpoints. Schedules
 * gives the rows through DataSourceLoader, and Users and ScheduleLookup fill the dropdowns.
 * UpdateSchedule and DeleteSchedule set up the request context and require the administrator role.
 * Of the edited fields, only the schedule's user is applied.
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
	public class ManageSchedulesController : SQBaseApiController
	{
		private readonly IScheduler _scheduler;
		private readonly ISecurity _security;

		public ManageSchedulesController(IScheduler scheduler, ISecurity security) : base()
		{
			_scheduler = scheduler;
			_security = security;
		}

		[HttpGet]
		public object Schedules(DataSourceLoadOptions loadOptions)
		{
			// Rows are sorted by name before loadOptions does its filtering and paging.
			IEnumerable<ManageScheduleModel> schedules = _scheduler.Schedules.Select(x => new ManageScheduleModel(x)).OrderBy(y => y.name);
			return DataSourceLoader.Load(schedules, loadOptions);
		}

		[HttpPut]
		public IActionResult UpdateSchedule(Guid key, string values)
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			// A non-admin caller gets BadRequest.
			if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
				return BadRequest();

			ISchedule schedule = _scheduler.Schedules[key];
			// The model is seeded from the stored schedule, and then only the JSON fields present
			// are overwritten.
			ManageScheduleModel updateScheduleModel = new ManageScheduleModel(schedule);
			Newtonsoft.Json.JsonConvert.PopulateObject(values, updateScheduleModel);
			if (schedule != null)
			{
				if (!string.IsNullOrEmpty(updateScheduleModel.user))
				{
					// The user changes only when an exact name match exists. Unknown or empty
					// names leave it unchanged.
					if (_security.Users.Any(x => x.Name == updateScheduleModel.user))
					{
						schedule.User = updateScheduleModel.user;
					}
				}
				// The schedule goes back through Schedules.Add even when the user was not changed.
				_scheduler.Schedules.Add(schedule);
			}
			return Ok();
		}

		[HttpDelete]
		public void DeleteSchedule(Guid key)
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			// A non-admin caller returns here without removing anything.
			if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
				return;
			ISchedule schedule = _scheduler.Schedules[key];
			_scheduler.Schedules.Remove(schedule);
		}

		[HttpGet]
		public IEnumerable<object> Users()
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));
			// Users are sorted by name for the dropdown.
			return _security.Users.Select(x => new { id = x.ID, name = x.Name }).OrderBy(x => x.name).ToList();
		}

		[HttpGet]
		public object ScheduleLookup(DataSourceLoadOptions loadOptions)
		{
			// Gives name and id pairs, with paging and filtering applied from loadOptions.
			var users = _scheduler.Schedules.Select(x => new { name = x.Name, id = x.ID });
			return DataSourceLoader.Load(users, loadOptions);
		}
	}
}
