using DrasaLio.DataDictionary;
using DrasaLio.Localization;
using DrasaLio.Library;
using System;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine
{
	public class FieldFormat : IFieldFormat
	{
		private readonly List<ReportTypes> _reportTypes = new List<ReportTypes>();
		private readonly List<Type> _types = new List<Type>();
		private readonly ILocalizer _localizer;

		public string Caption { get; set; }
		public string DisplayCaption
		{
			get
			{
				if (_localizer != null && !string.IsNullOrWhiteSpace(Caption))
				{
					return _localizer.LanguageResources[Caption];
				}
				else
				{
					return Caption;
				}
			}
		}
		public string Format { get; set; }
		public string Function { get; set; }
		public List<ReportTypes> ReportTypes
		{
			get
			{
				return _reportTypes;
			}
		}
		public List<Type> Types
		{
			get
			{
				return _types;
			}
		}

		public FieldFormat(ILocalizer localizer)
		{
			_localizer = localizer;
		}

		public override string ToString()
		{
			return Caption;
		}
	}
}
