/*
 * Turns a user-built list of filter conditions into a tree of SQL predicate objects. Values go in
 * as "?" parameters unless they are field references or server-side expressions. The list overload
 * first rewrites date-only equality conditions into Between conditions. It then walks the list
 * with a stack of CompoundPredicate groups, driven by each condition's open and close parenthesis
 * counts. Each condition is dispatched on its operator's runtime type name to a private converter
 * that builds a Like, Comparison, IsNull, In or Compound predicate, and several converters write
 * adjusted date values back into the condition they receive.
 */
using System;
using System.Collections.Generic;
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.Library;

namespace DrasaLio.SQLServices
{
    public static class FilteringExtensions
    {
        /// <summary>
        /// Placeholder name given to every VariableReferenceExpression, so user values travel as
        /// parameters instead of being written into the SQL text.
        /// </summary>
        private const string _questionmark = "?";
        /// <summary>
        /// Already-quoted SQL literal '%', joined to a parameter to form the Begins and Ends
        /// patterns.
        /// </summary>
        private const string _wildcardstring = "'%'";
        /// <summary>
        /// Quoted empty-string literal used by Blank on string fields, giving Field = '' or Field
        /// &lt;&gt; ''.
        /// </summary>
        private const string _emptywildcardstring = "''";

        /// <summary>
        /// Builds the whole tree and alters the list passed in, because ConvertDateConditions
        /// replaces entries in it. Example: A (one open), B (AND, one close), C (OR). A's open
        /// pushes a group and A goes into it, B joins that group, and B's close pops the group into
        /// the root. C then joins the root, and the final pop returns root[group[A, AND B], OR C].
        /// </summary>
        public static IPredicate ToPredicate(this List<IFilterCondition> filterconditions)
        {
            // An empty list yields null rather than an empty compound, so callers must read null
            // as "no filter".
            if (filterconditions.Count == 0)
            {
                //Just Return Null
                return null;
            }

            //Create correctly formatted dates
            ConvertDateConditions(filterconditions);

            // Set only when a close parenthesis pops the bottom of the stack; otherwise the final
            // pop below supplies the result.
            IPredicate rootpredicate = null;
            // The top of the stack is the innermost open group, and each condition predicate is
            // added there.
            Stack<CompoundPredicate> stack = new Stack<CompoundPredicate>();

            //Create a root CompoundPredicate
            stack.Push(new CompoundPredicate());

            // Opens must be pushed before the condition is added, and closes popped after it, so
            // that a condition sits inside the groups it opens and closes.
            foreach (IFilterCondition condition in filterconditions)
            {
                // Outermost group opened by this condition; it takes the condition's connection so
                // the AND/OR joins the whole parenthesis to what came before.
                CompoundPredicate parentparenthesespredicate = null;

                // Each open parenthesis nests a new group inside the previous one, so two opens
                // give group(group(condition)).
                for (int i = 0; i < condition.OpenParentheses; i++)
                {
                    stack.Push(new CompoundPredicate());

                    // Only the first push is kept, because that group is the one joined to the
                    // preceding predicate.
                    if (i == 0) //Store root parentheses predicate
                    {
                        parentparenthesespredicate = stack.Peek();
                    }
                }

                // The converter chosen by operator type decides the predicate's shape; see the
                // single-condition overload.
                IPredicate conditionpredicate = null;

                //Convert Condition to IPredicate
                conditionpredicate = condition.ToPredicate();

                // When a condition opens a group and has a connection, the connection goes on that
                // group. The condition predicate keeps whatever operator its converter left, as
                // the first member of the group. A condition with opens but no connection takes
                // the else branch and gets a null operator.
                if (condition.OpenParentheses > 0 && condition.Connection != null && parentparenthesespredicate != null)
                {
                    //If there is a connection type ad it to the start parentheses
                    parentparenthesespredicate.LogicalOperator = LogicalOperatorType.FromString(condition.Connection.Name);
                }
                else //Regualar Condition
                {
                    // A null connection marks a predicate with nothing before it to join to, such
                    // as the first condition.
                    conditionpredicate.LogicalOperator = condition.Connection == null ? null : LogicalOperatorType.FromString(condition.Connection.Name);
                }

                // Added after the pushes above, so the condition lands in the innermost group it
                // opened.
                stack.Peek().Predicates.Add(conditionpredicate);

                //Check if Close Parentheses and Pop Stack if needed
                for (int i = 0; i < condition.CloseParentheses; i++)
                {
                    // Each close finishes the innermost group and nests it into the group below.
                    IPredicate done = stack.Pop();

                    // The stack only empties here when closes outnumber opens, so the root group
                    // itself has been popped.
                    if (stack.Count > 0)
                    {
                        stack.Peek().Predicates.Add(done);
                    }
                    else
                    {
                        // The popped root becomes the result, and nothing is pushed back for later
                        // conditions.
                        rootpredicate = done;
                    }
                }
            }

            //Clean up - Pop Anything Left
            if (stack.Count > 0)
            {
                // With balanced parentheses only the root group remains here, and it becomes the
                // result.
                rootpredicate = stack.Pop();
            }

            return rootpredicate;
        }

        /// <summary>
        /// Dispatches on the full type name from GetType().ToString(), so only these exact classes
        /// match. A subclass of one of them falls to the default and throws
        /// NotImplementedException, and each as-cast below therefore can't yield null.
        /// </summary>
        public static IPredicate ToPredicate(this IFilterCondition filtercondition)
        {
            string operatortype = filtercondition.Operator.GetType().ToString();

            IPredicate predicate = null;
            switch (operatortype)
            {
                case "DrasaLio.Filtering.OperatorBegins":
                    predicate = (filtercondition.Operator as OperatorBegins).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorBetween":
                    predicate = (filtercondition.Operator as OperatorBetween).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorBlank":
                    predicate = (filtercondition.Operator as OperatorBlank).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorContains":
                    predicate = (filtercondition.Operator as OperatorContains).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorEquals":
                    predicate = (filtercondition.Operator as OperatorEquals).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorGreater":
                    predicate = (filtercondition.Operator as OperatorGreater).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorGreaterEqual":
                    predicate = (filtercondition.Operator as OperatorGreaterEqual).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorLess":
                    predicate = (filtercondition.Operator as OperatorLess).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorLessEqual":
                    predicate = (filtercondition.Operator as OperatorLessEqual).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorOneOf":
                    predicate = (filtercondition.Operator as OperatorOneOf).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorYes":
                    predicate = (filtercondition.Operator as OperatorYes).ToPredicate(filtercondition);
                    break;
                case "DrasaLio.Filtering.OperatorEnds":
                    predicate = (filtercondition.Operator as OperatorEnds).ToPredicate(filtercondition);
                    break;
                default:
                    throw new NotImplementedException("Operator Not Implemented");
            }

            return predicate;
        }

        /// <summary>
        /// Builds Field LIKE ? + '%'. The PLUS on the wildcard constant joins it to the parameter
        /// before it, so "abc" matches values starting with abc. Needs at least one value, and uses
        /// only Values[0].
        /// </summary>
        private static IPredicate ToPredicate(this OperatorBegins op, IFilterCondition filtercondition)
        {
            LikePredicate like = new LikePredicate()
            {
                HasNot = filtercondition.Not,
                LHS = filtercondition.Field.ToExpression()
            };

            //Compound Right Hand Expression: ? + '%'
            CompoundExpression rhs = new CompoundExpression();
            rhs.SubExpressions.Add(new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue));

            //Add % Wildcard Expression
            ConstantExpression wildcardconst = new ConstantExpression(_wildcardstring)
            {
                Operator = OperatorType.PLUS
            };
            rhs.SubExpressions.Add(wildcardconst);

            like.RHS = rhs;

            return like;
        }

        /// <summary>
        /// Builds Field &gt;= low AND Field &lt;= high from Values[0] and Values[1], in that order,
        /// inside one compound so that Not can negate the whole range.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorBetween op, IFilterCondition filtercondition)
        {
            // For date-only ranges the stored values are overwritten: the low date moves to its
            // minimum time and the high date to its maximum, so both end days are wholly included.
            // A range from 05/06 to 05/09 thus runs from 05/06 at min time to 05/09 at max time.
            // EvaluatedValue must already be a DateTime, or the cast throws InvalidCastException.
            if (filtercondition.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent == true)
            {
                if (filtercondition.Type == ConditionValueTypes.Value || filtercondition.Type == ConditionValueTypes.Expression)
                {
                    filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMinTime();
                    filtercondition.Values[1].EvaluatedValue = ((DateTime)filtercondition.Values[1].EvaluatedValue).SetMaxTime();
                }
            }

            //Predicate
            CompoundPredicate predicate = new CompoundPredicate();
            ComparisonPredicate greaterthanpredicate = new ComparisonPredicate()
            {
                LHS = filtercondition.Field.ToExpression(),
                ComparisonOperator = ComparisonOperatorType.GREATERTHANOREQUAL
            };

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                // Field type: the value holds another Field, giving a column-to-column comparison.
                greaterthanpredicate.RHS = ((Field)filtercondition.Values[0].Value).ToExpression();
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                // DatabaseExpression: the raw Value is placed as a constant in the SQL, not as a
                // parameter.
                greaterthanpredicate.RHS = new ConstantExpression(filtercondition.Values[0].Value);
            }
            else //Use variables?
            {
                // Any other type binds the evaluated value as a parameter.
                greaterthanpredicate.RHS = new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue);
            }

            ComparisonPredicate lessthanpredicate = new ComparisonPredicate()
            {
                LHS = filtercondition.Field.ToExpression(),
                ComparisonOperator = ComparisonOperatorType.LESSTHANOREQUAL
            };

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                lessthanpredicate.RHS = ((Field)filtercondition.Values[1].Value).ToExpression();
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                lessthanpredicate.RHS = new ConstantExpression(filtercondition.Values[1].Value);
            }
            else //Use variables?
            {
                lessthanpredicate.RHS = new VariableReferenceExpression(_questionmark, filtercondition.Values[1].EvaluatedValue);
            }

            // AND joins the upper bound to the lower one; the lower bound, being first, has no
            // connection.
            lessthanpredicate.LogicalOperator = LogicalOperatorType.AND;

            predicate.Predicates.Add(greaterthanpredicate);
            predicate.Predicates.Add(lessthanpredicate);

            // Not is applied as a unary operator on the group, giving NOT (low AND high) rather
            // than flipping each comparison.
            predicate.UnaryLogicalOperator = filtercondition.Not == true ? LogicalOperatorType.NOT : null;

            return predicate;

        }

        /// <summary>
        /// What counts as blank depends on the field's data type: null for dates, empty or null for
        /// strings, and a blank value or null for anything else.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorBlank op, IFilterCondition filtercondition)
        {
            IPredicate predicate;

            IsNullPredicate isnullpredicate = new IsNullPredicate()
            {
                HasNot = filtercondition.Not,
                Expression = filtercondition.Field.ToExpression()
            };

            // Dates can only be blank by being null, so this is just IS NULL, or IS NOT NULL
            // through HasNot.
            if (filtercondition.Field.DataType == typeof(DateTime))
            {
                predicate = isnullpredicate;
            }
            else if (filtercondition.Field.DataType == typeof(string))
            {
                //
                //ComparisonPredicate: Field != ''
                //
                ComparisonPredicate b = new ComparisonPredicate()
                {
                    ComparisonOperator = filtercondition.Not == true ? ComparisonOperatorType.NOTEQUAL : ComparisonOperatorType.EQUAL,
                    LHS = filtercondition.Field.ToExpression(),
                    RHS = new ConstantExpression(_emptywildcardstring)
                };


                //
                //CompoundPredicate:  (Field = '') OR (Field IS NULL)
                //
                //  String, Field = '' Comparison
                //  IsNullPredicate

                CompoundPredicate c = new CompoundPredicate();

                c.Predicates.Add(b);
                // With Not, the IS NULL predicate already carries HasNot, so the connection
                // becomes AND: (Field <> '' AND Field IS NOT NULL), the negation of the plain
                // form.
                isnullpredicate.LogicalOperator = filtercondition.Not == true ? LogicalOperatorType.AND : LogicalOperatorType.OR;
                c.Predicates.Add(isnullpredicate);

                predicate = c;
            }
            else //Assume Object data type
            {
                // Other types treat 0 as blank unless the operator has a BlankValue. An int field
                // with no BlankValue gives (Field = 0 OR Field IS NULL).
                object o = 0;
                if (op.BlankValue != null)
                {
                    //User has selected a custom Blank value
                    o = op.BlankValue;
                }

                ComparisonPredicate a = CreateComparisonPredicate(
                    filtercondition.Not == true ? ComparisonOperatorType.NOTEQUAL : ComparisonOperatorType.EQUAL,
                    filtercondition.Field.ToExpression(),
                    new ConstantExpression(o));

                // With Not, only Field <> value is returned, and the IS NOT NULL predicate built
                // above is not used.
                if (filtercondition.Not == true)
                {
                    predicate = a;
                }
                else
                {
                    CompoundPredicate c = new CompoundPredicate();

                    c.Predicates.Add(a);
                    isnullpredicate.LogicalOperator = LogicalOperatorType.OR;
                    c.Predicates.Add(isnullpredicate);

                    predicate = c;
                }

                // Int Equal 0 Get Nulls 
            }

            return predicate;
        }

        /// <summary>
        /// Builds Field LIKE ?, with the wildcards added to the value itself in one parameter, so
        /// "abc" becomes "%abc%". A null EvaluatedValue gives "%%", because ?. yields null and
        /// string concatenation treats null as empty.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorContains op, IFilterCondition filtercondition)
        {
            LikePredicate like = new LikePredicate()
            {
                HasNot = filtercondition.Not,
                LHS = filtercondition.Field.ToExpression()
            };

            //Right Hand Expression: ? holding '%' + value + '%'
            VariableReferenceExpression rhs = new VariableReferenceExpression(_questionmark, "%" + filtercondition.Values[0].EvaluatedValue?.ToString() + "%");

            like.RHS = rhs;

            return like;
        }

        /// <summary>
        /// Not turns the comparison into NOTEQUAL. Date equality that ignores time becomes Between
        /// only through the list overload; a direct call here compares the exact value.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorEquals op, IFilterCondition filtercondition)
        {
            ComparisonOperatorType comparisonop = filtercondition.Not == true ? ComparisonOperatorType.NOTEQUAL : ComparisonOperatorType.EQUAL;

            //Is Empty-  this can happen if user removes a field constant.  Just let OperatorBlank handle the result
            if (filtercondition.Values.Count == 0)
            {
                // With no values, the condition is treated as Blank through a freshly made
                // OperatorBlank, so that type's initial BlankValue applies. The Not flag carries
                // over and gives "is not blank".
                OperatorBlank blank = new OperatorBlank();
                return blank.ToPredicate(filtercondition);
            }

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                return CreateComparisonPredicate(comparisonop,
                    filtercondition.Field.ToExpression(),
                    ((Field)filtercondition.Values[0].Value).ToExpression());
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                return CreateComparisonPredicate(comparisonop,
                    filtercondition.Field.ToExpression(),
                    new ConstantExpression(filtercondition.Values[0].Value));
            }
            else //Use variables?
            {
                return CreateComparisonPredicate(comparisonop,
                    filtercondition.Field.ToExpression(),
                    new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue));
            }
        }

        /// <summary>
        /// For date-only values, the date moves to its maximum time, so &gt; 05/06 matches nothing
        /// on 05/06 itself. The adjusted value is written back into the caller's condition.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorGreater op, IFilterCondition filtercondition)
        {
            if (filtercondition.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent == true && (filtercondition.Type == ConditionValueTypes.Value || filtercondition.Type == ConditionValueTypes.Expression))
            {
                //Set to max time for Greater
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMaxTime();
            }

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                // Same three RHS cases as Equals: another field, a server expression as a
                // constant, or a parameter.
                return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHAN,
                    filtercondition.Field.ToExpression(),
                    ((Field)filtercondition.Values[0].Value).ToExpression());
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHAN,
                    filtercondition.Field.ToExpression(),
                    new ConstantExpression(filtercondition.Values[0].Value));
            }
            else //Use variables?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHAN,
                    filtercondition.Field.ToExpression(),
                    new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue));
            }
        }

        /// <summary>
        /// For date-only values, the date moves to its minimum time, so &gt;= 05/06 includes all of
        /// 05/06. The adjusted value is stored back into the condition.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorGreaterEqual op, IFilterCondition filtercondition)
        {
            if (filtercondition.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent == true && (filtercondition.Type == ConditionValueTypes.Value || filtercondition.Type == ConditionValueTypes.Expression))
            {
                //If Greater equal use the min time
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMinTime();
            }

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHANOREQUAL,
                    filtercondition.Field.ToExpression(),
                    ((Field)filtercondition.Values[0].Value).ToExpression());
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHANOREQUAL,
                    filtercondition.Field.ToExpression(),
                    new ConstantExpression(filtercondition.Values[0].Value));
            }
            else //Use variables?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.GREATERTHANOREQUAL,
                    filtercondition.Field.ToExpression(),
                    new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue));
            }

        }

        /// <summary>
        /// For date-only values, the date moves to its minimum time, so &lt; 05/06 excludes the
        /// whole of 05/06.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorLess op, IFilterCondition filtercondition)
        {
            if (filtercondition.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent == true && (filtercondition.Type == ConditionValueTypes.Value || filtercondition.Type == ConditionValueTypes.Expression))
            {
                //If Less Than ignore the time component
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMinTime();
            }

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                return CreateComparisonPredicate(ComparisonOperatorType.LESSTHAN,
                    filtercondition.Field.ToExpression(),
                    ((Field)filtercondition.Values[0].Value).ToExpression());
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.LESSTHAN,
                    filtercondition.Field.ToExpression(),
                    new ConstantExpression(filtercondition.Values[0].Value));
            }
            else //Use variables?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.LESSTHAN,
                    filtercondition.Field.ToExpression(),
                    new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue));
            }
        }

        /// <summary>
        /// For date-only values, the date moves to its maximum time, so &lt;= 05/06 includes the
        /// whole of 05/06.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorLessEqual op, IFilterCondition filtercondition)
        {
            if (filtercondition.Field.DataType == typeof(DateTime) && filtercondition.IgnoreTimeComponent == true && (filtercondition.Type == ConditionValueTypes.Value || filtercondition.Type == ConditionValueTypes.Expression))
            {
                //If Less Than Equal use the Max time
                filtercondition.Values[0].EvaluatedValue = ((DateTime)filtercondition.Values[0].EvaluatedValue).SetMaxTime();
            }

            //RHS Fields?
            if (filtercondition.Type == ConditionValueTypes.Field)
            {
                return CreateComparisonPredicate(ComparisonOperatorType.LESSTHANOREQUAL,
                    filtercondition.Field.ToExpression(),
                    ((Field)filtercondition.Values[0].Value).ToExpression());
            }
            else if (filtercondition.Type == ConditionValueTypes.DatabaseExpression) //Server Expressions?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.LESSTHANOREQUAL,
                    filtercondition.Field.ToExpression(),
                    new ConstantExpression(filtercondition.Values[0].Value));
            }
            else //Use variables?
            {
                return CreateComparisonPredicate(ComparisonOperatorType.LESSTHANOREQUAL,
                    filtercondition.Field.ToExpression(),
                    new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue));
            }
        }

        /// <summary>
        /// Builds Field IN (?, ?, ...), with one parameter per value in list order, whatever the
        /// condition's Type. Not is carried by HasNot, giving NOT IN.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorOneOf op, IFilterCondition filtercondition)
        {
            InPredicate inpredicate = new InPredicate()
            {
                Expression = filtercondition.Field.ToExpression(),
                HasNot = filtercondition.Not
            };

            // An empty Values list adds no parameters, leaving the IN list empty.
            foreach (IConditionValue value in filtercondition.Values)
            {
                inpredicate.Expressions.Add(new VariableReferenceExpression(_questionmark, value.EvaluatedValue));
            }

            return inpredicate;
        }

        private static IPredicate ToPredicate(this OperatorYes op, IFilterCondition filtercondition)
        {
            // A flag field matches 1, or 0 with Not. Not therefore selects rows equal to 0 rather
            // than rows not equal to 1.
            IExpression constant = filtercondition.Not == true ? new ConstantExpression(0) : new ConstantExpression(1);
            return CreateComparisonPredicate(ComparisonOperatorType.EQUAL, filtercondition.Field.ToExpression(), constant);
        }

        /// <summary>
        /// Builds Field LIKE '%' + ?, so "abc" matches values ending in abc. Needs at least one
        /// value.
        /// </summary>
        private static IPredicate ToPredicate(this OperatorEnds op, IFilterCondition filtercondition)
        {
            LikePredicate like = new LikePredicate()
            {
                HasNot = filtercondition.Not,
                LHS = filtercondition.Field.ToExpression()
            };

            //Compound Right Hand Expression: '%' + ?
            CompoundExpression rhs = new CompoundExpression();

            ConstantExpression wildcardconst = new ConstantExpression(_wildcardstring);
            VariableReferenceExpression variableexpr = new VariableReferenceExpression(_questionmark, filtercondition.Values[0].EvaluatedValue);
            // PLUS goes on the second sub-expression, the parameter, because an operator on a
            // sub-expression joins it to the one before, as in Begins.
            variableexpr.Operator = OperatorType.PLUS;

            rhs.SubExpressions.Add(wildcardconst);
            rhs.SubExpressions.Add(variableexpr);


            like.RHS = rhs;

            return like;
        }

        /// <summary>
        /// Shared factory so every comparison converter sets operator, LHS and RHS the same way.
        /// </summary>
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
        /// Replaces list slots by index, so the caller's list changes but the original condition
        /// objects are left as they were. Unlike the name-based dispatch, the is test also matches
        /// subclasses of OperatorEquals.
        /// </summary>
        private static void ConvertDateConditions(List<IFilterCondition> conditions)
        {
            //Convert Date Dates Beween (>=,<=) for Equals Operator
            for (int i = 0; i < conditions.Count; i++)
            {
                IFilterCondition c = conditions[i];

                if (c.Field.DataType == typeof(DateTime) && c.Operator is OperatorEquals == true && c.IgnoreTimeComponent == true)
                {
                    //Update Constant values <eq, 05/06/2021> to >= 05/06/2021 00:00:00 AND <= 05/06/2021 23:59:59.99
                    //Update Expression values <expr, 05/06/2021*05/09/2021>
                    if (c.Type == ConditionValueTypes.Value || c.Type == ConditionValueTypes.Expression)
                    {
                        // The replacement Between condition now covers the whole day, from the
                        // day's minimum time to its maximum.
                        IFilterCondition newc = c.ConvertDateCondition();
                        conditions[i] = newc;
                    }
                }
            }
        }

        /// <summary>
        /// Public, so it can be called on a single condition outside the list path. It reads only
        /// Values[0] and builds a new condition instead of modifying the one passed in.
        /// </summary>
        public static IFilterCondition ConvertDateCondition(this IFilterCondition filtercondition)
        {
            //Clone filtercondition so we don't destory the original condition

            //Use Between Operator with Time Components that match (00:00:00, 00:00:00) - (XX:00:00, 23:59:59.99)

            FilterCondition fc = new FilterCondition();
            OperatorBetween op = new OperatorBetween();
            fc.Operator = op;

            //Get a Datetime Value
            object o = filtercondition.Values[0].EvaluatedValue;
            DateTime dt;
            // A value that is not a DateTime is parsed from its text with DateTime.Parse under the
            // current culture. Text that won't parse throws FormatException, and a null value
            // throws NullReferenceException.
            if (o is DateTime)
            {
                DateTime d = (DateTime)o;
                dt = d;
            }
            else
            {
                dt = DateTime.Parse(o.ToString());
            }

            // Low value first, then high, the order OperatorBetween reads from Values[0] and
            // Values[1].
            fc.Values.Add(new ConditionValue(dt.SetMinTime()));
            fc.Values.Add(new ConditionValue(dt.SetMaxTime()));

            // Copies field, negation, connection and parentheses so the clone takes the same place
            // in the predicate tree. Type and IgnoreTimeComponent are not copied, so Between sees
            // FilterCondition's own defaults for them.
            fc.Field = filtercondition.Field;
            fc.Not = filtercondition.Not;
            fc.Connection = filtercondition.Connection;
            fc.OpenParentheses = filtercondition.OpenParentheses;
            fc.CloseParentheses = filtercondition.CloseParentheses;

            return fc;
        }
    }


}
