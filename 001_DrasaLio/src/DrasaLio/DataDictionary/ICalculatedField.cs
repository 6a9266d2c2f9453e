using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface ICalculatedField

	/// <summary>
	/// Represents a calculated field in the data dictionary.
	/// </summary>
	[Description("Represents a calculated field in the data dictionary.")]
	public interface ICalculatedField : IField
	{
		[Description("The expression to determine the value of this field if it's a calculated field.")]
		string		Expression {get;set;}				
		[Description("Indicates what type of expression Expression contains.")]
		ExpressionTypes	ExpressionType {get;set;}	
		[Description("True if this is a user-defined formula.")]
		bool			UserDefinedFormula {get;set;}
	}
	#endregion
}
