// Stand-in for DevExpress.DataAccess (not served): a named, typed value handed to a data source,
// as SQDashboardConfigurator passes the user's role to dashboards.
using System;

namespace DevExpress.DataAccess
{
	public class Parameter
	{
		public Parameter()
		{
		}

		public Parameter(string name, Type type, object value)
		{
			Name = name;
			Type = type;
			Value = value;
		}

		public string Name { get; set; }
		public Type Type { get; set; }
		public object Value { get; set; }
	}
}
