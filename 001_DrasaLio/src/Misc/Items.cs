using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using DrasaLio.Storage;
using System.ComponentModel;

namespace DrasaLio.Collections
{
	[Description("The interface for items with an ID (as GUID) property.")]
	public interface IItem : INotifyPropertyChanged
	{
		Guid ID { [Description("The ID of the item.")] get; set; }

		/// <summary>
		/// Occurs when the ID for the item changes.
		/// </summary>
		event EventHandler<IDChangedEventArgs> IDChanged;
	}

	[Description("The interface for collections of items with Name and ID (as GUID) properties.")]
	public interface IKeyedCollection<TItem>
		: ICollection<TItem>
		where TItem: INamedItem
	{
		[Description("Raised when the collection is changed.")]
		event NotifyCollectionChangedEventHandler CollectionChanged;

		[Description("Returns the item with the specified index; used by COM clients.")]
		TItem GetItem(int index);

		[Description("Returns the item with the specified name or ID; used by COM clients.")]
		TItem GetItem(string name);

		[Description("Creates an item and adds it to the collection.")]
		TItem New();

		[Description("Creates an item and adds it to the collection.")]
		TItem New(string name);

		TItem this[Guid id] { [Description("The indexer for the collection by ID.")] get; }

		TItem this[string name] { [Description("The indexer for the collection by name.")] get; }

		TItem this[int index] { [Description("The indexer for the collection by index.")] get; }
	}

	[Description("The interface for items with Name and ID (as GUID) properties.")]
	public interface INamedItem
		: IItem
	{
		string Name { [Description("The name of the item.")] get; set; }

		/// <summary>
		/// Occurs when the Name for the item changes.
		/// </summary>
		event EventHandler<NameChangedEventArgs> NameChanged;
	}

	[Description("The interface for items with Name and ID (as GUID) properties that can be persisted.")]
	public interface INamedItemPersistent : INamedItem
	{
		bool Changed { [Description("Flags that one or more properties of the item have changed since it was last loaded or saved.")] get; set; }
		bool Loading { [Description("Flags that the item is being loaded from storage.")] get; set; }
	}

	[Description("The interface for collections of items with Name and ID (as GUID) properties that can be persisted to a table in a database.")]
	public interface IPersistedCollection<TItem>
	: IKeyedCollection<TItem>
	where TItem : INamedItemPersistent
	{
		Storage.IProvider Provider { [Description("The provider that connects to the database.")] get; set; }
		[Description("Determines if the item can be removed from the collection and the table.")]
		bool CanRemoveItem(TItem item);
		[Description("Determines if the specified item can be saved.")]
		bool CanSaveItem(TItem item);
		[Description("Creates the table if it doesn't exist using the specified open connection.")]
		void CreateTable(IDbConnection conn);
		[Description("Creates the table if it doesn't exist.")]
		void CreateTable();
		[Description("Removes the specified item from the table and the collection; used by COM clients.")]
		bool DeleteItem(string ID);
		[Description("Removes the specified item from the table and the collection.")]
		bool DeleteItem(TItem item);
		[Description("Loads the collection from the table.")]
		void LoadCollection();
		[Description("Loads the collection from the table.")]
		void LoadCollection(IDbConnection conn);
		[Description("Loads the collection from the table and possibly removed duplicates.")]
		void LoadCollection(IDbConnection conn, bool checkForDuplicates);
		[Description("Saves the specified item to the table.")]
		bool SaveItem(TItem item);
		[Description("Saves the specified item to the table.")]
		void SaveItem(TItem item, IDbConnection conn);
	}
}
