using System;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;

namespace DrasaLio.SQLServices
{
    /// <summary>
    ///   Rewrites the SQL statement so all the joins are left joins.
    ///   Currently only supports queries with joins (from clause),
    ///   not sub queries.
    /// </summary>
    public class ForceLeftJoinsSQLStatementVisitor : SQLStatementVisitor
    {
        public ForceLeftJoinsSQLStatementVisitor( SQLOutputOptions options )
        {
            OutputOptions = options;
            QueryStack = new Stack<QueryExpression>();
            JoinsStack = new Stack<List<ICustomJoin>>();
        }

        private Stack<QueryExpression> QueryStack { get; set; }

        private Stack<List<ICustomJoin>> JoinsStack { get; set; }

        public override void Visit( QueryExpression queryexpression )
        {
            QueryStack.Push( new QueryExpression() );
            JoinsStack.Push( new List<ICustomJoin>() );
            base.Visit( queryexpression );
            queryexpression.From = CreateNewFrom();
            QueryStack.Pop();
            JoinsStack.Pop();
        }

        /// <summary>
        ///   Get the left and right/favor child/favor parent info for each 
        ///   join that isn't already a left join.  
        /// </summary>
        /// <param name="fromclause">The from clause.</param>
        public override void Visit( FromClause fromclause )
        {
            foreach( TableSource tablesource in fromclause.TableSources )
            {
                if( tablesource.TableExpression == null )
                {
                    throw new NotSupportedException( "This visitor doesn't support nested joins" );
                }
                if( tablesource.SourceJoin != null )
                {
                    ICustomJoin currentjoin = new CustomJoin( tablesource.SourceJoin.Join );
                    if( tablesource.Join == JoinType.INNER )
                    {
                        currentjoin.JoinType = JoinTypes.InnerJoin;
                    }
                    if( tablesource.Join == JoinType.RIGHT || tablesource.Join == JoinType.RIGHTOUTER )
                    {
                        if( tablesource.SourceJoin.ChildTable.Name == ( tablesource.TableExpression as DbObject ).Table.DelimitedName )
                        {
                            currentjoin.JoinType = JoinTypes.FavorChild;
                        }
                        else
                        {
                            currentjoin.JoinType = JoinTypes.FavorParent;
                        }
                    }
                    if( tablesource.Join == JoinType.LEFT || tablesource.Join == JoinType.LEFTOUTER )
                    {
                        if( tablesource.SourceJoin.ChildTable.Name == ( tablesource.TableExpression as DbObject ).Table.DelimitedName )
                        {
                            currentjoin.JoinType = JoinTypes.FavorParent;
                        }
                        else
                        {
                            currentjoin.JoinType = JoinTypes.FavorChild;
                        }
                    }
                    JoinsStack.Peek().Add( currentjoin );
                }
            }
            base.Visit( fromclause );
        }

        /// <summary>
        ///   Create a new from clause from the original joins based on 
        ///   the information in the joins collection.  Rewrites all joins 
        ///   as left joins.
        /// </summary>
        /// <returns>A new from clause.</returns>
        private FromClause CreateNewFrom()
        {
            var from = new FromClause { TableSources = new List<TableSource>() };
            var processedtables = new List<Table>();

            var currentjoins = JoinsStack.Peek();
            foreach( var join in currentjoins.OrderBy( x => GetJoinScore( x, currentjoins ) ) )
            {
                if( from.TableSources.Count == 0 )
                {
                    //this is the first join, so it would be the "root" table
                    if( join.JoinType == JoinTypes.FavorParent )
                    {
                        processedtables.Add( join.Join.ParentTable );
                        AddTableSource( from, join.Join.ParentTable, null );
                    }
                    else
                    {
                        processedtables.Add( join.Join.ChildTable );
                        AddTableSource( from, join.Join.ChildTable, null );                    
                    }
                }
                //now add the next join
                var table1 = !processedtables.Contains( join.Join.ParentTable ) ? join.Join.ParentTable : join.Join.ChildTable;
                var table2 = processedtables.Contains( join.Join.ParentTable ) ? join.Join.ParentTable : join.Join.ChildTable; 
                AddTableSource( from, table1, table2 );
                processedtables.Add( table1 );
            }
            return from;
        }

        /// <summary>
        ///   Add a new table source to the current from clause.
        /// </summary>
        /// <param name="from">The from being built.</param>
        /// <param name="table1">The first table in the table source</param>
        /// <param name="table2">Optional - the second table in the table source, if null it is the root table.</param>
        private void AddTableSource( FromClause from, Table table1, Table table2 )
        {
            if( table2 != null )
            {
                var join = new EffectiveJoin();
                var currentjoin = JoinsStack.Peek()
                    .Where( x =>
                        x.Join.ChildTable == table1 && x.Join.ParentTable == table2
                        ||
                        x.Join.ChildTable == table2 && x.Join.ParentTable == table1 ).SingleOrDefault();
                join.Join = currentjoin.Join;
                join.ParentTable = currentjoin.Join.ParentTable;
                join.ChildTable = currentjoin.Join.ChildTable;
                join.JoinType = currentjoin.JoinType;
                join.HowToFilterUnfavoredTable = currentjoin.HowToFilterUnfavoredTable;
                from.TableSources.Add( table1.ToTableSource( table2, join, null, false ) );
            }
            else
            {
                from.TableSources.Add( table1.ToTableSource( null, null, null, false ) );
            }
        }

        #region Smart Join Ordering

        /// <summary>
        /// Gets score based on the total number of parent favored
        /// joins - total number of child favored joins.
        /// </summary>
        /// <param name="join">The join we are getting the score for.</param>
        /// <param name="joins">All the joins.</param>
        /// <returns>Score</returns>
        private static int GetJoinScore( ICustomJoin join, List<ICustomJoin> joins )
        {
            return GetTableScore( join.Join.ParentTable, joins ) +
                GetTableScore( join.Join.ChildTable, joins );
        }

        /// <summary>
        /// Gets score based on the total number of parent favored
        /// joins - total number of child favored joins.
        /// </summary>
        /// <param name="table">The table we are getting the score for.</param>
        /// <param name="joins">All the joins.</param>
        /// <returns>Score</returns>
        private static int GetTableScore( Table table, List<ICustomJoin> joins )
        {
            var matching = joins.Where( x => x.Join.ChildTable == table || x.Join.ParentTable == table );
            var score = 0;
            foreach( var join in matching )
            {
                if( ( join.Join.ParentTable == table && join.JoinType == JoinTypes.FavorParent )
                    ||
                    ( join.Join.ChildTable == table && join.JoinType == JoinTypes.FavorChild ) )
                {
                    score = score - 1;
                }
                if( ( join.Join.ParentTable == table && join.JoinType == JoinTypes.FavorChild )
                    ||
                    ( join.Join.ChildTable == table && join.JoinType == JoinTypes.FavorParent ) )
                {
                    score = score + 1;
                }
            }

            return score;
        }

        #endregion Smart Join Ordering

    }
}
