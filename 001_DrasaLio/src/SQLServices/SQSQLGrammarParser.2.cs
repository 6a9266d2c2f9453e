#pragma warning disable 168, 219
#pragma warning disable 162
using System;
using Antlr.Runtime;
using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
	public partial class SQSQLGrammarParser : Parser
	{
		internal static readonly string[] tokenNames = new string[] {
			"<invalid>", "<EOR>", "<DOWN>", "<UP>", "ALL", "AND", "ANY", "AS", "ASC", "ASSIGNEQUAL", "AsciiStringLiteral", "AsciiStringRun", "BETWEEN", "BY", "CASE", "CAST", "COLON", "COMMA", "COUNT", "CROSS", "DAY", "DEFAULT", "DESC", "DISTINCT", "DIVIDE", "DOT", "DOT_STAR", "DateFragment", "Digit", "ELSE", "END", "ESCAPE", "EXEC", "EXISTS", "EXTRACT", "Exponent", "FOR", "FROM", "FULL", "GREATERTHAN", "GREATERTHANOREQUALTO1", "GROUPBY", "HAVING", "HOUR", "HexLiteral", "IN", "INNER", "INTERVAL", "INTO", "IS", "Integer", "Iso8601DateTime", "JOIN", "LEFT", "LESSTHAN", "LESSTHANOREQUALTO1", "LIKE", "LPAREN", "Letter", "MAX", "MAccessDateTime", "MINUS", "MINUTE", "MOD", "MONTH", "NOT", "NOTEQUAL1", "NOTEQUAL2", "NULL", "NonQuotedIdentifier", "Number", "ON", "OR", "ORACLEOUTERJOIN", "ORDERBY", "OUTER", "OdbcDateTime", "PERCENT", "PLACEHOLDER", "PLUS", "QuotedIdentifier", "RIGHT", "RPAREN", "Real", "SECOND", "SELECT", "SOME", "STAR", "STRCONCAT", "SUBSTRING", "THEN", "TIMESTAMP", "TOP", "TimeFragment", "UNION", "UNIQUE", "UnicodeStringLiteral", "UnicodeStringRun", "Variable", "WHEN", "WHERE", "Whitespace", "WordTail", "YEAR"
		};

		#region Return scopes

		private sealed class alias1_return : ParserRuleReturnScope<IToken>
		{
			public Identifier result;
			public alias1_return(SQSQLGrammarParser grammar) { }
		}

		private sealed class dbObject_return : ParserRuleReturnScope<IToken>
		{
			public DbObject result;
			public dbObject_return(SQSQLGrammarParser grammar) { }
		}

		private sealed class joinOn_return : ParserRuleReturnScope<IToken>
		{
			public JoinType result;
			public joinOn_return(SQSQLGrammarParser grammar) { }
		}

		private sealed class datetimeField_return : ParserRuleReturnScope<IToken>
		{
			public DateTimePartType result;
			public datetimeField_return(SQSQLGrammarParser grammar) { }
		}

		#endregion Return scopes

		#region Rules

		// $ANTLR start "function"
		// SQSQLGrammar.g:252:1: function returns [IExpression result] : ( SUBSTRING LPAREN a= expression FROM b= expression ( FOR c= expression )? RPAREN | EXTRACT LPAREN datetimeField FROM d= expression RPAREN | COUNT LPAREN (v= ALL )? (w= DISTINCT )? (x= STAR )? (y= expression )? RPAREN | genericFunction );
		[GrammarRule("function")]
		private IExpression function()
		{
			IExpression result = null;

			IToken v = null;
			IToken w = null;
			IToken x = null;
			IExpression a = null;
			IExpression b = null;
			IExpression c = null;
			IExpression d = null;
			IExpression y = null;
			datetimeField_return datetimeField1 = null;
			GenericFunction genericFunction2 = null;

			try
			{
				int alt = 4;
				switch (input.LA(1))
				{
				case SUBSTRING:
					alt = 1;
					break;
				case EXTRACT:
					alt = 2;
					break;
				case COUNT:
					alt = 3;
					break;
				case DAY:
				case HOUR:
				case LEFT:
				case MAX:
				case MINUTE:
				case MONTH:
				case NonQuotedIdentifier:
				case QuotedIdentifier:
				case RIGHT:
				case SECOND:
				case YEAR:
					alt = 4;
					break;
				default:
					if (state.backtracking > 0) { state.failed = true; return result; }
					NoViableAltException nvae = new NoViableAltException("", 0, 0, input, 1);
					throw nvae;
				}

				switch (alt)
				{
				case 1:
					// SUBSTRING LPAREN a= expression FROM b= expression ( FOR c= expression )? RPAREN
					Match(input, SUBSTRING, Follow._SUBSTRING_in_function1814); if (state.failed) return result;
					Match(input, LPAREN, Follow._LPAREN_in_function1816); if (state.failed) return result;
					PushFollow(Follow._expression_in_function1820);
					a = expression();
					PopFollow();
					if (state.failed) return result;
					Match(input, FROM, Follow._FROM_in_function1822); if (state.failed) return result;
					PushFollow(Follow._expression_in_function1826);
					b = expression();
					PopFollow();
					if (state.failed) return result;
					if (input.LA(1) == FOR)
					{
						Match(input, FOR, Follow._FOR_in_function1830); if (state.failed) return result;
						PushFollow(Follow._expression_in_function1834);
						c = expression();
						PopFollow();
						if (state.failed) return result;
					}
					Match(input, RPAREN, Follow._RPAREN_in_function1838); if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = new SubstringFunction(a, b, c);
					}
					break;
				case 2:
					// EXTRACT LPAREN datetimeField FROM d= expression RPAREN
					Match(input, EXTRACT, Follow._EXTRACT_in_function1848); if (state.failed) return result;
					Match(input, LPAREN, Follow._LPAREN_in_function1850); if (state.failed) return result;
					PushFollow(Follow._datetimeField_in_function1852);
					datetimeField1 = datetimeField();
					PopFollow();
					if (state.failed) return result;
					Match(input, FROM, Follow._FROM_in_function1854); if (state.failed) return result;
					PushFollow(Follow._expression_in_function1856);
					d = expression();
					PopFollow();
					if (state.failed) return result;
					Match(input, RPAREN, Follow._RPAREN_in_function1858); if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = new ExtractFunction(datetimeField1 != null ? datetimeField1.result : default(DateTimePartType), d);
					}
					break;
				case 3:
					// COUNT LPAREN (v= ALL )? (w= DISTINCT )? (x= STAR )? (y= expression )? RPAREN
					Match(input, COUNT, Follow._COUNT_in_function1867); if (state.failed) return result;
					Match(input, LPAREN, Follow._LPAREN_in_function1869); if (state.failed) return result;
					if (input.LA(1) == ALL)
					{
						v = (IToken)Match(input, ALL, Follow._ALL_in_function1871); if (state.failed) return result;
					}
					if (input.LA(1) == DISTINCT)
					{
						w = (IToken)Match(input, DISTINCT, Follow._DISTINCT_in_function1874); if (state.failed) return result;
					}
					if (input.LA(1) == STAR)
					{
						x = (IToken)Match(input, STAR, Follow._STAR_in_function1877); if (state.failed) return result;
					}
					if (input.LA(1) != RPAREN)
					{
						PushFollow(Follow._expression_in_function1880);
						y = expression();
						PopFollow();
						if (state.failed) return result;
					}
					Match(input, RPAREN, Follow._RPAREN_in_function1883); if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = new CountFunction(v != null, w != null, y ?? new ConstantExpression(x != null ? x.Text : null));
					}
					break;
				case 4:
					// genericFunction
					PushFollow(Follow._genericFunction_in_function1893);
					genericFunction2 = genericFunction();
					PopFollow();
					if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = genericFunction2;
					}
					break;
				}
			}
			catch (RecognitionException re)
			{
				ReportError(re);
				Recover(input, re);
			}
			finally
			{
			}
			return result;
		}
		// $ANTLR end "function"

		// $ANTLR start "genericFunction"
		// SQSQLGrammar.g:265:1: genericFunction returns [GenericFunction result] : functionName LPAREN ( functionArgument ( COMMA functionArgument )* )? RPAREN ;
		[GrammarRule("genericFunction")]
		private GenericFunction genericFunction()
		{
			GenericFunction result = null;
			string functionName3 = null;
			ISQLElement argument4 = null;
			ISQLElement argument5 = null;

			result = new GenericFunction();

			try
			{
				PushFollow(Follow._functionName_in_genericFunction1916);
				functionName3 = functionName();
				PopFollow();
				if (state.failed) return result;
				if (state.backtracking == 0)
				{
					result.FunctionName = functionName3;
				}
				Match(input, LPAREN, Follow._LPAREN_in_genericFunction1924); if (state.failed) return result;
				if (input.LA(1) != RPAREN)
				{
					PushFollow(Follow._functionArgument_in_genericFunction1929);
					argument4 = functionArgument();
					PopFollow();
					if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result.Arguments.Add(argument4);
					}
					while (input.LA(1) == COMMA)
					{
						Match(input, COMMA, Follow._COMMA_in_genericFunction1937); if (state.failed) return result;
						PushFollow(Follow._functionArgument_in_genericFunction1941);
						argument5 = functionArgument();
						PopFollow();
						if (state.failed) return result;
						if (state.backtracking == 0)
						{
							result.Arguments.Add(argument5);
						}
					}
				}
				Match(input, RPAREN, Follow._RPAREN_in_genericFunction1949); if (state.failed) return result;
			}
			catch (RecognitionException re)
			{
				ReportError(re);
				Recover(input, re);
			}
			finally
			{
			}
			return result;
		}
		// $ANTLR end "genericFunction"

		// $ANTLR start "functionName"
		// SQSQLGrammar.g:268:1: functionName returns [string result] : ( dbObject[false] | LEFT | RIGHT | MAX | datetimeField );
		[GrammarRule("functionName")]
		private string functionName()
		{
			string result = null;
			IToken LEFT6 = null;
			IToken RIGHT7 = null;
			IToken MAX8 = null;
			dbObject_return dbObject9 = null;
			datetimeField_return datetimeField10 = null;

			try
			{
				switch (input.LA(1))
				{
				case NonQuotedIdentifier:
				case QuotedIdentifier:
					PushFollow(Follow._dbObject_in_functionName1966);
					dbObject9 = dbObject(false);
					PopFollow();
					if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = (dbObject9 != null ? input.ToString(dbObject9.Start, dbObject9.Stop) : null);
					}
					break;
				case LEFT:
					LEFT6 = (IToken)Match(input, LEFT, Follow._LEFT_in_functionName1974); if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = (LEFT6 != null ? LEFT6.Text : null);
					}
					break;
				case RIGHT:
					RIGHT7 = (IToken)Match(input, RIGHT, Follow._RIGHT_in_functionName1981); if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = (RIGHT7 != null ? RIGHT7.Text : null);
					}
					break;
				case MAX:
					MAX8 = (IToken)Match(input, MAX, Follow._MAX_in_functionName1989); if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = (MAX8 != null ? MAX8.Text : null);
					}
					break;
				case DAY:
				case HOUR:
				case MINUTE:
				case MONTH:
				case SECOND:
				case YEAR:
					PushFollow(Follow._datetimeField_in_functionName1996);
					datetimeField10 = datetimeField();
					PopFollow();
					if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = (datetimeField10 != null ? datetimeField10.result : default(DateTimePartType)).ToString();
					}
					break;
				default:
					if (state.backtracking > 0) { state.failed = true; return result; }
					NoViableAltException nvae = new NoViableAltException("", 0, 0, input, 1);
					throw nvae;
				}
			}
			catch (RecognitionException re)
			{
				ReportError(re);
				Recover(input, re);
			}
			finally
			{
			}
			return result;
		}
		// $ANTLR end "functionName"

		// $ANTLR start "functionArgument"
		// SQSQLGrammar.g:274:1: functionArgument returns [ISQLElement result] : ( ( expression comparisonOperator )=> searchCondition | expression );
		[GrammarRule("functionArgument")]
		private ISQLElement functionArgument()
		{
			ISQLElement result = null;
			IPredicate searchCondition11 = null;
			IExpression expression12 = null;

			try
			{
				if (EvaluatePredicate(synpred23_SQSQLGrammar_fragment))
				{
					PushFollow(Follow._searchCondition_in_functionArgument2022);
					searchCondition11 = searchCondition();
					PopFollow();
					if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = searchCondition11;
					}
				}
				else
				{
					PushFollow(Follow._expression_in_functionArgument2030);
					expression12 = expression();
					PopFollow();
					if (state.failed) return result;
					if (state.backtracking == 0)
					{
						result = expression12;
					}
				}
			}
			catch (RecognitionException re)
			{
				ReportError(re);
				Recover(input, re);
			}
			finally
			{
			}
			return result;
		}
		// $ANTLR end "functionArgument"

		#endregion Rules

		#region DFA

		/// <summary>
		/// The decision of subExpression: each alternative is tried in the grammar's order
		/// with its syntactic predicate (synpred15..22), once the next token (after an
		/// optional unary operator) can start it; a bare datetime field is the last one.
		/// </summary>
		private class DFA55 : DFA
		{
			public DFA55(BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition)
				: base(specialStateTransition)
			{
				this.recognizer = recognizer;
				this.decisionNumber = 55;
			}

			public override string Description
			{
				get { return "445:1: subExpression returns [IExpression result] : ( ( unaryOperator )? constant | ( unaryOperator )? e= variableReference | ( unaryOperator )? ph= PLACEHOLDER | ( unaryOperator )? func= function | ( unaryOperator )? b= bracketedTerm | ( unaryOperator )? c= dbObject[false] | ( unaryOperator )? case_func= caseFunction | ( unaryOperator )? cast_func= castFunction | ap= datetimeField );"; }
			}

			public override int Predict(IIntStream _input)
			{
				SQSQLGrammarParser parser = (SQSQLGrammarParser)recognizer;
				ITokenStream input = (ITokenStream)_input;

				int LA55_0 = input.LA(1);
				bool unary = (LA55_0 == MINUS || LA55_0 == NOT || LA55_0 == PLUS);
				int la = unary ? input.LA(2) : LA55_0;

				switch (la)
				{
				case Integer:
				case Real:
				case NULL:
				case INTERVAL:
				case HexLiteral:
				case MAccessDateTime:
				case Iso8601DateTime:
				case OdbcDateTime:
				case TIMESTAMP:
				case AsciiStringLiteral:
				case UnicodeStringLiteral:
					if (parser.EvaluatePredicate(parser.synpred15_SQSQLGrammar_fragment)) return 1;
					break;
				case Variable:
					if (parser.EvaluatePredicate(parser.synpred16_SQSQLGrammar_fragment)) return 2;
					break;
				case PLACEHOLDER:
					if (parser.EvaluatePredicate(parser.synpred17_SQSQLGrammar_fragment)) return 3;
					break;
				case SUBSTRING:
				case EXTRACT:
				case COUNT:
				case LEFT:
				case RIGHT:
				case MAX:
					if (parser.EvaluatePredicate(parser.synpred18_SQSQLGrammar_fragment)) return 4;
					break;
				case LPAREN:
					if (parser.EvaluatePredicate(parser.synpred19_SQSQLGrammar_fragment)) return 5;
					break;
				case NonQuotedIdentifier:
				case QuotedIdentifier:
					if (parser.EvaluatePredicate(parser.synpred18_SQSQLGrammar_fragment)) return 4;
					if (parser.EvaluatePredicate(parser.synpred20_SQSQLGrammar_fragment)) return 6;
					break;
				case CASE:
					if (parser.EvaluatePredicate(parser.synpred21_SQSQLGrammar_fragment)) return 7;
					break;
				case CAST:
					if (parser.EvaluatePredicate(parser.synpred22_SQSQLGrammar_fragment)) return 8;
					break;
				case YEAR:
				case MONTH:
				case DAY:
				case HOUR:
				case MINUTE:
				case SECOND:
					if (parser.EvaluatePredicate(parser.synpred18_SQSQLGrammar_fragment)) return 4;
					if (!unary) return 9;
					break;
				}

				if (parser.state.backtracking > 0) { parser.state.failed = true; return -1; }
				NoViableAltException nvae = new NoViableAltException(Description, 55, 0, input);
				Error(nvae);
				throw nvae;
			}
		}

		#endregion DFA
	}
}
