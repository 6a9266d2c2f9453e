using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;

namespace DrasaLio.Web
{
	/// <summary>
	/// The part of a report field model that every kind of report shares: the field, heading, format, font, colors, sorting, grouping and summary
	/// </summary>
	public class ReportFieldCommonModel : ReportFieldModel
	{
		#region "Constructors"

		public ReportFieldCommonModel(ReportField underlyingmodel, IReportEngine reportengine, ISecurity security, FieldFormats fieldFormats) : base(underlyingmodel)
		{
		}

		public ReportFieldCommonModel()
		{
		}

		#endregion

		#region "Methods"

		/// <summary>
		/// Writes the model into the report field, pointing it at the data dictionary field the model names
		/// </summary>
		public void SetModelProperties(ReportField underlyingmodel, IDataDictionary datadictionary)
		{
			if (ID == Guid.Empty)
			{
				ID = underlyingmodel.ID;
			}
			if (underlyingmodel.Field == null || underlyingmodel.Field.ID != Field)
			{
				underlyingmodel.Field = datadictionary.Fields[Field];
			}
			base.SetModelProperties(underlyingmodel);
		}

		#endregion
	}
}
