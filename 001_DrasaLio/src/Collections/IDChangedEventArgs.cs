using System;

namespace DrasaLio.Collections
{
	/// <summary>
	/// The arguments for the IDChanged event of an item.
	/// </summary>
	public class IDChangedEventArgs : EventArgs
	{
		public Guid OldID { get; }
		public Guid NewID { get; }

		public IDChangedEventArgs(Guid oldID, Guid newID)
		{
			OldID = oldID;
			NewID = newID;
		}
	}
}
