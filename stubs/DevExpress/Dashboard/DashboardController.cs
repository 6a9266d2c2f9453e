// Stand-in for DevExpress.DashboardAspNetCore (not served): the base of the web's DXDashboardController
// and MapDashboardRoute. It does no more than let the dashboard pages open: it lists, loads and saves
// dashboard layouts through the configurator's storage (the dashboard client is not part of this build).
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.DashboardWeb;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace DevExpress.DashboardAspNetCore
{
	public abstract class DashboardController : Controller
	{
		protected DashboardController(DashboardConfigurator configurator, IDataProtectionProvider dataProtectionProvider = null)
		{
			Configurator = configurator;
			DataProtectionProvider = dataProtectionProvider;
		}

		protected DashboardConfigurator Configurator { get; }
		protected IDataProtectionProvider DataProtectionProvider { get; }

		[HttpGet]
		public IActionResult DashboardList()
		{
			if (Configurator.DashboardStorage == null)
				return NotFound();
			return Json(Configurator.DashboardStorage.GetAvailableDashboardsInfo().Select(d => new { id = d.ID, name = d.Name }));
		}

		[HttpGet]
		public IActionResult Dashboard([FromRoute] string id)
		{
			var layout = Configurator.DashboardStorage?.LoadDashboard(id);
			if (layout == null)
				return NotFound();
			return Content(layout.ToString(), "application/xml");
		}

		[HttpPost]
		public async Task<IActionResult> SaveDashboard([FromRoute] string id)
		{
			if (Configurator.DashboardStorage == null)
				return NotFound();
			using var reader = new StreamReader(Request.Body);
			Configurator.DashboardStorage.SaveDashboard(id, XDocument.Parse(await reader.ReadToEndAsync()));
			return Ok();
		}
	}

	public static class RouteBuilderExtensions
	{
		public static ControllerActionEndpointConventionBuilder MapDashboardRoute(this IEndpointRouteBuilder endpoints, string url, string controllerName)
		{
			return endpoints.MapControllerRoute("dashboard:" + controllerName, url.TrimEnd('/') + "/{action}/{id?}", new { controller = controllerName });
		}
	}
}
