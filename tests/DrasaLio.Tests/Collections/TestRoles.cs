using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using DrasaLio.Collections;
using DrasaLio.Library;
using DrasaLio.Storage;

namespace DrasaLio.Tests.Collections
{
	/// <summary>
	/// A role stored in a Roles table, shaped like the data dictionary's MetaDataRole.
	/// </summary>
	public class TestRole : BaseNamedItemPersistent
	{
		private bool _internal;
		public bool Internal
		{
			get { return _internal; }
			set
			{
				_internal = value;
				OnPropertyChanged();
			}
		}
	}

	/// <summary>
	/// A persisted collection shaped like MetaDataRoleCollection: built-in roles can't be removed.
	/// </summary>
	public class TestRoleCollection : BasePersistedCollection<TestRole>
	{
		public TestRoleCollection(IProvider provider, bool allowMultipleConnections = false) : base(provider)
		{
			_tableName = "Roles";
			_createTable = "create table Roles (ID char(36) not null primary key, Name varchar(60), Internal bit)";
			_updateTable = "update Roles set Name=@Name, Internal=@Internal where ID=@ID";
			_allowMultipleConnections = allowMultipleConnections;
		}

		public bool AllowDuplicateNames
		{
			set { _allowDuplicateNames = value; }
		}

		protected override TestRole CreateItem()
		{
			return new TestRole();
		}

		public override bool CanRemoveItem(TestRole item)
		{
			return base.CanRemoveItem(item) && !item.Internal;
		}

		protected override string GetDefaultValue(string field)
		{
			return field == "Internal" ? "0" : base.GetDefaultValue(field);
		}

		protected override void Serialize(IDbCommand command, TestRole item)
		{
			DataFunctions.AddParameterWithValue(command, "Name", item.Name);
			DataFunctions.AddParameterWithValue(command, "Internal", item.Internal);
		}

		protected override void Deserialize(IDataReader reader, TestRole item)
		{
			parsing = "ID";
			item.ID = Guid.Parse(reader.GetString(0));
			parsing = "Name";
			item.Name = reader.GetString(1);
			parsing = "Internal";
			item.Internal = reader.GetBoolean(2);
		}
	}

	/// <summary>
	/// An IProvider over one SQLite file, for the tests.
	/// </summary>
	public sealed class SQLiteTestProvider : IProvider, IDisposable
	{
		private readonly string _file = Path.Combine(Path.GetTempPath(), "collections-" + Guid.NewGuid().ToString("N") + ".db");

		public string ConfigurationFile { get; set; }
		public string DefaultConnectionName { get; set; }

		public IDbConnection GetConnection()
		{
			return new SQLiteConnection("Data Source=" + _file);
		}

		public IDbConnection GetConnection(string connectionName)
		{
			return GetConnection();
		}

		public bool DoesTableExist(IDbConnection conn, string tableName)
		{
			using (IDbCommand command = conn.CreateCommand())
			{
				command.CommandText = "select count(*) from sqlite_master where type='table' and name='" + tableName + "'";
				return Convert.ToInt32(command.ExecuteScalar()) > 0;
			}
		}

		public string GetSQLStatement(string sqlStatement)
		{
			return sqlStatement;
		}

		public string GetSQLStatement(string sqlStatement, string parameterFormat)
		{
			return sqlStatement;
		}

		public string GetProvider(string connectionName)
		{
			return "System.Data.SQLite";
		}

		public string[] GetConnectionNames()
		{
			return new[] { DefaultConnectionName };
		}

		public void SaveConnection(string connectionName, string connString, string providerName, bool encrypt)
		{
			throw new NotSupportedException();
		}

		public void CreateDatabase(string connectionName, string database)
		{
			throw new NotSupportedException();
		}

		public void CreateDatabase(IDbConnection conn, string database)
		{
			throw new NotSupportedException();
		}

		public int Execute(string sql)
		{
			using (IDbConnection conn = GetConnection())
			{
				conn.Open();
				using (IDbCommand command = conn.CreateCommand())
				{
					command.CommandText = sql;
					return command.ExecuteNonQuery();
				}
			}
		}

		public object Scalar(string sql)
		{
			using (IDbConnection conn = GetConnection())
			{
				conn.Open();
				using (IDbCommand command = conn.CreateCommand())
				{
					command.CommandText = sql;
					return command.ExecuteScalar();
				}
			}
		}

		public void Dispose()
		{
			SQLiteConnection.ClearAllPools();
			File.Delete(_file);
		}
	}
}
