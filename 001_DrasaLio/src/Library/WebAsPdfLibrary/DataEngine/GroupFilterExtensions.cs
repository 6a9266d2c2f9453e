/*
 * Builds a predicate tree from a flat list of group filter conditions, each of which compares an
 * aggregate of a field within a grouped field. The list overload first rewrites the caller's list
 * in place with ConvertConditions. It then walks the conditions, nesting compound predicates on a
 * stack according to each condition's open and close parenthesis counts. Each condition is
 * dispatched by its operator's runtime type name to a builder, and every builder points at the
 * aggregate column through ToGroupAggregateRef. Some builders also overwrite the condition's date
 * values with the start or end of the day.
 */
using System;
using System.Collections.Generic;
using DrasaLio.ReportEngine;
using DrasaLio.SQLServices;
using DrasaLio.Filtering;
using DrasaLio.Library;

namespace DrasaLio.DataEngine
{
    public static class GroupFilterExtensions
    {
        private const string _wildcardstring = "'%'";
        private const string _emptywildcardstring = "''";

        /// <summary>
        /// Returns null for an empty list. Example: conditions A(open 1), B(close 1), C. A pushes a
        /// group and is added to it, B is added to that group and closing moves the group into the
        /// root, C goes to the root, and the root is returned.
        /// </summary>
        public static IPredicate ToPredicate(this List<IGroupFilterCondition> filterconditions)
        {
            if (filterconditions.Count == 0) return null;

            // This must run before any builder, because it quotes string values and turns date
            // equality into a range. It also replaces elements of the caller's list.
            ConvertConditions(filterconditions);

            IPredicate rval = null;
            // The bottom entry is the implicit outermost group, so a list with no parentheses
            // still ends as a single compound predicate.
            Stack<CompoundPredicate> predstack = new Stack<CompoundPredicate>();
            predstack.Push(new CompoundPredicate());
            foreach (IGroupFilterCondition filtercondition in filterconditions)
            {
                // Each open parenthesis starts a new group, and later predicates are added to the
                // innermost one.
                for (int i = 0; i < filtercondition.OpenParentheses; i++)
                {
                    predstack.Push(new CompoundPredicate());
                }

                IPredicate curpred = null;
                curpred = ToPredicate(filtercondition);

                // The only case is default, so every built predicate takes its logical operator
                // from the condition's Connection, or null when there is none.
                switch (curpred.GetType().ToString())
                {
                    default:
                        curpred.LogicalOperator = filtercondition.Connection == null ? (LogicalOperatorType)null : LogicalOperatorType.FromString(filtercondition.Connection.Name);
                        break;
                }

                predstack.Peek().Predicates.Add(curpred);

                // Each close parenthesis moves the finished group into its parent. If that pops
                // the outermost group, it becomes the result instead.
                for (int i = 0; i < filtercondition.CloseParentheses; i++)
                {
                    IPredicate tmp = predstack.Pop();
                    if (predstack.Count > 0) predstack.Peek().Predicates.Add(tmp);
                    else rval = tmp;
                }
            }

            // Whatever is still on the stack after the loop is the group returned, normally the
            // root.
            if (predstack.Count > 0) rval = predstack.Pop();

            return rval;
        }

        /// <summary>
        /// Matches the full type name of the operator against a fixed set of names. A subclass or
        /// any other operator type throws NotImplementedException rather than falling back to a
        /// base builder.
        /// </summary>
        public static IPredicate ToPredicate(this IGroupFilterCondition filtercondition)
        {
            string curtype = filtercondition.Operator.GetType().ToString();
            IPredicate result;
            switch (curtype)
            {
                case "DrasaLio.Filtering.OperatorBegins":
                    result = ToPredicate(filtercondition.Operator as OperatorBegins, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorBetween":
                    result = ToPredicate(filtercondition.Operator as OperatorBetween, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorBlank":
                    result = ToPredicate(filtercondition.Operator as OperatorBlank, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorContains":
                    result = ToPredicate(filtercondition.Operator as OperatorContains, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorEquals":
                    result = ToPredicate(filtercondition.Operator as OperatorEquals, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorGreater":
                    result = ToPredicate(filtercondition.Operator as OperatorGreater, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorGreaterEqual":
                    result = ToPredicate(filtercondition.Operator as OperatorGreaterEqual, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorLess":
                    result = ToPredicate(filtercondition.Operator as OperatorLess, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorLessEqual":
                    result = ToPredicate(filtercondition.Operator as OperatorLessEqual, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorOneOf":
                    result = ToPredicate(filtercondition.Operator as OperatorOneOf, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorYes":
                    result = ToPredicate(filtercondition.Operator as OperatorYes, filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorEnds":
                    result = ToPredicate(filtercondition.Operator as OperatorEnds, filtercondition);
                    break;
                default:
                    throw new NotImplementedException("Operator Not Implemented");
            }
            return result;
        }

        /// <summary>
        /// Builds LIKE value + '%', a starts-with match. For string fields the value has already
        /// been turned into a quoted literal, so the PLUS operator concatenates two SQL string
        /// literals.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorBegins op, IGroupFilterCondition filtercondition)
        {
            LikePredicate predicate = new LikePredicate()
            {
                HasNot = filtercondition.Not,
                LHS = ToGroupAggregateRef(filtercondition)
            };
            CompoundExpression expression = new CompoundExpression();
            // The second argument is the negated IgnoreTimeComponent flag, passed the same way by
            // every builder that wraps a condition value.
            expression.SubExpressions.Add(new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent));
            ConstantExpression tmp = new ConstantExpression(_wildcardstring) { Operator = OperatorType.PLUS };
            expression.SubExpressions.Add(tmp);
            predicate.RHS = expression;
            return predicate;
        }

        /// <summary>
        /// Builds (ref &gt;= v0 AND ref &lt;= v1) and negates the whole group for Not. Values[0]
        /// and Values[1] are read without a count check, so two values must be present.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorBetween op, IGroupFilterCondition filtercondition)
        {
            // For a DateTime field when time is ignored, the range is widened to whole days. For
            // example, 3 to 5 becomes 3 at the minimum time through 5 at the maximum time. This
            // overwrites the condition's own values.
            if (filtercondition.AggregateField.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent)
            {
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMinTime();
                filtercondition.Values[1].EvaluatedValue = ((DateTime)filtercondition.Values[1].EvaluatedValue).SetMaxTime();
            }
            CompoundPredicate predicate = new CompoundPredicate();
            ComparisonPredicate startpred = new ComparisonPredicate()
            {
                LHS = ToGroupAggregateRef(filtercondition),
                ComparisonOperator = ComparisonOperatorType.GREATERTHANOREQUAL,
                RHS = new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent)
            };
            ComparisonPredicate endpred = new ComparisonPredicate()
            {
                LHS = ToGroupAggregateRef(filtercondition),
                ComparisonOperator = ComparisonOperatorType.LESSTHANOREQUAL,
                RHS = new ConstantExpression(filtercondition.Values[1].EvaluatedValue, !filtercondition.IgnoreTimeComponent),
                LogicalOperator = LogicalOperatorType.AND
            };
            predicate.Predicates.Add(startpred);
            predicate.Predicates.Add(endpred);
            predicate.UnaryLogicalOperator = filtercondition.Not ? LogicalOperatorType.NOT : null;
            return predicate;
        }

        /// <summary>
        /// The meaning of blank depends on the field type. DateTime uses IS NULL. A string uses
        /// LIKE '' OR IS NULL, or only NOT LIKE '' under Not. Any other type uses = 0 OR IS NULL,
        /// or only &lt;&gt; 0 under Not.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorBlank op, IGroupFilterCondition filtercondition)
        {
            IPredicate Result;
            // HasNot takes effect only in the DateTime branch. In the OR branches below, Not is
            // false, so it stays unset.
            IsNullPredicate isnull = new IsNullPredicate()
            {
                HasNot = filtercondition.Not,
                Expression = ToGroupAggregateRef(filtercondition)
            };

            if (filtercondition.AggregateField.Field.DataType == typeof(DateTime))
            {
                Result = isnull;
            }
            else if (filtercondition.AggregateField.Field.DataType == typeof(string))
            {
                LikePredicate stringcheck = new LikePredicate()
                {
                    HasNot = filtercondition.Not,
                    LHS = ToGroupAggregateRef(filtercondition),
                    RHS = new ConstantExpression(_emptywildcardstring)
                };
                if (filtercondition.Not)
                {
                    Result = stringcheck;
                }
                else
                {
                    CompoundPredicate result = new CompoundPredicate { Predicates = { stringcheck } };
                    // OR is placed on the second predicate because the first predicate's connector
                    // is not set.
                    isnull.LogicalOperator = LogicalOperatorType.OR;
                    result.Predicates.Add(isnull);
                    Result = result;
                }
            }
            else
            {
                ComparisonPredicate zerocheck = CreateComparisonPredicate(filtercondition.Not ? ComparisonOperatorType.NOTEQUAL : ComparisonOperatorType.EQUAL, ToGroupAggregateRef(filtercondition), new ConstantExpression(0));
                if (filtercondition.Not)
                {
                    Result = zerocheck;
                }
                else
                {
                    CompoundPredicate result = new CompoundPredicate { Predicates = { zerocheck } };
                    isnull.LogicalOperator = LogicalOperatorType.OR;
                    result.Predicates.Add(isnull);
                    Result = result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Builds LIKE '%' + value + '%', a substring match, by concatenating three SQL
        /// expressions.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorContains op, IGroupFilterCondition filtercondition)
        {
            LikePredicate predicate = new LikePredicate()
            {
                HasNot = filtercondition.Not,
                LHS = ToGroupAggregateRef(filtercondition)
            };
            CompoundExpression expression = new CompoundExpression();
            expression.SubExpressions.Add(new ConstantExpression(_wildcardstring));
            ConstantExpression tmp = new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent)
            {
                Operator = OperatorType.PLUS
            };
            expression.SubExpressions.Add(tmp);
            ConstantExpression tmp1 = new ConstantExpression(_wildcardstring) { Operator = OperatorType.PLUS };
            expression.SubExpressions.Add(tmp1);
            predicate.RHS = expression;
            return predicate;
        }

        /// <summary>
        /// Not is expressed through the operator, giving &lt;&gt; instead of =, rather than through
        /// a NOT wrapper.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorEquals op, IGroupFilterCondition filtercondition)
        {
            return CreateComparisonPredicate(filtercondition.Not ? ComparisonOperatorType.NOTEQUAL : ComparisonOperatorType.EQUAL, ToGroupAggregateRef(filtercondition), new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent));
        }

        /// <summary>
        /// When time is ignored, the date is moved to the end of its day, so &gt; matches only
        /// later days and not later times on the same day.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorGreater op, IGroupFilterCondition filtercondition)
        {
            if (filtercondition.AggregateField.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent)
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMaxTime();

            return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHAN, ToGroupAggregateRef(filtercondition), new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent));
        }

        /// <summary>
        /// The start of the day makes &gt;= include the whole day.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorGreaterEqual op, IGroupFilterCondition filtercondition)
        {
            if (filtercondition.AggregateField.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent)
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMinTime();

            return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHANOREQUAL, ToGroupAggregateRef(filtercondition), new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent));
        }

        /// <summary>
        /// The start of the day makes &lt; exclude the whole day.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorLess op, IGroupFilterCondition filtercondition)
        {
            if (filtercondition.AggregateField.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent) 
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMinTime();

            return CreateComparisonPredicate(ComparisonOperatorType.LESSTHAN, ToGroupAggregateRef(filtercondition), new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent));
        }

        /// <summary>
        /// The end of the day makes &lt;= include the whole day.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorLessEqual op, IGroupFilterCondition filtercondition)
        {
            if (filtercondition.AggregateField.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent)
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMaxTime();

            return CreateComparisonPredicate(ComparisonOperatorType.LESSTHANOREQUAL, ToGroupAggregateRef(filtercondition), new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent));
        }

        /// <summary>
        /// Adds one IN entry per condition value, in order, so duplicate values produce duplicate
        /// entries.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorOneOf op, IGroupFilterCondition filtercondition)
        {
            InPredicate predicate = new InPredicate()
            {
                Expression = ToGroupAggregateRef(filtercondition),
                HasNot = filtercondition.Not
            };

            foreach (IConditionValue val in filtercondition.Values)
                predicate.Expressions.Add(new ConstantExpression(val.EvaluatedValue, !filtercondition.IgnoreTimeComponent));

            return predicate;
        }

        /// <summary>
        /// A yes/no test compares the aggregate with 1, or with 0 under Not.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorYes op, IGroupFilterCondition filtercondition)
        {
            IExpression value = filtercondition.Not ? new ConstantExpression(0) : new ConstantExpression(1);
            return CreateComparisonPredicate(ComparisonOperatorType.EQUAL, ToGroupAggregateRef(filtercondition), value);
        }

        /// <summary>
        /// Builds LIKE '%' + value, an ends-with match. Only the value expression carries the PLUS
        /// operator, as in the other wildcard builders.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorEnds op, IGroupFilterCondition filtercondition)
        {
            LikePredicate predicate = new LikePredicate()
            {
                HasNot = filtercondition.Not,
                LHS = ToGroupAggregateRef(filtercondition)
            };
            CompoundExpression expression = new CompoundExpression();
            ConstantExpression startwildcard = new ConstantExpression(_wildcardstring);
            ConstantExpression fieldValue = new ConstantExpression(filtercondition.Values[0].EvaluatedValue, !filtercondition.IgnoreTimeComponent)
            {
                Operator = OperatorType.PLUS
            };
            expression.SubExpressions.Add(startwildcard);
            expression.SubExpressions.Add(fieldValue);
            predicate.RHS = expression;
            return predicate;
        }

        private static ComparisonPredicate CreateComparisonPredicate(ComparisonOperatorType op, IExpression lhs, IExpression rhs)
        {
            return new ComparisonPredicate()
            {
                ComparisonOperator = op,
                LHS = lhs,
                RHS = rhs
            };
        }

        /// <summary>
        /// Replaces list entries instead of editing them, so each GroupFilterCondition is copied
        /// field by field. A field added to the condition type would need copying in both branches.
        /// </summary>
        private static void ConvertConditions(List<IGroupFilterCondition> conditions)
        {
            for (int i = 0; i < conditions.Count; i++)
            {
                IGroupFilterCondition tmpcond = conditions[i];
                // Date equality with time ignored becomes a between over the whole day. Example:
                // 2020-01-03 becomes Between(the minimum time, the maximum time) of that day.
                if (tmpcond.AggregateField.Field.DataType == typeof(DateTime) && tmpcond.Operator is OperatorEquals && tmpcond.IgnoreTimeComponent)
                {
                    GroupFilterCondition newtmpcond = new GroupFilterCondition();
                    OperatorBetween op = new OperatorBetween();
                    newtmpcond.Operator = op;
                    newtmpcond.Values.Add(((DateTime)tmpcond.Values[0].EvaluatedValue).SetMinTime());
                    newtmpcond.Values.Add(((DateTime)tmpcond.Values[0].EvaluatedValue).SetMaxTime());
                    newtmpcond.AggregateField = tmpcond.AggregateField;
                    newtmpcond.AggregateFunction = tmpcond.AggregateFunction;
                    newtmpcond.GroupedField = tmpcond.GroupedField;
                    newtmpcond.Connection = tmpcond.Connection;
                    newtmpcond.Not = tmpcond.Not;
                    newtmpcond.OpenParentheses = tmpcond.OpenParentheses;
                    newtmpcond.CloseParentheses = tmpcond.CloseParentheses;
                    conditions[i] = newtmpcond;
                }

                // This test reads the original condition, so the DateTime rewrite above and this
                // string rewrite never both apply to one entry. The operator object is shared with
                // the original rather than copied.
                if (tmpcond.AggregateField.Field.DataType == typeof(string))
                {
                    GroupFilterCondition newtmpcond = new GroupFilterCondition() { Operator = tmpcond.Operator };
                    foreach (IConditionValue value in tmpcond.Values)
                    {
                        // Each value is converted through ToString and then quoted. This is what
                        // lets the wildcard builders concatenate the values as SQL literals.
                        string val = value.EvaluatedValue.ToString();
                        newtmpcond.Values.Add(ToStringLiteral(val));
                    }
                    newtmpcond.AggregateField = tmpcond.AggregateField;
                    newtmpcond.AggregateFunction = tmpcond.AggregateFunction;
                    newtmpcond.GroupedField = tmpcond.GroupedField;
                    newtmpcond.Not = tmpcond.Not;
                    newtmpcond.Connection = tmpcond.Connection;
                    newtmpcond.OpenParentheses = tmpcond.OpenParentheses;
                    newtmpcond.CloseParentheses = tmpcond.CloseParentheses;
                    conditions[i] = newtmpcond;
                }
            }
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles any quote inside it. For example, O'Brien
        /// becomes 'O''Brien'. A value that is already a quoted literal is returned unchanged.
        /// </summary>
        private static string ToStringLiteral(string val)
        {
            if (IsQuotedLiteral(val)) return val;
            return "'" + val.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Counts as quoted only if the value starts and ends with a quote and every inner quote is
        /// part of a doubled pair. For example, 'a''b' is already quoted, while 'a'b' is quoted
        /// again as '''a''b'''.
        /// </summary>
        private static bool IsQuotedLiteral(string val)
        {
            if (val.Length < 2 || val[0] != '\'' || val[val.Length - 1] != '\'') return false;
            string inner = val.Substring(1, val.Length - 2);
            return inner.Replace("''", "").IndexOf('\'') < 0;
        }

        /// <summary>
        /// Names the aggregate column as grouped field, aggregate field and aggregate function
        /// joined by underscores. For example, Region, Sales and Sum give Region_Sales_Sum, which
        /// ToIdentifier then wraps using the first character of each database delimiter.
        /// </summary>
        public static DbObject ToGroupAggregateRef(this IGroupFilterCondition filterCondition)
        {
            string refstring = filterCondition.GroupedField.ResultSetFieldName + "_" + filterCondition.AggregateField.ResultSetFieldName + "_" + filterCondition.AggregateFunction.ToString();
            DbObject tmp = new DbObject() { Field = refstring.ToIdentifier(filterCondition.GroupedField.Field.Table.Database.BeginDelimiter[0], filterCondition.GroupedField.Field.Table.Database.EndDelimiter[0]) };
            return tmp;
        }
    }
}
