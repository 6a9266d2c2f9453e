using DrasaLio;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace DrasaLio.Web
{
    [Authorize(Policy = "Administrators")]
    public class ReportMonitorController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            ViewBag.ApplicationBaseUrl = $"{this.Request.PathBase}";
            base.OnActionExecuting(filterContext);
        }
    }
}
