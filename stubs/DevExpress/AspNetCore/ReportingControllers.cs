// Stand-in for DevExpress.AspNetCore.Reporting (not served): the base controllers of the web's
// document viewer, report designer and query builder controllers, and the services they are built
// with. They do no more than let the pages open: the viewer and designer client is not part of this build.
using DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;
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
	public abstract class ReportDesignerController : Controller
	{
		protected ReportDesignerController(IReportDesignerMvcControllerService controllerService)
		{
			ControllerService = controllerService;
		}

		protected IReportDesignerMvcControllerService ControllerService { get; }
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
