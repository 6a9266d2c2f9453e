using System;
using System.Runtime.CompilerServices;

namespace DrasaLio.Collections
{
	/// <summary>
	/// The base class for items with Name and ID (as GUID) properties that are persisted; tracks whether
	/// any property changed since the item was last loaded or saved.
	/// </summary>
	[Serializable]
	public abstract class BaseNamedItemPersistent : BaseNamedItem, INamedItemPersistent
	{
		public bool Changed { get; set; }

		public bool Loading { get; set; }

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (!Loading)
			{
				Changed = true;
			}
			base.OnPropertyChanged(propertyName);
		}
	}
}
