// Stand-in for DevExpress.XtraReports.Security.SerializationFormatRule (not served): the rule that
// Startup sets on AccessSettings.ReportingSpecificResources naming the report layout formats allowed.
using System;
using System.Collections.Generic;
using DevExpress.Security.Resources;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Security
{
	public class SerializationFormatRule : AccessRule
	{
		SerializationFormatRule(bool allow, SerializationFormat[] formats) : base(allow)
		{
			Formats = formats;
		}

		public IReadOnlyList<SerializationFormat> Formats { get; }

		public static SerializationFormatRule Allow(params SerializationFormat[] formats) => new SerializationFormatRule(true, formats ?? Array.Empty<SerializationFormat>());
	}
}
