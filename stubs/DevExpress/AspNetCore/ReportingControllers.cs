// Stand-in for DevExpress.AspNetCore.Reporting (not served): the base controllers of the web's
// document viewer, report designer and query builder controllers, and the services they are built
// with. They do no more than let the pages open, and the designer's controller opens and saves layouts through
// the registered report storage: the viewer and designer client is not part of this build.
using DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using Microsoft.AspNetCore.Mvc;

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services
{
	public interface IWebDocumentViewerMvcControllerService
	{
	}

	class WebDocumentViewerMvcControllerService : IWebDocumentViewerMvcControllerService
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services
{
	public interface IReportDesignerMvcControllerService
	{
	}

	class ReportDesignerMvcControllerService : IReportDesignerMvcControllerService
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services
{
	public interface IQueryBuilderMvcControllerService
	{
	}

	class QueryBuilderMvcControllerService : IQueryBuilderMvcControllerService
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer
{
	public abstract class WebDocumentViewerController : Controller
	{
		protected WebDocumentViewerController(IWebDocumentViewerMvcControllerService controllerService)
		{
			ControllerService = controllerService;
		}

		protected IWebDocumentViewerMvcControllerService ControllerService { get; }
	}
}

namespace DevExpress.AspNetCore.Reporting.ReportDesigner
{
	/// <summary>
	/// The designer's requests for the registered report storage, no more: a layout (its XML) is opened by its URL
	/// through GetData, and a posted layout is saved through SetData (save) or SetNewData (save as).
	/// </summary>
	[Route(DefaultUri)]
	public abstract class ReportDesignerController : Controller
	{
		public const string DefaultUri = "DXXRD";

		protected ReportDesignerController(IReportDesignerMvcControllerService controllerService)
		{
			ControllerService = controllerService;
		}

		protected IReportDesignerMvcControllerService ControllerService { get; }

		private static ReportStorageWebExtension Storage => ReportStorageWebExtension.Registered;

		[HttpGet("{url}")]
		public IActionResult GetData(string url)
		{
			byte[] layout = Storage != null && Storage.IsValidUrl(url) ? Storage.GetData(url) : null;
			return layout == null ? NotFound() : File(layout, "text/xml");
		}

		[HttpPost("{url}")]
		public async Task<IActionResult> SetData(string url)
		{
			if (Storage == null || !Storage.IsValidUrl(url) || !Storage.CanSetData(url))
			{
				return BadRequest();
			}
			Storage.SetData(await ReadLayout(), url);
			return Ok(url);
		}

		[HttpPost("new/{url}")]
		public async Task<IActionResult> SetNewData(string url)
		{
			return Storage == null ? BadRequest() : Ok(Storage.SetNewData(await ReadLayout(), url));
		}

		private async Task<XtraReport> ReadLayout()
		{
			using (var body = new MemoryStream())
			{
				await Request.Body.CopyToAsync(body);
				body.Position = 0;
				return XtraReport.FromXmlStream(body);
			}
		}
	}
}

namespace DevExpress.AspNetCore.Reporting.QueryBuilder
{
	public abstract class QueryBuilderController : Controller
	{
		protected QueryBuilderController(IQueryBuilderMvcControllerService controllerService)
		{
			ControllerService = controllerService;
		}

		protected IQueryBuilderMvcControllerService ControllerService { get; }
	}
}
