/*
 * Renders the admin pages for objects, reports, schedules and tags, each from the view named after
 * its action. Every action first copies the caller's security properties and the localizer onto
 * the ViewBag, and the views read them from there when they render.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using DrasaLio.Security;
using DrasaLio.EFModels;
using DrasaLio.Localization;

namespace DrasaLio.Web
{
	public class ManageObjectsGridController : SQBaseController
	{
		/// <summary>
		/// Filled by the constructor and handed to SecurityResources on each request, so each page
		/// works out its security flags when it is requested.
		/// </summary>
		private readonly ISecurity _security;
		private readonly ILocalizer _localizer;
		public ManageObjectsGridController(ISecurity security, ILocalizer localizer)
		{
			_security = security;
			_localizer = localizer;
		}

		[HttpGet]
		public ActionResult ManageObjects()
		{
			// This must run before View(), because the view reads these ViewBag entries as it
			// renders.
			SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, ProjectSettings);
			ViewBag.Localizer = _localizer;
			return View();
		}

		[HttpGet]
		public ActionResult ManageReports()
		{
			SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, ProjectSettings);
			ViewBag.Localizer = _localizer;
			return View();
		}

		[HttpGet]
		public ActionResult ManageSchedules()
		{
			SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, ProjectSettings);
			ViewBag.Localizer = _localizer;
			return View();
		}

		[HttpGet]
		public ActionResult ManageTags()
		{
			SecurityResources.SetSecurityPropertiesOnViewBag(ViewBag, _security, ProjectSettings);
			ViewBag.Localizer = _localizer;
			return View();
		}

	}
}
