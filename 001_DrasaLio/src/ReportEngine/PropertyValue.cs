namespace DrasaLio.ReportEngine;

/// <summary>
/// The value of a named property, e.g. one setting of a conditional format.
/// </summary>
public class PropertyValue
{
	public PropertyValue()
	{
	}

	public PropertyValue(string propertyName, object value)
	{
		PropertyName = propertyName;
		Value = value;
	}

	/// <summary>
	/// The name of the property.
	/// </summary>
	public string PropertyName { get; set; }

	/// <summary>
	/// The value of the property.
	/// </summary>
	public object Value { get; set; }
}
