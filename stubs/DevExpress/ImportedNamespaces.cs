// Stand-in for DevExpress namespaces (not served) that the web's files import without using any
// of their types: each holds one internal marker so that the file's `using` resolves.
// DevExpress.Analytics.Native.FormattedStringEditorHelper is imported with `using static` and none
// of its members is called.

namespace DevExpress.AspNetCore.Reporting
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer.DataContracts
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer.Controls
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.AspNetCore.Reporting.Export.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.AspNetCore.Dashboards
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.Extensions.Controls.ExportWeb.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.WebDocumentViewer
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.WebDocumentViewer.Controllers
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.ReportDesigner
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.QueryBuilder.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.DocumentViewer
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Web.Clients
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.UserDesigner
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Design
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Localization
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DashboardWeb.Native
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Dashboard.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Dashboard.Server
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Dashboard.Common
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.Sql
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.Json
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.ConnectionParameters
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.Web
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.Native.Json
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.ExpressionEditor
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataAccess.DataFederation
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataProcessing
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DataProcessing.InMemoryDataProcessor
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Xpo
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Xpo.DB
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Utils.OAuth
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.DocumentServices.ServiceModel.DataContracts
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Pdf
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraRichEdit.Fields.Expression
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Analytics.Native
{
	public static class FormattedStringEditorHelper
	{
	}
}
