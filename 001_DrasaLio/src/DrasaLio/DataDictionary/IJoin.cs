using System;
using System.ComponentModel;
using System.Collections.Generic;
using DrasaLio.Security;

namespace DrasaLio.DataDictionary
{
	#region interface IJoin

	/// <summary>
	/// Represents a join in the data dictionary.
	/// </summary>
	[Description("Represents a join in the data dictionary.")]
	public interface IJoin : IMetaDataObject
	{
		[Description("The child table in the relationship.")]
		Table				ChildTable {get;set;}
		[Description("The join expression for the relation; used for complex expressions and is empty if Expressions contains any items.")]
		string				ComplexExpression {get;set;}
		[Description("A collection of JoinExpression objects for simple joins.")]
		List<JoinExpression>Expressions {get;}
		[Description("Specifies how to handle a filter condition on the unfavored table of an outer join.")]
		FilterUnfavoredTableLocation HowToFilterUnfavoredTable { get; set; }
		[Description("The join type.")]
		JoinTypes			JoinType {get;set;}
		[Description("The parent table in the relationship.")]
		Table				ParentTable {get;set;}
		[Description("The weighting for the join.")]
		int					Weight {get;set;}

		[Description("Get the SQL join expression for this join.")]
		string				GetJoinExpression();
	}

	#endregion

	#region interface IJoinCollection

	/// <summary>
	/// A collection of joins.
	/// </summary>
	[Description("A collection of joins.")]
	public interface IJoinCollection : ICollection<Join>, IStoredCollection<Join>
	{
		IEnumerable<Join> Where(Func<Join, bool> predicate);
		bool Any(Func<Join, bool> predicate);
		[Description("Returns a collection of joins for the specified table.")]
		List<Join>	GetJoinsForTable(Table table);
		[Description("Returns the Join for the specified tables.")]
		Join		GetJoin(Table table1, Table table2);
		[Description("Returns the Join for the specified tables.")]
		Join		GetJoin(string tableID1, string tableID2);
	}

	#endregion
}
