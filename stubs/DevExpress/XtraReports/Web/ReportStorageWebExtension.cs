// Stand-in for DevExpress.XtraReports.Web.Extensions (not served): the report storage that the
// designer and viewer read and write layouts through; Startup registers the web's CustomReportStorage.
using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Web.Extensions
{
	public abstract class ReportStorageWebExtension
	{
		internal static ReportStorageWebExtension Registered { get; private set; }

		public static void RegisterExtensionGlobal(ReportStorageWebExtension extension)
		{
			Registered = extension;
		}

		public abstract bool CanSetData(string url);
		public abstract byte[] GetData(string url);
		public abstract Dictionary<string, string> GetUrls();
		public abstract bool IsValidUrl(string url);
		public abstract void SetData(XtraReport report, string url);
		public abstract string SetNewData(XtraReport report, string defaultUrl);
	}
}
