using System;
using System.Collections.ObjectModel;

namespace DrasaLio.Collections
{
	/// <summary>
	/// An observable collection of items with an ID (as GUID) property.
	/// </summary>
	[Serializable]
	public class BaseObservableCollection<TItem> : ObservableCollection<TItem>
		where TItem : IItem
	{
		/// <summary>
		/// Creates an item, sets the properties the collection provides and adds it to the collection.
		/// </summary>
		public virtual TItem New()
		{
			TItem item = CreateItem();
			SetItemProperties(item);
			Add(item);
			return item;
		}

		/// <summary>
		/// Creates an instance of the item class; collections of interfaces override it.
		/// </summary>
		protected virtual TItem CreateItem()
		{
			return Activator.CreateInstance<TItem>();
		}

		/// <summary>
		/// Sets the properties of a new or loaded item that the collection provides; the base gives an item without an ID a new one.
		/// </summary>
		protected virtual void SetItemProperties(TItem item)
		{
			if (item.ID == Guid.Empty)
			{
				item.ID = Guid.NewGuid();
			}
		}
	}
}
