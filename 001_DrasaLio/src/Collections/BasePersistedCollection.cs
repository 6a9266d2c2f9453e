using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using DrasaLio.Library;
using DrasaLio.Storage;

namespace DrasaLio.Collections
{
	/// <summary>
	/// A keyed collection whose items are stored one per row in a table of a database reached through an IProvider.
	/// Subclasses set _tableName, _createTable and _updateTable ("update ... where ID=@ID") and serialize and deserialize the items.
	/// </summary>
	[Serializable]
	public abstract class BasePersistedCollection<TItem> : BaseKeyedCollection<TItem>, IPersistedCollection<TItem>
		where TItem : INamedItemPersistent
	{
		protected string _createTable = "";
		protected string _updateTable = "";
		protected string _tableName = "";
		/// <summary>The column being read, for the message of an error while loading.</summary>
		protected string parsing = "";
		/// <summary>True while the collection is being loaded.</summary>
		protected bool loading;
		/// <summary>True if the collection is loaded from more than one connection, so loading adds to the items already there.</summary>
		protected bool _allowMultipleConnections;

		public IProvider Provider { get; set; }

		protected BasePersistedCollection(IProvider provider)
		{
			Provider = provider;
		}

		#region Items

		protected abstract void Serialize(IDbCommand command, TItem item);

		protected abstract void Deserialize(IDataReader reader, TItem item);

		/// <summary>
		/// Looks at the row about to be read before the item is created for it (subclasses decide there which class to create).
		/// </summary>
		protected virtual void CheckDeserializedItem(IDataReader reader)
		{
			parsing = "";
		}

		/// <summary>
		/// The SQL value given to the rows of a column that is added to an existing table.
		/// </summary>
		protected virtual string GetDefaultValue(string field)
		{
			return "''";
		}

		public virtual bool CanRemoveItem(TItem item)
		{
			return item != null && Contains(item);
		}

		public virtual bool CanSaveItem(TItem item)
		{
			return item != null && (_allowDuplicateNames || !IsDuplicateName(item));
		}

		#endregion

		#region Table

		public void CreateTable()
		{
			using (IDbConnection conn = Provider.GetConnection())
			{
				CreateTable(conn);
			}
		}

		/// <summary>
		/// Creates the table if it doesn't exist, or adds the columns of _createTable that it lacks.
		/// </summary>
		public virtual void CreateTable(IDbConnection conn)
		{
			OpenConnection(conn);
			if (!Provider.DoesTableExist(conn, _tableName))
			{
				ExecuteNonQuery(conn, _createTable);
				return;
			}

			var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			using (IDbCommand command = conn.CreateCommand())
			{
				command.CommandText = "select * from " + _tableName + " where 0=1";
				using (IDataReader reader = command.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						existing.Add(reader.GetName(i));
					}
				}
			}

			foreach (string column in GetColumnDefinitions())
			{
				string name = column.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[0];
				if (!existing.Contains(name))
				{
					ExecuteNonQuery(conn, "alter table " + _tableName + " add " + column);
					ExecuteNonQuery(conn, "update " + _tableName + " set " + name + "=" + GetDefaultValue(name));
				}
			}
		}

		/// <summary>
		/// The column definitions in _createTable, split at the commas that aren't inside parentheses.
		/// </summary>
		private List<string> GetColumnDefinitions()
		{
			var columns = new List<string>();
			int start = _createTable.IndexOf('(') + 1;
			int end = _createTable.LastIndexOf(')');
			int depth = 0;
			int begin = start;
			for (int i = start; i < end; i++)
			{
				char c = _createTable[i];
				if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
				}
				else if (c == ',' && depth == 0)
				{
					columns.Add(_createTable.Substring(begin, i - begin).Trim());
					begin = i + 1;
				}
			}
			columns.Add(_createTable.Substring(begin, end - begin).Trim());
			return columns;
		}

		#endregion

		#region Loading

		public void LoadCollection()
		{
			using (IDbConnection conn = Provider.GetConnection())
			{
				LoadCollection(conn);
			}
		}

		public void LoadCollection(IDbConnection conn)
		{
			LoadCollection(conn, false);
		}

		/// <summary>
		/// Loads the items in the table. Unless _allowMultipleConnections is set, the collection is cleared first.
		/// With checkForDuplicates, a row whose ID is already in the collection, or whose name is when names must be unique, is skipped.
		/// </summary>
		public virtual void LoadCollection(IDbConnection conn, bool checkForDuplicates)
		{
			if (!_allowMultipleConnections)
			{
				Clear();
			}
			OpenConnection(conn);
			if (!Provider.DoesTableExist(conn, _tableName))
			{
				return;
			}

			loading = true;
			try
			{
				using (IDbCommand command = conn.CreateCommand())
				{
					command.CommandText = "select * from " + _tableName;
					using (IDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							CheckDeserializedItem(reader);
							TItem item = CreateItem();
							item.Loading = true;
							SetItemProperties(item);
							try
							{
								Deserialize(reader, item);
							}
							catch (Exception ex)
							{
								string errMessage = "Error deserializing ";
								if (string.IsNullOrWhiteSpace(item.Name))
								{
									errMessage += item.ID.ToString();
								}
								else
								{
									errMessage += item.Name + "(" + item.ID.ToString() + ")";
								}
								errMessage += " in " + GetType().Name + " while parsing " + parsing + ": " + ex.Message;
								throw new DataException(errMessage, ex);
							}
							item.Loading = false;
							item.Changed = false;

							if (checkForDuplicates &&
								(this[item.ID] != null || (!_allowDuplicateNames && IsDuplicateName(item))))
							{
								continue;
							}
							AddToCollection(item);
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
						}
					}
				}
			}
			finally
			{
				loading = false;
			}
		}

		#endregion

		#region Saving and deleting

		public virtual bool SaveItem(TItem item)
		{
			if (!CanSaveItem(item))
			{
				return false;
			}
			using (IDbConnection conn = Provider.GetConnection())
			{
				SaveItem(item, conn);
			}
			return true;
		}

		/// <summary>
		/// Writes the item to its row in the table, adding the row if there's none with the item's ID.
		/// </summary>
		public virtual void SaveItem(TItem item, IDbConnection conn)
		{
			OpenConnection(conn);
			using (IDbCommand command = conn.CreateCommand())
			{
				command.CommandText = Provider.GetSQLStatement("select count(*) from " + _tableName + " where ID=@ID");
				command.AddParameterWithValue("ID", item.ID.ToString());
				if (Convert.ToInt32(command.ExecuteScalar()) == 0)
				{
					command.CommandText = Provider.GetSQLStatement("insert into " + _tableName + " (ID) values (@ID)");
					command.ExecuteNonQuery();
				}
			}

			using (IDbCommand command = conn.CreateCommand())
			{
				command.CommandText = Provider.GetSQLStatement(_updateTable);
				Serialize(command, item);
				command.AddParameterWithValue("ID", item.ID.ToString());
				command.ExecuteNonQuery();
			}
			item.Changed = false;
		}

		public bool DeleteItem(string ID)
		{
			TItem item = Guid.TryParse(ID, out Guid id) ? this[id] : this[ID];
			return item != null && DeleteItem(item);
		}

		/// <summary>
		/// Removes the item from the table and the collection if CanRemoveItem allows it.
		/// </summary>
		public virtual bool DeleteItem(TItem item)
		{
			if (!CanRemoveItem(item))
			{
				return false;
			}
			using (IDbConnection conn = Provider.GetConnection())
			{
				OpenConnection(conn);
				using (IDbCommand command = conn.CreateCommand())
				{
					command.CommandText = Provider.GetSQLStatement("delete from " + _tableName + " where ID=@ID");
					command.AddParameterWithValue("ID", item.ID.ToString());
					command.ExecuteNonQuery();
				}
			}
			return RemoveFromCollection(item);
		}

		#endregion

		private static void OpenConnection(IDbConnection conn)
		{
			if (conn.State != ConnectionState.Open)
			{
				conn.Open();
			}
		}

		private static void ExecuteNonQuery(IDbConnection conn, string sql)
		{
			using (IDbCommand command = conn.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}
	}
}
