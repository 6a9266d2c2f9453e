using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using DrasaLio.Collections;
using DrasaLio.Security;

namespace DrasaLio.DataDictionary {
    [Description("Represents a table in the data dictionary.")]
    public interface ITable : IMetaDataObject, INamedItemPersistent {
        string Caption { [Description("The caption for the table; this can be an expression if surrounded with braces.")] get; set; }

        Database Database { [Description("A reference to the database the table belongs to.")] get; set; }

        List<DataGroup> DataGroups { [Description("The data groups the table belongs to.")] get; }

        List<string> DataSources { [Description("A set of data sources this table is avaiable in (empty if it's available in all data sources).")] get; }

        string DisplayCaption { [Description("The caption as displayed to the user.")] get; }

        bool Favorite { [Description("True if this is a favorite table.")] get; set; }

        bool NoRefresh { [Description("True if DrasaLio Query Studio should skip this table when refreshing the data dictionary.")] get; set; }

        Table OriginalTable { [Description("A reference to the main table if this is a subtable.")] get; set; }

        string Plugin { [Description("The name of a plugin used to retrieve data for this table.")] get; set; }

        string PluginData { [Description("Contains anything a plugin requires.")] get; set; }

        bool Reportable { [Description("True if the table is reportable.")] get; set; }

        List<Role> Roles { [Description("The roles that can access the table.")] get; }

        string Schema { [Description("The schema or user name for the table (blank for none).")] get; set; }

        string SubtableFilter { [Description("The subtable filter expression if this is a subtable.")] get; set; }

        string TableName { [Description("The physical name of the table.")] get; set; }

        bool Virtual { [Description("True if this is a virtual table.")] get; set; }
    }

    [Description("A collection of tables.")]
    public interface ITableCollection : ICollection<Table>, IStoredCollection<Table> {
        new IEnumerable<Table> Where(Func<Table, bool> predicate);

        bool Any(Func<Table, bool> predicate);

        [Description("Returns a collection of tables in the specified data group.")]
        List<Table> GetTablesInDataGroup(IDataGroup dataGroup, bool reportableOnly, bool activeDatabaseOnly);

        [Description("Returns a collection of tables in the specified data group.")]
        Table[] GetTablesInDataGroup(string dataGroupID, bool reportableOnly, bool activeDatabaseOnly);

        [Description("Returns a collection of tables in the specified role.")]
        Table[] GetTablesInRole(string roleID, bool reportableOnly, bool activeDatabaseOnly);

        bool UsingRoles { [Description("True if any of the tables use role-based security.")] get; }

    }

    public enum JoinTypes {
        [Display(Name = "Inner Join")]
        [Description("ENUM_CAP_JOINTYPE_INNERJOIN")]
        InnerJoin,
        Standard = InnerJoin,
        [Display(Name = "Favor Child")]
        [Description("ENUM_CAP_JOINTYPE_FAVORCHILD")]
        FavorChild,
        [Display(Name = "Favor Parent")]
        [Description("ENUM_CAP_JOINTYPE_FAVORPARENT")]
        FavorParent,
        [Display(Name = "Full Join")]
        [Description("ENUM_CAP_JOINTYPE_FULLJOIN")]
        FullJoin
    }
}
