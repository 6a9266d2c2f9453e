/*
 * Recursive-descent parser rules for CASE expressions, CAST calls, dotted database object names,
 * string literals, identifiers and constants, each reading tokens from the shared input stream and
 * either building a model object or returning the span of tokens it consumed. Every rule follows
 * one pattern: peek with input.LA to choose an alternative, Match the expected tokens, wrap each
 * sub-rule call in PushFollow/PopFollow, and check state.failed after every step so that a failed
 * speculative parse unwinds at once. While state.backtracking is above zero, a mismatch sets
 * state.failed instead of throwing, and no model objects are built or filled, so predicate checks
 * such as the one in subCase leave no side effects. Outside backtracking, a RecognitionException
 * is reported, Recover skips ahead in the input, and the rule returns whatever it had built so
 * far, which may be null or only partly filled.
 */
using System;
using System.Globalization;
using Antlr.Runtime;

namespace DrasaLio.SQLServices
{
	public partial class SQSQLGrammarParser : Parser
	{
		/// <summary>
		/// Parses CASE in two forms: simple (CASE operand WHEN ...) and searched (CASE WHEN ...).
		/// Each form needs one or more WHEN branches and END, and may have an ELSE expression and a
		/// trailing CASE. The CaseFunction is created before any token is read, so even a failed or
		/// recovered parse returns a non-null object, possibly with no branches.
		/// </summary>
		[GrammarRule("caseFunction")]
		private CaseFunction caseFunction()
		{
			CaseFunction caseFunction = null;
			Antlr.Runtime.IToken token = null;
			IExpression left = null;
			IExpression right = null;
			SubCase simpleSubCase = null;
			SubCase searchedSubCase = null;
			caseFunction = new CaseFunction();
			try
			{
				// The choice needs two tokens of lookahead: the first must be token 14 (the token
				// matched as CASE), and the second decides which form this is.
				int alt = 2;
				try
				{
					if (input.LA(1) == 14)
					{
						int lookahead = input.LA(2);
						// A second token from this set can start the operand of the simple form,
						// so it selects alternative 1.
						if (lookahead == 10 || (lookahead >= 14 && lookahead <= 15) || lookahead == 18 || lookahead == 20 || lookahead == 34 || (lookahead >= 43 && lookahead <= 44) || lookahead == 47 || (lookahead >= 50 && lookahead <= 51) || lookahead == 53 || lookahead == 57 || (lookahead >= 59 && lookahead <= 62) || (lookahead >= 64 && lookahead <= 65) || (lookahead >= 68 && lookahead <= 69) || lookahead == 76 || (lookahead >= 78 && lookahead <= 81) || (lookahead >= 83 && lookahead <= 84) || lookahead == 89 || lookahead == 91 || lookahead == 96 || lookahead == 98 || lookahead == 103)
						{
							alt = 1;
						}
						else
						{
							// Token 99, the token subCase matches as WHEN, selects the searched
							// form with no operand; any other token fails decision 72 at lookahead
							// depth 2.
							if (lookahead != 99)
							{
								if (base.state.backtracking > 0)
								{
									base.state.failed = true;
									return caseFunction;
								}
								throw new NoViableAltException("", 72, 1, input, 2);
							}
							alt = 2;
						}
					}
					else
					{
						// A first token other than 14 cannot start either form.
						if (base.state.backtracking > 0)
						{
							base.state.failed = true;
							return caseFunction;
						}
						throw new NoViableAltException("", 72, 0, input, 1);
					}
				}
				finally
				{
				}
				switch (alt)
				{
				case 1:
					{
						Match(input, 14, SQSQLGrammarParser.Follow._CASE_in_caseFunction2054);
						if (base.state.failed)
						{
							return caseFunction;
						}
						PushFollow(SQSQLGrammarParser.Follow._expression_in_caseFunction2058);
						left = expression();
						PopFollow();
						if (base.state.failed)
						{
							return caseFunction;
						}
						// MainExpression is set only for the simple form; alternative 2 never
						// assigns it.
						if (base.state.backtracking == 0)
						{
							caseFunction.MainExpression = left;
						}
						// whenCount enforces the one-or-more rule. The loop runs while the next
						// token is 99, and zero iterations raise EarlyExitException, so input such
						// as CASE x ELSE 1 END fails here.
						int whenCount = 0;
						while (true)
						{
							int whenAlt = 2;
							try
							{
								if (input.LA(1) == 99)
								{
									whenAlt = 1;
								}
							}
							finally
							{
							}
							if (whenAlt != 1)
							{
								break;
							}
							PushFollow(SQSQLGrammarParser.Follow._subCase_in_caseFunction2067);
							simpleSubCase = subCase();
							PopFollow();
							if (base.state.failed)
							{
								return caseFunction;
							}
							if (base.state.backtracking == 0)
							{
								// Branches are appended in source order.
								caseFunction.SubCases.Add(simpleSubCase);
							}
							whenCount++;
						}
						if (whenCount < 1)
						{
							if (base.state.backtracking > 0)
							{
								base.state.failed = true;
								return caseFunction;
							}
							throw new EarlyExitException(66, input);
						}
						// ELSE is optional; when token 29 does not follow, ElseExpression keeps
						// whatever value the CaseFunction constructor gave it.
						int elseAlt = 2;
						try
						{
							if (input.LA(1) == 29)
							{
								elseAlt = 1;
							}
						}
						finally
						{
						}
						if (elseAlt == 1)
						{
							Match(input, 29, SQSQLGrammarParser.Follow._ELSE_in_caseFunction2077);
							if (base.state.failed)
							{
								return caseFunction;
							}
							PushFollow(SQSQLGrammarParser.Follow._expression_in_caseFunction2081);
							right = expression();
							PopFollow();
							if (base.state.failed)
							{
								return caseFunction;
							}
							if (base.state.backtracking == 0)
							{
								caseFunction.ElseExpression = right;
							}
						}
						Match(input, 30, SQSQLGrammarParser.Follow._END_in_caseFunction2087);
						if (base.state.failed)
						{
							return caseFunction;
						}
						// A CASE token right after END is taken as part of this expression, so END
						// CASE is accepted and its text is kept in EndCase; otherwise EndCase is
						// left untouched.
						int endCaseAlt = 2;
						try
						{
							if (input.LA(1) == 14)
							{
								endCaseAlt = 1;
							}
						}
						finally
						{
						}
						if (endCaseAlt == 1)
						{
							token = (Antlr.Runtime.IToken)Match(input, 14, SQSQLGrammarParser.Follow._CASE_in_caseFunction2092);
							if (base.state.failed)
							{
								return caseFunction;
							}
							if (base.state.backtracking == 0)
							{
								caseFunction.EndCase = ((token != null) ? token.Text : null);
							}
						}
						break;
					}
				// Searched form: the same tail as alternative 1 but with no operand. The error
				// reports differ only in their decision number (69 here, 66 there).
				case 2:
					{
						Match(input, 14, SQSQLGrammarParser.Follow._CASE_in_caseFunction2102);
						if (base.state.failed)
						{
							return caseFunction;
						}
						int whenCount = 0;
						while (true)
						{
							int whenAlt = 2;
							try
							{
								if (input.LA(1) == 99)
								{
									whenAlt = 1;
								}
							}
							finally
							{
							}
							if (whenAlt != 1)
							{
								break;
							}
							PushFollow(SQSQLGrammarParser.Follow._subCase_in_caseFunction2105);
							searchedSubCase = subCase();
							PopFollow();
							if (base.state.failed)
							{
								return caseFunction;
							}
							if (base.state.backtracking == 0)
							{
								caseFunction.SubCases.Add(searchedSubCase);
							}
							whenCount++;
						}
						if (whenCount < 1)
						{
							if (base.state.backtracking > 0)
							{
								base.state.failed = true;
								return caseFunction;
							}
							throw new EarlyExitException(69, input);
						}
						int elseAlt = 2;
						try
						{
							if (input.LA(1) == 29)
							{
								elseAlt = 1;
							}
						}
						finally
						{
						}
						if (elseAlt == 1)
						{
							Match(input, 29, SQSQLGrammarParser.Follow._ELSE_in_caseFunction2115);
							if (base.state.failed)
							{
								return caseFunction;
							}
							PushFollow(SQSQLGrammarParser.Follow._expression_in_caseFunction2119);
							right = expression();
							PopFollow();
							if (base.state.failed)
							{
								return caseFunction;
							}
							if (base.state.backtracking == 0)
							{
								caseFunction.ElseExpression = right;
							}
						}
						Match(input, 30, SQSQLGrammarParser.Follow._END_in_caseFunction2125);
						if (base.state.failed)
						{
							return caseFunction;
						}
						int endCaseAlt = 2;
						try
						{
							if (input.LA(1) == 14)
							{
								endCaseAlt = 1;
							}
						}
						finally
						{
						}
						if (endCaseAlt == 1)
						{
							token = (Antlr.Runtime.IToken)Match(input, 14, SQSQLGrammarParser.Follow._CASE_in_caseFunction2130);
							if (base.state.failed)
							{
								return caseFunction;
							}
							if (base.state.backtracking == 0)
							{
								caseFunction.EndCase = ((token != null) ? token.Text : null);
							}
						}
						break;
					}
				}
			}
			catch (RecognitionException e)
			{
				// Recover resynchronizes the stream, and the partly built CaseFunction is returned
				// rather than null.
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return caseFunction;
		}

		/// <summary>
		/// Parses one WHEN ... THEN ... branch. The condition may be either a full search condition
		/// (a predicate) or a plain expression, and fixed lookahead cannot tell these apart, so the
		/// rule runs the synpred24 fragment as a speculative parse to decide.
		/// </summary>
		[GrammarRule("subCase")]
		private SubCase subCase()
		{
			// Stays null unless the whole branch parses outside backtracking; it is constructed
			// only at the end of either alternative.
			SubCase subCase = null;
			IExpression left = null;
			IExpression right = null;
			IPredicate left2 = null;
			IExpression right2 = null;
			try
			{
				int alt = 2;
				try
				{
					if (input.LA(1) == 99)
					{
						_ = input.LA(2);
						// EvaluatePredicate runs the fragment in backtracking mode and then
						// rewinds the input. Success selects the predicate form; because that form
						// is tried first, a condition that parses both ways becomes a predicate
						// branch.
						if (EvaluatePredicate(new Action(synpred24_SQSQLGrammar_fragment)))
						{
							alt = 1;
						}
						else
						{
							alt = 2;
						}
					}
					else
					{
						if (base.state.backtracking > 0)
						{
							base.state.failed = true;
							return subCase;
						}
						// Only token 99 can start a branch; anything else fails decision 73.
						throw new NoViableAltException("", 73, 0, input, 1);
					}
				}
				finally
				{
				}
				switch (alt)
				{
				// Predicate branch: the SubCase pairs an IPredicate with the THEN expression.
				case 1:
				{
					Match(input, 99, SQSQLGrammarParser.Follow._WHEN_in_subCase2157);
					if (base.state.failed)
					{
						return subCase;
					}
					PushFollow(SQSQLGrammarParser.Follow._searchCondition_in_subCase2159);
					left2 = searchCondition();
					PopFollow();
					if (base.state.failed)
					{
						return subCase;
					}
					Match(input, 90, SQSQLGrammarParser.Follow._THEN_in_subCase2161);
					if (base.state.failed)
					{
						return subCase;
					}
					PushFollow(SQSQLGrammarParser.Follow._expression_in_subCase2163);
					right2 = expression();
					PopFollow();
					if (base.state.failed)
					{
						return subCase;
					}
					if (base.state.backtracking == 0)
					{
						subCase = new SubCase(left2, right2);
					}
					break;
				}
				// Expression branch, used when the predicate parse fails: both sides are
				// IExpression values.
				case 2:
				{
					Match(input, 99, SQSQLGrammarParser.Follow._WHEN_in_subCase2170);
					if (base.state.failed)
					{
						return subCase;
					}
					PushFollow(SQSQLGrammarParser.Follow._expression_in_subCase2174);
					left = expression();
					PopFollow();
					if (base.state.failed)
					{
						return subCase;
					}
					Match(input, 90, SQSQLGrammarParser.Follow._THEN_in_subCase2176);
					if (base.state.failed)
					{
						return subCase;
					}
					PushFollow(SQSQLGrammarParser.Follow._expression_in_subCase2180);
					right = expression();
					PopFollow();
					if (base.state.failed)
					{
						return subCase;
					}
					if (base.state.backtracking == 0)
					{
						subCase = new SubCase(left, right);
					}
					break;
				}
				}
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return subCase;
		}

		/// <summary>
		/// Parses CAST ( expression AS type [ ( size [, second number] ) ] ) and builds a
		/// CastFunction from the operand and the source text of the type, the size and the second
		/// number. For CAST(x AS mytype(10, 2)) these strings are "mytype", "10" and "2"; for
		/// CAST(x AS mytype) the last two are null.
		/// </summary>
		[GrammarRule("castFunction")]
		private CastFunction castFunction()
		{
			CastFunction castFunction = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> argument = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> presision = null;
			IExpression left = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> type = null;
			try
			{
				Match(input, 15, SQSQLGrammarParser.Follow._CAST_in_castFunction2197);
				if (base.state.failed)
				{
					return castFunction;
				}
				Match(input, 57, SQSQLGrammarParser.Follow._LPAREN_in_castFunction2199);
				if (base.state.failed)
				{
					return castFunction;
				}
				PushFollow(SQSQLGrammarParser.Follow._expression_in_castFunction2201);
				left = expression();
				PopFollow();
				if (base.state.failed)
				{
					return castFunction;
				}
				Match(input, 7, SQSQLGrammarParser.Follow._AS_in_castFunction2203);
				if (base.state.failed)
				{
					return castFunction;
				}
				PushFollow(SQSQLGrammarParser.Follow._typeIdentifier_in_castFunction2205);
				type = typeIdentifier();
				PopFollow();
				if (base.state.failed)
				{
					return castFunction;
				}
				// An opening paren right after the type starts the optional argument list. The
				// CAST's own closing paren is still matched after that list, so a sized type ends
				// with two closing parens.
				int argumentAlt = 2;
				try
				{
					if (input.LA(1) == 57)
					{
						argumentAlt = 1;
					}
				}
				finally
				{
				}
				if (argumentAlt == 1)
				{
					Match(input, 57, SQSQLGrammarParser.Follow._LPAREN_in_castFunction2208);
					if (base.state.failed)
					{
						return castFunction;
					}
					PushFollow(SQSQLGrammarParser.Follow._castTypeArgument_in_castFunction2212);
					argument = castTypeArgument();
					PopFollow();
					if (base.state.failed)
					{
						return castFunction;
					}
					// A comma after the first argument introduces the second one, which must be a
					// nonNegativeInteger, so MAX is accepted only in the first position.
					int precisionAlt = 2;
					try
					{
						if (input.LA(1) == 17)
						{
							precisionAlt = 1;
						}
					}
					finally
					{
					}
					if (precisionAlt == 1)
					{
						Match(input, 17, SQSQLGrammarParser.Follow._COMMA_in_castFunction2215);
						if (base.state.failed)
						{
							return castFunction;
						}
						PushFollow(SQSQLGrammarParser.Follow._nonNegativeInteger_in_castFunction2219);
						presision = nonNegativeInteger();
						PopFollow();
						if (base.state.failed)
						{
							return castFunction;
						}
					}
					Match(input, 82, SQSQLGrammarParser.Follow._RPAREN_in_castFunction2223);
					if (base.state.failed)
					{
						return castFunction;
					}
				}
				Match(input, 82, SQSQLGrammarParser.Follow._RPAREN_in_castFunction2228);
				if (base.state.failed)
				{
					return castFunction;
				}
				// The object is built only after the final paren, so castFunction stays null on
				// failure, after recovery, and while backtracking.
				if (base.state.backtracking == 0)
				{
					// Each string is the token-stream text from that span's Start to its Stop; a
					// span that was never parsed stays null and is passed on as a null string.
					castFunction = new CastFunction(left, (type != null) ? base.TokenStream.ToString(type.Start, type.Stop) : null, (argument != null) ? base.TokenStream.ToString(argument.Start, argument.Stop) : null, (presision != null) ? base.TokenStream.ToString(presision.Start, presision.Stop) : null);
				}
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return castFunction;
		}

		/// <summary>
		/// Accepts a size argument, either a nonNegativeInteger (lookahead 50) or the MAX token
		/// (59), chosen by one token of lookahead. It returns only the span of consumed tokens, not
		/// a value; castFunction reads the span's text.
		/// </summary>
		[GrammarRule("castTypeArgument")]
		private ParserRuleReturnScope<Antlr.Runtime.IToken> castTypeArgument()
		{
			ParserRuleReturnScope<Antlr.Runtime.IToken> retval = new ParserRuleReturnScope<Antlr.Runtime.IToken>();
			retval.Start = input.LT(1);
			try
			{
				int alt = 2;
				try
				{
					switch (input.LA(1))
					{
					case 50:
						alt = 1;
						break;
					case 59:
						alt = 2;
						break;
					default:
						if (base.state.backtracking > 0)
						{
							base.state.failed = true;
							return retval;
						}
						throw new NoViableAltException("", 76, 0, input, 1);
					}
				}
				finally
				{
				}
				switch (alt)
				{
				case 1:
					PushFollow(SQSQLGrammarParser.Follow._nonNegativeInteger_in_castTypeArgument2244);
					// The integer rule's own return value is not kept; the span recorded here
					// already covers it.
					nonNegativeInteger();
					PopFollow();
					if (base.state.failed)
					{
						return retval;
					}
					break;
				case 2:
					Match(input, 59, SQSQLGrammarParser.Follow._MAX_in_castTypeArgument2249);
					if (base.state.failed)
					{
						return retval;
					}
					break;
				}
				// LT(-1) is the last consumed token, so Start..Stop covers exactly the argument.
				// After a caught error, Stop is never set.
				retval.Stop = input.LT(-1);
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return retval;
		}

		/// <summary>
		/// Parses a dotted name such as a.b.c, adding each part in order to a DbObject through
		/// AddIdentifier with isTable passed on, so a.b.c makes three calls. At least one
		/// identifier is required, and the loop continues only while the next token is 25, the
		/// token matched as DOT.
		/// </summary>
		[GrammarRule("dbObject")]
		private dbObject_return dbObject(bool isTable)
		{
			dbObject_return retval = new dbObject_return(this);
			retval.Start = input.LT(1);
			Identifier right = null;
			Identifier right2 = null;
			// The DbObject exists and carries IsTable before parsing starts, so a failed parse
			// still returns it, possibly with no parts.
			retval.result = new DbObject();
			retval.result.IsTable = isTable;
			try
			{
				PushFollow(SQSQLGrammarParser.Follow._identifier_in_dbObject2272);
				right = identifier();
				PopFollow();
				if (base.state.failed)
				{
					return retval;
				}
				if (base.state.backtracking == 0)
				{
					retval.result.AddIdentifier(right, isTable);
				}
				while (true)
				{
					int alt = 2;
					try
					{
						if (input.LA(1) == 25)
						{
							alt = 1;
						}
					}
					finally
					{
					}
					if (alt != 1)
					{
						break;
					}
					Match(input, 25, SQSQLGrammarParser.Follow._DOT_in_dbObject2280);
					if (base.state.failed)
					{
						return retval;
					}
					PushFollow(SQSQLGrammarParser.Follow._identifier_in_dbObject2284);
					right2 = identifier();
					PopFollow();
					if (base.state.failed)
					{
						return retval;
					}
					if (base.state.backtracking == 0)
					{
						retval.result.AddIdentifier(right2, isTable);
					}
				}
				// Stop marks the last identifier consumed; it is not set if the loop exits through
				// a failure.
				retval.Stop = input.LT(-1);
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return retval;
		}

		/// <summary>
		/// Matches one or more adjacent string-literal tokens (types 10 or 96) and returns their
		/// combined span, so two adjacent literals become one literal whose text runs from the
		/// first token to the last. No value is built here; constant reads the text.
		/// </summary>
		[GrammarRule("stringLiteral")]
		private ParserRuleReturnScope<Antlr.Runtime.IToken> stringLiteral()
		{
			ParserRuleReturnScope<Antlr.Runtime.IToken> retval = new ParserRuleReturnScope<Antlr.Runtime.IToken>();
			retval.Start = input.LT(1);
			try
			{
				PushFollow(SQSQLGrammarParser.Follow._singleStringLiteral_in_stringLiteral2301);
				singleStringLiteral();
				PopFollow();
				if (base.state.failed)
				{
					return retval;
				}
				// The loop continues while the next token is from the same set that
				// singleStringLiteral accepts, so it never calls that rule on a token it would
				// reject.
				while (true)
				{
					int alt = 2;
					try
					{
						int lookahead = input.LA(1);
						if (lookahead == 10 || lookahead == 96)
						{
							alt = 1;
						}
					}
					finally
					{
					}
					if (alt != 1)
					{
						break;
					}
					PushFollow(SQSQLGrammarParser.Follow._singleStringLiteral_in_stringLiteral2304);
					singleStringLiteral();
					PopFollow();
					if (base.state.failed)
					{
						return retval;
					}
				}
				retval.Stop = input.LT(-1);
				// A successful parse returns here; the final return is reached only after a caught
				// error, with Stop unset.
				return retval;
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return retval;
		}

		/// <summary>
		/// Matches one token from the set {10, 96}, the same set that stringLiteral and constant
		/// test. A hit consumes the token directly and clears errorRecovery and failed, which is
		/// the inline form of a set match. A miss fails silently while backtracking and otherwise
		/// throws MismatchedSetException, which is reported and recovered here.
		/// </summary>
		[GrammarRule("singleStringLiteral")]
		private void singleStringLiteral()
		{
			try
			{
				if (input.LA(1) == 10 || input.LA(1) == 96)
				{
					input.Consume();
					base.state.errorRecovery = false;
					base.state.failed = false;
					return;
				}
				if (base.state.backtracking > 0)
				{
					base.state.failed = true;
					return;
				}
				throw new MismatchedSetException(null, input);
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Builds an Identifier from token 69 (non-quoted) or token 80 (quoted), passing the token
		/// text and a flag that is true only for the quoted kind. Any other token raises
		/// NoViableAltException, or fails silently while backtracking; result stays null in those
		/// cases and throughout backtracking.
		/// </summary>
		[GrammarRule("identifier")]
		private Identifier identifier()
		{
			Identifier result = null;
			Antlr.Runtime.IToken unquotedToken = null;
			Antlr.Runtime.IToken quotedToken = null;
			try
			{
				int alt = 2;
				try
				{
					switch (input.LA(1))
					{
					case 69:
						alt = 1;
						break;
					case 80:
						alt = 2;
						break;
					default:
						if (base.state.backtracking > 0)
						{
							base.state.failed = true;
							return result;
						}
						throw new NoViableAltException("", 79, 0, input, 1);
					}
				}
				finally
				{
				}
				switch (alt)
				{
				case 1:
					unquotedToken = (Antlr.Runtime.IToken)Match(input, 69, SQSQLGrammarParser.Follow._NonQuotedIdentifier_in_identifier2339);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						result = new Identifier((unquotedToken != null) ? unquotedToken.Text : null, false);
					}
					break;
				case 2:
					quotedToken = (Antlr.Runtime.IToken)Match(input, 80, SQSQLGrammarParser.Follow._QuotedIdentifier_in_identifier2347);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						result = new Identifier((quotedToken != null) ? quotedToken.Text : null, true);
					}
					break;
				}
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return result;
		}

		/// <summary>
		/// Accepts only a single non-quoted identifier token (69) as a type name and returns its
		/// span, so a quoted name cannot serve as a CAST target type.
		/// </summary>
		[GrammarRule("typeIdentifier")]
		private ParserRuleReturnScope<Antlr.Runtime.IToken> typeIdentifier()
		{
			ParserRuleReturnScope<Antlr.Runtime.IToken> retval = new ParserRuleReturnScope<Antlr.Runtime.IToken>();
			retval.Start = input.LT(1);
			try
			{
				Match(input, 69, SQSQLGrammarParser.Follow._NonQuotedIdentifier_in_typeIdentifier2361);
				if (base.state.failed)
				{
					return retval;
				}
				retval.Stop = input.LT(-1);
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			return retval;
		}

		/// <summary>
		/// Parses a literal and wraps it in a ConstantExpression, choosing among ten alternatives
		/// by the first token alone. Numbers are converted to CLR values, date tokens go through
		/// the expression's own parse methods, and the other kinds keep their source text as a
		/// string value.
		/// </summary>
		[GrammarRule("constant")]
		private ConstantExpression constant()
		{
			ConstantExpression result = null;
			Antlr.Runtime.IToken realToken = null;
			Antlr.Runtime.IToken nullToken = null;
			Antlr.Runtime.IToken hexToken = null;
			Antlr.Runtime.IToken accessDateToken = null;
			Antlr.Runtime.IToken isoDateToken = null;
			Antlr.Runtime.IToken odbcDateToken = null;
			Antlr.Runtime.IToken timestampToken = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> integerValue = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> intervalValue = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> timestampValue = null;
			ParserRuleReturnScope<Antlr.Runtime.IToken> stringValue = null;
			try
			{
				// alt starts at 10, but the default case returns or throws, so alternative 10 is
				// reached only for tokens 10 and 96.
				int alt = 10;
				try
				{
					switch (input.LA(1))
					{
					case 50:
						alt = 1;
						break;
					case 83:
						alt = 2;
						break;
					case 68:
						alt = 3;
						break;
					case 47:
						alt = 4;
						break;
					case 44:
						alt = 5;
						break;
					case 60:
						alt = 6;
						break;
					case 51:
						alt = 7;
						break;
					case 76:
						alt = 8;
						break;
					case 91:
						alt = 9;
						break;
					case 10:
					case 96:
						alt = 10;
						break;
					default:
						if (base.state.backtracking > 0)
						{
							base.state.failed = true;
							return result;
						}
						throw new NoViableAltException("", 80, 0, input, 1);
					}
				}
				finally
				{
				}
				switch (alt)
				{
				case 1:
					PushFollow(SQSQLGrammarParser.Follow._nonNegativeInteger_in_constant2376);
					integerValue = nonNegativeInteger();
					PopFollow();
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// Base-10 Convert.ToInt32 turns "42" into 42. Text above Int32.MaxValue
						// makes it throw OverflowException, which the RecognitionException handler
						// below does not catch.
						result = new ConstantExpression((object)global::System.Convert.ToInt32((integerValue != null) ? base.TokenStream.ToString(integerValue.Start, integerValue.Stop) : null, 10));
					}
					break;
				case 2:
					realToken = (Antlr.Runtime.IToken)Match(input, 83, SQSQLGrammarParser.Follow._Real_in_constant2384);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// Invariant culture keeps the dot as the decimal separator whatever the
						// thread culture, so "1.50" becomes 1.50m, with decimal keeping the scale
						// of 2.
						result = new ConstantExpression((object)decimal.Parse((realToken != null) ? realToken.Text : null, CultureInfo.InvariantCulture));
					}
					break;
				case 3:
					nullToken = (Antlr.Runtime.IToken)Match(input, 68, SQSQLGrammarParser.Follow._NULL_in_constant2392);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// The stored value is the keyword's text, a string, not a null reference.
						result = new ConstantExpression((object)((nullToken != null) ? nullToken.Text : null));
					}
					break;
				case 4:
					PushFollow(SQSQLGrammarParser.Follow._intervalLiteral_in_constant2399);
					intervalValue = intervalLiteral();
					PopFollow();
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// Interval literals are kept as raw span text, not converted.
						result = new ConstantExpression((object)((intervalValue != null) ? base.TokenStream.ToString(intervalValue.Start, intervalValue.Stop) : null));
					}
					break;
				case 5:
					hexToken = (Antlr.Runtime.IToken)Match(input, 44, SQSQLGrammarParser.Follow._HexLiteral_in_constant2407);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// Base-16 Convert.ToInt32 turns 1F into 31 and also accepts a leading 0x.
						// Eight digits with the top bit set wrap to a negative number: FFFFFFFF
						// gives -1.
						result = new ConstantExpression((object)global::System.Convert.ToInt32((hexToken != null) ? hexToken.Text : null, 16));
					}
					break;
				case 6:
					accessDateToken = (Antlr.Runtime.IToken)Match(input, 60, SQSQLGrammarParser.Follow._MAccessDateTime_in_constant2415);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// The expression is created empty and filled by ParseDelimitedDateTime,
						// the same method that the ISO 8601 alternative uses.
						result = new ConstantExpression();
						result.ParseDelimitedDateTime((accessDateToken != null) ? accessDateToken.Text : null);
					}
					break;
				case 7:
					isoDateToken = (Antlr.Runtime.IToken)Match(input, 51, SQSQLGrammarParser.Follow._Iso8601DateTime_in_constant2426);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						result = new ConstantExpression();
						result.ParseDelimitedDateTime((isoDateToken != null) ? isoDateToken.Text : null);
					}
					break;
				case 8:
					odbcDateToken = (Antlr.Runtime.IToken)Match(input, 76, SQSQLGrammarParser.Follow._OdbcDateTime_in_constant2436);
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						result = new ConstantExpression();
						// ODBC-style dates go through their own parse method rather than the
						// delimited one.
						result.ParseOdbcDateTime((odbcDateToken != null) ? odbcDateToken.Text : null);
					}
					break;
				case 9:
					timestampToken = (Antlr.Runtime.IToken)Match(input, 91, SQSQLGrammarParser.Follow._TIMESTAMP_in_constant2447);
					if (base.state.failed)
					{
						return result;
					}
					PushFollow(SQSQLGrammarParser.Follow._stringLiteral_in_constant2449);
					timestampValue = stringLiteral();
					PopFollow();
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// Joins the keyword text and the literal span with nothing in between, so
						// TIMESTAMP 'x' is stored as TIMESTAMP'x'.
						result = new ConstantExpression((object)(((timestampToken != null) ? timestampToken.Text : null) + ((timestampValue != null) ? base.TokenStream.ToString(timestampValue.Start, timestampValue.Stop) : null)));
					}
					break;
				case 10:
					PushFollow(SQSQLGrammarParser.Follow._stringLiteral_in_constant2457);
					stringValue = stringLiteral();
					PopFollow();
					if (base.state.failed)
					{
						return result;
					}
					if (base.state.backtracking == 0)
					{
						// The raw span text becomes the value, so adjacent literals arrive as one
						// string covering all of them.
						result = new ConstantExpression((object)((stringValue != null) ? base.TokenStream.ToString(stringValue.Start, stringValue.Stop) : null));
					}
					break;
				}
			}
			catch (RecognitionException e)
			{
				ReportError(e);
				Recover(input, e);
			}
			finally
			{
			}
			// Null after a caught error and whenever the rule ran while backtracking.
			return result;
		}
	}
}
