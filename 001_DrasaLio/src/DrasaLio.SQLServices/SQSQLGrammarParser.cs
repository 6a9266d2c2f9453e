using System.Collections.Generic;
using Antlr.Runtime;

namespace DrasaLio.SQLServices
{
	public partial class SQSQLGrammarParser : Parser
	{
		#region Rules

		// $ANTLR start "quantifierSpec"
		// SQSQLGrammar.g:251:1: quantifierSpec : ( ALL | DISTINCT | SOME );
		[GrammarRule("quantifierSpec")]
		private ParserRuleReturnScope<IToken> quantifierSpec()
		{
			ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
			retval.Start = input.LT(1);
			try
			{
			    // SQSQLGrammar.g:253:2: ( ALL | DISTINCT | SOME )
			    // SQSQLGrammar.g:
			    {
			        if ( input.LA(1)==4 || input.LA(1)==6 || input.LA(1)==SOME ) 
			        {
			            input.Consume();
			            state.errorRecovery=false;state.failed=false;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return retval;}
			            MismatchedSetException mse = new MismatchedSetException(null,input);
			            throw mse;
			        }


			    }

			    retval.Stop = input.LT(-1);


			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return retval;
		}
		// $ANTLR end "quantifierSpec"

		// $ANTLR start "selectList"
		// SQSQLGrammar.g:259:1: selectList returns [List<IExpression> expressions] : selectItem (COMMA selectItem )* ;
		[GrammarRule("selectList")]
		private List<IExpression> selectList()
		{
			List<IExpression> expressions = default(List<IExpression>);

			IExpression selectItem41 = default(IExpression);
			IExpression selectItem42 = default(IExpression);

			expressions = new List<IExpression>();

			try
			{
			    // SQSQLGrammar.g:261:2: ( selectItem ( COMMA selectItem )* )
			    // SQSQLGrammar.g:261:4: selectItem ( COMMA selectItem )*
			    {
			        PushFollow(Follow._selectItem_in_selectList1058);
			        selectItem41 = selectItem();

			        PopFollow();

			        if (state.failed) return expressions;
			        if ( state.backtracking == 0 ) 
			        {
			        	expressions.Add(selectItem41);
			        }
			        // SQSQLGrammar.g:261:53: ( COMMA selectItem )*
			        do 
			        {
			            int alt14 = 2;
			            switch ( input.LA(1) ) 
			            {
			            	case COMMA:
			            		{
			            	    alt14 = 1;
			            	    }
			            	    break;

			            }

			            switch (alt14) 
			        	{
			        		case 1 :
			        		    // SQSQLGrammar.g:261:54: COMMA selectItem
			        		    {
			        		        Match(input,COMMA,Follow._COMMA_in_selectList1063); if (state.failed) return expressions;
			        		        PushFollow(Follow._selectItem_in_selectList1067);
			        		        selectItem42 = selectItem();

			        		        PopFollow();

			        		        if (state.failed) return expressions;
			        		        if ( state.backtracking == 0 ) 
			        		        {
			        		        	expressions.Add(selectItem42);
			        		        }

			        		    }
			        		    break;

			        		default:
			        		    goto loop14;
			            }
			        } while (true);

			        loop14:
			        	;	// Stops C# compiler whining that label 'loop14' has no statements


			    }

			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return expressions;
		}
		// $ANTLR end "selectList"

		// $ANTLR start "selectItem"
		// SQSQLGrammar.g:264:1: selectItem returns [IExpression expression] : ( STAR |a= alias2 b= expression | c= tableColumns |b= expression a= alias1 |b= expression );
		[GrammarRule("selectItem")]
		private IExpression selectItem()
		{
			IExpression expression = default(IExpression);

			IToken STAR43 = default(IToken);



				IExpression b = default(IExpression);
				Identifier a = default(Identifier);
				DbObject c = default(DbObject);
				IExpression b_3 = default(IExpression);
				ParserRuleReturnScope<IToken> a_1 = default(ParserRuleReturnScope<IToken> );
				IExpression expression45 = default(IExpression);

			try
			{
			    // SQSQLGrammar.g:266:2: ( STAR |a= alias2 b= expression | c= tableColumns |b= expression a= alias1 |b= expression )
			    int alt15 = 5;
			    switch ( input.LA(1) ) 
			    {
			    case STAR:
			    	{
			        alt15 = 1;
			        }
			        break;
			    case NonQuotedIdentifier:
			    case QuotedIdentifier:
			    	{
			        int LA15_2 = input.LA(2);
			        if (((EvaluatePredicate(synpred8_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 2;
			        }
			        else if ( (EvaluatePredicate(synpred9_SQSQLGrammar_fragment)) ) 
			        {
			            alt15 = 3;
			        }
			        else if ( (EvaluatePredicate(synpred10_SQSQLGrammar_fragment)) ) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 61:
			    case 65:
			    case 79:
			    	{
			        int LA15_3 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 50:
			    	{
			        int LA15_4 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 83:
			    	{
			        int LA15_5 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 68:
			    	{
			        int LA15_6 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 47:
			    	{
			        int LA15_7 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 44:
			    	{
			        int LA15_8 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 60:
			    	{
			        int LA15_9 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 51:
			    	{
			        int LA15_10 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 76:
			    	{
			        int LA15_11 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 91:
			    	{
			        int LA15_12 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 10:
			    case 96:
			    	{
			        int LA15_13 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 98:
			    	{
			        int LA15_14 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 78:
			    	{
			        int LA15_15 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case SUBSTRING:
			    	{
			        int LA15_16 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case EXTRACT:
			    	{
			        int LA15_17 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case COUNT:
			    	{
			        int LA15_18 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case LEFT:
			    	{
			        int LA15_19 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case RIGHT:
			    	{
			        int LA15_20 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case MAX:
			    	{
			        int LA15_21 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case YEAR:
			    	{
			        int LA15_22 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case MONTH:
			    	{
			        int LA15_23 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case DAY:
			    	{
			        int LA15_24 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case HOUR:
			    	{
			        int LA15_25 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case MINUTE:
			    	{
			        int LA15_26 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case SECOND:
			    	{
			        int LA15_27 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case LPAREN:
			    	{
			        int LA15_28 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 14:
			    	{
			        int LA15_29 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    case 15:
			    	{
			        int LA15_30 = input.LA(2);
			        if (((EvaluatePredicate(synpred10_SQSQLGrammar_fragment)))) 
			        {
			            alt15 = 4;
			        }
			        else 
			        {
			            alt15 = 5;}
			        }
			        break;
			    	default:
			    	    if (state.backtracking > 0) {state.failed = true; return expression;}
			    	    NoViableAltException nvae_d34s0 =
			    	        new NoViableAltException("", 34, 0, input, 1);

			    	    throw nvae_d34s0;
			    }

			    switch (alt15) 
			    {
			        case 1 :
			            // SQSQLGrammar.g:266:4: STAR
			            {
			                STAR43=(IToken)Match(input,STAR,Follow._STAR_in_selectItem1086); if (state.failed) return expression;
			                if ( state.backtracking == 0 ) 
			                {
			                	expression = new ConstantExpression(STAR43 != null ? STAR43.Text : null);
			                }

			            }
			            break;
			        case 2 :
			            // SQSQLGrammar.g:269:4: a= alias2 b= expression
			            {
			                PushFollow(Follow._alias2_in_selectItem1104);
			                a = alias2();

			                PopFollow();

			                if (state.failed) return expression;
			                PushFollow(Follow._expression_in_selectItem1106);
			                b = this.expression();

			                PopFollow();

			                if (state.failed) return expression;
			                if ( state.backtracking == 0 ) 
			                {
			                	expression = new AliasedExpression(b, a);
			                }

			            }
			            break;
			        case 3 :
			            // SQSQLGrammar.g:272:4: c= tableColumns
			            {
			                PushFollow(Follow._tableColumns_in_selectItem1123);
			                c = tableColumns();

			                PopFollow();

			                if (state.failed) return expression;
			                if ( state.backtracking == 0 ) 
			                {
			                	expression = c;
			                }

			            }
			            break;
			        case 4 :
			            // SQSQLGrammar.g:274:4: b= expression a= alias1
			            {
			                PushFollow(Follow._expression_in_selectItem1140);
			                b_3 = this.expression();

			                PopFollow();

			                if (state.failed) return expression;
			                PushFollow(Follow._alias1_in_selectItem1142);
			                a_1 = alias1();

			                PopFollow();

			                if (state.failed) return expression;
			                if ( state.backtracking == 0 ) 
			                {
			                	expression = new AliasedExpression(b_3, a_1 != null ? ((SQSQLGrammarParser.alias1_return)a_1).result : null);
			                }

			            }
			            break;
			        case 5 :
			            // SQSQLGrammar.g:275:4: b= expression
			            {
			                PushFollow(Follow._expression_in_selectItem1152);
			                expression45 = this.expression();

			                PopFollow();

			                if (state.failed) return expression;
			                if ( state.backtracking == 0 ) 
			                {
			                	expression = expression45;
			                }

			            }
			            break;

			    }
			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return expression;
		}
		// $ANTLR end "selectItem"

		// $ANTLR start "fromClause"
		// SQSQLGrammar.g:277:1: fromClause returns [FromClause result] : FROM tableSource[result.TableSources] ;
		[GrammarRule("fromClause")]
		private FromClause fromClause()
		{
			FromClause result = default(FromClause);

			result = new FromClause();

			try
			{
			    // SQSQLGrammar.g:279:2: ( FROM tableSource[result.TableSources] )
			    // SQSQLGrammar.g:279:4: FROM tableSource[result.TableSources]
			    {
			        Match(input,FROM,Follow._FROM_in_fromClause1177); if (state.failed) return result;
			        PushFollow(Follow._tableSource_in_fromClause1179);
			        tableSource(result.TableSources);

			        PopFollow();

			        if (state.failed) return result;

			    }

			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return result;
		}
		// $ANTLR end "fromClause"

		// $ANTLR start "tableSource"
		// SQSQLGrammar.g:281:1: tableSource[List<TableSource> sources] : a= subTableSource ( joinedTable |b= joinedTable )* ;
		[GrammarRule("tableSource")]
		private void tableSource(List<TableSource> sources)
		{
			TableSource a = default(TableSource);
			TableSource b = default(TableSource);

			try
			{
			    // SQSQLGrammar.g:283:2: (a= subTableSource ( joinedTable |b= joinedTable )* )
			    // SQSQLGrammar.g:283:4: a= subTableSource ( joinedTable |b= joinedTable )*
			    {
			        PushFollow(Follow._subTableSource_in_tableSource1193);
			        a = subTableSource();

			        PopFollow();

			        if (state.failed) return;
			        if ( state.backtracking == 0 ) 
			        {
			        	sources.Add(a);
			        }
			        // SQSQLGrammar.g:284:3: ( joinedTable |b= joinedTable )*
			        do 
			        {
			            int alt16 = 2;
			            switch ( input.LA(1) ) 
			            {
			            	case COMMA:
			            	case 19:
			            	case FULL:
			            	case INNER:
			            	case JOIN:
			            	case LEFT:
			            	case RIGHT:
			            		{
			            	    alt16 = 1;
			            	    }
			            	    break;

			            }

			            switch (alt16) 
			        	{
			        		case 1 :
			        		    // SQSQLGrammar.g:284:5: joinedTable
			        		    {
			        		        PushFollow(Follow._joinedTable_in_tableSource1201);
			        		        b = joinedTable();

			        		        PopFollow();

			        		        if (state.failed) return;
			        		        if ( state.backtracking == 0 ) 
			        		        {
			        		        	sources.Add(b);
			        		        }

			        		    }
			        		    break;

			        		default:
			        		    goto loop16;
			            }
			        } while (true);

			        loop16:
			        	;	// Stops C# compiler whining that label 'loop16' has no statements


			    }

			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return ;
		}
		// $ANTLR end "tableSource"

		// $ANTLR start "subTableSource"
		// SQSQLGrammar.g:288:1: subTableSource returns [TableSource source] : ( LPAREN queryExpression RPAREN a= alias1 | LPAREN tableSource[source.NestedTableSources] RPAREN ( (b= alias1 ) )? | function (a= alias1 )? |a= dbObject[true] (b= alias1 )? );
		[GrammarRule("subTableSource")]
		private TableSource subTableSource()
		{
			TableSource source = default(TableSource);

			SQLStatement queryExpression46 = default(SQLStatement);
			ParserRuleReturnScope<IToken> a = default(ParserRuleReturnScope<IToken>);
			ParserRuleReturnScope<IToken> b = default(ParserRuleReturnScope<IToken> );
			IExpression function47 = default(IExpression);
			ParserRuleReturnScope<IToken> b_1 = default(ParserRuleReturnScope<IToken> );
			ParserRuleReturnScope<IToken> a_1 = default(ParserRuleReturnScope<IToken> );

			source = new TableSource();

			try
			{
			    // SQSQLGrammar.g:290:2: ( LPAREN queryExpression RPAREN a= alias1 | LPAREN tableSource[source.NestedTableSources] RPAREN ( (b= alias1 ) )? | function (a= alias1 )? |a= dbObject[true] (b= alias1 )? )
			    int alt20 = 4;
			    switch ( input.LA(1) ) 
			    {
			    case LPAREN:
			    	{
			        int LA20_1 = input.LA(2);
			        if (((EvaluatePredicate(synpred11_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 1;
			        }
			        else 
			        {
			            alt20 = 2;}
			        }
			        break;
			    case SUBSTRING:
			    case EXTRACT:
			    case COUNT:
			    case MAX:
			    	{
			        if ( (EvaluatePredicate(synpred12_SQSQLGrammar_fragment)) ) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case NonQuotedIdentifier:
			    case QuotedIdentifier:
			    	{
			        int LA20_16 = input.LA(2);
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            alt20 = 4;
			        }
			        }
			        break;
			    case LEFT:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case RIGHT:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case YEAR:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case MONTH:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case DAY:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case HOUR:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case MINUTE:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    case SECOND:
			    	{
			        if (((EvaluatePredicate(synpred12_SQSQLGrammar_fragment)))) 
			        {
			            alt20 = 3;
			        }
			        else 
			        {
			            if (state.backtracking > 0) {state.failed = true; return source;}
			            NoViableAltException nvae_d39s0 =
			                new NoViableAltException("", 39, 0, input, 1);

			            throw nvae_d39s0;
			        }
			        }
			        break;
			    	default:
			    	    if (state.backtracking > 0) {state.failed = true; return source;}
			    	    NoViableAltException nvae_d39s0_default =
			    	        new NoViableAltException("", 39, 0, input, 1);

			    	    throw nvae_d39s0_default;
			    }

			    switch (alt20) 
			    {
			        case 1 :
			            // SQSQLGrammar.g:290:4: LPAREN queryExpression RPAREN a= alias1
			            {
			                Match(input,LPAREN,Follow._LPAREN_in_subTableSource1233); if (state.failed) return source;
			                PushFollow(Follow._queryExpression_in_subTableSource1235);
			                queryExpression46 = queryExpression();

			                PopFollow();

			                if (state.failed) return source;
			                Match(input,RPAREN,Follow._RPAREN_in_subTableSource1237); if (state.failed) return source;
			                // the alias is optional (SQLite takes a derived table without one)
			                if (input.LA(1) == AS || input.LA(1) == NonQuotedIdentifier || input.LA(1) == QuotedIdentifier)
			                {
			                	PushFollow(Follow._alias1_in_subTableSource1239);
			                	a = alias1();

			                	PopFollow();
			                }

			                if (state.failed) return source;
			                if ( state.backtracking == 0 ) 
			                {
			                	source = new TableSource(a != null ? new AliasedExpression(queryExpression46, ((SQSQLGrammarParser.alias1_return)a).result) : queryExpression46, null);
			                	queryExpression46.Bracketed = a == null;
			                }

			            }
			            break;
			        case 2 :
			            // SQSQLGrammar.g:292:4: LPAREN tableSource[source.NestedTableSources] RPAREN ( (b= alias1 ) )?
			            {
			                Match(input,LPAREN,Follow._LPAREN_in_subTableSource1248); if (state.failed) return source;
			                PushFollow(Follow._tableSource_in_subTableSource1250);
			                tableSource(source.NestedTableSources);

			                PopFollow();

			                if (state.failed) return source;
			                Match(input,RPAREN,Follow._RPAREN_in_subTableSource1253); if (state.failed) return source;
			                // SQSQLGrammar.g:292:53: ( (b= alias1 ) )?
			                int alt17 = 2;
			                switch ( input.LA(1) ) 
			                {
			                    case 7:
			                    case NonQuotedIdentifier:
			                    case QuotedIdentifier:
			                    	{
			                        alt17 = 1;
			                        }
			                        break;
			                }

			                switch (alt17) 
			                {
			                    case 1 :
			                        // SQSQLGrammar.g:292:54: (b= alias1 )
			                        {
			                            // SQSQLGrammar.g:292:54: (b= alias1 )
			                            // SQSQLGrammar.g:292:55: b= alias1
			                            {
			                                PushFollow(Follow._alias1_in_subTableSource1255);
			                                b = alias1();

			                                PopFollow();

			                                if (state.failed) return source;

			                            }


			                        }
			                        break;

			                }

			                if ( state.backtracking == 0 ) 
			                {
			                	source.Alias = b != null ? ((SQSQLGrammarParser.alias1_return)b).result : null;
			                }

			            }
			            break;
			        case 3 :
			            // SQSQLGrammar.g:294:4: function (a= alias1 )?
			            {
			                PushFollow(Follow._function_in_subTableSource1272);
			                function47 = function();

			                PopFollow();

			                if (state.failed) return source;
			                // SQSQLGrammar.g:294:13: (a= alias1 )?
			                int alt18 = 2;
			                switch ( input.LA(1) ) 
			                {
			                    case 7:
			                    case NonQuotedIdentifier:
			                    case QuotedIdentifier:
			                    	{
			                        alt18 = 1;
			                        }
			                        break;
			                }

			                switch (alt18) 
			                {
			                    case 1 :
			                        // SQSQLGrammar.g:294:14: a= alias1
			                        {
			                            PushFollow(Follow._alias1_in_subTableSource1275);
			                            a_1 = alias1();

			                            PopFollow();

			                            if (state.failed) return source;

			                        }
			                        break;

			                }

			                if ( state.backtracking == 0 ) 
			                {
			                	
			                				IExpression table;
			                				
			                				if (!string.IsNullOrEmpty(a_1 != null ? input.ToString(a_1.Start,a_1.Stop) : null)) {
			                	            	table = new AliasedExpression(function47, a_1 != null ? ((SQSQLGrammarParser.alias1_return)a_1).result : null);
			                				}
			                				else {
			                					table = function47;
			                				}
			                				
			                				source = new TableSource(table, null);
			                			
			                }

			            }
			            break;
			        case 4 :
			            // SQSQLGrammar.g:310:4: a= dbObject[true] (b= alias1 )?
			            {
			                PushFollow(Follow._dbObject_in_subTableSource1287);
			                a_1 = dbObject(true);

			                PopFollow();

			                if (state.failed) return source;
			                // SQSQLGrammar.g:310:21: (b= alias1 )?
			                int alt19 = 2;
			                switch ( input.LA(1) ) 
			                {
			                    case 7:
			                    case NonQuotedIdentifier:
			                    case QuotedIdentifier:
			                    	{
			                        alt19 = 1;
			                        }
			                        break;
			                }

			                switch (alt19) 
			                {
			                    case 1 :
			                        // SQSQLGrammar.g:310:22: (b= alias1 )
			                        {
			                            // SQSQLGrammar.g:310:22: (b= alias1 )
			                            // SQSQLGrammar.g:310:23: b= alias1
			                            {
			                                PushFollow(Follow._alias1_in_subTableSource1291);
			                                b_1 = alias1();

			                                PopFollow();

			                                if (state.failed) return source;

			                            }


			                        }
			                        break;

			                }

			                if ( state.backtracking == 0 ) 
			                {
			                	
			                				IExpression table;
			                				
			                				if (!string.IsNullOrEmpty(b_1 != null ? input.ToString(b_1.Start,b_1.Stop) : null)) {
			                	            	table = new AliasedExpression(a_1 != null ? ((SQSQLGrammarParser.dbObject_return)a_1).result : null, b_1 != null ? ((SQSQLGrammarParser.alias1_return)b_1).result : null);
			                				}
			                				else {
			                					table = a_1 != null ? ((SQSQLGrammarParser.dbObject_return)a_1).result : null;
			                				}
			                				
			                				source = new TableSource(table, null);
			                			
			                }

			            }
			            break;

			    }
			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return source;
		}
		// $ANTLR end "subTableSource"

		// $ANTLR start "joinOn"
		// SQSQLGrammar.g:333:1: joinOn returns [JoinType result] : ( INNER |( FULL | LEFT | RIGHT ) ( OUTER )? )? JOIN ;
		[GrammarRule("joinOn")]
		private SQSQLGrammarParser.joinOn_return joinOn()
		{
			SQSQLGrammarParser.joinOn_return retval = new SQSQLGrammarParser.joinOn_return(this);
			retval.Start = input.LT(1);

			try
			{
			    // SQSQLGrammar.g:335:2: ( ( INNER |( FULL | LEFT | RIGHT ) ( OUTER )? )? JOIN )
			    // SQSQLGrammar.g:335:4: ( INNER |( FULL | LEFT | RIGHT ) ( OUTER )? )? JOIN
			    {
			        // SQSQLGrammar.g:335:4: ( INNER |( FULL | LEFT | RIGHT ) ( OUTER )? )?
			        int alt23 = 3;
			        switch ( input.LA(1) ) 
			        {
			            case INNER:
			            	{
			                alt23 = 1;
			                }
			                break;
			            case FULL:
			            case LEFT:
			            case RIGHT:
			            	{
			                alt23 = 2;
			                }
			                break;
			        }

			        switch (alt23) 
			        {
			            case 1 :
			                // SQSQLGrammar.g:335:6: INNER
			                {
			                    _ = (IToken)Match(input,INNER,Follow._INNER_in_joinOn1313); if (state.failed) return retval;

			                }
			                break;
			            case 2 :
			                // SQSQLGrammar.g:336:6: ( FULL | LEFT | RIGHT ) ( OUTER )?
			                {
			                    input.LT(1);
			                    if ( input.LA(1)==FULL || input.LA(1)==LEFT || input.LA(1)==RIGHT ) 
			                    {
			                        input.Consume();
			                        state.errorRecovery=false;state.failed=false;
			                    }
			                    else 
			                    {
			                        if (state.backtracking > 0) {state.failed = true; return retval;}
			                        MismatchedSetException mse = new MismatchedSetException(null,input);
			                        throw mse;
			                    }
			                    // SQSQLGrammar.g:336:29: ( OUTER )?
			                    int alt22 = 2;
			                    switch ( input.LA(1) ) 
			                    {
			                        case OUTER:
			                        	{
			                            alt22 = 1;
			                            }
			                            break;
			                    }

			                    switch (alt22) 
			                    {
			                        case 1 :
			                            // SQSQLGrammar.g:336:30: OUTER
			                            {
			                                _ = (IToken)Match(input,OUTER,Follow._OUTER_in_joinOn1331); if (state.failed) return retval;

			                            }
			                            break;

			                    }


			                }
			                break;

			        }

			        _ = (IToken)Match(input,JOIN,Follow._JOIN_in_joinOn1338); if (state.failed) return retval;
			        if ( state.backtracking == 0 ) 
			        {
			        	retval.result = JoinType.FromString(input.ToString(retval.Start,input.LT(-1)));
			        }

			        retval.Stop = input.LT(-1);

			    }

			}
			 
			catch (RecognitionException re) 
			{
			  ReportError(re);
			  Recover(input,re);
			}
			
			finally 
			{
			}
			return retval;
		}
		// $ANTLR end "joinOn"

		#endregion

	}
}
