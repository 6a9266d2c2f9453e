using DevExpress.Drawing;
using DrasaLio.DataDictionary;
using System;
using System.Drawing;

namespace DrasaLio.ReportEngine;

/// <summary>
/// This interface defines the façade to the field selected for a report.
/// </summary>
public interface IReportField
	: System.ComponentModel.INotifyPropertyChanged
{
	/// <summary>
	/// The background color for the field. If it's null, the background color of the template for the report is used.
	/// </summary>
	Color? BackgroundColor { [System.ComponentModel.Description("The background color for the field. If it's null, the background color of the template for the report is used.")] get; set; }

	/// <summary>
	/// True if this field appears in the report; false if it’s only in the result set.
	/// </summary>
	bool Display { [System.ComponentModel.Description("True if this field appears in the report; false if it’s only in the result set.")] get; set; }

	/// <summary>
	/// The column heading as displayed in the report.
	/// </summary>
	string DisplayHeading { [System.ComponentModel.Description("The column heading as displayed in the report.")] get; }

	/// <summary>
	/// An expression to use as the display value for this field in place of the actual value
	/// </summary>
	string DisplayExpression { [System.ComponentModel.Description("An expression to use as the display value for this field in place of the actual value")] get; set; }

	/// <summary>
	/// True if the effective format for the field is an expression.
	/// </summary>
	bool DynamicFormat { [System.ComponentModel.Description("True if the effective format for the field is an expression.")] get; }

	/// <summary>
	/// The effective format to use for the field.
	/// </summary>
	string EffectiveFormat { [System.ComponentModel.Description("The effective format to use for the field.")] get; }

	/// <summary>
	/// A reference to the field in the data dictionary.
	/// </summary>
	Field Field { [System.ComponentModel.Description("A reference to the field in the data dictionary.")] get; set; }

	/// <summary>
	/// Specifies the font setting for the field. If it's null, the font for the report template is used.
	/// </summary>
	DXFont Font { [System.ComponentModel.Description("Specifies the font setting for the field. If it's null, the font for the report template is used.")] get; set; }

	/// <summary>
	/// The grouping order for this field.
	/// </summary>
	int Group { [System.ComponentModel.Description("The grouping order for this field.")] get; set; }

	/// <summary>
	/// The foreground color for the field. If it's null, the foreground color of the template for the report is used.
	/// </summary>
	Color? ForegroundColor { [System.ComponentModel.Description("The foreground color for the field. If it's null, the foreground color of the template for the report is used.")] get; set; }

	/// <summary>
	/// The format expression for the field. This is ignored if UseDefaultFormat is true, in which case Field.Format is used instead.
	/// </summary>
	string Format { [System.ComponentModel.Description("The format expression for the field. This is ignored if UseDefaultFormat is true, in which case Field.Format is used instead.")] get; set; }

	/// <summary>
	/// The column heading for the field.
	/// </summary>
	string Heading { [System.ComponentModel.Description("The column heading for the field.")] get; set; }

	/// <summary>
	/// The internal ID for the field.
	/// </summary>
	Guid ID { [System.ComponentModel.Description("The internal ID for the field.")] get; }

	/// <summary>
	/// The name of the field in the result set. It may be different that Field.Name; for example, if there are two fields with the same name.
	/// </summary>
	string ResultSetFieldName { [System.ComponentModel.Description("The name of the field in the result set. It may be different that Field.Name; for example, if there are two fields with the same name.")] get; set; }

	/// <summary>
	/// The table the field was selected from (may not be the real table but one of AppearsInTable tables).
	/// </summary>
	Table SelectedTable { [System.ComponentModel.Description("The table the field was selected from (may not be the real table but one of AppearsInTable tables).")] get; set; }

	/// <summary>
	/// The sort direction for this field. The default is Ascending.
	/// </summary>
	SortDirection SortDirection { [System.ComponentModel.Description("The sort direction for this field. The default is Ascending.")] get; set; }

	/// <summary>
	/// The sort order for this field; 0 means not sorted.
	/// </summary>
	int SortOrder { [System.ComponentModel.Description("The sort order for this field; 0 means not sorted.")] get; set; }

	/// <summary>
	/// The type of summarization to do on this field. The default is None.
	/// </summary>
	SummaryTypes SummaryType { [System.ComponentModel.Description("The type of summarization to do on this field. The default is None.")] get; set; }

	/// <summary>
	/// This property can contain anything.
	/// </summary>
	object Tag { [System.ComponentModel.Description("This property can contain anything.")] get; set; }

	/// <summary>
	/// True (the default) to use the formatting of the field in the data dictionary. If false, Format is used.
	/// </summary>
	bool UseDefaultFormat { [System.ComponentModel.Description("True (the default) to use the formatting of the field in the data dictionary. If false, Format is used.")] get; set; }
}
