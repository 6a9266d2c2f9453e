using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DrasaLio.Collections
{
	/// <summary>
	/// A collection of items with Name and ID (as GUID) properties, reachable by index, ID or name.
	/// Unless _allowDuplicateNames is set, two items can't have the same name (ignoring case).
	/// </summary>
	[Serializable]
	public class BaseKeyedCollection<TItem> : IKeyedCollection<TItem>
		where TItem : INamedItem
	{
		private readonly List<TItem> _list = new List<TItem>();
		private readonly Dictionary<Guid, TItem> _ids = new Dictionary<Guid, TItem>();
		private readonly object _lock = new object();

		protected bool _allowDuplicateNames;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#region ICollection

		public virtual int Count
		{
			get
			{
				lock (_lock)
				{
					return _list.Count;
				}
			}
		}

		public bool IsReadOnly => false;

		public virtual void Add(TItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}
			lock (_lock)
			{
				if (!_allowDuplicateNames && IsDuplicateName(item))
				{
					throw new ArgumentException("An item named " + item.Name + " already exists.");
				}
				AddToCollection(item);
			}
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
		}

		public virtual void Clear()
		{
			lock (_lock)
			{
				foreach (TItem item in _list)
				{
					item.IDChanged -= ItemIDChanged;
				}
				_list.Clear();
				_ids.Clear();
			}
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public virtual bool Contains(TItem item)
		{
			lock (_lock)
			{
				return _list.Contains(item);
			}
		}

		public virtual void CopyTo(TItem[] array, int arrayIndex)
		{
			lock (_lock)
			{
				_list.CopyTo(array, arrayIndex);
			}
		}

		public virtual bool Remove(TItem item)
		{
			return RemoveFromCollection(item);
		}

		/// <summary>
		/// Enumerates a snapshot of the collection, so items may be added or removed while enumerating.
		/// </summary>
		public IEnumerator<TItem> GetEnumerator()
		{
			lock (_lock)
			{
				return _list.ToList().GetEnumerator();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Indexers

		public virtual TItem this[int index]
		{
			get
			{
				lock (_lock)
				{
					return index >= 0 && index < _list.Count ? _list[index] : default;
				}
			}
		}

		public virtual TItem this[Guid id]
		{
			get
			{
				lock (_lock)
				{
					if (_ids.TryGetValue(id, out TItem item) && item.ID == id)
					{
						return item;
					}
					return _list.FirstOrDefault(i => i.ID == id);
				}
			}
		}

		/// <summary>
		/// Returns the item with the specified name (ignoring case) or, failing that, with the specified ID.
		/// </summary>
		public virtual TItem this[string name]
		{
			get
			{
				if (name == null)
				{
					return default;
				}
				TItem item;
				lock (_lock)
				{
					item = _list.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
				}
				if (item == null && Guid.TryParse(name, out Guid id))
				{
					item = this[id];
				}
				return item;
			}
		}

		public TItem GetItem(int index)
		{
			return this[index];
		}

		public TItem GetItem(string name)
		{
			return this[name];
		}

		#endregion

		#region New items

		public virtual TItem New()
		{
			return New("");
		}

		public virtual TItem New(string name)
		{
			return New(name, Guid.NewGuid());
		}

		public virtual TItem New(string name, Guid id)
		{
			TItem item = CreateItem();
			SetItemProperties(item);
			item.ID = id;
			item.Name = name;
			Add(item);
			return item;
		}

		/// <summary>
		/// Creates an instance of the item class; collections of interfaces or of classes needing arguments override it.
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

		#endregion

		/// <summary>
		/// True if another item in the collection has the same name (ignoring case) as the specified item.
		/// </summary>
		protected bool IsDuplicateName(TItem item)
		{
			if (string.IsNullOrEmpty(item.Name))
			{
				return false;
			}
			lock (_lock)
			{
				return _list.Any(i => !ReferenceEquals(i, item) && i.ID != item.ID && string.Equals(i.Name, item.Name, StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>
		/// Adds an item without checking the name rule (for items read from storage).
		/// </summary>
		protected void AddToCollection(TItem item)
		{
			lock (_lock)
			{
				_list.Add(item);
				_ids.TryAdd(item.ID, item);
				item.IDChanged += ItemIDChanged;
			}
		}

		/// <summary>
		/// Removes an item from the collection only.
		/// </summary>
		protected bool RemoveFromCollection(TItem item)
		{
			if (item == null)
			{
				return false;
			}
			lock (_lock)
			{
				if (!_list.Remove(item))
				{
					return false;
				}
				item.IDChanged -= ItemIDChanged;
				if (_ids.TryGetValue(item.ID, out TItem mapped) && ReferenceEquals(mapped, item))
				{
					_ids.Remove(item.ID);
					TItem other = _list.FirstOrDefault(i => i.ID == item.ID);
					if (other != null)
					{
						_ids[item.ID] = other;
					}
				}
			}
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
			return true;
		}

		private void ItemIDChanged(object sender, IDChangedEventArgs e)
		{
			if (sender is TItem item)
			{
				lock (_lock)
				{
					if (_ids.TryGetValue(e.OldID, out TItem mapped) && ReferenceEquals(mapped, item))
					{
						_ids.Remove(e.OldID);
					}
					_ids.TryAdd(e.NewID, item);
				}
			}
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}
	}
}
