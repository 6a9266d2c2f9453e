namespace DrasaLio.SQLServices {
  using Antlr.Runtime;

  public partial class SQSQLGrammarParser : Parser {

  // $ANTLR start "intervalLiteral"
  // intervalLiteral : INTERVAL ( unaryOperator )? AsciiStringLiteral datetimeField ( LPAREN Integer RPAREN )? ;
  [GrammarRule("intervalLiteral")]
  private ParserRuleReturnScope<IToken> intervalLiteral()
  {
    ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    retval.Start = input.LT(1);

    try 
    {
      {
      	Match(input,INTERVAL,Follow._INTERVAL_in_intervalLiteral2471); if (state.failed) return retval;
      	int alt13 = 2;
      	switch (input.LA(1)) 
      	{
      	    case PLUS:
      	    case MINUS:
      	    case NOT:
      	        {
      	        alt13 = 1;
      	        }
      	        break;
      	}

      	switch (alt13) 
      	{
      	    case 1:
      	        {
      	        	PushFollow(Follow._unaryOperator_in_intervalLiteral2474);
      	        	unaryOperator();
      	        	PopFollow();
      	        	if (state.failed) return retval;

      	        }
      	        break;

      	}
      	Match(input,AsciiStringLiteral,Follow._AsciiStringLiteral_in_intervalLiteral2478); if (state.failed) return retval;
      	PushFollow(Follow._datetimeField_in_intervalLiteral2480);
      	datetimeField();
      	PopFollow();
      	if (state.failed) return retval;
      	int alt14 = 2;
      	switch (input.LA(1)) 
      	{
      	    case LPAREN:
      	        {
      	        alt14 = 1;
      	        }
      	        break;
      	}

      	switch (alt14) 
      	{
      	    case 1:
      	        {
      	        	Match(input,LPAREN,Follow._LPAREN_in_intervalLiteral2483); if (state.failed) return retval;
      	        	Match(input,Integer,Follow._Integer_in_intervalLiteral2485); if (state.failed) return retval;
      	        	Match(input,RPAREN,Follow._RPAREN_in_intervalLiteral2487); if (state.failed) return retval;

      	        }
      	        break;

      	}


      }

      retval.Stop = input.LT(-1);

    }
    	catch (RecognitionException re) 
    {
    	ReportError(re);
    	Recover(input,re);
    }
    return retval;
  }
  // $ANTLR end "intervalLiteral"

  // $ANTLR start "nonNegativeInteger"
  // nonNegativeInteger : Integer ;
  [GrammarRule("nonNegativeInteger")]
  private ParserRuleReturnScope<IToken> nonNegativeInteger()
  {
    ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    retval.Start = input.LT(1);

    try 
    {
      {
      	Match(input,Integer,Follow._Integer_in_nonNegativeInteger2501); if (state.failed) return retval;

      }

      retval.Stop = input.LT(-1);

    }
    	catch (RecognitionException re) 
    {
    	ReportError(re);
    	Recover(input,re);
    }
    return retval;
  }
  // $ANTLR end "nonNegativeInteger"

  // $ANTLR start "unaryOperator"
  // unaryOperator : ( PLUS | MINUS | NOT );
  [GrammarRule("unaryOperator")]
  private ParserRuleReturnScope<IToken> unaryOperator()
  {
    ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    retval.Start = input.LT(1);

    try 
    {
      {
      	if ( input.LA(1) == MINUS || input.LA(1) == NOT || input.LA(1) == PLUS ) 
      	{
      	    input.Consume();
      	    state.errorRecovery = false;state.failed = false;
      	}
      	else 
      	{
      	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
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
    return retval;
  }
  // $ANTLR end "unaryOperator"

  // $ANTLR start "additiveOperator"
  // additiveOperator : ( PLUS | MINUS | STRCONCAT );
  [GrammarRule("additiveOperator")]
  private ParserRuleReturnScope<IToken> additiveOperator()
  {
    ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    retval.Start = input.LT(1);

    try 
    {
      {
      	if ( input.LA(1) == MINUS || input.LA(1) == PLUS || input.LA(1) == STRCONCAT ) 
      	{
      	    input.Consume();
      	    state.errorRecovery = false;state.failed = false;
      	}
      	else 
      	{
      	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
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
    return retval;
  }
  // $ANTLR end "additiveOperator"

  // $ANTLR start "multiplicativeArithmeticOperator"
  // multiplicativeArithmeticOperator : ( STAR | DIVIDE | MOD );
  [GrammarRule("multiplicativeArithmeticOperator")]
  private ParserRuleReturnScope<IToken> multiplicativeArithmeticOperator()
  {
    ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    retval.Start = input.LT(1);

    try 
    {
      {
      	if ( input.LA(1) == DIVIDE || input.LA(1) == MOD || input.LA(1) == STAR ) 
      	{
      	    input.Consume();
      	    state.errorRecovery = false;state.failed = false;
      	}
      	else 
      	{
      	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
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
    return retval;
  }
  // $ANTLR end "multiplicativeArithmeticOperator"

  // $ANTLR start "comparisonOperator"
  // comparisonOperator returns [ComparisonOperatorType result] : ( ASSIGNEQUAL | NOTEQUAL1 | NOTEQUAL2 | LESSTHANOREQUALTO1 | LESSTHAN | GREATERTHANOREQUALTO1 | GREATERTHAN | LIKE );
  [GrammarRule("comparisonOperator")]
  private ComparisonOperatorType comparisonOperator()
  {
    ComparisonOperatorType result = default(ComparisonOperatorType);
    try 
    {
      int alt15 = 8;
      switch (input.LA(1)) 
      {
      case ASSIGNEQUAL:
      	{
          alt15 = 1;
          }
          break;
      case NOTEQUAL1:
      	{
          alt15 = 2;
          }
          break;
      case NOTEQUAL2:
      	{
          alt15 = 3;
          }
          break;
      case LESSTHANOREQUALTO1:
      	{
          alt15 = 4;
          }
          break;
      case LESSTHAN:
      	{
          alt15 = 5;
          }
          break;
      case GREATERTHANOREQUALTO1:
      	{
          alt15 = 6;
          }
          break;
      case GREATERTHAN:
      	{
          alt15 = 7;
          }
          break;
      case LIKE:
      	{
          alt15 = 8;
          }
          break;
      	default:
      	    if (state.backtracking > 0) {state.failed = true; return result;}
      	    NoViableAltException nvae =
      	        new NoViableAltException("", 83, 0, input, 1);

      	    throw nvae;
      }

      switch (alt15) 
      {
          case 1:
              {
              	Match(input,ASSIGNEQUAL,Follow._ASSIGNEQUAL_in_comparisonOperator2596); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.EQUAL; }

              }
              break;
          case 2:
              {
              	Match(input,NOTEQUAL1,Follow._NOTEQUAL1_in_comparisonOperator2604); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.NOTEQUAL; }

              }
              break;
          case 3:
              {
              	Match(input,NOTEQUAL2,Follow._NOTEQUAL2_in_comparisonOperator2611); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.NOTEQUAL; }

              }
              break;
          case 4:
              {
              	Match(input,LESSTHANOREQUALTO1,Follow._LESSTHANOREQUALTO1_in_comparisonOperator2619); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.LESSTHANOREQUAL; }

              }
              break;
          case 5:
              {
              	Match(input,LESSTHAN,Follow._LESSTHAN_in_comparisonOperator2627); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.LESSTHAN; }

              }
              break;
          case 6:
              {
              	Match(input,GREATERTHANOREQUALTO1,Follow._GREATERTHANOREQUALTO1_in_comparisonOperator2635); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.GREATERTHANOREQUAL; }

              }
              break;
          case 7:
              {
              	Match(input,GREATERTHAN,Follow._GREATERTHAN_in_comparisonOperator2643); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.GREATERTHAN; }

              }
              break;
          case 8:
              {
              	Match(input,LIKE,Follow._LIKE_in_comparisonOperator2650); if (state.failed) return result;
              	if ( state.backtracking == 0 )
              	{ result = ComparisonOperatorType.LIKE; }

              }
              break;

      }
    }
    	catch (RecognitionException re) 
    {
    	ReportError(re);
    	Recover(input,re);
    }
    return result;
  }
  // $ANTLR end "comparisonOperator"

  // $ANTLR start "unionOperator"
  // unionOperator : UNION ( ALL )? ;
  [GrammarRule("unionOperator")]
  private ParserRuleReturnScope<IToken> unionOperator()
  {
    ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    retval.Start = input.LT(1);

    try 
    {
      {
      	Match(input,UNION,Follow._UNION_in_unionOperator2664); if (state.failed) return retval;
      	int alt16 = 2;
      	switch (input.LA(1)) 
      	{
      	    case ALL:
      	        {
      	        alt16 = 1;
      	        }
      	        break;
      	}

      	switch (alt16) 
      	{
      	    case 1:
      	        {
      	        	Match(input,ALL,Follow._ALL_in_unionOperator2667); if (state.failed) return retval;

      	        }
      	        break;

      	}


      }

      retval.Stop = input.LT(-1);

    }
    	catch (RecognitionException re) 
    {
    	ReportError(re);
    	Recover(input,re);
    }
    return retval;
  }
  // $ANTLR end "unionOperator"

  // $ANTLR start "datetimeField"
  // datetimeField returns [DateTimePartType result] : ( YEAR | MONTH | DAY | HOUR | MINUTE | SECOND );
  [GrammarRule("datetimeField")]
  private SQSQLGrammarParser.datetimeField_return datetimeField()
  {
    SQSQLGrammarParser.datetimeField_return retval = new SQSQLGrammarParser.datetimeField_return(this);
    retval.Start = input.LT(1);

    try 
    {
      int alt17 = 6;
      switch (input.LA(1)) 
      {
      case YEAR:
      	{
          alt17 = 1;
          }
          break;
      case MONTH:
      	{
          alt17 = 2;
          }
          break;
      case DAY:
      	{
          alt17 = 3;
          }
          break;
      case HOUR:
      	{
          alt17 = 4;
          }
          break;
      case MINUTE:
      	{
          alt17 = 5;
          }
          break;
      case SECOND:
      	{
          alt17 = 6;
          }
          break;
      	default:
      	    if (state.backtracking > 0) {state.failed = true; return retval;}
      	    NoViableAltException nvae =
      	        new NoViableAltException("", 85, 0, input, 1);

      	    throw nvae;
      }

      switch (alt17) 
      {
          case 1:
              {
              	Match(input,YEAR,Follow._YEAR_in_datetimeField2684); if (state.failed) return retval;
              	if ( state.backtracking == 0 )
              	{ retval.result = DateTimePartType.YEAR; }

              }
              break;
          case 2:
              {
              	Match(input,MONTH,Follow._MONTH_in_datetimeField2692); if (state.failed) return retval;
              	if ( state.backtracking == 0 )
              	{ retval.result = DateTimePartType.MONTH; }

              }
              break;
          case 3:
              {
              	Match(input,DAY,Follow._DAY_in_datetimeField2700); if (state.failed) return retval;
              	if ( state.backtracking == 0 )
              	{ retval.result = DateTimePartType.DAY; }

              }
              break;
          case 4:
              {
              	Match(input,HOUR,Follow._HOUR_in_datetimeField2708); if (state.failed) return retval;
              	if ( state.backtracking == 0 )
              	{ retval.result = DateTimePartType.HOUR; }

              }
              break;
          case 5:
              {
              	Match(input,MINUTE,Follow._MINUTE_in_datetimeField2716); if (state.failed) return retval;
              	if ( state.backtracking == 0 )
              	{ retval.result = DateTimePartType.MINUTE; }

              }
              break;
          case 6:
              {
              	Match(input,SECOND,Follow._SECOND_in_datetimeField2724); if (state.failed) return retval;
              	if ( state.backtracking == 0 )
              	{ retval.result = DateTimePartType.SECOND; }

              }
              break;

      }
      retval.Stop = input.LT(-1);

    }
    	catch (RecognitionException re) 
    {
    	ReportError(re);
    	Recover(input,re);
    }
    return retval;
  }
  // $ANTLR end "datetimeField"

  // $ANTLR start "synpred1_SQSQLGrammar"
  private void synpred1_SQSQLGrammar_fragment() {   
        // ( NOT )? bracketedSearchCondition
        {
        	int alt27 = 2;
        	switch (input.LA(1)) 
        	{
        	    case NOT:
        	        {
        	        alt27 = 1;
        	        }
        	        break;
        	}

        	switch (alt27) 
        	{
        	    case 1:
        	        {
        	        	Match(input,NOT,Follow._NOT_in_synpred1_SQSQLGrammar683); if (state.failed) return ;

        	        }
        	        break;

        	}
        	PushFollow(Follow._bracketedSearchCondition_in_synpred1_SQSQLGrammar686);
        	bracketedSearchCondition();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred1_SQSQLGrammar"

  // $ANTLR start "synpred2_SQSQLGrammar"
  private void synpred2_SQSQLGrammar_fragment() {   
        // expression IS
        {
        	PushFollow(Follow._expression_in_synpred2_SQSQLGrammar733);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	Match(input,IS,Follow._IS_in_synpred2_SQSQLGrammar735); if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred2_SQSQLGrammar"

  // $ANTLR start "synpred3_SQSQLGrammar"
  private void synpred3_SQSQLGrammar_fragment() {   
        // expression ( NOT )? LIKE
        {
        	PushFollow(Follow._expression_in_synpred3_SQSQLGrammar761);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	int alt30 = 2;
        	switch (input.LA(1)) 
        	{
        	    case NOT:
        	        {
        	        alt30 = 1;
        	        }
        	        break;
        	}

        	switch (alt30) 
        	{
        	    case 1:
        	        {
        	        	Match(input,NOT,Follow._NOT_in_synpred3_SQSQLGrammar763); if (state.failed) return ;

        	        }
        	        break;

        	}
        	Match(input,LIKE,Follow._LIKE_in_synpred3_SQSQLGrammar766); if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred3_SQSQLGrammar"

  // $ANTLR start "synpred4_SQSQLGrammar"
  private void synpred4_SQSQLGrammar_fragment() {   
        // expression ( NOT )? BETWEEN
        {
        	PushFollow(Follow._expression_in_synpred4_SQSQLGrammar804);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	int alt31 = 2;
        	switch (input.LA(1)) 
        	{
        	    case NOT:
        	        {
        	        alt31 = 1;
        	        }
        	        break;
        	}

        	switch (alt31) 
        	{
        	    case 1:
        	        {
        	        	Match(input,NOT,Follow._NOT_in_synpred4_SQSQLGrammar806); if (state.failed) return ;

        	        }
        	        break;

        	}
        	Match(input,BETWEEN,Follow._BETWEEN_in_synpred4_SQSQLGrammar809); if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred4_SQSQLGrammar"

  // $ANTLR start "synpred5_SQSQLGrammar"
  private void synpred5_SQSQLGrammar_fragment() {   
        // expression comparisonOperator ( quantifierSpec )? LPAREN
        {
        	PushFollow(Follow._expression_in_synpred5_SQSQLGrammar843);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	PushFollow(Follow._comparisonOperator_in_synpred5_SQSQLGrammar845);
        	comparisonOperator();
        	PopFollow();
        	if (state.failed) return ;
        	int alt32 = 2;
        	switch (input.LA(1)) 
        	{
        	    case ALL:
        	    case ANY:
        	    case SOME:
        	        {
        	        alt32 = 1;
        	        }
        	        break;
        	}

        	switch (alt32) 
        	{
        	    case 1:
        	        {
        	        	PushFollow(Follow._quantifierSpec_in_synpred5_SQSQLGrammar847);
        	        	quantifierSpec();
        	        	PopFollow();
        	        	if (state.failed) return ;

        	        }
        	        break;

        	}
        	Match(input,LPAREN,Follow._LPAREN_in_synpred5_SQSQLGrammar850); if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred5_SQSQLGrammar"

  // $ANTLR start "synpred6_SQSQLGrammar"
  private void synpred6_SQSQLGrammar_fragment() {   
        // expression ( ORACLEOUTERJOIN )? comparisonOperator expression
        {
        	PushFollow(Follow._expression_in_synpred6_SQSQLGrammar877);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	int alt33 = 2;
        	switch (input.LA(1)) 
        	{
        	    case ORACLEOUTERJOIN:
        	        {
        	        alt33 = 1;
        	        }
        	        break;
        	}

        	switch (alt33) 
        	{
        	    case 1:
        	        {
        	        	Match(input,ORACLEOUTERJOIN,Follow._ORACLEOUTERJOIN_in_synpred6_SQSQLGrammar879); if (state.failed) return ;

        	        }
        	        break;

        	}
        	PushFollow(Follow._comparisonOperator_in_synpred6_SQSQLGrammar882);
        	comparisonOperator();
        	PopFollow();
        	if (state.failed) return ;
        	PushFollow(Follow._expression_in_synpred6_SQSQLGrammar884);
        	expression();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred6_SQSQLGrammar"

  // $ANTLR start "synpred7_SQSQLGrammar"
  private void synpred7_SQSQLGrammar_fragment() {   
        // expression ( NOT )? IN LPAREN selectStatement
        {
        	PushFollow(Follow._expression_in_synpred7_SQSQLGrammar923);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	int alt34 = 2;
        	switch (input.LA(1)) 
        	{
        	    case NOT:
        	        {
        	        alt34 = 1;
        	        }
        	        break;
        	}

        	switch (alt34) 
        	{
        	    case 1:
        	        {
        	        	Match(input,NOT,Follow._NOT_in_synpred7_SQSQLGrammar925); if (state.failed) return ;

        	        }
        	        break;

        	}
        	Match(input,IN,Follow._IN_in_synpred7_SQSQLGrammar928); if (state.failed) return ;
        	Match(input,LPAREN,Follow._LPAREN_in_synpred7_SQSQLGrammar930); if (state.failed) return ;
        	PushFollow(Follow._selectStatement_in_synpred7_SQSQLGrammar932);
        	selectStatement();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred7_SQSQLGrammar"

  // $ANTLR start "synpred8_SQSQLGrammar"
  private void synpred8_SQSQLGrammar_fragment() {   
        // alias2
        {
        	PushFollow(Follow._alias2_in_synpred8_SQSQLGrammar1098);
        	alias2();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred8_SQSQLGrammar"

  // $ANTLR start "synpred9_SQSQLGrammar"
  private void synpred9_SQSQLGrammar_fragment() {   
        // tableColumns
        {
        	PushFollow(Follow._tableColumns_in_synpred9_SQSQLGrammar1118);
        	tableColumns();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred9_SQSQLGrammar"

  // $ANTLR start "synpred10_SQSQLGrammar"
  private void synpred10_SQSQLGrammar_fragment() {   
        // expression alias1
        {
        	PushFollow(Follow._expression_in_synpred10_SQSQLGrammar1132);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	PushFollow(Follow._alias1_in_synpred10_SQSQLGrammar1134);
        	alias1();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred10_SQSQLGrammar"

  // $ANTLR start "synpred11_SQSQLGrammar"
  private void synpred11_SQSQLGrammar_fragment() {   
        // LPAREN queryExpression
        {
        	Match(input,LPAREN,Follow._LPAREN_in_synpred11_SQSQLGrammar1226); if (state.failed) return ;
        	PushFollow(Follow._queryExpression_in_synpred11_SQSQLGrammar1228);
        	queryExpression();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred11_SQSQLGrammar"

  // $ANTLR start "synpred12_SQSQLGrammar"
  private void synpred12_SQSQLGrammar_fragment() {   
        // function
        {
        	PushFollow(Follow._function_in_synpred12_SQSQLGrammar1267);
        	function();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred12_SQSQLGrammar"

  // $ANTLR start "synpred13_SQSQLGrammar"
  private void synpred13_SQSQLGrammar_fragment() {   
        // LPAREN selectStatement
        {
        	Match(input,LPAREN,Follow._LPAREN_in_synpred13_SQSQLGrammar1554); if (state.failed) return ;
        	PushFollow(Follow._selectStatement_in_synpred13_SQSQLGrammar1556);
        	selectStatement();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred13_SQSQLGrammar"

  // $ANTLR start "synpred14_SQSQLGrammar"
  private void synpred14_SQSQLGrammar_fragment() {   
        // LPAREN expression
        {
        	Match(input,LPAREN,Follow._LPAREN_in_synpred14_SQSQLGrammar1573); if (state.failed) return ;
        	PushFollow(Follow._expression_in_synpred14_SQSQLGrammar1575);
        	expression();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred14_SQSQLGrammar"

  // $ANTLR start "synpred15_SQSQLGrammar"
  private void synpred15_SQSQLGrammar_fragment() {   
        // ( unaryOperator )? constant
        {
        	int alt42 = 2;
        	switch (input.LA(1)) 
        	{
        	    case PLUS:
        	    case MINUS:
        	    case NOT:
        	        {
        	        alt42 = 1;
        	        }
        	        break;
        	}

        	switch (alt42) 
        	{
        	    case 1:
        	        {
        	        	PushFollow(Follow._unaryOperator_in_synpred15_SQSQLGrammar1604);
        	        	unaryOperator();
        	        	PopFollow();
        	        	if (state.failed) return ;

        	        }
        	        break;

        	}
        	PushFollow(Follow._constant_in_synpred15_SQSQLGrammar1607);
        	constant();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred15_SQSQLGrammar"

  // $ANTLR start "synpred16_SQSQLGrammar"
  private void synpred16_SQSQLGrammar_fragment() {   
        // ( unaryOperator )? variableReference
        {
        	int alt43 = 2;
        	switch (input.LA(1)) 
        	{
        	    case PLUS:
        	    case MINUS:
        	    case NOT:
        	        {
        	        alt43 = 1;
        	        }
        	        break;
        	}

        	switch (alt43) 
        	{
        	    case 1:
        	        {
        	        	PushFollow(Follow._unaryOperator_in_synpred16_SQSQLGrammar1627);
        	        	unaryOperator();
        	        	PopFollow();
        	        	if (state.failed) return ;

        	        }
        	        break;

        	}
        	PushFollow(Follow._variableReference_in_synpred16_SQSQLGrammar1630);
        	variableReference();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred16_SQSQLGrammar"

  // $ANTLR start "synpred17_SQSQLGrammar"
  private void synpred17_SQSQLGrammar_fragment() {   
        // ( unaryOperator )? PLACEHOLDER
        {
        	int alt44 = 2;
        	switch (input.LA(1)) 
        	{
        	    case PLUS:
        	    case MINUS:
        	    case NOT:
        	        {
        	        alt44 = 1;
        	        }
        	        break;
        	}

        	switch (alt44) 
        	{
        	    case 1:
        	        {
        	        	PushFollow(Follow._unaryOperator_in_synpred17_SQSQLGrammar1647);
        	        	unaryOperator();
        	        	PopFollow();
        	        	if (state.failed) return ;

        	        }
        	        break;

        	}
        	Match(input,PLACEHOLDER,Follow._PLACEHOLDER_in_synpred17_SQSQLGrammar1650); if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred17_SQSQLGrammar"

  // $ANTLR start "synpred18_SQSQLGrammar"
  private void synpred18_SQSQLGrammar_fragment() {   
        // ( unaryOperator )? function
        {
        	int alt45 = 2;
        	switch (input.LA(1)) 
        	{
        	    case PLUS:
        	    case MINUS:
        	    case NOT:
        	        {
        	        alt45 = 1;
        	        }
        	        break;
        	}

        	switch (alt45) 
        	{
        	    case 1:
        	        {
        	        	PushFollow(Follow._unaryOperator_in_synpred18_SQSQLGrammar1669);
        	        	unaryOperator();
        	        	PopFollow();
        	        	if (state.failed) return ;

        	        }
        	        break;

        	}
        	PushFollow(Follow._function_in_synpred18_SQSQLGrammar1672);
        	function();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred18_SQSQLGrammar"

  // $ANTLR start "synpred19_SQSQLGrammar"
  private void synpred19_SQSQLGrammar_fragment() {   
        // ( unaryOperator )? bracketedTerm
        {
        	int alt46 = 2;
        	switch (input.LA(1)) 
        	{
        	    case PLUS:
        	    case MINUS:
        	    case NOT:
        	        {
        	        alt46 = 1;
        	        }
        	        break;
        	}

        	switch (alt46) 
        	{
        	    case 1:
        	        {
        	        	PushFollow(Follow._unaryOperator_in_synpred19_SQSQLGrammar1689);
        	        	unaryOperator();
        	        	PopFollow();
        	        	if (state.failed) return ;

        	        }
        	        break;

        	}
        	PushFollow(Follow._bracketedTerm_in_synpred19_SQSQLGrammar1692);
        	bracketedTerm();
        	PopFollow();
        	if (state.failed) return ;

        }
    }
  // $ANTLR end "synpred19_SQSQLGrammar"
}
}
