/*
 * Holds the metadata for one table: captions, schema, physical name, flags, plugin settings, roles
 * and data groups. Database and OriginalTable are kept as GUID strings that the collection reads
 * and writes. On first read they are turned into objects through the collections passed to
 * SetReferences, and their setters keep those strings in step. Most setters raise
 * OnPropertyChanged only when the value really changes.
 */
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public class Table : MetaDataObject, ITable
    {
        private ITableCollection _tables;
        private IDatabaseCollection _databases;
        /// <summary>
        /// String form of the database ID, written by Serialize; empty means no database.
        /// </summary>
        public string databaseGUID = "";
        /// <summary>
        /// String form of the original table's ID; empty means none.
        /// </summary>
        public string originalTableID = "";
        private Database _database;
        public int DatabaseUId { get; set; }
        private string _caption = "";
		public string Caption
		{
			get { return _caption; }
			set
			{
				if (_caption != value)
				{
					_caption = value;
					OnPropertyChanged("Caption");
				}
			}
		}

		[DontAutomaticallyTest]
		public Database Database
		{
			get
			{
				// Resolves once and caches. Before SetReferences, or while no database matches, it
				// returns null and tries again on the next read.
				if (_database == null && _databases != null && !string.IsNullOrWhiteSpace(databaseGUID))
					_database = _databases[Guid.Parse(databaseGUID)];

				return _database;
			}
			set
			{
				if (_database != value)
				{
					_database = value;

					// Clearing the database also clears the stored ID, so a save writes an empty
					// value.
					if (_database == null)
						databaseGUID = "";
					else
						databaseGUID = value.ID.ToString();

					OnPropertyChanged("Database");
				}
			}
		}

		public List<System.Guid> DataGroupIDs { get; set; } = new List<Guid>();
        public virtual List<DataGroup> DataGroups { get; set; } = new List<DataGroup>();

		private readonly List<string> _dataSources = new List<string>();
		public List<string> DataSources { get { return _dataSources; } }

		private string _displayCaption;
		[DontAutomaticallyTest]
		public string DisplayCaption
		{
			get
			{
				// A blank Caption leaves the last computed value, which starts as null.
				if (!string.IsNullOrWhiteSpace(Caption))
				{
					// The caption is evaluated as an expression first, and the result is then used
					// as the localization key.
					var evalCaption = (_evaluatorFactory == null ? Caption : _evaluatorFactory.EvaluateExpression(Caption, this));
					if (_localizer != null)
					{
						_displayCaption = _localizer.LanguageResources[evalCaption];
					}
					else
					{
						_displayCaption = evalCaption;
					}
				}

				return _displayCaption;
			}
		}
		private bool _favorite = true;

		/// <summary>
		/// Starts true and raises no change notification.
		/// </summary>
		[DontAutomaticallyTest]
		public bool Favorite
		{
			get { return _favorite; }
			set
			{
				_favorite = value;
			}
		}

		private bool _noRefresh = false;
		public bool NoRefresh
		{
			get { return _noRefresh; }
			set
			{
				if (_noRefresh != value)
				{
					_noRefresh = value;
					OnPropertyChanged("NoRefresh");
				}
			}
		}

		private Table _originalTable;
		[DontAutomaticallyTest]
		public Table OriginalTable
		{
			get
			{
				// Resolved through the table collection, so with TableCollection an original the
				// current user cannot access reads as null and is tried again on a later read.
				if (_originalTable == null && _tables != null && !string.IsNullOrWhiteSpace(originalTableID))
				{
					_originalTable = _tables[Guid.Parse(originalTableID)];
				}

				return _originalTable;
			}
			set
			{
				if (_originalTable != value)
				{
					_originalTable = value;

					if (_originalTable == null)
						originalTableID = "";
					else
						originalTableID = _originalTable.ID.ToString();

					OnPropertyChanged("OriginalTable");
				}
			}
		}

		public string OriginalTableName
		{
			get
			{
				if (OriginalTable == null)
				{
					return string.Empty;
				}

				return OriginalTable.Name;
			}
		}

		private string _plugin = "";
		public string Plugin
		{
			get { return _plugin; }
			set
			{
				if (_plugin != value)
				{
					_plugin = value;
					OnPropertyChanged("Plugin");
				}
			}
		}

		private string _pluginData = "";
		public string PluginData
		{
			get { return _pluginData; }
			set
			{
				if (_pluginData != value)
				{
					_pluginData = value;
					OnPropertyChanged("PluginData");
				}
			}
		}
		private bool _reportable = true;
		public bool Reportable
		{
			get { return _reportable; }
			set
			{
				if (_reportable != value)
				{
					_reportable = value;
					OnPropertyChanged("Reportable");
				}
			}
		}

		/// <summary>
		/// Created on first read so it is never null; NotMapped keeps it out of the Entity
		/// Framework model, and TableCollection fills it from the stored role IDs.
		/// </summary>
		private List<Role> _roles;
		[NotMapped]
		public List<Role> Roles
		{
			get
			{
				if (_roles == null)
				{
					_roles = new List<Role>();
				}
				return _roles;
			}
		}

		public List<System.Guid> MetaDataRoles { get; set; } = new List<Guid>();

		private string _schema = "";
		public string Schema
		{
			get
			{
				// Returns empty text instead of null, so callers such as the collection's lookups
				// can call ToUpper on it.
				if (_schema == null)
				{
					return string.Empty;
				}
				return _schema;
			}
			set
			{
				if (_schema != value)
				{
					_schema = value;
					OnPropertyChanged("Schema");
				}
			}
		}

		private string _subtableFilter = "";
		public string SubtableFilter
		{
			get { return _subtableFilter; }
			set
			{
				if (_subtableFilter != value)
				{
					_subtableFilter = value;
					OnPropertyChanged("SubtableFilter");
				}
			}
		}

		private string _tableName = "";
		public string TableName
		{
			get
			{
				// A blank physical name falls back to Name and is stored, so a later Name change
				// no longer reaches it; no change notification is raised for this.
				if (string.IsNullOrWhiteSpace(_tableName))
				{
					_tableName = Name;
				}
				return _tableName;
			}
			set
			{
				if (_tableName != value)
				{
					_tableName = value;
					OnPropertyChanged("TableName");
				}
			}
		}

		private bool _virtual = false;
		public bool Virtual
		{
			get { return _virtual; }
			set
			{
				if (_virtual != value)
				{
					_virtual = value;
					OnPropertyChanged("Virtual");
				}
			}
		}

		public Table() { }

		public Table(string name)
		{
			Name = name;
		}

		protected void DataGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("DataGroups");
		}

		protected void RolesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("Roles");
		}

		/// <summary>
		/// Until this runs, Database and OriginalTable cannot resolve their stored IDs;
		/// TableCollection calls it for each item through SetItemProperties.
		/// </summary>
		public void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IDatabaseCollection databases) 
        {
			base.SetReferences(localizer, evaluatorFactory);
			_tables = tables;
			_databases = databases;
		}
	}
}
