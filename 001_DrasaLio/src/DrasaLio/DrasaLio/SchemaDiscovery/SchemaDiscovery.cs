/*
 * Reads a live database's schema and stores it in the project's Entity Framework data dictionary
 * as database, table, field, join and stored-procedure records. GetConnection picks the connection
 * class and an ISchemaHelper by scanning the connection string, and every later step asks that
 * helper for schema rows. FillCollections runs the steps in a fixed order: database record, tables
 * and views, fields, relations, then stored procedures. Each step runs only if the previous one
 * returned true, and all of them share the per-run fields _database, _removedTables,
 * _removedFields and Messages. Subscribers to UpdateProgress can cancel a run, and tables or
 * fields that the live schema no longer reports come back as "unprocessed" messages.
 */
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Collections;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DB = DrasaLio.DataDictionary.Database;
using Field = DrasaLio.DataDictionary.Field;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Join = DrasaLio.DataDictionary.Join;
using Parameter = DrasaLio.DataDictionary.Parameter;
using StoredProcedure = DrasaLio.DataDictionary.StoredProcedure;
using Table = DrasaLio.DataDictionary.Table;


namespace DrasaLio.SchemaDiscovery
{
	
	/// <summary>
	/// Keeps the open connection, the chosen helper and the lists of removed items in instance
	/// fields, so two runs on one instance must not overlap.
	/// </summary>
	public class SchemaDiscovery
	{
		/// <summary>
		/// Every lookup and insert goes through this context, and most steps call SaveChangesAsync
		/// as soon as an entity reports Changed.
		/// </summary>
		private readonly DrasaLioContext _db;
		private readonly ILogger _logger;
		/// <summary>
		/// Rebuilt at the start of each FillCollections call. It collects renamed databases,
		/// created subtables and items left unprocessed, so FillDatabaseCollection and
		/// FixMultipleJoins need it to exist before they run.
		/// </summary>
		public List<Message> Messages;
		/// <summary>
		/// Sets CurrentProj on the context so that CreateSubTable's Projects.Find(_db.CurrentProj)
		/// resolves this same project. Square brackets become the default delimiters, with
		/// subtables and relations turned on.
		/// </summary>
		public SchemaDiscovery(DrasaLioContext db, ILogger logger, ProjectInstance project)
		{
			_db = db;
			_db.CurrentProj = project.Id;
			// A null logger is swapped for NullLogger, so the rest of the class calls _logger
			// without null checks.
			_logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
			this.BeginDelimiter = "[";
			this.EndDelimiter = "]";
			this.HandleSubtables = true;
			this.ProcessRelations = true;
			this.PutDescriptionIntoComments = false;
			_project = project;
		}

		
		#region properties

		/// <summary>
		/// The dictionary Database record for this run, set by FillDatabaseCollection. GetDDTable
		/// filters on its UId, so it must be set before any table lookup.
		/// </summary>
		private DB _database;
		/// <summary>
		/// Created by GetConnection on every call. GetTables and FillCollections close it when they
		/// finish.
		/// </summary>
		private IDbConnection _connection;
		/// <summary>
		/// Loaded lazily by GetKeywords the first time AddDelimitersToName runs. It stays an empty
		/// table when the provider reports no reserved words.
		/// </summary>
		private DataTable _keywords;
		/// <summary>
		/// Maps upper-case provider type names to .NET types. It is refreshed at the start of
		/// FillFieldCollection and only used for the provider column layout.
		/// </summary>
		private Dictionary<string, Type> _dataTypes;
		/// <summary>
		/// The working copy of ConnectionString after placeholder substitution, the added Persist
		/// Security Info and the removal of provider prefixes.
		/// </summary>
		private string _connString;
		/// <summary>
		/// Chosen in GetConnection, and chosen again after opening for DSN strings. All schema
		/// queries go through it.
		/// </summary>
		private ISchemaHelper _schemaHelper;
		public string DatabaseName { get; set; }
		public string ErrorMessage { get; set; }
		public bool Cancelled { get; set; }
		/// <summary>
		/// When false and a database named DatabaseName already exists, FillDatabaseCollection
		/// creates a new record with a numbered name instead of updating the existing one.
		/// </summary>
		public bool Refresh { get; set; }
		public bool StoredProcedures { get; set; }
		public bool ProcessRelations { get; set; }
		public bool Views { get; set; }
		/// <summary>
		/// A name counts as already delimited when its first character equals this string.
		/// AddDelimitersToName wraps names between this and EndDelimiter.
		/// </summary>
		public string BeginDelimiter { get; set; }
		public string EndDelimiter { get; set; }
		public string ConnectionString { get; set; }
		/// <summary>
		/// When true, every table, schema, field and procedure name is wrapped in delimiters.
		/// Otherwise only names with a leading digit, an illegal character or a reserved word are
		/// wrapped.
		/// </summary>
		public bool AlwaysAddDelimiters { get; set; }
		/// <summary>
		/// Stamped on new tables, fields, joins and procedures. Tables and fields whose Version
		/// contains "-" are left out of the removed lists, so they are never reported as
		/// unprocessed.
		/// </summary>
		public string Version { get; set; }
		public bool HandleSubtables { get; set; }
		public bool PutDescriptionIntoComments { get; set; }
		/// <summary>
		/// Turns on XML dumps of each schema DataTable into LoggingFolder, and adds
		/// connection-string logging with the password masked.
		/// </summary>
		public bool ExtendedLogging { get; set; }
		/// <summary>
		/// FillCollections falls back to the folder of the executing assembly when ExtendedLogging
		/// is on and this is blank.
		/// </summary>
		public string LoggingFolder { get; set; }
		/// <summary>
		/// Enables a last table lookup in FillTableCollection that matches by name in either
		/// delimited form, whatever the schema.
		/// </summary>
		public bool IgnoreSchema { get; set; }
		/// <summary>
		/// If a name contains any one of these characters, AddDelimitersToName wraps it, for
		/// example "Order Details" becomes "[Order Details]" because of the space.
		/// </summary>
		private readonly char[] _illegalCharacters = new[] { ' ', '~', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '+', '=', '-', '/', '?', '`', '{', '}', '|', '<', '>', '.', ',', ':', ';', '\\', '"', '\'' };
		/// <summary>
		/// Starts in the tables pass as every non-virtual, non-subtable dictionary table of this
		/// database. Each table found in the live schema is taken out, so what remains is reported
		/// as unprocessed and skipped by the field and relation steps.
		/// </summary>
		private List<Table> _removedTables;
		/// <summary>
		/// Collects, for each processed table, the non-calculated fields the live schema no longer
		/// reported.
		/// </summary>
		private List<Field> _removedFields;
		/// <summary>
		/// Replaced in GetConnection by the directory of the project file, so "Data
		/// Source={ProjectPath}/app.db" points next to the project.
		/// </summary>
		private const string _pathplaceholder = "{ProjectPath}";
		/// <summary>
		/// True when FillCollections got an empty list. FillStoredProcedures then processes every
		/// procedure instead of filtering by name.
		/// </summary>
		private bool _allTables { get; set; }
		private ProjectInstance _project { get; set; }
		/// <summary>
		/// The database name before any numbering. Foreign-key rows that name it are remapped to
		/// the renamed DatabaseName.
		/// </summary>
		private string _originalDatabaseName;
		#endregion//properties

		#region Public Methods

		/// <summary>
		/// Lists tables, and views when asked, without stored procedures.
		/// </summary>
		public string[] GetTables(bool includeViews)
		{
			return GetTables(includeViews, false);
		}

		/// <summary>
		/// Opens a connection and returns names as "schema.name", or just "name" when the schema is
		/// blank. Tables come first, then views, then procedures, with delimiters applied according
		/// to AlwaysAddDelimiters. An empty array means the connection failed.
		/// </summary>
		public string[] GetTables(bool includeViews, bool includeStoredProcs)
		{
			_logger.Info("Getting tables");
			if (this.GetConnection() == false)
			{
				return Array.Empty<string>();
			}

			DataTable tables = _schemaHelper.GetTables(false);
			DataTable views = null;
			DataTable sprocs = null;
			int tableCount = tables.Rows.Count;
			int viewCount = 0;
			int sprocCount = 0;
			if (includeViews)
			{
				_logger.Info("Getting views");
				views = _schemaHelper.GetTables(true);
				viewCount = views.Rows.Count;
			}

			if (includeStoredProcs)
			{
				_logger.Info("Getting stored procedures");
				sprocs = _schemaHelper.GetStoredProcedures();
				sprocCount = sprocs.Rows.Count;
			}

			// Sized to hold all three groups, so each later loop writes at its offset: views start
			// at tableCount and procedures at tableCount + viewCount.
			var result = new string[tableCount + viewCount + sprocCount];
			for (int i = 0; i < tableCount; i++)
			{
				DataRow dr = tables.Rows[i];
				// Helper rows carry the schema in column 1 and the name in column 2. A DBNull
				// schema turns into "" here, which leaves the bare name.
				var schemaTemp = dr[1]?.ToString().Trim();
				var schema = string.IsNullOrWhiteSpace(schemaTemp) ? "" : AddDelimitersToName(schemaTemp, this.AlwaysAddDelimiters) + ".";

				var name = AddDelimitersToName(dr[2].ToString().Trim(), AlwaysAddDelimiters);
				result[i] = schema + name;
			}
			if (includeViews)
			{
				for (int i = 0; i < viewCount; i++)
				{
					DataRow dr = views.Rows[i];
					var schemaTemp = dr[1]?.ToString().Trim();
					var schema = string.IsNullOrWhiteSpace(schemaTemp) ? "" : AddDelimitersToName(schemaTemp, this.AlwaysAddDelimiters) + ".";

					var name = AddDelimitersToName(dr[2].ToString().Trim(), AlwaysAddDelimiters);
					result[tableCount + i] = schema + name;
				}
			}

			if (includeStoredProcs)
			{
				for (int i = 0; i < sprocCount; i++)
				{
					DataRow dr = sprocs.Rows[i];
					var schemaTemp = dr[1]?.ToString().Trim();
					var schema = string.IsNullOrWhiteSpace(schemaTemp) ? "" : AddDelimitersToName(schemaTemp, this.AlwaysAddDelimiters) + ".";

					var name = AddDelimitersToName(dr[2].ToString().Trim(), AlwaysAddDelimiters);
					result[tableCount + viewCount + i] = schema + name;
				}
			}


			// The connection opened by GetConnection is closed again; each call opens a fresh one.
			_connection.Close();

			return result;
		}

		/// <summary>
		/// Copies a table's dictionary record under a new name, then copies its fields and, when
		/// createJoins is set, its joins. Every copied name and expression has the old table name
		/// replaced by subTableName. Rows are read with AsNoTracking, so resetting UId and Id and
		/// calling Add inserts new rows and leaves the original untouched.
		/// </summary>
		public async Task<Table> CreateSubTable(Table originalTable, string subTableName, bool createJoins)
		{
			var subtable = await _db.Tables.AsNoTracking().Where(x => originalTable.UId == x.UId).FirstOrDefaultAsync();
			var oldname = subtable.Name;
			subtable.TableName = originalTable.Name;
			// Zero lets the database generate the key on insert. The new Guid gives the copy its
			// own identity for joins and field references.
			subtable.UId = 0;
			subtable.Name = subTableName;
			subtable.ID = Guid.NewGuid();
			subtable.Project = _db.Projects.Find(_db.CurrentProj);
			subtable.NoRefresh = true;
			// The caption comes from the original name, for example "tblCustomer" becomes
			// "Customer Subtable".
			subtable.Caption = SchemaDiscovery.GetCaptionFromName(originalTable.Name) + " Subtable";
			_db.Tables.Add(subtable);
			// This save gives the subtable its generated UId, which the copied fields need for
			// TableUId.
			await _db.SaveChangesAsync();

			subtable.OriginalTable = originalTable; //do this here because have to have tables in memory and database first
			await _db.SaveChangesAsync();

			// Fields are also read untracked, so each one can be turned into a new row in the same
			// way as the table.
			var fields = await _db.Fields.AsNoTracking().Where(x => x.TableUId == originalTable.UId).ToListAsync();
			var newfields = new Dictionary<Guid, Field>();
			foreach (var field in fields)
			{
				field.UId = 0;
				var id = field.ID;
				field.ID = Guid.NewGuid();
				// Field names are "table.column". Only the table part is rewritten, so with
				// subtable "CustomerSubtable", "Customer.CustomerID" becomes
				// "CustomerSubtable.CustomerID" and the column text is kept.
				if (field.Name.Contains('.'))
				{
					var name = field.Name.Split('.');
					field.Name = name[0].Replace(oldname, subTableName) + "." + name[1];
				}
				else
					field.Name = field.Name.Replace(oldname, subTableName);
				field.TableUId = subtable.UId;
				field.Table = subtable;
				field.Project = subtable.Project;

				_db.Fields.Add(field);
				// Keyed by the original field Id, so join field lists and UnloadedFields that hold
				// old Ids can be mapped to the copies.
				newfields.Add(id, field);
			}
			await _db.SaveChangesAsync();

			//recalculate any calculations that used the tables columns
			foreach (Field f in newfields.Values)
			{
				// Calculated expressions refer to the table by name, so the old name is replaced
				// by plain text substitution.
				if (f is CalculatedField)
				{
					var expression = (f as CalculatedField).Expression;
					(f as CalculatedField).Expression = expression.Replace(oldname, subTableName);
				}
				// UnloadedFields keys are field Ids. Entries that point at a copied field are
				// moved to the copy's Id and name, and the others are kept as they were.
				if (f.UnloadedFields.Count > 0)
				{
					// A copy is taken before Clear because the loop below rebuilds the same
					// dictionary.
					var unloadedFields = f.UnloadedFields.ToDictionary(x => x.Key, x => x.Value);
					f.UnloadedFields.Clear();
					foreach (var field in unloadedFields)
					{
						Field newfield;
						if (newfields.TryGetValue(field.Key, out newfield))
							f.UnloadedFields.Add(newfield.ID, newfields[field.Key].Name);
						else
							f.UnloadedFields.Add(field.Key, field.Value);
					}

					await _db.SaveChangesAsync();
				}
			}

			if (createJoins)
			{
				// Loads every join where the original is parent or child. For a self-join the
				// parent test comes first, so only the parent side moves to the subtable.
				var joins = await _db.Joins.AsNoTracking().Where(x => x.ChildTableID == originalTable.ID || x.ParentTableID == originalTable.ID).ToListAsync();
				foreach (var join in joins)
				{
					join.UId = 0; //can't clone the database, so I have to fix everything up manually
					join.ID = Guid.NewGuid();
					join.Project = subtable.Project;
					if (join.ParentTableID == originalTable.ID)
					{
						join.ParentTableID = subtable.ID;
						join.ParentTable = subtable;
						// Join field lists hold field Ids as strings. Each one is mapped through
						// newfields, so every listed field must belong to the original table or
						// the indexer throws.
						var fieldsToAdd = join.ParentFields.Select(x => Guid.Parse(x)).ToList();
						join.ParentFields.Clear();
						foreach (var f in fieldsToAdd)
							join.ParentFields.Add(newfields[f].ID.ToString());
					}
					else
					{
						join.ChildTableID = subtable.ID;
						join.ChildTable = subtable;
						var fieldsToAdd = join.ChildFields.Select(x => Guid.Parse(x)).ToList();
						join.ChildFields.Clear();
						foreach (var f in fieldsToAdd)
							join.ChildFields.Add(newfields[f].ID.ToString());
					}
					// The table name in a free-text join expression is replaced in the same way as
					// in calculated fields.
					if (!string.IsNullOrEmpty(join.ComplexExpression))
						join.ComplexExpression = join.ComplexExpression.Replace(oldname, subTableName);

					_db.Joins.Add(join);
				}
				await _db.SaveChangesAsync();
			}
			return subtable;
		} //CreateSubTable

		/// <summary>
		/// An empty list means every table in the database.
		/// </summary>
		public async Task<bool> FillCollections()
		{
			return await FillCollections(new List<string>());
		}

		/// <summary>
		/// Refreshes one table given as "Database.schema.name", "schema.name", a plain name or a
		/// table Id, all of which GetDDTable accepts.
		/// </summary>
		public async Task<bool> FillCollections(string tableToRefresh)
		{
			return await FillCollections(new List<string>() { tableToRefresh });
		}

		/// <summary>
		/// Raised for each table, field set, relation set and procedure. A handler that sets
		/// CancelProcess makes the current step set Cancelled and return false.
		/// </summary>
		public event EventHandler<UpdateProgressEventArgs> UpdateProgress;

		/// <summary>
		/// Copying to a local means a handler removed between the null check and the call cannot
		/// cause a null invocation.
		/// </summary>
		private void OnUpdateProgress(UpdateProgressEventArgs e)
		{
			EventHandler<UpdateProgressEventArgs> handler = UpdateProgress;
			handler?.Invoke(this, e);
		}

		/// <summary>
		/// Runs the whole discovery and returns false at the first failed or cancelled step,
		/// leaving ErrorMessage set where a step recorded one. The same instance keeps _database
		/// from its first run, so a later call reuses that record.
		/// </summary>
		public async Task<bool> FillCollections(List<string> tables)
		{
			if (ExtendedLogging && string.IsNullOrWhiteSpace(LoggingFolder))
				LoggingFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;

			// Messages and ErrorMessage are reset so each run reports only its own results.
			Messages = new List<Message>();
			ErrorMessage = "";

			var result = GetConnection();
			if (!result)
				return false;

			// The database record is created or looked up only once per instance.
			if (_database == null)
			{
				result = await FillDatabaseCollection();
			}

			Table table = null;
			var virtualTable = false;
			// With exactly one entry, the table is looked up first. A virtual one, which is a
			// stored-procedure table, skips the table, field and relation steps and goes straight
			// to FillStoredProcedures.
			if (tables.Count == 1)
			{
				table = GetDDTable(tables[0]);
				virtualTable = (table != null && table.Virtual);
			}

			// Stays null for a full run until the table pass has finished, and is then filled from
			// the dictionary.
			List<string> tablesToProcess = null;
			if (tables.Count > 0)
			{
				tablesToProcess = new List<string>(tables);
				_allTables = false;
			}
			else
				_allTables = true;
			_removedFields = new List<Field>();
			// A single known table skips FillTableCollection and goes straight to its fields and
			// relations.
			if (result && !virtualTable)
			{
				if (table == null)
				{
					result = await FillTableCollection(tables, false);
					if (result && this.Views)
						result = await FillTableCollection(tables, true);
					// Builds names in the "Database.schema.name" form that GetDDTable tries first,
					// for example "Sales.dbo.Orders". Virtual tables, subtables and NoRefresh
					// tables are left out.
					if (result && tablesToProcess == null)
						tablesToProcess = await _db.Tables.Where(t => t.Database == _database && !t.Virtual && t.OriginalTable == null && !t.NoRefresh).OrderBy(t => t.Name).Select(t => t.Database.Name + "." + (string.IsNullOrWhiteSpace(t.Schema) ? "" : t.Schema + ".") + t.Name).ToListAsync();
				}
				if (result)
					result = await FillFieldCollection(tablesToProcess);

				if (result && this.ProcessRelations)
					result = await FillRelationCollection(tablesToProcess);
			}

			// Stored procedures run when requested, or when the single table asked for is a
			// virtual procedure table.
			if (result && (StoredProcedures || virtualTable))
				result = await FillStoredProcedures(tablesToProcess);

			if (result)
			{
				// Only tables the caller asked for are reported, matched in "Database.schema.name"
				// form without regard to case, or all of them on a full run.
				if (_removedTables != null)
				{
					foreach (var t in _removedTables)
					{
						var schema = string.IsNullOrWhiteSpace(t.Schema) ? "" : t.Schema + ".";
						if (tables.Count == 0 || tables.Contains(t.Database.Name + "." + schema + t.Name, StringComparer.CurrentCultureIgnoreCase))
							Messages.Add(new Message(t.Name, t.ID, "table", "unprocessed"));
					}
				}
				foreach (Field f in _removedFields)
				{
					Messages.Add(new Message(f.Name, f.ID, "field", "unprocessed"));
				}
			}
			// Closed on success and on a failed step. An exception from a step skips this line.
			_connection.Close();

			return result;
		} ///FillCollections

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the database collection.
		/// </summary>
		/// <returns>true if successful.</returns>
		private async Task<bool> FillDatabaseCollection()
		{
			// Finds or creates the Database record for DatabaseName and copies the current
			// delimiters and connection string onto it.
			var result = true;
			var database = await this._db.Databases.FirstOrDefaultAsync(x => x.Name == DatabaseName);

			_originalDatabaseName = DatabaseName;
			// Without Refresh, an existing name gets a numeric suffix until it is unused, so
			// "Sales" becomes "Sales1", or "Sales2" when "Sales1" is also taken.
			if (!Refresh && (database != null))
			{
				var j = 1;
				do
				{
					DatabaseName = _originalDatabaseName + j.ToString();
					j++;
				}
				while ((await _db.Databases.FirstOrDefaultAsync(x => x.Name == DatabaseName)) != null);
				database = null;
			}

			if (database == null)
			{
				var db = new DB(DatabaseName);
				db.Active = true;
				db.ConnectionType = ConnectionTypes.UseDefaultConnection;
				// Count plus one places the new database after the existing ones.
				db.Order = _db.Databases.Count() + 1;
				db.Project = _project;
				database = db;

				await _db.Databases.AddAsync(database);
				// A renamed database produces a "duplicate" message that carries both the new and
				// the requested name.
				if (database.Name != _originalDatabaseName)
					Messages.Add(new Message(DatabaseName, database.ID, "database", "duplicate", _originalDatabaseName));

			}

			// These are written on every run, so an existing record picks up the settings of the
			// current discovery.
			database.BeginDelimiter = BeginDelimiter;
			database.EndDelimiter = EndDelimiter;
			database.ConnectionString = ConnectionString;

			result = true;
			if (database.Changed)
			{
				await _db.SaveChangesAsync();
				result = true;
				if (!result)
				{
					_logger.ErrorFormat( "Could not save database {0}", DatabaseName);
					ErrorMessage = string.Format("Could not save database {0}", DatabaseName);
				}
			}

			_database = database;
			return result;

		} ///FillDatabaseCollection

		/// <summary>
		/// fills the table collection.
		/// </summary>
		/// <returns>true if successful.</returns>
		private async Task<bool> FillTableCollection(List<string> tablesToProcess, bool views)
		{
			// Matches each table or view row from the helper against the dictionary, adds the
			// missing ones, renames those stored under another naming form, and takes found tables
			// out of _removedTables.
			DataTable schemaTable;
			string filename;
			if (views)
			{
				_logger.Info("Processing views");
				schemaTable = _schemaHelper.GetTables(true);
				filename = "Views.xml";
			}
			else
			{
				_logger.Info("Processing tables");
				schemaTable = _schemaHelper.GetTables(false);
				filename = "Tables.xml";
				// The baseline for unprocessed tables is built only in the tables pass. Records
				// whose Version contains "-" are excluded from it.
				_removedTables = _db.Tables.Where(t => !t.Virtual && t.OriginalTable == null && t.Database == this._database && (string.IsNullOrWhiteSpace(t.Version) || !t.Version.Contains("-"))).ToList();
			}
			// DataTable.WriteXml needs a table name, so unnamed schema tables are not dumped.
			if (this.ExtendedLogging && !string.IsNullOrWhiteSpace(schemaTable.TableName))
				schemaTable.WriteXml(Path.Combine(LoggingFolder, filename));
			
			UpdateProgressEventArgs args = new UpdateProgressEventArgs("table", "");
			var result = true;
			foreach (DataRow row in schemaTable.Rows)
			{
				// Column 1 holds the schema and column 2 the name, the same layout GetTables
				// reads.
				var schemaTemp = row[1]?.ToString().Trim();
				string schemaToUse = string.IsNullOrWhiteSpace(schemaTemp) ? "" : schemaTemp + ".";

				var tableNameNoDelimiters = row[2].ToString().Trim();
				args.ItemName = tableNameNoDelimiters;
				// Progress is raised for every row, before the filter below, so a handler can
				// cancel even while rows are being skipped.
				OnUpdateProgress(args);
				if (args.CancelProcess)
				{
					_logger.Info("Cancelling process");
					this.Cancelled = true;
					result = false;
					break;
				}
				// Three spellings are kept: the name under the current delimiter policy, the name
				// fully delimited, and the raw name. The lookups below try them in turn.
				var tableName = AddDelimitersToName(tableNameNoDelimiters, this.AlwaysAddDelimiters);
				var tableNameDelimited = AddDelimitersToName(tableNameNoDelimiters, true);

				var schemaDelimitedTemp = "";
				if (!string.IsNullOrWhiteSpace(schemaTemp))
				{
					schemaDelimitedTemp = AddDelimitersToName( schemaTemp, true);
					schemaTemp = AddDelimitersToName(schemaTemp, this.AlwaysAddDelimiters);
					
				}

				// The schema is stored without a trailing dot, so the filter below adds the dot
				// itself.
				schemaToUse = string.IsNullOrWhiteSpace(schemaTemp) ? "" : schemaTemp;
				var schemaDelimitedToUse = string.IsNullOrWhiteSpace(schemaTemp) ? "" : schemaDelimitedTemp;

				// An empty list accepts every row. Otherwise a row matches as "schema.name" or as
				// the bare name, without regard to case.
				if (tablesToProcess.Count <= 0 ||
					tablesToProcess.Contains(schemaToUse + "." + tableName, StringComparer.CurrentCultureIgnoreCase) ||
					tablesToProcess.Contains(tableName, StringComparer.CurrentCultureIgnoreCase))
				{
					var database = _db.Databases.First(x => x.Name == DatabaseName);
					// A null stored schema counts as "" here, so tables without a schema match a
					// blank schema.
					var table = _db.Tables.Where(x => x.Name == tableName && (x.Schema ?? "") == schemaToUse && x.DatabaseUId == database.UId).FirstOrDefault();
					if (table == null)
					{
						// A table stored under the raw name is renamed to the policy form, so
						// "Order Details" becomes "[Order Details]".
						table = _db.Tables.Where(x => x.Name == tableNameNoDelimiters && x.Schema == schemaToUse && x.DatabaseUId == database.UId).FirstOrDefault();
						if (table == null)
						{
							// When only the fully delimited form matches, for example "[Orders]"
							// with schema "[dbo]", the stored names are adopted instead of being
							// changed.
							table = _db.Tables.Where(x => x.Name == tableNameDelimited && x.Schema == schemaDelimitedToUse && x.DatabaseUId == database.UId).FirstOrDefault();
							if (table != null)
							{
								tableName = table.Name;
								schemaTemp = schemaDelimitedTemp; //mismatch with delimited tables on insert sometimes. see schemadiscovery tests
							}
							else if (IgnoreSchema == true)
								table = _db.Tables.Where(x => (x.Name == tableNameDelimited || x.Name == tableNameNoDelimiters) && x.DatabaseUId == database.UId).FirstOrDefault();
						}
						else
							table.Name = tableName;
					}

					if (table == null)
					{
						if (views)
							_logger.InfoFormat("Adding view {0}", tableName);
						else
							_logger.InfoFormat("Adding table {0}", tableName);
						// New tables get a caption built from the raw name, the current Version
						// and the live schema.
						table = new Table(tableName) { Caption = GetCaptionFromName(tableNameNoDelimiters), Version = Version, Database = _database, Schema = schemaTemp, Project = _project };
						await _db.Tables.AddAsync(table);
					}
					else
					{
						if (views)
							_logger.InfoFormat("Updating view {0}", tableName);
						else
							_logger.InfoFormat("Updating table {0}", tableName);
						// EF returns the same tracked instance for the same row, so reference
						// equality finds the table loaded into _removedTables.
						if (_removedTables.Contains(table))
							_removedTables.Remove(table);
					}

					// Tables marked NoRefresh are not saved by this step.
					if (!table.NoRefresh && table.Changed)
					{
						await _db.SaveChangesAsync();
						result = true;
						if (!result)
						{
							_logger.ErrorFormat( "Could not save table {0}", tableName);
							ErrorMessage = string.Format("Could not save table {0}", tableName);
							break;
						}
					}
				}
			}
			return result;
		} ///FillTableCollection

		/// <summary>
		/// Fills the field collection.
		/// </summary>
		/// <returns>true if successful.</returns>
		private async Task<bool> FillFieldCollection(List<string> tables)
		{
			// Loads provider column metadata for each listed table that still exists in the live
			// schema, then hands it to ProcessFieldsForTable. It stops at the first table that
			// fails.
			var result = true;
			_dataTypes = _schemaHelper.GetDataTypes();
			foreach (string tableName in tables)
			{
				// Names that GetDDTable cannot resolve are skipped without a message.
				var table = GetDDTable(tableName);
				if (table != null)
				{
					// Tables the table pass did not find in the live schema are not queried for
					// fields.
					if (_removedTables == null || (!_removedTables.Contains(table)))
					{
						var originalTableName = table.Name;
						_logger.InfoFormat("Getting fields for {0}", table.Name);
						DataTable schemaTable = _schemaHelper.GetFields(table);
						if (schemaTable.Columns.Contains("Remarks"))
						{
							foreach (DataRow r in schemaTable.Rows)
							{
								// new char[1] is a one-element array holding '\0', so each remark
								// is cut at its first NUL. For example "Customer id\0\0" becomes
								// "Customer id".
								r["Remarks"] = r["Remarks"].ToString().Split(new char[1], 2)[0];
							}
						}
						_logger.InfoFormat("{0} fields for {1} found", schemaTable.Rows.Count, table.Name);
						if (this.ExtendedLogging && !string.IsNullOrWhiteSpace(schemaTable.TableName))
							schemaTable.WriteXml(Path.Combine(LoggingFolder, "Fields for " + StringFunctions.CleanName(originalTableName) + ".xml"));
						// Captions are keyed by the raw column name and may replace the generated
						// caption later on.
						var captions = _schemaHelper.GetCaptions(table);

						// A table with no columns leaves result unchanged and counts as success.
						if (schemaTable.Rows.Count > 0)
							result = await ProcessFieldsForTable(schemaTable, table, captions);
						if (!result)
							break;
					}
				}
			}
			return result;
		} //FillFieldCollection

		/// <summary>
		/// Upserts one Field per schema row, keeps type, order, sorting flags and captions in step
		/// with the live column, and mirrors each saved field into subtables of the same table.
		/// Fields not seen in the rows are added to _removedFields.
		/// </summary>
		private async Task<bool> ProcessFieldsForTable(DataTable fields, Table table, Dictionary<string, string> captions)
		{
			UpdateProgressEventArgs args = new UpdateProgressEventArgs("fields", "") { ItemName = table.Name };
			OnUpdateProgress(args);
			if (args.CancelProcess)
			{
				_logger.Info("Cancelling process");
				this.Cancelled = true;
				return false;
			}

			// Starts as every non-calculated field of the table, except fields whose Version
			// contains "-". Each field matched below is removed, so what is left has disappeared
			// from the source.
			var removedFieldList = await _db.Fields.Where(f => !(f is CalculatedField) && f.Table == table && (string.IsNullOrWhiteSpace(f.Version) || !f.Version.Contains("-"))).ToListAsync();
			var result = true;
			var version = this.Version;
			var tableName = table.Name;
			// Strips the delimiters, so "[Order Details]" becomes "Order Details" for the raw-name
			// lookup.
			var originalTableName = table.Name.Replace(_database.BeginDelimiter, "").Replace(_database.EndDelimiter, "");
			// Two row layouts are accepted. GetSchemaTable output from a stored procedure starts
			// with ColumnName and gives .NET type names in DataType. Provider column rows keep the
			// name in column 3 and a provider type name in DATA_TYPE.
			var checkColumnName = fields.Columns[0].ColumnName.ToUpper() == "COLUMNNAME";
			int i = 1;
			foreach (DataRow dr in fields.Rows)
			{
				var fieldNameNoDelimiters = checkColumnName ? dr["ColumnName"].ToString().Trim() : dr[3].ToString().Trim();
				// For table "[Order Details]" and column "Unit Price" with AlwaysAddDelimiters
				// off, the candidates are "Order Details.Unit Price", "[Order Details].[Unit
				// Price]", and fieldName "[Order Details].[Unit Price]".
				var fieldNameNoDelimitersWithOriginalTableName = originalTableName + "." + fieldNameNoDelimiters;
				var fieldNameDelimitersWithOriginalTableName = tableName + "." + AddDelimitersToName(fieldNameNoDelimiters, true);
				var fieldName = tableName + "." + AddDelimitersToName(fieldNameNoDelimiters, AlwaysAddDelimiters);

				var dataTypeString = checkColumnName ? dr["DataType"].ToString() : dr["DATA_TYPE"].ToString().ToUpper();
				Type ddType;
				if (checkColumnName)
				{
					// Type.GetType resolves a full type name such as "System.Int32" and returns
					// null for a name it cannot load.
					ddType = Type.GetType(dataTypeString);
				}
				else
				{
					if (_dataTypes.ContainsKey(dataTypeString))
						ddType = _dataTypes[dataTypeString];
					else
					{
						// Unknown provider types are stored as string and logged, so one odd
						// column does not stop the table.
						ddType = typeof(string);
						_logger.ErrorFormat("Cannot get data type for {0}: type is {1}", fieldNameNoDelimitersWithOriginalTableName, dataTypeString);
					}

				}
				Field field = null;
				// Tries the policy name first, then the raw name, which renames the field to the
				// policy form, then the fully delimited name, which is adopted as it stands.
				field = await _db.Fields.Where(x => x.Name == fieldName && x.TableUId == table.UId).FirstOrDefaultAsync();
				if (field == null)
				{
					field = await _db.Fields.Where(x => x.Name == fieldNameNoDelimitersWithOriginalTableName && x.TableUId == table.UId).FirstOrDefaultAsync();
					if (field == null)
					{
						field = await _db.Fields.Where(x => x.Name == fieldNameDelimitersWithOriginalTableName && x.TableUId == table.UId).FirstOrDefaultAsync();
						if (field != null)
							fieldName = fieldNameDelimitersWithOriginalTableName;
					}
					else
					{
						if (field.Table == table) //i created this in addadditionalfields. override dd because the driver is reporting it badly
							field.Name = fieldName;
					}
				}

				string caption = GetCaptionFromName(fieldNameNoDelimiters);
				// A new field gets a display format by type: double uses a thousands separator
				// with two decimals, and decimal uses currency with two decimals.
				if (field == null || field.Table != table)
				{
					field = new Field(fieldName) { Caption = caption, Table = table, Version = version };
					if (ddType == typeof(double))
						field.Format = "{0:#,##0.00}";
					else if (ddType == typeof(decimal))
						field.Format = "{0:c2}";

					field.Project = _project;
					await _db.Fields.AddAsync(field);
				}
				else
				{
					// A field found here is present in the source, so it is no longer a removal
					// candidate.
					if (removedFieldList.Contains(field))
						removedFieldList.Remove(field);
				}

				// PutDescriptionIntoComments sends the description to Comments. Otherwise it
				// replaces the caption only when the caption is blank or still the generated one,
				// which keeps captions users have edited.
				if (captions.TryGetValue(fieldNameNoDelimiters, out string caption2))
				{
					if (!string.IsNullOrWhiteSpace(caption2))
					{
						if (this.PutDescriptionIntoComments)
						{
							field.Comments = caption2;
						}
						else if (string.IsNullOrWhiteSpace(field.Caption) || field.Caption == caption)
						{ //leave alone, some people like to change this
							// Captions longer than 60 characters are cut to the first 60.
							field.Caption = caption2.Substring(0, Math.Min(caption2.Length, 60));
						}
					}
				}
				field.DataType = ddType;
				// Order follows the row position and starts at 1.
				field.Order = i;
				// isTextField is false for TEXT, NTEXT, byte[] and object columns. The AND with
				// the current values below means this step can clear Sortable and AllowValues but
				// never set them.
				var isTextField = (dataTypeString != "TEXT" && dataTypeString != "NTEXT" && ddType != typeof(byte[]) && ddType != typeof(object));
				field.Sortable = isTextField && field.Sortable && field.Reportable;
				// Booleans never get AllowValues, and non-reportable fields lose both flags.
				field.AllowValues = isTextField && field.AllowValues && field.Reportable && ddType != typeof(bool);

				// IMAGE columns are marked as images. Every other type keeps its current content
				// type.
				field.ContentType = dataTypeString == "IMAGE" ? ContentTypes.Image : field.ContentType;
				i++;

				if (field.Changed)
				{
					await _db.SaveChangesAsync();
					result = true;
					if (result)
					{
						// Every saved field is copied into the subtables of its table, so
						// subtables follow schema changes.
						result = await SaveSubTableField(field);
					}
					else
					{
						_logger.ErrorFormat( "Could not save field {0}", fieldName);
						ErrorMessage = string.Format("Could not save field {0}", fieldName);
						break;
					}
				}
			}
			// Unmatched fields are collected for the "unprocessed" messages in FillCollections.
			_removedFields.AddRange(removedFieldList);
			return result;
		}

		/// <summary>
		/// For each subtable made from the field's table, finds "SubtableName.FieldName" or creates
		/// it with the source field's caption, format, order and flags. After creation only
		/// DataType is copied again.
		/// </summary>
		private async Task<bool> SaveSubTableField(Field field)
		{
			bool result = true;
			// All tables are loaded with ToList first, and the originalTableID filter runs in
			// memory on the string form of the parent Id.
			var subtables = _db.Tables.ToList().Where(x => x.originalTableID == field.Table.ID.ToString()).ToArray();
			foreach (var subTable in subtables)
			{
				var fieldName = subTable.Name + "." + field.FieldName;
				var subField = _db.Fields.Where(x => x.Name == fieldName && x.TableUId == subTable.UId).FirstOrDefault();

				if (subField == null)
				{
					string caption = field.Caption;
					subField = new Field(fieldName) { Table = subTable, Caption = caption, Version = field.Version, Format = field.Format, Order = field.Order, Sortable = field.Sortable, AllowValues = field.AllowValues, ContentType = field.ContentType, Project = _project };
					
					await _db.Fields.AddAsync(subField);
				}
				// DataType is copied on every call, so a type change in the source reaches
				// existing subtable fields.
				subField.DataType = field.DataType;
				if (subField.Changed)
				{
					await _db.SaveChangesAsync();
					result = true;
					if (!result)
					{
						_logger.ErrorFormat( "Could not save field {0}", fieldName);
						ErrorMessage = string.Format("Could not save field {0}", fieldName);
						break;
					}
				}

			}
			return result;
		}


		/// <summary>
		/// Fills the relation collection.
		/// </summary>
		/// <returns>true if successful.</returns>
		private async Task<bool> FillRelationCollection(List<string> tables)
		{
			// Reads the foreign keys of each listed table and groups the rows into one join per
			// key before calling HandleRelations. An error from the helper stops the step with
			// ErrorMessage set.
			var result = true;
			DataRow row;

			string parentTableDatabase = "";
			string parentTableSchema = "";
			string parentTableName = "";

			string childTableDatabase = "";
			string childTableSchema = "";
			string childTableName = "";

			List<string> parentColumns = new List<string>();
			List<string> childColumns = new List<string>();

			// One args object is reused for every table, and a handler can cancel between tables.
			UpdateProgressEventArgs args = new UpdateProgressEventArgs("relations", "");
			foreach (var tableNameOrID in tables)
			{
				var table = GetDDTable(tableNameOrID);
				if (table != null)
				{
					if (_removedTables == null || (!_removedTables.Contains(table)))
					{
						args.ItemName = table.Name;
						OnUpdateProgress(args);
						if (args.CancelProcess)
						{
							_logger.Info("Cancelling process");
							this.Cancelled = true;
							return false;
						}
						_logger.InfoFormat("Getting relations for {0}", table.Name);
						DataTable relations;
						try
						{
							// GetForeignKeys failures are caught so the run reports the message
							// instead of throwing.
							relations = _schemaHelper.GetForeignKeys(table);
						}
						catch (Exception ex)
						{
							_logger.InfoFormat("Error getting foreign keys: {0}", ex);
							ErrorMessage = ex.Message;
							return false;
						}
						_logger.InfoFormat("{0} relations found for {1}", relations.Rows.Count, table.Name);
						if (this.ExtendedLogging && relations.Rows.Count > 0)
						{
							// Naming the table is required before WriteXml.
							relations.TableName = "relations";
							relations.WriteXml(Path.Combine(LoggingFolder, "Relations for " + StringFunctions.CleanName(table.Name) + ".xml"));
						}
						// When the database was numbered, live database names in the key rows
						// still name the original, so they are remapped below.
						var databaseRenamed = DatabaseName != _originalDatabaseName;
						for (int i = 0; i < relations.Rows.Count; i++)
						{
							row = relations.Rows[i];
							// Each key arrives as one row per column pair with ORDINAL counting
							// from 1. A new ORDINAL 1 closes the previous key, so rows with
							// ordinals 1,2,1 give a two-column key followed by a one-column key.
							if (Convert.ToInt16(row["ORDINAL"]) == 1)
							{
								if (i > 0)
								{ //save the last relation
									// The parent and child columns collected so far belong to the
									// previous key, so it is saved before the variables are
									// overwritten.
									result = await HandleRelations(parentTableDatabase, parentTableSchema, parentTableName, childTableDatabase, childTableSchema, childTableName,  parentColumns, childColumns);
								}

								parentTableDatabase = row["PARENT_DATABASE"].ToString();
								parentTableSchema = row["PARENT_SCHEMA"].ToString();
								parentTableName = row["PARENT_TABLE"].ToString();

								childTableDatabase = row["CHILD_DATABASE"].ToString();
								childTableSchema = row["CHILD_SCHEMA"].ToString();
								childTableName = row["CHILD_TABLE"].ToString();

								parentColumns.Clear();
								childColumns.Clear();

								parentColumns.Add(row["PARENT_COLUMN"].ToString());
								childColumns.Add(row["CHILD_COLUMN"].ToString());

								if (databaseRenamed)
								{
									if (parentTableDatabase == _originalDatabaseName)
										parentTableDatabase = this.DatabaseName;
									if (childTableDatabase == _originalDatabaseName)
										childTableDatabase = this.DatabaseName;
								}

							}
							else
							{
								// Rows after the first add further column pairs to the same
								// composite key.
								parentColumns.Add(row["PARENT_COLUMN"].ToString());
								childColumns.Add(row["CHILD_COLUMN"].ToString());
							}
						}

						// The last key has no following ORDINAL 1 to close it, so it is saved
						// after the loop. Exceptions from it are caught, and result keeps its
						// earlier value.
						if (relations.Rows.Count > 0)
							try
							{
								result = await HandleRelations(parentTableDatabase, parentTableSchema, parentTableName, childTableDatabase, childTableSchema, childTableName, parentColumns, childColumns);
							}
							catch (Exception)
							{ //see schema discovery tests - rental database on MySQL5 with delimiters. Get foreign key errors with subscript out of range
							}
					}
				}
			}
			return result;
		} ///FillRelationCollection

		/// <summary>
		/// Resolves both tables and each column pair of one foreign key, builds a Join, and adds it
		/// unless FixMultipleJoins decides it is a duplicate or needs a subtable that is not
		/// created. A missing table only logs and returns true. A missing field returns false with
		/// ErrorMessage set.
		/// </summary>
		private async Task<bool> HandleRelations(string parentTableDatabase, string parentTableSchema, string parentTableName, string childTableDatabase, string childTableSchema, string childTableName, List<string> parentColumns, List<string> childColumns)
		{
			var result = true;
			var databaseName = DatabaseName;
			// A database matches either by the name in the key row or by the current DatabaseName,
			// and the first match is used.
			var parentDatabaseObj = _db.Databases.Where(x => x.Name == parentTableDatabase || x.Name == databaseName).FirstOrDefault();
			var parentDatabase = parentDatabaseObj.UId;
			// Tables are stored under the delimiter policy, so the name from the key row is
			// delimited the same way before the exact name and schema match.
			var parentTableNameDelimited = AddDelimitersToName(parentTableName, AlwaysAddDelimiters);
			Table parent = _db.Tables.Where(x => x.Name == parentTableNameDelimited && x.DatabaseUId == parentDatabase && x.Schema == parentTableSchema).FirstOrDefault();

			var childDatabaseObj = _db.Databases.Where(x => x.Name == childTableDatabase || x.Name == databaseName).FirstOrDefault();
			var childDatabase = childDatabaseObj.UId;
			var childTableNameDelimited = AddDelimitersToName(childTableName, AlwaysAddDelimiters);
			Table child = _db.Tables.Where(x => x.Name == childTableNameDelimited && x.DatabaseUId == childDatabase && x.Schema == childTableSchema).FirstOrDefault();

			// A relation to a table that is not in the dictionary is logged and skipped, and
			// discovery continues.
			if (child == null)
			{
				_logger.ErrorFormat("Child table {0} doesn't exist in join with {1}", childTableName, parentTableName);
				result = true;
			}
			else if (parent == null)
			{
				_logger.ErrorFormat("Parent table {0} doesn't exist in join with {1}", parentTableName, childTableName);
				result = true;
			}
			else
			{
				Join join = new Join { ParentTable = parent, ParentTableID = parent.ID, ChildTable = child, ChildTableID = child.ID, Weight = 1 };

				// Column pairs are matched by index, so the child list must be at least as long as
				// the parent list.
				for (int i = 0; i < parentColumns.Count; i++)
				{
					var childColumn = childTableNameDelimited + "." + AddDelimitersToName(childColumns[i], AlwaysAddDelimiters);
					var childField = await _db.Fields.Where(x => x.Name == childColumn && x.TableUId == child.UId).FirstOrDefaultAsync();

					var parentColumn = parentTableNameDelimited + "." + AddDelimitersToName(parentColumns[i], AlwaysAddDelimiters);
					var parentField = await _db.Fields.Where(x => x.Name == parentColumn && x.TableUId == parent.UId).FirstOrDefaultAsync();

					if (childField == null)
					{
						_logger.ErrorFormat("Child field {0} doesn't exist in join with {1}", childColumn, parentColumn);
						ErrorMessage = string.Format("Child field {0} doesn't exist in join with {1}", childColumn, parentColumn);
						return false;
					}
					if (parentField == null)
					{
						_logger.ErrorFormat("Parent field {0} doesn't exist in join with {1}", parentColumn, childColumn);
						ErrorMessage = string.Format("Parent field {0} doesn't exist in join with {1}", parentColumn, childColumn);
						return false;
					}
					// Both lists store field Ids as strings, in key column order.
					join.ChildFields.Add(childField.ID.ToString());
					join.ParentFields.Add(parentField.ID.ToString());
				} //for
				// False means the join is not added. This also becomes the value HandleRelations
				// returns.
				if (result)
					result = await FixMultipleJoins(join);
				if (result)
				{
					join.Version = this.Version;
					join.Project = _project;
					await _db.Joins.AddAsync(join);
					await _db.SaveChangesAsync();
					result = true;
					if (!result)
					{
						_logger.ErrorFormat("Could not save relation between {0} and {1}", parentTableName, childTableName);
						ErrorMessage = string.Format("Could not save relation between {0} and {1}", parentTableName, childTableName);
					}
						
				}
			}
			return result;
		}

		private async Task<bool> FixMultipleJoins(Join join)
		{
			//if we have multiple relations to another table, get around Dictionary limitation on linking the joins with a subtable
			var parent = join.ParentTable;
			// Decides whether a new join should be stored and may move its parent side to a
			// subtable. A second, different relation between the same two tables, or a self-join,
			// is given its own subtable copy of the parent. The method returns false when an
			// equivalent join already exists or when subtables are turned off for such a case.
			var child = join.ChildTable;
			// Reference equality works because both tables come from the same tracked context.
			var selfJoin = (parent == child);
			var joinExpr = join.GetJoinExpression();
			var needSubTable = true;
			bool joindifferent = false;
			if (!selfJoin)
			{
				// Only the first existing parent-to-child join is checked. It counts as different
				// when the first child or parent field differs, and when it is the same the new
				// join is a duplicate and needSubTable becomes false.
				var existingJoin = await _db.Joins.FirstOrDefaultAsync(x => x.ParentTableID == parent.ID && x.ChildTableID == child.ID);
				if (existingJoin != null)
				{
					joindifferent = (existingJoin.ChildFields[0] != join.ChildFields[0] || existingJoin.ParentFields[0] != join.ParentFields[0]);
					needSubTable = joindifferent;
				}
			}

			// With no existing join and no self-join, this block is skipped and the join is added
			// to the real parent.
			if (this.HandleSubtables && (selfJoin || joindifferent))
			{
				Table subTable = null;
				var newTableName = "";
				// The comparison expression drops the "table." prefixes, so a join on a subtable
				// compares equal to the same join on the original table.
				joinExpr = SchemaDiscovery.GetJoinExpression(join);
				// Walks the existing subtables of the parent. The first one with no join to the
				// child is reused, and one that already carries an equal join ends the search with
				// nothing to add.
				var tables = (await _db.Tables.ToListAsync()).Where(x => x.originalTableID == parent.ID.ToString()).ToArray();
				foreach (var table in tables)
				{
					var existingJoin = await _db.Joins.Where(x => x.ParentTableID == table.ID && x.ChildTableID == child.ID).FirstOrDefaultAsync();
					if (existingJoin == null)
					{
						subTable = table;
						break;
					}
					else if (selfJoin || joinExpr == SchemaDiscovery.GetJoinExpression(existingJoin))
					{ //already exists
						needSubTable = false;
						break;
					}
				}

				if (needSubTable)
				{
					if (subTable == null)
					{
						// The new name keeps the parent's delimiters: "[Orders]" gives
						// "[OrdersSubtable]", then "[OrdersSubtable1]"; "Orders" gives
						// "OrdersSubtable", then "OrdersSubtable1".
						var originalNewTableName = parent.Name.Substring(0, 1) == parent.Database.BeginDelimiter;
						var prependName = parent.Name.Replace(this._database.BeginDelimiter, "").Replace(this._database.EndDelimiter, "") + "Subtable";
						if (originalNewTableName)
							newTableName = this._database.BeginDelimiter + prependName + this._database.EndDelimiter; //so we don't get a name with only subtable1 instead of [subtable1]
						else
							newTableName = prependName;


						Table testTable = null;
						int j = 1;
						// The numeric suffix grows until no table in the context has the name.
						while ((testTable = await _db.Tables.Where(x => x.Name == newTableName).FirstOrDefaultAsync()) != null)
						{
							if (originalNewTableName)
								newTableName = this._database.BeginDelimiter + prependName + j.ToString() + this._database.EndDelimiter;
							else
								newTableName = prependName + j.ToString();
							j++;
						}
						// createJoins is false because only this one join is moved to the
						// subtable.
						subTable = await CreateSubTable(parent, newTableName, false);
						_logger.InfoFormat("Creating subtable {0} from {1} because {2}", subTable.Name, parent.Name, selfJoin ? "self-join" : "multiple relations with " + child.Name);
						Messages.Add(new Message(newTableName, subTable.ID, "table", "subtable", parent.Name));
					}
					
					// The join's parent side moves to the subtable. Each parent field Id is
					// swapped for the subtable field with the same FieldName.
					join.ParentTable = subTable;
					var parentColumns = join.ParentFields.ToList();
					join.ParentFields.Clear();
					foreach (var oldfield in parentColumns)
					{
						var replaceField = await _db.Fields.Where(x => x.ID == Guid.Parse(oldfield)).FirstOrDefaultAsync();
						var field = await _db.Fields.Where(x => x.FieldName == replaceField.FieldName && x.TableUId == subTable.UId).FirstOrDefaultAsync();
						join.ParentFields.Add(field.ID.ToString());
					}
				}
			}
			// With subtables off, a self-join or a second different relation is dropped rather
			// than stored against the original table.
			if (!this.HandleSubtables && (selfJoin || joindifferent))
			{
				needSubTable = false;
			}
			return needSubTable;
		}

		/// <summary>
		/// Strips "Parent." and "Child." prefixes from the join expression so joins that differ
		/// only in table names compare as equal.
		/// </summary>
		private static string GetJoinExpression(Join join)
		{
			return join.GetJoinExpression().Replace(join.ParentTable.Name + ".", "").Replace(join.ChildTable.Name + ".", "");
		}


		/// <summary>
		/// Fills the stored procedures.
		/// </summary>
		/// <returns>true if successful.</returns>
		private async Task<bool> FillStoredProcedures(List<string> tablesToProcess)
		{
			// Upserts each matching stored procedure with its parameters, then runs it schema-only
			// and stores the result columns as fields of a virtual table tied back to the
			// procedure through Plugin and PluginData. Procedures that return no schema are
			// removed.
			UpdateProgressEventArgs args = new UpdateProgressEventArgs("stored procedure", "");
			// Stays 0 when no database record has this name, and new virtual tables are then
			// created with that UId.
			int databaseID = 0;
			var database = await _db.Databases.Where(x => x.Name == DatabaseName).FirstOrDefaultAsync();
			if (database != null)
				databaseID = database.UId;

			var result = true;
			var schemaTable = _schemaHelper.GetStoredProcedures();
			// A provider with no procedures counts as success.
			if (schemaTable == null || schemaTable.Rows.Count == 0)
				return true;
			_logger.Info("Processing stored procedures");
			if (this.ExtendedLogging && schemaTable.Rows.Count > 0)
				schemaTable.WriteXml(Path.Combine(LoggingFolder, "Stored Procedures.xml"));


			List<string> tables = new List<string>();
			// A single requested table is turned into its "Database.schema.name" form for the name
			// match below. If it cannot be resolved, the list stays empty and only tableRefresh
			// can select a procedure.
			if (tablesToProcess.Count == 1) //only processing one table, get name
			{
				var table = GetDDTable(tablesToProcess[0]);
				if (table != null)
				{
					var schema = string.IsNullOrWhiteSpace(table.Schema) ? "" : table.Schema + ".";
					tables.Add(DatabaseName + "." + schema + table.Name);
					_logger.InfoFormat("Refreshing stored procedure {0}", table.Name);
				}
			}
			else
				tables = tablesToProcess;

			foreach (DataRow row in schemaTable.Rows)
			{
				var procNameNoDelimiters = row["PROCEDURE_NAME"].ToString();
				// Procedure and schema names follow the same delimiter policy as tables, so names
				// compare in one form.
				var procName = AddDelimitersToName(procNameNoDelimiters, this.AlwaysAddDelimiters);
				var schemaTemp = AddDelimitersToName(row["PROCEDURE_SCHEMA"].ToString(), this.AlwaysAddDelimiters);
				var schema = string.IsNullOrWhiteSpace(schemaTemp) ? "" : schemaTemp + ".";
				args.ItemName = procNameNoDelimiters;
				OnUpdateProgress(args);
				if (args.CancelProcess)
				{
					_logger.Info("Cancelling process");
					this.Cancelled = true;
					return false;
				}
				var tableRefresh = false;
				// Refreshing a virtual table re-runs the procedure it was built from, which is
				// found through the procedure name stored in PluginData.
				if (tablesToProcess.Count == 1)
				{
					var table = GetDDTable(tablesToProcess[0]);
					if (table != null)
					{
						if (table.PluginData == procName)
						{
							tableRefresh = true;
						}
					}
				}
				// Outside a full run, a procedure is processed only when it matches
				// "Database.schema.proc", "schema.proc" or "Database.proc" without regard to case,
				// or when the requested table is its virtual table.
				if (!_allTables && tablesToProcess.Count > 0 && !tables.Contains(DatabaseName + "." + schema + procName, StringComparer.CurrentCultureIgnoreCase) && 
				    !tables.Contains(schema + procName, StringComparer.CurrentCultureIgnoreCase) && !tables.Contains(DatabaseName + "." + procName, StringComparer.CurrentCultureIgnoreCase) && !tableRefresh)
				{
					_logger.InfoFormat("Skipping stored procedure {0}", procName);
				}
				else
				{
					// Procedures are matched by name alone, without database or schema.
					var proc = _db.StoredProcedures.Where(x => x.Name == procName).FirstOrDefault();
					if (proc == null)
					{
						proc = new StoredProcedure(procName) { Version = this.Version, Project = _project };
						await _db.StoredProcedures.AddAsync(proc);
					}
					// Parameters are rebuilt from the provider each time, so removed or changed
					// parameters do not linger.
					proc.Parameters.Clear();
					var procParameters = _schemaHelper.GetStoredProcedureParameters(procNameNoDelimiters);
					if (procParameters != null)
					{
						foreach (DbParameter param in procParameters)
						{
							var paramName = param.ParameterName;
							// The return value is not treated as a parameter in either naming
							// form.
							if (paramName != "RETURN_VALUE" && paramName != "@RETURN_VALUE")
							{
								// The caption drops the '@', so "@CustomerId" becomes "Customer
								// Id".
								var caption = GetCaptionFromName(paramName.Replace("@", ""));
								proc.AddParameter(paramName, param.DbType.ToNetType(), caption, param.Direction);
								_logger.InfoFormat("Adding parameter {0} to stored procedure {1}", paramName, procName);
							}
						}
					}

					if (proc.Changed)
					{
						await _db.SaveChangesAsync();
						result = true;
						if (!result)
						{
							_logger.ErrorFormat( "Could not save stored procedure {0}", procName);
							ErrorMessage = string.Format("Could not save stored procedure {0}", procName);
						}
					}

					_logger.InfoFormat("Getting fields for stored procedure {0}", procName);
					// The procedure is executed schema-only with the parameters just collected,
					// and the result columns become the fields.
					var s = GetStoredProcedureSchema(procNameNoDelimiters, proc);
					if (s != null && s.Columns.Count > 0)
					{
						_logger.InfoFormat("{0} fields for {1} found", s.Rows.Count, procName);
						Table table;
						// A single refresh reuses the requested table. Otherwise the lookup is by
						// name, schema and database, then by name and database whatever the
						// schema, and only then is a new virtual table created.
						if (tablesToProcess.Count == 1)
							table = GetDDTable(tablesToProcess[0]);
						else
						{
							table = await _db.Tables.Where(x => x.Name == procName && x.Schema == schemaTemp && x.DatabaseUId == databaseID).FirstOrDefaultAsync();
						}

						if (table == null)
							table = await _db.Tables.Where(x => x.Name == procName && x.DatabaseUId == databaseID).FirstOrDefaultAsync(); //ignore schema, put it on the table later 
						if (table == null)
						{
							table = new Table(procName) { Caption = GetCaptionFromName(procNameNoDelimiters), Version = this.Version, Database = _database, DatabaseUId = databaseID, Virtual = true, Schema = schemaTemp, Project = _project };
							await _db.Tables.AddAsync(table);
						}
						else
						{
							// An existing table without a schema takes the procedure's schema, and
							// one that has a schema keeps it.
							if (string.IsNullOrWhiteSpace(table.Schema))
								table.Schema = schemaTemp;
						}

						// These two values mark the table as backed by this procedure, which the
						// tableRefresh check above reads.
						table.Plugin = "StoredProcedurePlugin";
						table.PluginData = procName;

						if (table.Changed)
						{
							await _db.SaveChangesAsync();
							result = true;
							if (!result)
							{
								_logger.ErrorFormat( "Could not save virtual table {0}", procName);
								ErrorMessage = string.Format("Could not save virtual table {0}", procName);
							}
						}
						// The GetSchemaTable layout starts with ColumnName, so
						// ProcessFieldsForTable reads DataType as a .NET type name. No captions
						// are offered.
						result = await ProcessFieldsForTable(s, table, new Dictionary<string, string>());
					}
					else
					{
						// The removal reaches the database at the next SaveChangesAsync on the
						// context.
						_logger.ErrorFormat( "Could not get schema for stored procedure {0}. Removing from collection.", procName);
						this._db.StoredProcedures.Remove(proc);
					}
					// A failed field pass stops the procedure loop and the step returns false.
					if (!result)
						break;
				}
			}
			return result;
		} ///FillStoredProcedures

		/// <summary>
		/// Resolves a name or Id to a table of the current database. It tries
		/// "Database.schema.name", then the Id string, then "schema.name", then the bare name, and
		/// finally the input with "Database." removed. For example, "Sales.Orders" finds a table
		/// Orders in schema dbo only through that last step. Each attempt loads all tables and
		/// filters in memory, and _database must already be set.
		/// </summary>
		private Table GetDDTable(string nameOrID)
		{
			var table = _db.Tables.ToList().Where(x => nameOrID == DatabaseName + "." + x.Schema + "." + x.Name && x.DatabaseUId == this._database.UId).FirstOrDefault();
			if (table == null)
				table = _db.Tables.ToList().Where(x => x.ID.ToString() == nameOrID && x.DatabaseUId == this._database.UId).FirstOrDefault();
			if (table == null)
				table = _db.Tables.ToList().Where(x => nameOrID == x.Schema + "." + x.Name && x.DatabaseUId == this._database.UId).FirstOrDefault();
			if (table == null)
				table = _db.Tables.ToList().Where(x => nameOrID == x.Name && x.DatabaseUId == this._database.UId).FirstOrDefault();
			// Removing the database prefix lets "Database.name" match a table whose stored schema
			// differs from the one in the name.
			if (table == null && nameOrID.Contains('.')) //take off the database
			{
				var stripped = nameOrID.Replace(DatabaseName + ".", "");
				table = _db.Tables.ToList().Where(x => x.Name == stripped && x.DatabaseUId == this._database.UId).FirstOrDefault(); //if schema is wrong, still can find it
			}

			return table;
		}

		/// <summary>
		/// Returns the result-column metadata of a procedure, with one row per column, or an empty
		/// table when the procedure cannot be run. A null is returned when GetSchemaTable itself
		/// yields null, and callers check for both cases.
		/// </summary>
		private DataTable GetStoredProcedureSchema(string name, StoredProcedure proc)
		{
			DataTable result = new DataTable();
			try
			{
				using (IDbCommand command = _connection.CreateCommand())
				{
					command.CommandText = name;
					command.CommandType = CommandType.StoredProcedure;

					foreach (Parameter p in proc.Parameters)
					{
						var sqlParam = command.CreateParameter();
						sqlParam.ParameterName = p.Name;
						sqlParam.DbType = p.Type.ToDbType();
						sqlParam.Direction = p.Direction;
						// No values are supplied, and string parameters are given a size of 1.
						if (p.Type == typeof(string))
							sqlParam.Size = 1;
						command.Parameters.Add(sqlParam);
					}

					// SchemaOnly asks the provider for column information only, without returning
					// result rows.
					IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
					try
					{
						result = reader.GetSchemaTable();
					}
					catch //some sprocs don't return schema
					{
					}
					reader.Close();
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from opening the reader, is logged, and the empty
				// table is returned so the caller treats the procedure as having no schema.
				_logger.ErrorFormat("Error getting schema for stored procedure {0}: {1}", ex, name);
			}

			return result;
		} ///GetStoredProcedureSchema

		/// <summary>
		/// Masks the value of password= or pwd= up to the next ';', keeping the key as written. For
		/// example, "Server=x;Password=abc;" becomes "Server=x;Password=*****;". Spaces around the
		/// '=' are dropped from the masked result.
		/// </summary>
		private static string HidePassword(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
				return connectionString;
			return Regex.Replace(connectionString, @"(password|pwd)\s*=\s*[^;]*", "$1=*****", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Picks the connection class and schema helper by searching the upper-cased connection
		/// string for markers, opens the connection, and fills in DatabaseName when it is blank.
		/// The checks run in order and a later match replaces an earlier _connection. Returns false
		/// with ErrorMessage set when nothing matches or opening fails.
		/// </summary>
		private bool GetConnection()
		{
			_connString = ConnectionString;
			// Relative file databases can be written against the project folder through the
			// placeholder.
			if (_connString.Contains(_pathplaceholder))
				_connString = _connString.Replace(_pathplaceholder, Path.GetDirectoryName(_project.ProjectFile));
			// The braces are removed so "Driver={SQL Server}" matches "DRIVER=SQL SERVER". This
			// copy is taken before Persist Security Info is appended.
			var connStringUpper = _connString.ToUpper().Replace("{", "").Replace("}", "");
			// SQLite strings are not given the key. Every other string gets it unless it is
			// already there.
			if (!(_connString.ToUpper().Contains("PERSIST SECURITY INFO=TRUE")) && !(connStringUpper.Contains("SYSTEM.DATA.SQLITE")))
				_connString = _connString + ";Persist Security Info=true";
			// Set by the SqlClient, SQLite, MySQL and OLE DB branches so that the OLE DB and Data
			// Source fallbacks are skipped.
			var providerUsed = false;

			if (connStringUpper.Contains("SYSTEM.DATA.SQLCLIENT"))
			{
				providerUsed = true;
				// The provider prefix is removed from the string handed to SqlConnection, ignoring
				// case.
				_connString = _connString.Replace("PROVIDER=SYSTEM.DATA.SQLCLIENT;", "", StringComparison.InvariantCultureIgnoreCase);
				if (ExtendedLogging)
					_logger.InfoFormat("Connecting to SQLClient using {0}", HidePassword(_connString));
				_connection = new SqlConnection(_connString);
				_schemaHelper = new SQLServerSchemaHelper(_connection, _logger);
				_logger.Info("Using SQLServerSchemaHelper with SqlConnection");
			}
			if (connStringUpper.Contains("SYSTEM.DATA.SQLITE"))
			{
				providerUsed = true;
				_connString = _connString.Replace("PROVIDER=SYSTEM.DATA.SQLITE;", "", StringComparison.InvariantCultureIgnoreCase);
				if (ExtendedLogging)
					_logger.InfoFormat("Connecting to SQLite using {0}", HidePassword(_connString));
				_connection = new SQLiteConnection(_connString);
				_schemaHelper = new SQLiteSchemaHelper(_connection);
				_logger.Info("Using SQLiteSchemaHelper with SQLiteConnection");
			}
			// The MySQL marker only matches when it is followed by a semicolon.
			if (connStringUpper.Contains("MYSQL.DATA.MYSQLCLIENT;"))
			{
				providerUsed = true;
				_connString = _connString.Replace("PROVIDER=MYSQL.DATA.MYSQLCLIENT;", "", StringComparison.InvariantCultureIgnoreCase);
				if (ExtendedLogging)
					_logger.InfoFormat("Connecting to MySQL using {0}", HidePassword(_connString));
				_connection = new MySqlConnection(_connString);
				_schemaHelper = new MySQLSchemaHelper(_connection, _logger);
				_logger.Info("Using MySQLSchemaHelper with MySqlConnection");
			}
			// ODBC applies when a driver or DSN is named. It leaves providerUsed unset, so the OLE
			// DB and Data Source checks below still run for these strings.
			if (connStringUpper.Contains("DRIVER=") || connStringUpper.Contains("DSN=")) 
			{
				if (ExtendedLogging)
					_logger.InfoFormat("Connecting to ODBC using {0}", HidePassword(_connString));
				var odbcConnectionString = _connString.Replace("PROVIDER=SYSTEM.DATA.ODBC;", "", StringComparison.InvariantCultureIgnoreCase);
				_connection = new OdbcConnection(odbcConnectionString);
				// The helper is chosen from the driver name. A plain DSN gets ODBCSchemaHelper
				// here and may be replaced after opening.
				if (connStringUpper.Contains("DRIVER=SQL SERVER") || connStringUpper.Contains("DRIVER=SQL NATIVE CLIENT"))
				{
					_schemaHelper = new SQLServerSchemaHelper(_connection, _logger);
					_logger.Info("Using SQLServerSchemaHelper with OdbcConnection");
				}
					
				else if (connStringUpper.Contains("DRIVER=MYSQL"))
				{
					_schemaHelper = new MySQLSchemaHelper(_connection, _logger);
					_logger.Info("Using MySQLSchemaHelper with OdbcConnection");
				}
				else if (connStringUpper.Contains("DRIVER=MICROSOFT EXCEL DRIVER"))
				{
					_schemaHelper = new ExcelSchemaHelper(_connection, _logger);
					_logger.Info("Using ExcelSchemaHelper with OdbcConnection");
				}
				else
				{
					_schemaHelper = new ODBCSchemaHelper(_connection, _logger);
					_logger.Info("Using ODBCSchemaHelper with OdbcConnection");
				}
			}

			// PROVIDER= without a known managed provider or a DRIVER= means OLE DB.
			if (connStringUpper.Contains("PROVIDER=") && !providerUsed && !connStringUpper.Contains("DRIVER="))
			{
				providerUsed = true;
				if (ExtendedLogging)
					_logger.InfoFormat("Connecting to OLE DB using {0}", HidePassword(_connString));
				// On other platforms this throws before the try block below, so the exception
				// reaches the caller instead of becoming ErrorMessage.
				if (OperatingSystem.IsWindows())
				{
					_connection = new OleDbConnection(_connString);
				}
				else
				{
					throw new PlatformNotSupportedException("Ole DB Providers are only available in windows environments.");
				}
				
				// SQL Server OLE DB providers use the SQL Server helper. Every other Windows
				// provider gets the generic OLE DB helper.
				if (connStringUpper.Contains("PROVIDER=SQLOLEDB") || connStringUpper.Contains("SQLNCLI"))
				{
					_schemaHelper = new SQLServerSchemaHelper(_connection, _logger);
					_logger.Info("Using SQLServerSchemaHelper with OleDbConnection");
				}
					
				else if (connStringUpper.Contains("PROVIDER=MYSQL"))
				{
					_schemaHelper = new MySQLSchemaHelper(_connection, _logger);
					_logger.Info("Using MySQLSchemaHelper with OleDbConnection");
				}
				else if (OperatingSystem.IsWindows())
				{
					_schemaHelper = new OLEDBSchemaHelper(_connection, _logger);
					_logger.Info("Using OLEDBSchemaHelper with OleDbConnection");
				}
			}

			// A bare "Data Source=" with no provider marker is taken to be SQL Server through
			// SqlClient.
			if (connStringUpper.Contains("DATA SOURCE=") && !providerUsed)
			{
				if (ExtendedLogging)
					_logger.InfoFormat("Connecting to SQL Server using {0}", HidePassword(_connString));
				_connection = new SqlConnection(_connString);
				_schemaHelper = new SQLServerSchemaHelper(_connection, _logger);
				_logger.Info("Using SQLServerSchemaHelper with SqlConnection because Data Source in connection string");
			}

			bool connected = false;
			// A null connection means no marker matched, and the error message says so.
			if (_connection != null)
			{
				try
				{
					_connection.Open();
					connected = true;
					// A blank name is taken from the connection: the file name without extension,
					// so "Sales.mdf" gives "Sales".
					if (string.IsNullOrWhiteSpace(this.DatabaseName))
					{
						this.DatabaseName = Path.GetFileNameWithoutExtension(_connection.Database);
						// SQLite reports "main" as its database, so DataSource is used instead.
						if (this.DatabaseName == "main")
						{
							if (_connection is SQLiteConnection)
							{
								this.DatabaseName = (_connection as SQLiteConnection).DataSource;
							}
						}
						
						// OLE DB and ODBC connections to a file take the file name when the data
						// source exists on disk, so "Sales.accdb" gives "Sales".
						if (string.IsNullOrWhiteSpace(this.DatabaseName))
						{
							if (_connection is OleDbConnection)
							{
								var dataSource = (_connection as OleDbConnection).DataSource;
                                if (File.Exists(dataSource))
                                    this.DatabaseName = Path.GetFileNameWithoutExtension((_connection as OleDbConnection).DataSource);
							}
							else if (_connection is OdbcConnection)
							{
								var dataSource = (_connection as OdbcConnection).DataSource;
                                if (File.Exists(dataSource))
                                    this.DatabaseName = Path.GetFileNameWithoutExtension((_connection as OdbcConnection).DataSource);
							}
						}

						// The final default keeps DatabaseName non-blank for the dictionary
						// record.
						if (string.IsNullOrWhiteSpace(this.DatabaseName))
						{ //probably a excel/access file with a bad filename. set to a default and allow refresh.
							this.DatabaseName = "database";
						}
					}
					_logger.InfoFormat("Connected to database {0}", this.DatabaseName);

					// With a DSN the real driver is known only after opening, so the helper is
					// chosen again: SQLNCLI or SQLSRV gives SQL Server, MYODBC gives MySQL, and an
					// EXCEL data source gives Excel. Any other driver keeps the earlier helper.
					if (connStringUpper.Contains("DSN="))
					{
						var driver = (_connection as OdbcConnection).Driver.ToUpper();
						if (driver.Contains("SQLNCLI") || driver.Contains("SQLSRV"))
						{
							_schemaHelper = new SQLServerSchemaHelper(_connection, _logger);
							_logger.Info("Using SQLServerSchemaHelper with OdbcConnection because DSN in connection string");
						}
						else if (driver.Contains("MYODBC"))
						{
							_schemaHelper = new MySQLSchemaHelper(_connection, _logger);
							_logger.Info("Using MySQLSchemaHelper with OdbcConnection because DSN in connection string");
						}
						else if ((_connection as OdbcConnection).DataSource == "EXCEL")
						{
							_schemaHelper = new ExcelSchemaHelper(_connection, _logger);
							_logger.Info("Using ExcelSchemaHelper with OdbcConnection because DSN in connection string");
						}
					}

					// The helper receives the final name, which may have been derived just above.
					_schemaHelper.DatabaseName = this.DatabaseName;
				}
				catch (Exception ex)
				{
					// Open failures do not throw. They set ErrorMessage and log the masked
					// connection string.
					ErrorMessage = ex.Message;
					_logger.ErrorFormat("Problem connecting to database using {0}: {1}", ex, HidePassword(_connString));
				}
			}
			else
			{
				// ConnectionString is logged, not _connString, but both pass through HidePassword.
				ErrorMessage = "Cannot determine the provider from the connection string.";
				_logger.ErrorFormat("Cannot determine the provider from the connection string {0}", HidePassword(ConnectionString));
			}
			return connected;
		} /// GetConnection

		/// <summary>
		/// Adds the delimiters to a name when it needs them.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="force">if set to <c>true</c> the delimiters are always added.</param>
		/// <returns>The name, delimited where required.</returns>
		private string AddDelimitersToName(string name, bool force)
		{
			// Blank names and names that already start with the begin delimiter come back
			// unchanged, so calling this twice never double-wraps a name.
			if (string.IsNullOrWhiteSpace(name) || name.Substring(0, 1) == this.BeginDelimiter)
				return name;

			// A leading digit forces delimiters, so "1stQuarter" becomes "[1stQuarter]".
			var includeDelimiters = force || char.IsDigit(name, 0);
			if (!includeDelimiters)
			{
				// The first illegal character found is enough to decide.
				foreach (var c in name)
				{
					includeDelimiters = _illegalCharacters.Contains(c);
					if (includeDelimiters)
						break;
				}
			}
			// Keywords are loaded on the first call whatever the outcome, which needs an open
			// connection and helper.
			if (_keywords == null)
				GetKeywords();
			// The match is against the upper-cased name and must return exactly one row, so
			// "Select" becomes "[Select]" when SELECT is listed. Names containing an apostrophe
			// never reach this filter because the apostrophe is in _illegalCharacters.
			if (!includeDelimiters && _keywords.Rows.Count > 0)
				includeDelimiters = _keywords.Select("ReservedWord='" + name.ToUpper() + "'").Length == 1;

			// The begin-delimiter test was already done on entry, so the wrap below applies
			// whenever includeDelimiters is true.
			var result = name;
			if (includeDelimiters && name.Substring(0, 1) != this.BeginDelimiter)
				result = this.BeginDelimiter + result + this.EndDelimiter;

			return result;
		} /// AddDelimitersToName

		/// <summary>
		/// Builds a readable caption from a database name. It strips a "tbl", "PK" or "FK" prefix,
		/// turns '_' and '-' into spaces, and inserts spaces at case and digit boundaries. Names
		/// that are all one case are then title-cased. For example, "PKCustomerID" gives "Customer
		/// ID".
		/// </summary>
		private static string GetCaptionFromName(string name)
		{
			string result = "";
			string originalName = name.Trim();
			// Prefixes are only checked for names of at least four characters, so indexing the
			// fourth character is in range.
			if (name.Length >= 4)
			{
				var prefix = name.Substring(0, 3).ToUpper();
				// "tbl" is dropped only when followed by an upper-case letter, so "tblCustomer"
				// gives "Customer" but "tablet" is kept.
				if (prefix == "TBL" && char.IsUpper(name, 3))
					originalName = name.Substring(3);
				else
				{
					prefix = name.Substring(0, 2).ToUpper();
					// A "PK" or "FK" prefix drops three characters when the fourth is '_' and two
					// otherwise.
					if (prefix == "PK" || prefix == "FK")
						originalName = name.Substring(name[3] == '_' ? 3 : 2);
				}
			}

			// Set after skipping a quote or a trailing '$', so the next character gets no inserted
			// space.
			var sqlkeyword = false;
			char c;
			char prev = ' ';
			for (int i = 0; i < originalName.Length; i++)
			{
				c = originalName[i];
				if (i > 0 && result.Length > 0)
					prev = result[result.Length - 1];

				// Quotes at either end and a '$' in the last two positions are dropped, so
				// "Sheet1$" gives "Sheet 1".
				if ((c == '\'' && (i == 0 || i == originalName.Length - 1))
				    ||
				    (c == '$' && (i >= originalName.Length - 2)))
				{
					sqlkeyword = true;
					continue;
				}

				if (c == '_' || c == '-')
					c = ' ';

				if (i > 0)
				{
					// A space goes before an upper-case letter that follows a non-upper-case one,
					// and before a digit that follows a non-digit, unless the previous character
					// is already a space.
					if ((char.IsUpper(c) && !char.IsUpper(prev) && prev != ' ') || (char.IsDigit(c) && !char.IsDigit(prev) && prev != ' '))
					{
						if (!sqlkeyword)
							result += " ";
					}
				}
				result += c;
				sqlkeyword = false;
			}

			// Title casing uses the current culture. "order_date" becomes "Order Date", while
			// words that are all upper case are left as they are by ToTitleCase.
			if (result == result.ToUpper() || result == result.ToLower())
				result = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(result);
			return result;
		} ///GetCaptionFromName


		/// <summary>
		/// Gets the keywords.
		/// </summary>
		private void GetKeywords()
		{
			// Checks whether the provider publishes a ReservedWords collection in its metadata and
			// loads it. Otherwise _keywords is an empty table, which makes AddDelimitersToName
			// skip the keyword test.
			string[] restrictions = Array.Empty<string>();
			var metaSchemaCollectionsKeywordCount = _schemaHelper.GetSchema("MetaDataCollections", restrictions).Select("CollectionName='ReservedWords'").Length;

			if (metaSchemaCollectionsKeywordCount == 1)
			{
				// The ReservedWord column of this table is what AddDelimitersToName filters on.
				_keywords = _schemaHelper.GetSchema("ReservedWords", restrictions);
				if (this.ExtendedLogging && !string.IsNullOrWhiteSpace(_keywords.TableName))
					_keywords.WriteXml(Path.Combine(LoggingFolder, "Keywords.xml"));
			}
			else
			{
				// The empty table still counts as loaded, so the metadata is not queried again.
				_logger.Info("No keywords available from database");
				_keywords = new DataTable();
			}
		} ///GetKeywords

		#endregion       

	} //SchemaDiscovery
} //namespace
