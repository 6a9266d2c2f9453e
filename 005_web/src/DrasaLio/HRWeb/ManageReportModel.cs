using System;
using System.Linq;
using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
	/// <summary>
	/// A row of the report management grid
	/// </summary>
	public class ManageReportModel
	{
		public ManageReportModel(IReportBase report)
		{
			if (report == null)
				return;
			id = report.ID;
			name = report.Name;
			owner = report.Owner;
			tenant = report.Tenant == null ? "No Tenant" : report.Tenant.Name;
			roles = string.Join(",", report.Permissions.Where(x => x.Role != null).Select(x => x.Role.Name));
		}

		public Guid id { get; set; }
		public string name { get; set; }
		public string owner { get; set; }
		/// <summary>
		/// The name of the tenant, or "No Tenant"
		/// </summary>
		public string tenant { get; set; }
		/// <summary>
		/// The names of the roles with access, separated by commas
		/// </summary>
		public string roles { get; set; }
	}
}
