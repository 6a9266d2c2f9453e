using System.Collections.Generic;
using System.Linq;
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.Library;

namespace DrasaLio.SQLServices
{
	public static class DataDictionaryExtensions
	{
		public static DbObject ToDbObject(this Table table)
		{
			var begin = table.Database.BeginDelimiter[0];
			var end = table.Database.EndDelimiter[0];

			DbObject dbobj = new DbObject
			{
				IsTable = true,
				Table = ToIdentifier(table.Name, begin, end)
			};

			if (table.OriginalTable == null && table.Name == table.TableName)
			{
				dbobj.Schema = ToIdentifier(table.Schema, begin, end);
				dbobj.Database = ToIdentifier(table.Database.Name, begin, end);
			}

			return dbobj;
		}

		public static DbObject ToOriginalDbObject(this Table table)
		{
			var begin = table.Database.BeginDelimiter[0];
			var end = table.Database.EndDelimiter[0];

			DbObject dbobj = new DbObject
			{
				IsTable = true,
				Table = ToIdentifier(table.TableName, begin, end),
				Schema = ToIdentifier(table.Schema, begin, end),
				Database = ToIdentifier(table.Database.Name, begin, end)
			};

			return dbobj;
		}

		public static AliasedExpression ToAliasedDbObject(this Table table, string alias)
		{
			var begin = table.Database.BeginDelimiter[0];
			var end = table.Database.EndDelimiter[0];

			DbObject dbobj = new DbObject
			{
				IsTable = true,
				Table = ToIdentifier(table.Name, begin, end),
				Schema = ToIdentifier(table.Schema, begin, end),
				Database = ToIdentifier(table.Database.Name, begin, end)
			};

			return new AliasedExpression{Alias = ToIdentifier(alias, begin, end), Expression = dbobj };
		}

		public static TableSource ToTableSource(this Table table1, Table table2 = null, EffectiveJoin join = null, List<IFilterCondition> whereclause = null, bool aliassubtable = false)
		{
			TableSource source = new TableSource();

			if (table2 != null)
				source = CreateTableSource(table1, table2, join, whereclause);

			if(aliassubtable && table1.OriginalTable != null)
				source.TableExpression = table1.OriginalTable.ToAliasedDbObject(table1.Name);
			else
				source.TableExpression = table1.ToDbObject();

			return source;
		}

		private static TableSource CreateTableSource(Table table1, Table table2, EffectiveJoin join, List<IFilterCondition> whereclause)
		{
			TableSource source = new TableSource();
			source.Join = GetSQLJoin(join, table1);
			source.SourceJoin = join;
			source.JoinCondition = join.Join.ToPredicate();

			CompoundPredicate predicates = new CompoundPredicate();
			predicates.Predicates.Add(source.JoinCondition);

			if (table1.OriginalTable != null && !string.IsNullOrEmpty(table1.SubtableFilter))
			{
				var pred = SQLStatement.ParsePredicate(table1.SubtableFilter);
				pred.LogicalOperator = LogicalOperatorType.AND;
				CheckSubtablePredicate(pred);
				predicates.Predicates.Add(pred);
			}

			if (table2.OriginalTable != null && !string.IsNullOrEmpty(table2.SubtableFilter))
			{
				var pred = SQLStatement.ParsePredicate(table2.SubtableFilter);
				pred.LogicalOperator = LogicalOperatorType.AND;
				CheckSubtablePredicate(pred);
				predicates.Predicates.Add(pred);
			}

			if (predicates.Predicates.Count > 1)
			{
				source.JoinCondition = predicates;
			}

			if (source.Join == JoinType.LEFTOUTER || source.Join == JoinType.RIGHTOUTER)
			{
				if(join.HowToFilterUnfavoredTable == FilterUnfavoredTableLocation.IncludeInJoin)
				{
					if (whereclause != null)
					{
						Table unfavoredTable = (join.JoinType == JoinTypes.FavorParent) ? join.ChildTable : join.ParentTable;
						AddWherePredicateForOuterJoin(source, unfavoredTable, whereclause);
					}
				}
			}


			return source;
		}

		/// <summary>
		/// Moves predicates from the where clause to the join clause. Predicates that were applied to an outer joined table must
		/// stay in the join clause to produce the correct results. This method is intended to be used immediately after the source 
		/// has been created and the join condition set, and may set the join condition to a compoundpredicate.
		/// </summary>
		/// <param name="source">target table source</param>
		/// <param name="table">the table to move the predicates for</param> 
		/// <param name="whereclause">the original where clause</param>
		private static void AddWherePredicateForOuterJoin(TableSource source, Table table, List<IFilterCondition> whereclause)
		{

			var potentialPredicates = whereclause.Where(x => x.Field.Table == table).Where(x => x.Field.ExpressionType() != ExpressionTypes.Expression).ToList();

			CompoundPredicate result = new CompoundPredicate();
			result.Predicates.Add(source.JoinCondition); 
			CompoundPredicate outerParen = result;

			if (potentialPredicates.Any(x => x.Connection is OrConnection))
			{
				result = new CompoundPredicate { LogicalOperator = LogicalOperatorType.AND };
			}

			List<IFilterCondition> addedConditions = new List<IFilterCondition>();

			//ignoring: where the table = the join table and the predicate is part of an OR
			foreach(var cond in potentialPredicates)
			{
				int origpos = whereclause.IndexOf(cond);

				if (!(cond.Connection is OrConnection) || whereclause[origpos - 1].Field.Table == table)
				{
					if (whereclause.Count > origpos + 1 && whereclause[origpos + 1].Connection is OrConnection && whereclause[origpos + 1].Field.Table != table)
					{
						continue;
					}
					else 
					{
						IPredicate currPred = cond.ToPredicate();
						addedConditions.Add(cond);
						currPred.LogicalOperator = cond.Connection is OrConnection ? LogicalOperatorType.OR : LogicalOperatorType.AND;
						result.Predicates.Add(currPred);
					}
				}
			}

			foreach (var cond in addedConditions)
			{
				whereclause.Remove(cond);
			}

			if (potentialPredicates.Any(x => x.Connection is OrConnection) && result.Predicates.Count > 0)
			{
				result.Predicates[0].LogicalOperator = null;
				outerParen.Predicates.Add(result);

				result = outerParen;
			}

			if (whereclause.Count > 0)
			{
				whereclause[0].Connection = null;
			}

			//add the join condition
			if (result.Predicates.Count > 1)
				source.JoinCondition = result;
		}

		private static JoinType GetSQLJoin(EffectiveJoin join, Table table1)
		{
			JoinType jointype = JoinType.FromDDJoin(join.JoinType);
			bool useLeft= join.ChildTable == table1 && jointype == JoinType.LEFTOUTER;
			bool useRight = join.ChildTable == table1 && jointype == JoinType.RIGHTOUTER;

			if (useLeft || useRight)
				jointype = JoinType.SwapOuterJoin(jointype);

			return jointype;
		}

		public static DbObject ToDbObject(this Field field)
		{
			var begin = field.Table.Database.BeginDelimiter[0];
			var end = field.Table.Database.EndDelimiter[0];

			DbObject dbobj = new DbObject
			{
				IsTable = false,
				Field = ToIdentifier(field.FieldName, begin, end),
				Table = ToIdentifier(field.Table.Name, begin, end)
			};

            if (field.Table.OriginalTable == null  && field.Table.Name == field.Table.TableName)
            {
                dbobj.Schema = ToIdentifier(field.Table.Schema, begin, end);
                dbobj.Database = ToIdentifier(field.Table.Database.Name, begin, end);
            }

			return dbobj;
		}

		public static IExpression ToExpression(this Field field)
		{
			if (field.ExpressionType() == ExpressionTypes.Field || field.ExpressionType() == ExpressionTypes.Expression)
				return field.ToDbObject();

			return new ConstantExpression(field.ToCalculatedField().Expression);
		}

		public static AliasedExpression ToAliasedExpression(this Field field, string alias)
		{
			var begin = field.Table.Database.BeginDelimiter[0];
			var end = field.Table.Database.EndDelimiter[0];

			return new AliasedExpression { Alias = ToIdentifier(alias, begin, end), Expression = field.ToExpression() };
		}

		public static IExpression ToAggregateExpression(this Field field, AggregateFunctionType aggregate, string alias)
		{
			var begin = field.Table.Database.BeginDelimiter[0];
			var end = field.Table.Database.EndDelimiter[0];

			AliasedExpression alexp = new AliasedExpression { Alias = ToIdentifier(alias, begin, end) };

			IExpression exp;

			if(aggregate == AggregateFunctionType.COUNT || aggregate == AggregateFunctionType.COUNTDISTINCT)
			{
				exp = new CountFunction()
				{
					HasDistinct = aggregate == AggregateFunctionType.COUNTDISTINCT,
					CountExpression = field.ToExpression()
				};
			}
			else
			{
				exp = new GenericFunction()
				{
					FunctionName = aggregate.ToString(),
					Arguments = { (ISQLElement)field.ToExpression() }
				};
			}
			alexp.Expression = exp;

			return alexp;
		}

		public static IPredicate ToPredicate(this Join join)
		{
			IPredicate result;

			if(string.IsNullOrWhiteSpace(join.ComplexExpression))
			{
				if(join.Expressions.Count == 1)
				{
					result = join.Expressions[0].ToPredicate();
				}
				else
				{
					CompoundPredicate predicate = new CompoundPredicate();
					LogicalOperatorType logop = null;

					foreach (var expr in join.Expressions)
					{
						var comp = expr.ToPredicate();
						comp.LogicalOperator = logop;
						logop = LogicalOperatorType.AND;
						predicate.Predicates.Add(comp);
					};

					result = predicate;
				}
			}
			else
			{
				result = new StringLiteralPredicate(join.ComplexExpression);
			};

			return result;
		}



		public static ComparisonPredicate ToPredicate(this IJoinExpression expr)
		{
			return new ComparisonPredicate
			{
				LHS = expr.ParentField.ToDbObject(),
				ComparisonOperator = ComparisonOperatorType.EQUAL,
				RHS = expr.ChildField.ToDbObject()
			};
		}


		public static Identifier ToIdentifier(this string name, char begindelimiter, char enddelimiter)
		{
			if (string.IsNullOrEmpty(name))
				return null;

			var ident = new Identifier();
			if (name[0] == begindelimiter && name[name.Length - 1] == enddelimiter)
			{
				ident.Name = name.Substring(1, name.Length - 2);
				ident.BeginDelimiter = name[0];
				ident.EndDelimiter = name[name.Length - 1];
				ident.Delimited = true;
			}
			else
			{
				ident.Name = name;
				ident.Delimited = false;
			}

			return ident;
		}

		internal static string ConvertToLegalAlias(this string name)
		{

			var result = StringFunctions.CleanName(name);

			if(char.IsDigit(result[0]))
			{
				result = '_' + result;
			}

			return result;
		}


		public static ExpressionTypes ExpressionType(this Field field)
		{
			if (field is CalculatedField || field is GroupingCalculatedField)
			{
				return (field as CalculatedField).ExpressionType;
			}
			else
			{
				return ExpressionTypes.Field;
			}
		}

		public static CalculatedField ToCalculatedField(this Field field)
		{
			if (field is CalculatedField)
			{
				return field as CalculatedField;
			}
			else
			{
				return null;
			}
		}

        private static void CheckSubtablePredicate(IPredicate pred)
        {
            IExpression field = null;
            if (pred is ComparisonPredicate)
            {
                field = (pred as ComparisonPredicate).LHS;
            }
            if (pred is LikePredicate)
            {
                field = (pred as LikePredicate).LHS;
            }
            if (pred is InPredicate)
            {
                field = (pred as InPredicate).Expression;
            }

            if (field != null && field is DbObject && (field as DbObject).Table == null)
                throw new System.ArgumentException("SUBTABLE_FILTER_MISSING_ALIAS");
        }
    }
}
