/*
 * Serves data groups from the data dictionary as DataGroupModel objects, either the whole list or
 * one group by Guid. Each action first binds the session cache, security and caller identity to
 * the request, with a sign-out callback, before it reads the dictionary.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.DataDictionary;
using System;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Data.ResponseModel;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using DrasaLio.Security;
using Microsoft.Extensions.Caching.Distributed;
using DrasaLio.Scheduling;
using DevExpress.Dashboard.Server;
using DrasaLio.ReportEngine;
using DevExpress.XtraReports.UI;
using DrasaLio.ConnectionManagement;
using DrasaLio.Localization;
using DrasaLio.ExpressionEvaluator;
using Microsoft.Extensions.DependencyInjection;

namespace DrasaLio.Web
{
	[ApiController]
	[Route("api/[controller]")]
	[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
	public class  DataGroupsController : SQBaseApiController
	{
		private readonly IDataDictionary _datadictionary;

		public DataGroupsController(IDataDictionary datadictionary)
		{
			_datadictionary = datadictionary;
		}

		public IEnumerable<DataGroupModel> Get()
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });
			// Null entries are dropped before wrapping, so the model constructor never receives
			// null, and ToList materializes the result within the request.
			return _datadictionary.DataGroups.Where(x => x != null).Select(x => new DataGroupModel(x)).ToList();
		}

		[HttpGet("{id}")]
		public ActionResult<DataGroupModel> Get(Guid id)
		{
			RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });
			// SingleOrDefault throws if two groups share the ID and yields null, answered with
			// 404, when none match.
			var dataGroup = _datadictionary.DataGroups.Where(x => x.ID == id).SingleOrDefault();
			if (dataGroup == null)
				return NotFound();

			// ActionResult<T> turns the wrapped model into a 200 response implicitly.
			return new DataGroupModel(dataGroup);
		}
	}
}
