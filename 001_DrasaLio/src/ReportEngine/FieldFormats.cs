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
		/// Returns the list of formats; the captions are language resource keys (a key with no resource shows as is).
		/// </summary>
		public List<IFieldFormat> GetFieldFormats()
		{
			List<IFieldFormat> formats = new List<IFieldFormat>
			{
				Create("Number", "{0:#,##0}", NumericTypes),
				Create("Number with decimals", "{0:#,##0.00}", NumericTypes),
				Create("Currency", "{0:c2}", NumericTypes),
				Create("Percent", "{0:##0.0%}", NumericTypes),
				Create("Date", "{0:d}", DateTypes),
				Create("Day", "{0:dd}", DateTypes),
				Create("Day of week", "{0:dddd}", DateTypes),
				Create("Abbreviated day of week", "{0:ddd}", DateTypes),
				Create("Month", "{0:MMMM}", DateTypes),
				Create("Abbreviated month", "{0:MMM}", DateTypes),
				Create("Month and year", "{0:y}", DateTypes),
				Create("Abbreviated month and year", "{0:MMM yyyy}", DateTypes),
				Create("Year", "{0:yyyy}", DateTypes),
				Create("Hour", "{0:HH}", DateTypes),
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
