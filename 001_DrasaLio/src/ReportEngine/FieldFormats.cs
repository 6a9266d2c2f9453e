using DrasaLio.Localization;
using System;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine
{
	/// <summary>
	/// The formats offered for report fields, by the data types they apply to.
	/// </summary>
	public class FieldFormats
	{
		private static readonly Type[] NumericTypes = { typeof(short), typeof(int), typeof(long), typeof(decimal), typeof(float), typeof(double) };
		private static readonly Type[] DateTypes = { typeof(DateTime) };
		private static readonly ReportTypes[] AllReportTypes = { ReportTypes.QuickReport, ReportTypes.CrossTabReport, ReportTypes.Label, ReportTypes.Chart, ReportTypes.Dashboard };

		private readonly ILocalizer _localizer;

		public FieldFormats(ILocalizer localizer)
		{
			_localizer = localizer;
		}

		/// <summary>
		/// Returns the list of formats.
		/// </summary>
		public List<IFieldFormat> GetFieldFormats()
		{
			List<IFieldFormat> formats = new List<IFieldFormat>
			{
				Create("CAP_FORMAT_NUMBER", "{0:#,##0}", NumericTypes),
				Create("CAP_FORMAT_NUMBER_DECIMALS", "{0:#,##0.00}", NumericTypes),
				Create("CAP_FORMAT_CURRENCY", "{0:c2}", NumericTypes),
				Create("CAP_FORMAT_PERCENT", "{0:##0.0%}", NumericTypes),
				Create("CAP_FORMAT_DATE", "{0:d}", DateTypes),
				Create("CAP_FORMAT_DAY", "{0:dd}", DateTypes),
				Create("CAP_FORMAT_DAYOFWEEK", "{0:dddd}", DateTypes),
				Create("CAP_FORMAT_ABBREVIATEDDAYOFWEEK", "{0:ddd}", DateTypes),
				Create("CAP_FORMAT_MONTH", "{0:MMMM}", DateTypes),
				Create("CAP_FORMAT_ABBREVIATEDMONTH", "{0:MMM}", DateTypes),
				Create("CAP_FORMAT_MONTHYEAR", "{0:y}", DateTypes),
				Create("CAP_FORMAT_ABBREVIATEDMONTHYEAR", "{0:MMM yyyy}", DateTypes),
				Create("CAP_FORMAT_YEAR", "{0:yyyy}", DateTypes),
				Create("CAP_FORMAT_HOUR", "{0:HH}", DateTypes),
			};
			return formats;
		}

		private FieldFormat Create(string caption, string format, Type[] types)
		{
			FieldFormat fieldFormat = new FieldFormat(_localizer) { Caption = caption, Format = format };
			fieldFormat.Types.AddRange(types);
			fieldFormat.ReportTypes.AddRange(AllReportTypes);
			return fieldFormat;
		}
	}
}
