using System;
using System.Collections.Generic;
using System.Data;

namespace DrasaLio.ReportEngine
{
	public class DisplayLookupFormatter : IFormatProvider, ICustomFormatter
	{
		private readonly Dictionary<object, string> _lookup = new Dictionary<object, string>();

		public DisplayLookupFormatter(DataTable data, string column, string displaycolumn)
		{
			foreach (DataRow row in data.Rows)
			{
				if (!_lookup.ContainsKey(row[column]))
				{
					_lookup.Add(row[column], row[displaycolumn].ToString());
				}
			}
		}

		public object GetFormat(Type type)
		{
			return this;
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			string result = arg.ToString();
			if (format == "DisplayLookup")
			{
				if (_lookup.TryGetValue(arg, out string x))
				{
					return x;
				}
			}

			return result;
		}
	}
}
