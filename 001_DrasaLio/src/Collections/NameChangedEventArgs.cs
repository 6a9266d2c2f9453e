using System;

namespace DrasaLio.Collections
{
	/// <summary>
	/// The arguments for the NameChanged event of an item.
	/// </summary>
	public class NameChangedEventArgs : EventArgs
	{
		public string OldName { get; }
		public string NewName { get; }

		public NameChangedEventArgs(string oldName, string newName)
		{
			OldName = oldName;
			NewName = newName;
		}
	}
}
