using System.ComponentModel;

namespace DrasaLio.DataDictionary
{
	#region interface IJoinExpression

	/// <summary>
	/// A simple join expression.
	/// </summary>
	[Description("A simple join expression.")]
	public interface IJoinExpression : INotifyPropertyChanged
	{
		[Description("The child field in the join.")]
		Field			ChildField {get;set;}
		[Description("The parent field in the join.")]
		Field			ParentField {get;set;}

	}

	#endregion
}
