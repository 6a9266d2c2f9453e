using System.ComponentModel;
using System.Threading.Tasks;
using DrasaLio.Storage;



namespace DrasaLio.DataDictionary
{
	#region Interface IDataDictionary

	/// <summary>
	/// Data dictionary interface.
	/// </summary>
	public interface IDataDictionary
	{
		[Description("The application views collection.")]
		IApplicationViewCollection		ApplicationViews { get; }
		[Description("The application view fields collection.")]
		IApplicationViewFieldCollection ApplicationViewFields { get; }
		[Description("The databases collection.")]
		IDatabaseCollection				Databases { get; }
		[Description("The data groups collection.")]
		IDataGroupCollection			DataGroups { get; }
		[Description("The fields collection.")]
		IFieldCollection				Fields { get; }
		[Description("The joins collection.")]
		IJoinCollection					Joins { get; }
		[Description("The join trees collection.")]
		IJoinTreeCollection				JoinTrees { get; }
		[Description("The provider used to connect to the metadata database.")]
		IProvider						Provider {get;set;}
		[Description("The data dictionary roles collection.")]
		IMetaDataRoleCollection			Roles { get; }
		[Description("The stored procedures collection.")]
		IStoredProcedureCollection		StoredProcedures { get; }
		[Description("The tables collection.")]
		ITableCollection				Tables { get; }

		[Description("Deletes the specified database and all of its related items from the data dictionary.")]
		void	DeleteDatabase(Database database);
		[Description("Deletes the specified datagroup and all of its related items from the data dictionary.")]
		void	DeleteDataGroup(DataGroup datagroup);
		[Description("Deletes the specified field and all of its related items from the data dictionary.")]
		bool	DeleteField(Field field);
		[Description("Deletes the specified join and all of its related items from the data dictionary.")]
		void	DeleteJoin(Join join);
		[Description("Deletes the specified role and all of its related items from the data dictionary.")]
		void	DeleteRole(MetaDataRole role);
		[Description("Deletes the specified stored procedure from the data dictionary.")]
		void	DeleteStoredProcedure(StoredProcedure sproc);
		[Description("Deletes the specified table and all of its related items from the data dictionary.")]
		bool	DeleteTable(Table table);
		[Description("Reload the data dictionary collection.")]
		void	ReloadDataDictionary();        
        [Description("Reload the data dictionary collection.")]
		Task    ReloadDataDictionaryAsync();
		[Description("Create a SQLite database of the data dictionary.")]
		void CreateSQLitePackage(string path);
		[Description("Create a SQLite database of formulas.")]
		void CreateSQLitePackageForFormulas(string path);
	}

	#endregion
}
