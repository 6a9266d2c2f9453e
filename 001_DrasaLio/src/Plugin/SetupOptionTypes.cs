namespace DrasaLio.Plugins;

/// <summary>
/// The type of value to prompt the user for.
/// </summary>
public enum SetupOptionTypes
{
	/// <summary>
	/// A Yes/No or True/False value (prompt with a checkbox).
	/// </summary>
	Logical,

	/// <summary>
	/// A list of options to choose from.
	/// </summary>
	OptionList,

	/// <summary>
	/// A list of options to choose from (same as OptionList).
	/// </summary>
	List = OptionList,

	/// <summary>
	/// A list of options to choose one from (same as OptionList).
	/// </summary>
	SelectOne = OptionList,

	/// <summary>
	/// A Password (prompt with a TextBox and mask characters as they type).
	/// </summary>
	Password,

	/// <summary>
	/// Plain text (prompt with a TextBox).
	/// </summary>
	Text,

	/// <summary>
	/// A connection string.
	/// </summary>
	ConnectionString,

	/// <summary>
	/// Text over several lines (prompt with a multi-line TextBox).
	/// </summary>
	MultipleLineText,

	/// <summary>
	/// A caption only, with no value to enter.
	/// </summary>
	Label
}
