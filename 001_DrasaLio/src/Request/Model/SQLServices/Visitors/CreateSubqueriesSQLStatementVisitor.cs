/*
 * Rewrites the FROM clause of the outermost query so that each listed effective join becomes a
 * nested group, with the source of one table wrapped together with the source of the related
 * table. WHERE conditions on the nested table are moved into join conditions.
 * Visit(QueryExpression) tracks query depth on a stack so that only the outermost FROM clause is
 * changed. Visit(FromClause) picks the joins, nests their sources, and then removes the nested
 * sources from the top level. AddWherePredicateToJoin consumes the shared condition list, so later
 * joins and the caller see only the conditions left over.
 */
using System.Runtime.Serialization.Formatters;
using Antlr.Runtime;
using DrasaLio.Filtering;

namespace DrasaLio.SQLServices;

public class CreateSubqueriesSQLStatementVisitor : SQLStatementVisitor
{
    /// <summary>
    /// Only the count matters: one empty entry is pushed for each query being visited, so Count ==
    /// 1 means the outermost query.
    /// </summary>
    private readonly Stack<QueryExpression> QueryStack;
    private readonly List<EffectiveJoin> _subqueries;
    /// <summary>
    /// Shared with the caller and changed in place: every condition turned into a join predicate is
    /// removed from this list.
    /// </summary>
    private readonly List<IFilterCondition> _wherecondition;
    public CreateSubqueriesSQLStatementVisitor(SQLOutputOptions options, List<EffectiveJoin> subqueries, List<IFilterCondition> wherecondition)
    {
        OutputOptions = options;
        QueryStack = new Stack<QueryExpression>();
        _subqueries = subqueries;
        _wherecondition = wherecondition;
    }
    public override void Visit(QueryExpression queryexpression)
    {
        // The push and the pop must pair so that the depth stays correct for sibling subqueries
        // visited later.
        QueryStack.Push(new());
        base.Visit(queryexpression);
        QueryStack.Pop();
    }

    /// <summary>
    /// Keeps every non-FavorChild join in its order, but only the first FavorChild join for each
    /// child table; two FavorChild joins on the same child table give one entry, so that child is
    /// nested once.
    /// </summary>
    private static List<EffectiveJoin> GetDistinctSubqueries(List<EffectiveJoin> subqueries)
    {
        List<EffectiveJoin> newlist = new() { };
        foreach (EffectiveJoin subquery in subqueries)
        {
            if (subquery.JoinType !=  DrasaLio.DataDictionary.JoinTypes.FavorChild 
                || !newlist.Exists(x => x.JoinType == DrasaLio.DataDictionary.JoinTypes.FavorChild 
                && x.ChildTable == subquery.ChildTable) )
                    newlist.Add(subquery);
        }

        return newlist;
    }
    public override void Visit(FromClause fromclause)
    { 
        if (QueryStack.Count == 1)
        {
            foreach (EffectiveJoin subquery in GetDistinctSubqueries(_subqueries))
            {
                DrasaLio.DataDictionary.Table? table = null;
                TableSource? tablesourcetoreplace, tablesource, nestedtablesource;

                // For favor joins, the favored table's source becomes the group holder and the
                // other table's source is nested under it, taking that table's WHERE conditions
                // with it.
                if (!(subquery.JoinType == DrasaLio.DataDictionary.JoinTypes.Standard))
                {
                    DrasaLio.DataDictionary.Table reftable = (subquery.JoinType == DrasaLio.DataDictionary.JoinTypes.FavorParent) ?
                                subquery.ParentTable : subquery.ChildTable;
                    table = (subquery.JoinType == DrasaLio.DataDictionary.JoinTypes.FavorParent) ?
                                subquery.ChildTable : subquery.ParentTable;
                    tablesourcetoreplace = FindTableSourceForTable(table, fromclause.TableSources);
                    tablesource = FindTableSourceForTable(reftable, fromclause.TableSources);
                    AddWherePredicateToJoin(tablesourcetoreplace, tablesource, table, _wherecondition);
                } else
                {
                    // Standard join: collects the sources of either table in FROM order; the
                    // earlier one holds the group and the later one is nested.
                    List<TableSource> tablessources = new() { };
                    foreach (TableSource tsource in fromclause.TableSources)
                    {
                        if(tsource == FindTableSourceForTable(subquery.ParentTable, fromclause.TableSources) 
                            || tsource == FindTableSourceForTable(subquery.ChildTable, fromclause.TableSources)) 
                                tablessources.Add(tsource);
                    }

                    tablesourcetoreplace = tablessources[1];
                    tablesource = tablessources[0];
                }

                 // The holder's own expression moves into a new nested source, so the holder
                 // becomes a group of the original source followed by the joined one.
                 nestedtablesource = new() { TableExpression = tablesource.TableExpression};
                tablesource.TableExpression = null;
                tablesource.NestedTableSources.Add(nestedtablesource);
                tablesource.NestedTableSources.Add(tablesourcetoreplace);

                // Handle nested joins for Entity joins
                if(subquery.JoinType == DrasaLio.DataDictionary.JoinTypes.FavorChild)
                {
                    //If field connected to the new JoinType Favor
                    foreach (TableSource tbsource in fromclause.TableSources.Where(x => x.SourceJoin != null 
                            && x.SourceJoin.JoinType == DrasaLio.DataDictionary.JoinTypes.FavorChild 
                            && x.SourceJoin.ChildTable == subquery.ChildTable).ToList())
                    {
                        // Other FavorChild sources on the same child table join the group; those
                        // with conditions left on their parent table get them as join predicates,
                        // and the rest are dropped from the FROM clause.
                        if (!tablesource.NestedTableSources.Contains(tbsource))
                        {
                            tablesource.NestedTableSources.Add(tbsource);
                            if ( _wherecondition.Exists(x => x.Field.Table == tbsource.SourceJoin.ParentTable))
                                AddWherePredicateToJoin(tbsource, tablesource, tbsource.SourceJoin.ParentTable, _wherecondition);
                            else    //If we have not join criterias, we don't want the join anymore
                                fromclause.TableSources.Remove(tbsource);
                        }
                    }
                }

            }// foreach (EffectiveJoin subquery in GetDistinctSubqueries(_subqueries))

            // Walks the full list, not the distinct one, removing from the top level each source
            // that is now nested; when no source is found, tsSource is null and nothing is
            // removed.
            foreach (EffectiveJoin subquery in _subqueries)
            {
                TableSource? tsSource = null;
                if (subquery.JoinType  == DrasaLio.DataDictionary.JoinTypes.Standard)
                    tsSource = (FindTableSourceForTable(subquery.ChildTable, fromclause.TableSources) ?? (FindTableSourceForTable(subquery.ParentTable, fromclause.TableSources)));
                else
                    tsSource = FindTableSourceForTable(subquery.JoinType  == DrasaLio.DataDictionary.JoinTypes.FavorParent ? subquery.ChildTable : subquery.ParentTable, fromclause.TableSources);

                fromclause.TableSources.Remove(tsSource);
            }
        }
        // The base visit runs after the rewrite, so it traverses the nested structure.
        base.Visit(fromclause);
    }
    /// <summary>
    /// Returns the first source whose table identifier, or whose alias, matches the table name in
    /// plain or delimited form; returns null when none matches.
    /// </summary>
    private static TableSource FindTableSourceForTable(DrasaLio.DataDictionary.Table table, List<TableSource> tablesources)
    {
        foreach (TableSource tablesource in tablesources)
        {
            Identifier? id = null;
            if (tablesource.TableExpression is DbObject) { id = (tablesource.TableExpression as DbObject).Table; };
            if (tablesource.TableExpression is AliasedExpression) { id = (tablesource.TableExpression as AliasedExpression).Alias; };
            if (id != null) { if (id.Name == table.Name || id.DelimitedName == table.Name) return tablesource; }
        }
        return null;
    }

    private static void AddWherePredicateToJoin(TableSource source, TableSource parentsource, DrasaLio.DataDictionary.Table table, List<IFilterCondition> whereclause)
    {
        bool bParent = false;
        // Takes only the conditions on this table's fields that are not computed expressions.
        List<IFilterCondition> filtering = whereclause
            .Where(x => x.Field.Table == table)
            .Where(x => x.Field.ExpressionType() != DrasaLio.DataDictionary.ExpressionTypes.Expression).ToList();

        List<IPredicate> predicates = new() { };
        List<IFilterCondition> OrResolved = new();

        foreach (IFilterCondition filter in filtering)
        {
            int idx = whereclause.IndexOf(filter);

            // A condition belongs to an OR group if its own connection is OR or the connection of
            // the next condition is.
            if (filter.Connection is OrConnection || (whereclause.Count > idx + 1 && whereclause[idx + 1].Connection is OrConnection))
            {
                if (!OrResolved.Contains(filter))
                {
                    bParent = true;
                    var comppred = new CompoundPredicate();

                    // Where Values have been grouped into together as Or
                    for (;(whereclause[idx].Connection is OrConnection); idx--) {}

                    // Example: for [A, B(OR), C(AND)] and filter B, idx steps back to 0; Skip(1)
                    // gives [B, C], the first non-OR is at 1, so Take(2) yields A and B.
                    int nextwhereconditionnumber = whereclause.Skip(idx+1)
                        .ToList().FindIndex(x => !(x.Connection is OrConnection));

                    // When no non-OR condition follows, the Take count exceeds what remains, so
                    // every remaining condition is taken.
                    if (nextwhereconditionnumber == -1) 
                        nextwhereconditionnumber = whereclause.Skip(idx).Count();

                    // The whole group is moved, including members on other tables, and each member
                    // is joined with OR.
                    foreach (IFilterCondition ofilter in whereclause.Skip(idx).Take(nextwhereconditionnumber + 1).ToList()) {
                        comppred.LogicalOperator = LogicalOperatorType.AND;
                        IPredicate newpred = ofilter.ToPredicate();
                        newpred.LogicalOperator = LogicalOperatorType.OR;
                        comppred.Predicates.Add(newpred);
                        whereclause.Remove(ofilter);
                        OrResolved.Add(ofilter);
                    }
                    // Clears the first member's operator so the group reads A OR B with no leading
                    // connective.
                    comppred.Predicates[0].LogicalOperator = null;
                    predicates.Add(comppred);
                }
            }
            else
            {
                IPredicate newpredicate = filter.ToPredicate();
                newpredicate.LogicalOperator = LogicalOperatorType.AND;
                predicates.Add(newpredicate);
                whereclause.Remove(filter);
            }
        }
        
        // After the removals, the first remaining condition must not begin with a connection.
        if (whereclause.Count > 0) { whereclause[0].Connection = null; }

        if (predicates.Count > 0)
        {
            CompoundPredicate compred = new();

            // Once any OR group was found, all predicates go onto the holder's join condition;
            // otherwise they go onto the nested source's join, which is forced to INNER.
            if (bParent)
            {
                compred.Predicates.Add(parentsource.JoinCondition);
                compred.Predicates.AddRange(predicates);
                parentsource.JoinCondition = compred;
            }
            else
            {
                source.Join = JoinType.INNER;
                compred.Predicates.Add(source.JoinCondition);
                compred.Predicates.AddRange(predicates);
                source.JoinCondition = compred;
            }
        }
    }
}
