/*
 * Builds a SQL FROM clause by choosing a connected set of data-dictionary joins that links the
 * requested tables. The constructor loads every dictionary table, and every join with both ends
 * set, into a weighted undirected graph. AddTables first copies in predefined join trees whose
 * tables were all requested. It then links each remaining table to the growing result graph along
 * the cheapest Dijkstra path from its nearest table already there. ToFromClause and
 * ToInvolvedFieldList both walk the result graph's edges, so AddTables must run before either of
 * them.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using QuikGraph;
using QuikGraph.Algorithms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.SQLServices
{
	public class FromClauseBuilder
	{
		public List<Join> JoinsInvolved { get; set; }

		public List<ICustomJoin> CustomJoins { get; set; }

		private UndirectedGraph<Table, Edge<Table>> DictionaryGraph { get; set; }

		private UndirectedGraph<Table, Edge<Table>> ResultGraph { get; set; }

		/// <summary>
		/// Holds the cost of each dictionary edge, taken from Join.Weight. Indexer reads it for
		/// Dijkstra, so lookups only succeed for the edge instances added in the constructor.
		/// </summary>
		private Dictionary<Edge<Table>, double> JoinWeights { get; set; }

		private Func<Edge<Table>, double> Indexer { get; set; }

		private bool NativeFrom { get; set; }

		private readonly SQLStatement _sql;

		/// <summary>
		/// Distances are sums of join weights, and this sentinel marks an unreachable table.
		/// </summary>
		private const double PATH_NOT_FOUND = -1;

		public List<Filtering.IFilterCondition> WhereCondition { get; set; }

		private readonly IDataDictionary _datadictionary;

		private readonly HowToFilterUnfavoredTable _filterbehavior;

		/// <summary>
		/// Without a statement, ToFromClause never rewrites subqueries and complex join expressions
		/// leave the output options untouched.
		/// </summary>
		public FromClauseBuilder(bool nativefrom, IDataDictionary datadictionary, HowToFilterUnfavoredTable filterbehavior, SQLStatement sql = null)
		{
			_datadictionary = datadictionary;
			_filterbehavior = filterbehavior;
			_sql = sql;
			DictionaryGraph = new UndirectedGraph<Table, Edge<Table>>();
			ResultGraph = new UndirectedGraph<Table, Edge<Table>>();
			JoinWeights = new Dictionary<Edge<Table>, double>();
			foreach (var table in _datadictionary.Tables)
			{
				DictionaryGraph.AddVertex(table);
			}
			foreach (var join in _datadictionary.Joins)
			{
				if (join.ParentTable != null && join.ChildTable != null)
				{
					var edge = new Edge<Table>(join.ParentTable, join.ChildTable);
					DictionaryGraph.AddEdge(edge);
					JoinWeights.Add(edge, join.Weight);
				}
			}
			Indexer = AlgorithmExtensions.GetIndexer(JoinWeights);
			NativeFrom = nativefrom;
			JoinsInvolved = new List<Join>();
		}

		/// <summary>
		/// Stops at the first table that cannot be reached and returns false. Tables and paths
		/// added before that point stay in the result graph.
		/// </summary>
		public bool AddTables(List<Table> tables)
		{
			foreach (var table in AddJoinTrees(tables))
			{
				if (!AddTable(table))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Takes the first edge of the cheapest dictionary path and looks up its join by the edge's
		/// endpoints.
		/// </summary>
		public Join GetFirstJoinInPath(Table source, Table destination)
		{
			var edge = CalculatePath(source, destination).First();
			return _datadictionary.Joins.GetJoin(edge.Source, edge.Target);
		}

		#region Field List
		/// <summary>
		/// A single-table graph has no joins, so it yields no fields.
		/// </summary>
		internal List<Field> ToInvolvedFieldList()
		{
			var fieldList = new List<Field>();
			var tableList = new List<Table>();
			if (ResultGraph.VertexCount == 1)
			{
				return fieldList;
			}
			foreach (var edge in ResultGraph.Edges)
			{
				if (!fieldList.Any())
				{
					tableList.Add(edge.Source);
				}
				// The sink is the endpoint not yet visited, so this relies on each edge touching
				// an already visited table. For edges A-B then B-C: A seeds the list, B is the
				// first sink, and C is the second.
				var sink = tableList.Contains(edge.Source) ? edge.Target : edge.Source;
				var join = _datadictionary.Joins.GetJoin(sink, edge.GetOtherVertex(sink));
				// A plain join contributes the parent and child field of each expression. A
				// complex expression is parsed instead, and its fields are gathered by the
				// visitor.
				if (string.IsNullOrWhiteSpace(join.ComplexExpression))
				{
					foreach (var joinexp in join.Expressions)
					{
						fieldList.AddIfNew(joinexp.ParentField);
						fieldList.AddIfNew(joinexp.ChildField);
					}
				}
				else
				{
					var pred = SQLStatement.ParsePredicate(join.ComplexExpression);
					var visitor = new EnumerateInvolvedFieldsSQLStatementVisitor(_datadictionary);
					pred.Accept(visitor);
					foreach (var field in visitor.InvolvedFields)
					{
						fieldList.AddIfNew(field);
					}
				}
				// A subtable's filter runs in the join too, so its fields are required as well.
				if (sink.OriginalTable != null && !string.IsNullOrWhiteSpace(sink.SubtableFilter))
				{
					var pred = SQLStatement.ParsePredicate(sink.SubtableFilter);
					var visitor = new EnumerateInvolvedFieldsSQLStatementVisitor(_datadictionary);
					pred.Accept(visitor);
					foreach (var field in visitor.InvolvedFields)
					{
						fieldList.AddIfNew(field);
					}
				}
				tableList.Add(sink);
			}
			return fieldList;
		}
		#endregion Field List

		#region From Clause
		public FromClause ToFromClause()
		{
			var from = new FromClause();
			var subqueries = new List<EffectiveJoin>();
			from.TableSources = new List<TableSource>();
			var tablelist = new List<Table>();
			
			// A lone table becomes a single source with no join. In that case the edge loop below
			// adds nothing.
			if (ResultGraph.VertexCount == 1)
			{
				AddTableSource(from, ResultGraph.Vertices.First(), null, null);
			}

			foreach (var edge in ResultGraph.Edges)
			{
				if (from.TableSources.Count == 0)
				{
					tablelist.Add(edge.Source); //Start with any table
					AddTableSource(from, edge.Source, null, subqueries); //Add the starting table
				}
				var sink = tablelist.Contains(edge.Source) ? edge.Target : edge.Source;
				AddTableSource(from, sink, edge.GetOtherVertex(sink), subqueries); ;
				tablelist.Add(sink);
			}

			// Surviving subqueries rewrite the bound statement only when the FROM is native, has
			// more than two sources and a statement exists. The clause is installed on the first
			// query expression before the visitor runs.
			subqueries = subqueries.Where(x=>!IsRedundantSubquery(x, from.TableSources)).ToList();
			if (subqueries.Count > 0 && NativeFrom && from.TableSources.Count > 2 && _sql != null)
			{
				var visitor = new CreateSubqueriesSQLStatementVisitor(new SQLOutputOptions(), subqueries, WhereCondition);
				(_sql.QueryExpressions[0] as QueryExpression).From = from;
				_sql.Accept(visitor);
			}
			return from;
		}

		/// <summary>
		/// A candidate is redundant when every joined source favors the same table it does. With no
		/// joined sources, All returns true, so every candidate is dropped.
		/// </summary>
		private static bool IsRedundantSubquery(EffectiveJoin join, List<TableSource> sources)
		{
			return sources.Where(y => y.SourceJoin != null).ToList().All(x => x.SourceJoin.FavoredTable == join.FavoredTable);
		}

		/// <summary>
		/// A null second table marks the starting source, which is added without a join. Only this
		/// case may receive null subqueries.
		/// </summary>
		private void AddTableSource(FromClause from, Table table1, Table table2, List<EffectiveJoin> subqueries)
		{
			if (table2 != null)
			{
				var join = _datadictionary.Joins.GetJoin(table1, table2);
				var effectiveJoin = CalculateEffectiveJoin(join, CustomJoins);
				// Any join type other than FavorParent treats the parent as the unfavored side.
				var unfavoredTable = effectiveJoin.JoinType == JoinTypes.FavorParent ? effectiveJoin.ChildTable : effectiveJoin.ParentTable;
				// A join becomes a subquery candidate in two cases. The first is a favored join
				// filtering its unfavored table through a subquery while some WHERE condition
				// touches that table. The second is a join marked for nesting.
				if (((effectiveJoin.JoinType == JoinTypes.FavorParent || effectiveJoin.JoinType == JoinTypes.FavorChild) &&
					 effectiveJoin.HowToFilterUnfavoredTable == FilterUnfavoredTableLocation.UseSubquery &&
					 WhereCondition != null && WhereCondition.Exists(x => x.Field.Table == unfavoredTable)) ||
					 effectiveJoin.NestJoin)
				{
					subqueries.Add(effectiveJoin);
				}
				from.TableSources.Add(table1.ToTableSource(table2, effectiveJoin, WhereCondition, NativeFrom));
				JoinsInvolved.Add(join);

				if (!string.IsNullOrEmpty(join.ComplexExpression) && _sql != null)
				{
					_sql.OutputOptions.ResolveDataDictionaryObjects = true;
				}
			}
			else
			{
				from.TableSources.Add(table1.ToTableSource(null, null, null, NativeFrom));
			}
		}
		#endregion From Clause

		#region Join Tree Engine
		/// <summary>
		/// Candidate trees are tried largest first and rechecked against the tables still
		/// unmatched, so a tree overlapping an earlier one is skipped. Example: request A,B,C,D
		/// with trees {A,B,C} and {C,D}. The first tree is added, {C,D} no longer matches, and D is
		/// returned for path search.
		/// </summary>
		private List<Table> AddJoinTrees(List<Table> tables)
		{
			//for each paths in jointrees by descending order of path length where path matches tables, add path, remove the tables in this path from tablelist loop
			var unmatched = tables.ToList();
			if(_datadictionary.JoinTrees != null)
			{
				foreach (var jointree in _datadictionary.JoinTrees.Select(x => x).Where(x => JoinTreeMatches(tables, x)).OrderByDescending(x => x.Tables.Count))
				{
					if (JoinTreeMatches(unmatched, jointree))
					{
						AddJoinTree(jointree);
						unmatched = unmatched.Where(x => !jointree.Tables.Contains(x)).ToList();
					}
				}
			}
			return unmatched;
		}

		/// <summary>
		/// True when every table of the tree is in the list; a tree with no tables always matches.
		/// </summary>
		private static bool JoinTreeMatches(List<Table> tables, JoinTree jointree)
		{
			var unmatched = jointree.Tables.Count;
			foreach (var table in jointree.Tables)
			{
				if (tables.Contains(table))
				{
					unmatched--;
				}
			}
			return unmatched == 0;
		}

		/// <summary>
		/// Tree joins go straight into the result graph without consulting weights.
		/// </summary>
		private void AddJoinTree(JoinTree jointree)
		{
			foreach (var edge in jointree.Joins.Select(x => new Edge<Table>(x.ParentTable, x.ChildTable)))
			{
				ResultGraph.AddVerticesAndEdge(edge);
			}
		}
		#endregion Join Tree Engine

		#region Building Path
		/// <summary>
		/// The first table seeds the graph only if the dictionary knows it. Otherwise, with an
		/// empty graph, FindBestMatch has no vertices and the call returns false.
		/// </summary>
		private bool AddTable(Table table)
		{
			if (ResultGraph.IsVerticesEmpty && DictionaryGraph.ContainsVertex(table))
			{
				ResultGraph.AddVertex(table);
				return true;
			}
			if (ResultGraph.ContainsVertex(table))
			{
				return true;
			}
			var match = FindBestMatch(table);
			if (match == null)
			{
				return false;
			}
			foreach (var edge in CalculatePath(match, table))
			{
				ResultGraph.AddVerticesAndEdge(edge);
			}
			return true;
		}

		/// <summary>
		/// Picks the result-graph table with the lowest path cost; on a tie, the first table found
		/// is kept. Example: costs 3, 1 and unreachable select the table with cost 1.
		/// </summary>
		private Table FindBestMatch(Table table)
		{
			Table result = null;
			var currentresult = double.MaxValue;
			foreach (var graphtable in ResultGraph.Vertices)
			{
				var length = CalculateDistance(graphtable, table);
				// Without the sentinel check, -1 would beat every real distance.
				if (length < currentresult && length != PATH_NOT_FOUND)
				{
					result = graphtable;
					currentresult = length;
				}
			}
			return result;
		}

		private IEnumerable<Edge<Table>> CalculatePath(Table sourcetable, Table endtable)
		{
			IEnumerable<Edge<Table>> result;
            // Runs a full Dijkstra from the source on each call. The success flag is discarded,
            // and the path stays null when the target is unreachable.
            _ = DictionaryGraph.ShortestPathsDijkstra(Indexer, sourcetable)(endtable, out result);
			return result;
		}

		private double CalculateDistance(Table sourcetable, Table endtable)
		{
			IEnumerable<Edge<Table>> edges;
            // FindBestMatch calls this once per result table, then CalculatePath repeats the
            // search for the chosen table.
            _ = DictionaryGraph.ShortestPathsDijkstra(Indexer, sourcetable)(endtable, out edges);
			if (edges == null)
			{
				return PATH_NOT_FOUND;
			}
			var dist = 0.0;
			foreach (var edge in edges)
			{
				dist += Indexer(edge);
			}
			return dist;
		}
		#endregion Building Path

		#region Helpers
		private EffectiveJoin CalculateEffectiveJoin(Join join, List<ICustomJoin> customjoins)
		{
			var effectivejoin = new EffectiveJoin()
			{
				ParentTable = join.ParentTable,
				ChildTable = join.ChildTable,
				Join = join
			};
			// A custom join for this join overrides its type and filter placement, and only a
			// custom join can set nesting. Two custom joins for the same join make Single throw.
			if (customjoins == null || customjoins.SingleOrDefault(x => x.Join == join) == null)
			{
				effectivejoin.JoinType = join.JoinType;
				effectivejoin.HowToFilterUnfavoredTable = join.HowToFilterUnfavoredTable;
			}
			else
			{
				var customjoin = customjoins.Single(x => x.Join == join);
				effectivejoin.JoinType = customjoin.JoinType;
				effectivejoin.HowToFilterUnfavoredTable = customjoin.HowToFilterUnfavoredTable;
				effectivejoin.NestJoin = customjoin.NestJoin;
			}
			// An automatic placement is resolved from the builder-wide behavior. The mixed options
			// keep the filter in the join only when the named side is unfavored. Example:
			// UnfavoredChildOtherwiseInSubquery with FavorParent gives IncludeInJoin, and any
			// other type gives UseSubquery.
			if (effectivejoin.HowToFilterUnfavoredTable == FilterUnfavoredTableLocation.ComputeAutomatically)
			{
				switch (_filterbehavior)
				{
					case HowToFilterUnfavoredTable.IncludeInJoin:
						effectivejoin.HowToFilterUnfavoredTable = FilterUnfavoredTableLocation.IncludeInJoin;
						break;
					case HowToFilterUnfavoredTable.IncludeInWhere:
						effectivejoin.HowToFilterUnfavoredTable = FilterUnfavoredTableLocation.IncludeInWhere;
						break;
					case HowToFilterUnfavoredTable.IncludeInJoinUnfavoredChildOtherwiseInSubquery:
						effectivejoin.HowToFilterUnfavoredTable = effectivejoin.JoinType == JoinTypes.FavorParent ? FilterUnfavoredTableLocation.IncludeInJoin : FilterUnfavoredTableLocation.UseSubquery;
						break;
					case HowToFilterUnfavoredTable.IncludeInJoinUnfavoredChildOtherwiseInWhere:
						effectivejoin.HowToFilterUnfavoredTable = effectivejoin.JoinType == JoinTypes.FavorParent ? FilterUnfavoredTableLocation.IncludeInJoin : FilterUnfavoredTableLocation.IncludeInWhere;
						break;
					case HowToFilterUnfavoredTable.IncludeInJoinUnfavoredParentOtherwiseInSubquery:
						effectivejoin.HowToFilterUnfavoredTable = effectivejoin.JoinType == JoinTypes.FavorChild ? FilterUnfavoredTableLocation.IncludeInJoin : FilterUnfavoredTableLocation.UseSubquery;
						break;
					case HowToFilterUnfavoredTable.IncludeInJoinUnfavoredParentOtherwiseInWhere:
						effectivejoin.HowToFilterUnfavoredTable = effectivejoin.JoinType == JoinTypes.FavorChild ? FilterUnfavoredTableLocation.IncludeInJoin : FilterUnfavoredTableLocation.IncludeInWhere;
						break;
				}
			}
			return effectivejoin;
		}
		#endregion Helpers
	}
}
