// Stand-in for DevExpress.AspNetCore (not served): AddDevExpressControls registers the services that
// the web's document viewer, report designer and query builder controllers are built with;
// UseDevExpressControls hooks the middleware (the stand-in has no client scripts or styles to serve).
using System;
using DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace DevExpress.AspNetCore
{
	[Flags]
	public enum ResourcesType
	{
		None = 0,
		ThirdParty = 1,
		DevExtreme = 2
	}

	public class DevExpressControlsOptions
	{
		/// <summary>Which client libraries the controls' pages get from the controls (the rest the pages bring themselves).</summary>
		public ResourcesType Resources { get; set; } = ResourcesType.ThirdParty | ResourcesType.DevExtreme;
	}

	public static class DevExpressControlsExtensions
	{
		public static IServiceCollection AddDevExpressControls(this IServiceCollection services, Action<DevExpressControlsOptions> setupAction = null)
		{
			var options = new DevExpressControlsOptions();
			setupAction?.Invoke(options);
			services.TryAddSingleton(options);
			services.TryAddSingleton<IWebDocumentViewerMvcControllerService, WebDocumentViewerMvcControllerService>();
			services.TryAddSingleton<IReportDesignerMvcControllerService, ReportDesignerMvcControllerService>();
			services.TryAddSingleton<IQueryBuilderMvcControllerService, QueryBuilderMvcControllerService>();
			return services;
		}

		public static IApplicationBuilder UseDevExpressControls(this IApplicationBuilder app)
		{
			// the real controls serve their client scripts here; the stand-in has none
			return app;
		}
	}
}
