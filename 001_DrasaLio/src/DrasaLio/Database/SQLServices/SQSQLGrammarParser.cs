using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Collections.Generic;

namespace DrasaLio.SQLServices {
public partial class SQSQLGrammarParser : Parser {
    // $ANTLR start joinedTable
	// SQSQLGrammar.g:282:1: joinedTable returns [TableSource result] : ( ( CROSS JOIN s= subTableSource |jo= joinOn subj= subTableSource ON searchCondition | COMMA subt= subTableSource ) );
	[GrammarRule("joinedTable")]
	private TableSource joinedTable() {
		TableSource result = null;
		Antlr.Runtime.IToken CROSS35 = null;
		Antlr.Runtime.IToken JOIN36 = null;
		TableSource s = null;
		TableSource subj = null;
		TableSource subt = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> jo = null;
		IPredicate searchCondition37 = null;
		try {
    		// SQSQLGrammar.g:285:2: ( ( CROSS JOIN s= subTableSource |jo= joinOn subj= subTableSource ON searchCondition | COMMA subt= subTableSource ) )
    		// SQSQLGrammar.g:285:7: ( CROSS JOIN s= subTableSource |jo= joinOn subj= subTableSource ON searchCondition | COMMA subt= subTableSource )
    		{
    			// SQSQLGrammar.g:285:7: ( CROSS JOIN s= subTableSource |jo= joinOn subj= subTableSource ON searchCondition | COMMA subt= subTableSource )
    			int alt54 = 3;
    			try
    			{
    				int LA54_0 = input.LA(1);

    				if ( (LA54_0 == CROSS) )
    				{
    					alt54 = 1;
    				}
    				else if ( (LA54_0 == 38 || LA54_0 == INNER || LA54_0 == JOIN || LA54_0 == 53 || LA54_0 == 81) )
    				{
    					alt54 = 2;
    				}
    				else if ( (LA54_0 == COMMA) )
    				{
    					alt54 = 3;
    				}
    				else
    				{
    				    if (state.backtracking > 0) {state.failed = true; return result;}
    					NoViableAltException nvae_d54s0 =
    						new NoViableAltException("", 42, 0, input, 1);

    					throw nvae_d54s0;
    				}
    			}
    			finally
    			{
    			}
    			switch (alt54)
    			{
    			    case 1 :
    			        // SQSQLGrammar.g:286:4: CROSS JOIN s= subTableSource
    			        {
    			        	CROSS35 = (Antlr.Runtime.IToken)Match(input,CROSS,Follow._CROSS_in_joinedTable1359); if (state.failed) return result;
    			        	JOIN36 = (Antlr.Runtime.IToken)Match(input,JOIN,Follow._JOIN_in_joinedTable1361); if (state.failed) return result;
    			        	PushFollow(Follow._subTableSource_in_joinedTable1363);
    			        	s = subTableSource();
    			        	state._fsp--;
    			        	if (state.failed) return result;
    			        	if ( state.backtracking == 0 )
    			        	{
    			        	  result = s; result.Join = JoinType.FromString((CROSS35!=null?CROSS35.Text:null) + " " + (JOIN36!=null?JOIN36.Text:null));
    			        	}

    			        }
    			        break;
    			    case 2 :
    			        // SQSQLGrammar.g:289:4: jo= joinOn subj= subTableSource ON searchCondition
    			        {
    			        	PushFollow(Follow._joinOn_in_joinedTable1374);
    			        	jo = joinOn();
    			        	state._fsp--;
    			        	if (state.failed) return result;
    			        	PushFollow(Follow._subTableSource_in_joinedTable1376);
    			        	subj = subTableSource();
    			        	state._fsp--;
    			        	if (state.failed) return result;
    			        	Match(input,ON,Follow._ON_in_joinedTable1378); if (state.failed) return result;
    			        	PushFollow(Follow._searchCondition_in_joinedTable1380);
    			        	searchCondition37 = searchCondition();
    			        	state._fsp--;
    			        	if (state.failed) return result;
    			        	if ( state.backtracking == 0 )
    			        	{
    			        	  result = subj; result.Join = (jo!=null?((joinOn_return)jo).result:default(JoinType)); result.JoinCondition = searchCondition37;
    			        	}

    			        }
    			        break;
    			    case 3 :
    			        // SQSQLGrammar.g:294:4: COMMA subt= subTableSource
    			        {
    			        	Match(input,COMMA,Follow._COMMA_in_joinedTable1390); if (state.failed) return result;
    			        	PushFollow(Follow._subTableSource_in_joinedTable1392);
    			        	subt = subTableSource();
    			        	state._fsp--;
    			        	if (state.failed) return result;
    			        	if ( state.backtracking == 0 )
    			        	{
    			        	  result = subt; result.HasComma = true;
    			        	}

    			        }
    			        break;

    			}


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
    // $ANTLR end joinedTable
    // $ANTLR start alias1
	// SQSQLGrammar.g:334:1: alias1 returns [Identifier result] : ( ( AS )? identifier );
	[GrammarRule("alias1")]
	private alias1_return alias1() {
		alias1_return retval = new alias1_return(this);
		retval.Start = input.LT(1);

		Identifier identifier38 = null;

		try
		{
    		// SQSQLGrammar.g:335:2: ( ( AS )? identifier )
    		// SQSQLGrammar.g:335:7: ( AS )? identifier
    		{
    			// SQSQLGrammar.g:335:7: ( AS )?
    			int alt55 = 2;
    			try
    			{
    				int LA55_0 = input.LA(1);

    				if ( (LA55_0 == AS) )
    				{
    					alt55 = 1;
    				}
    			}
    			finally
    			{
    			}
    			switch (alt55)
    			{
    			    case 1 :
    			        // SQSQLGrammar.g:335:8: AS
    			        {
    			        	Match(input,AS,Follow._AS_in_alias11414); if (state.failed) return retval;

    			        }
    			        break;

    			}

    			PushFollow(Follow._identifier_in_alias11418);
    			identifier38 = identifier();
    			state._fsp--;
    			if (state.failed) return retval;
    			if ( state.backtracking == 0 )
    			{
    			  retval.result = identifier38;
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
    // $ANTLR end alias1
    // $ANTLR start alias2
	// SQSQLGrammar.g:343:1: alias2 returns [Identifier result] : identifier ASSIGNEQUAL ;
	[GrammarRule("alias2")]
	private Identifier alias2() {
		Identifier result = null;


		Identifier identifier39 = null;

		try
		{
    		// SQSQLGrammar.g:344:2: ( identifier ASSIGNEQUAL )
    		// SQSQLGrammar.g:345:3: identifier ASSIGNEQUAL
    		{
    			PushFollow(Follow._identifier_in_alias21435);
    			identifier39 = identifier();
    			state._fsp--;
    			if (state.failed) return result;
    			Match(input,ASSIGNEQUAL,Follow._ASSIGNEQUAL_in_alias21437); if (state.failed) return result;
    			if ( state.backtracking == 0 )
    			{
    			  result = identifier39;
    			}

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
    // $ANTLR end alias2
    // $ANTLR start tableColumns
	// SQSQLGrammar.g:399:1: tableColumns returns [DbObject result] : dbObject DOT_STAR ;
	[GrammarRule("tableColumns")]
	private DbObject tableColumns() {
		DbObject result = null;

		ParserRuleReturnScope<Antlr.Runtime.IToken> dbObject40 = null;

		try
		{
    		// SQSQLGrammar.g:400:2: ( dbObject DOT_STAR )
    		// SQSQLGrammar.g:400:4: dbObject DOT_STAR
    		{
    			PushFollow(Follow._dbObject_in_tableColumns1455);
    			dbObject40 = dbObject(true);
    			state._fsp--;
    			if (state.failed) return result;
    			Match(input,DOT_STAR,Follow._DOT_STAR_in_tableColumns1458); if (state.failed) return result;
    			if ( state.backtracking == 0 )
    			{
    			  result = (dbObject40!=null?((dbObject_return)dbObject40).result:default(DbObject)); result.IsTable = false; result.Field = new Identifier("*", false);
    			}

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
    // $ANTLR end tableColumns
    // $ANTLR start expression
	// SQSQLGrammar.g:402:1: expression returns [IExpression result] : additiveSubExpression[exprList, null] ( additiveOperator additiveSubExpression[exprList, $additiveOperator.text] )* ;
	[GrammarRule("expression")]
	public IExpression expression() {
		IExpression result = null;

		ParserRuleReturnScope<Antlr.Runtime.IToken> additiveOperator41 = null;


		    result = null;
		    List<IExpression> exprList = new List<IExpression>();
		    
		try
		{
    		// SQSQLGrammar.g:409:2: ( additiveSubExpression[exprList, null] ( additiveOperator additiveSubExpression[exprList, $additiveOperator.text] )* )
    		// SQSQLGrammar.g:409:4: additiveSubExpression[exprList, null] ( additiveOperator additiveSubExpression[exprList, $additiveOperator.text] )*
    		{
    			PushFollow(Follow._additiveSubExpression_in_expression1484);
    			additiveSubExpression(exprList, null);
    			state._fsp--;
    			if (state.failed) return result;
    			// SQSQLGrammar.g:410:4: ( additiveOperator additiveSubExpression[exprList, $additiveOperator.text] )*
    			try
    			{
    				do
    				{
    					int alt56 = 2;
    					try
    					{
    						int LA56_0 = input.LA(1);

    						if ( (LA56_0 == 61 || LA56_0 == PLUS || LA56_0 == STRCONCAT) )
    						{
    							alt56 = 1;
    						}


    					}
    					finally
    					{
    					}
    					if (alt56 != 1) break;

    					// SQSQLGrammar.g:410:5: additiveOperator additiveSubExpression[exprList, $additiveOperator.text]
    					PushFollow(Follow._additiveOperator_in_expression1491);
    					additiveOperator41 = additiveOperator();
    					state._fsp--;
    					if (state.failed) return result;
    					PushFollow(Follow._additiveSubExpression_in_expression1493);
    					additiveSubExpression(exprList, (additiveOperator41!=null ? input.ToString(additiveOperator41.Start, additiveOperator41.Stop) : null));
    					state._fsp--;
    					if (state.failed) return result;
    				} while (true);
    			}
    			finally
    			{
    			}
    			if ( state.backtracking == 0 )
    			{
    			  if (exprList.Count == 1) result = exprList[0]; else result = new CompoundExpression() { SubExpressions = exprList };
    			}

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
    // $ANTLR end expression
    // $ANTLR start additiveSubExpression
	// SQSQLGrammar.g:422:1: additiveSubExpression[List<IExpression> exprList, string addop] : a= subExpression ( multiplicativeArithmeticOperator b= subExpression )* ;
	[GrammarRule("additiveSubExpression")]
	private void additiveSubExpression(System.Collections.Generic.List<IExpression> exprList, string addop) {
		IExpression a = null;
		IExpression b = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> multiplicativeArithmeticOperator42 = null;


		try
		{
    		// SQSQLGrammar.g:423:2: (a= subExpression ( multiplicativeArithmeticOperator b= subExpression )* )
    		// SQSQLGrammar.g:423:4: a= subExpression ( multiplicativeArithmeticOperator b= subExpression )*
    		{
    			PushFollow(Follow._subExpression_in_additiveSubExpression1516);
    			a = subExpression();
    			state._fsp--;
    			if (state.failed) return ;
    			if ( state.backtracking == 0 )
    			{
    			  a.Operator = (string.IsNullOrEmpty(addop)) ? null : OperatorType.FromString(addop); 
    			          exprList.Add(a);
    			}
    			// SQSQLGrammar.g:428:4: ( multiplicativeArithmeticOperator b= subExpression )*
    			try
    			{
    				while ( true )
    				{
    					int alt57 = 2;
    					try
    					{
    						int LA57_0 = input.LA(1);

    						if ( (LA57_0 == 24 || LA57_0 == 63 || LA57_0 == STAR) )
    						{
    							alt57 = 1;
    						}


    					}
    					finally
    					{
    					}
    					if (alt57 != 1) break;

    					// SQSQLGrammar.g:429:5: multiplicativeArithmeticOperator b= subExpression
    					PushFollow(Follow._multiplicativeArithmeticOperator_in_additiveSubExpression1526);
    					multiplicativeArithmeticOperator42 = multiplicativeArithmeticOperator();
    					state._fsp--;
    					if (state.failed) return ;
    					PushFollow(Follow._subExpression_in_additiveSubExpression1530);
    					b = subExpression();
    					state._fsp--;
    					if (state.failed) return ;
    					if ( state.backtracking == 0 )
    					{
    					  b.Operator = OperatorType.FromString((multiplicativeArithmeticOperator42!=null ? input.ToString(multiplicativeArithmeticOperator42.Start, multiplicativeArithmeticOperator42.Stop) : null)); 
    					          exprList.Add(b);
    					}
    				}

    			}
    			finally
    			{
    			}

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
    // $ANTLR end additiveSubExpression
    // $ANTLR start bracketedTerm
	// SQSQLGrammar.g:438:1: bracketedTerm returns [IExpression result] : ( '(' selectStatement ')' | '(' expression ')' );
	[GrammarRule("bracketedTerm")]
	private IExpression bracketedTerm() {
		IExpression result = null;

		SQLStatement selectStatement43 = null;
		IExpression expression44 = null;

		try
		{
    		// SQSQLGrammar.g:439:2: ( '(' selectStatement ')' | '(' expression ')' )
    		int alt58 = 2;
    		try
    		{
    			int LA58_0 = input.LA(1);

    			if ( (LA58_0 == LPAREN) )
    			{
    				int LA58_1 = input.LA(2);

    				if ( (EvaluatePredicate(synpred13_SQSQLGrammar_fragment)) )
    				{
    					alt58 = 1;
    				}
    				else if ( (EvaluatePredicate(synpred14_SQSQLGrammar_fragment)) )
    				{
    					alt58 = 2;
    				}
    				else
    				{
    				    if (state.backtracking > 0) {state.failed = true; return result;}
    					NoViableAltException nvae_d58s1 =
    						new NoViableAltException("", 46, 1, input, 2);

    					throw nvae_d58s1;
    				}
    			}
    			else
    			{
    			    if (state.backtracking > 0) {state.failed = true; return result;}
    				NoViableAltException nvae_d58s0 =
    					new NoViableAltException("", 46, 0, input, 1);

    				throw nvae_d58s0;
    			}
    		}
    		finally
    		{
    		}
    		switch (alt58)
    		{
    		    case 1 :
    		        // SQSQLGrammar.g:440:3: '(' selectStatement ')'
    		        {
    		        	Match(input,LPAREN,Follow._LPAREN_in_bracketedTerm1561); if (state.failed) return result;
    		        	PushFollow(Follow._selectStatement_in_bracketedTerm1563);
    		        	selectStatement43 = selectStatement();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	Match(input,RPAREN,Follow._RPAREN_in_bracketedTerm1565); if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	    result = selectStatement43; result.Bracketed = true;
    		        	}

    		        }
    		        break;
    		    case 2 :
    		        // SQSQLGrammar.g:442:3: '(' expression ')'
    		        {
    		        	Match(input,LPAREN,Follow._LPAREN_in_bracketedTerm1580); if (state.failed) return result;
    		        	PushFollow(Follow._expression_in_bracketedTerm1582);
    		        	expression44 = expression();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	Match(input,RPAREN,Follow._RPAREN_in_bracketedTerm1584); if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	    result = expression44; result.Bracketed = true;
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
        return result;
    }
    // $ANTLR end bracketedTerm
    // $ANTLR start subExpression
	// SQSQLGrammar.g:445:1: subExpression returns [IExpression result] : ( ( unaryOperator )? constant | ( unaryOperator )? e= variableReference | ( unaryOperator )? ph= PLACEHOLDER | ( unaryOperator )? func= function | ( unaryOperator )? b= bracketedTerm | ( unaryOperator )? c= dbObject[false] | ( unaryOperator )? case_func= caseFunction | ( unaryOperator )? cast_func= castFunction | ap= datetimeField );
	[GrammarRule("subExpression")]
	private IExpression subExpression() {
		IExpression result = null;

		Antlr.Runtime.IToken ph = null;
		ConstantExpression constant45 = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator46 = null;
		VariableReferenceExpression e = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator47 = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator48 = null;
		IExpression func = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator49 = null;
		IExpression b = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator50 = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> c = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator51 = null;
		CaseFunction case_func = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator52 = null;
		CastFunction cast_func = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> unaryOperator53 = null;
		ParserRuleReturnScope<Antlr.Runtime.IToken> ap = null;

		try
		{
    		// SQSQLGrammar.g:446:2: ( ( unaryOperator )? constant | ( unaryOperator )? e= variableReference | ( unaryOperator )? ph= PLACEHOLDER | ( unaryOperator )? func= function | ( unaryOperator )? b= bracketedTerm | ( unaryOperator )? c= dbObject[false] | ( unaryOperator )? case_func= caseFunction | ( unaryOperator )? cast_func= castFunction | ap= datetimeField )
    		int alt66 = 9;
    		try
    		{
    			alt66 = dfa55.Predict(input);
    		}
    		catch (NoViableAltException nvae_d66s0) {
    		    throw;
    		}
    		switch (alt66)
    		{
    		    case 1 :
    		        // SQSQLGrammar.g:447:3: ( unaryOperator )? constant
    		        {
    		        	// SQSQLGrammar.g:447:3: ( unaryOperator )?
    		        	int alt59 = 2;
    		        	try
    		        	{
    		        		int LA59_0 = input.LA(1);

    		        		if ( (LA59_0 == 61 || LA59_0 == 65 || LA59_0 == PLUS) )
    		        		{
    		        			alt59 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt59)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:447:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1612);
    		        	        	unaryOperator46 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._constant_in_subExpression1615);
    		        	constant45 = constant();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  ConstantExpression cexpr = constant45;  constant45.UnaryOperator = (string.IsNullOrEmpty((unaryOperator46!=null ? input.ToString(unaryOperator46.Start, unaryOperator46.Stop) : null))) ? null : OperatorType.FromString((unaryOperator46!=null ? input.ToString(unaryOperator46.Start, unaryOperator46.Stop) : null)); result = cexpr; 
    		        	}

    		        }
    		        break;
    		    case 2 :
    		        // SQSQLGrammar.g:451:3: ( unaryOperator )? e= variableReference
    		        {
    		        	// SQSQLGrammar.g:451:3: ( unaryOperator )?
    		        	int alt60 = 2;
    		        	try
    		        	{
    		        		int LA60_0 = input.LA(1);

    		        		if ( (LA60_0 == 61 || LA60_0 == 65 || LA60_0 == PLUS) )
    		        		{
    		        			alt60 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt60)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:451:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1635);
    		        	        	unaryOperator47 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._variableReference_in_subExpression1638);
    		        	e = variableReference();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = e; e.UnaryOperator = (string.IsNullOrEmpty((unaryOperator47!=null ? input.ToString(unaryOperator47.Start, unaryOperator47.Stop) : null))) ? null : OperatorType.FromString((unaryOperator47!=null ? input.ToString(unaryOperator47.Start, unaryOperator47.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 3 :
    		        // SQSQLGrammar.g:454:3: ( unaryOperator )? ph= PLACEHOLDER
    		        {
    		        	// SQSQLGrammar.g:454:3: ( unaryOperator )?
    		        	int alt61 = 2;
    		        	try
    		        	{
    		        		int LA61_0 = input.LA(1);

    		        		if ( (LA61_0 == 61 || LA61_0 == 65 || LA61_0 == PLUS) )
    		        		{
    		        			alt61 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt61)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:454:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1655);
    		        	        	unaryOperator48 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	ph = (Antlr.Runtime.IToken)Match(input,PLACEHOLDER,Follow._PLACEHOLDER_in_subExpression1658); if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = new VariableReferenceExpression((ph!=null?ph.Text:null));  result.UnaryOperator = (string.IsNullOrEmpty((unaryOperator48!=null ? input.ToString(unaryOperator48.Start, unaryOperator48.Stop) : null))) ? null : OperatorType.FromString((unaryOperator48!=null ? input.ToString(unaryOperator48.Start, unaryOperator48.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 4 :
    		        // SQSQLGrammar.g:456:3: ( unaryOperator )? func= function
    		        {
    		        	// SQSQLGrammar.g:456:3: ( unaryOperator )?
    		        	int alt62 = 2;
    		        	try
    		        	{
    		        		int LA62_0 = input.LA(1);

    		        		if ( (LA62_0 == 61 || LA62_0 == 65 || LA62_0 == PLUS) )
    		        		{
    		        			alt62 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt62)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:456:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1677);
    		        	        	unaryOperator49 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._function_in_subExpression1680);
    		        	func = function();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = func; func.UnaryOperator = (string.IsNullOrEmpty((unaryOperator49!=null ? input.ToString(unaryOperator49.Start, unaryOperator49.Stop) : null))) ? null : OperatorType.FromString((unaryOperator49!=null ? input.ToString(unaryOperator49.Start, unaryOperator49.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 5 :
    		        // SQSQLGrammar.g:459:3: ( unaryOperator )? b= bracketedTerm
    		        {
    		        	// SQSQLGrammar.g:459:3: ( unaryOperator )?
    		        	int alt63 = 2;
    		        	try
    		        	{
    		        		int LA63_0 = input.LA(1);

    		        		if ( (LA63_0 == 61 || LA63_0 == 65 || LA63_0 == PLUS) )
    		        		{
    		        			alt63 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt63)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:459:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1697);
    		        	        	unaryOperator50 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._bracketedTerm_in_subExpression1700);
    		        	b = bracketedTerm();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = b; b.UnaryOperator = (string.IsNullOrEmpty((unaryOperator50!=null ? input.ToString(unaryOperator50.Start, unaryOperator50.Stop) : null))) ? null : OperatorType.FromString((unaryOperator50!=null ? input.ToString(unaryOperator50.Start, unaryOperator50.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 6 :
    		        // SQSQLGrammar.g:462:3: ( unaryOperator )? c= dbObject[false]
    		        {
    		        	// SQSQLGrammar.g:462:3: ( unaryOperator )?
    		        	int alt64 = 2;
    		        	try
    		        	{
    		        		int LA64_0 = input.LA(1);

    		        		if ( (LA64_0 == 61 || LA64_0 == 65 || LA64_0 == PLUS) )
    		        		{
    		        			alt64 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt64)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:462:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1718);
    		        	        	unaryOperator51 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._dbObject_in_subExpression1721);
    		        	c = dbObject(false);
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = (c!=null?((dbObject_return)c).result:default(DbObject)); result.UnaryOperator = (string.IsNullOrEmpty((unaryOperator51!=null ? input.ToString(unaryOperator51.Start, unaryOperator51.Stop) : null))) ? null : OperatorType.FromString((unaryOperator51!=null ? input.ToString(unaryOperator51.Start, unaryOperator51.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 7 :
    		        // SQSQLGrammar.g:465:3: ( unaryOperator )? case_func= caseFunction
    		        {
    		        	// SQSQLGrammar.g:465:3: ( unaryOperator )?
    		        	int alt65 = 2;
    		        	try
    		        	{
    		        		int LA65_0 = input.LA(1);

    		        		if ( (LA65_0 == 61 || LA65_0 == 65 || LA65_0 == PLUS) )
    		        		{
    		        			alt65 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt65)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:465:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1739);
    		        	        	unaryOperator52 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._caseFunction_in_subExpression1742);
    		        	case_func = caseFunction();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = case_func; case_func.UnaryOperator = (string.IsNullOrEmpty((unaryOperator52!=null ? input.ToString(unaryOperator52.Start, unaryOperator52.Stop) : null))) ? null : OperatorType.FromString((unaryOperator52!=null ? input.ToString(unaryOperator52.Start, unaryOperator52.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 8 :
    		        // SQSQLGrammar.g:468:3: ( unaryOperator )? cast_func= castFunction
    		        {
    		        	// SQSQLGrammar.g:468:3: ( unaryOperator )?
    		        	int alt67 = 2;
    		        	try
    		        	{
    		        		int LA67_0 = input.LA(1);

    		        		if ( (LA67_0 == 61 || LA67_0 == 65 || LA67_0 == PLUS) )
    		        		{
    		        			alt67 = 1;
    		        		}
    		        	}
    		        	finally
    		        	{
    		        	}
    		        	switch (alt67)
    		        	{
    		        	    case 1 :
    		        	        // SQSQLGrammar.g:468:3: unaryOperator
    		        	        {
    		        	        	PushFollow(Follow._unaryOperator_in_subExpression1759);
    		        	        	unaryOperator53 = unaryOperator();
    		        	        	state._fsp--;
    		        	        	if (state.failed) return result;

    		        	        }
    		        	        break;

    		        	}

    		        	PushFollow(Follow._castFunction_in_subExpression1762);
    		        	cast_func = castFunction();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = cast_func; cast_func.UnaryOperator = (string.IsNullOrEmpty((unaryOperator53!=null ? input.ToString(unaryOperator53.Start, unaryOperator53.Stop) : null))) ? null : OperatorType.FromString((unaryOperator53!=null ? input.ToString(unaryOperator53.Start, unaryOperator53.Stop) : null));
    		        	}

    		        }
    		        break;
    		    case 9 :
    		        // SQSQLGrammar.g:471:3: ap= datetimeField
    		        {
    		        	PushFollow(Follow._datetimeField_in_subExpression1776);
    		        	ap = datetimeField();
    		        	state._fsp--;
    		        	if (state.failed) return result;
    		        	if ( state.backtracking == 0 )
    		        	{
    		        	  result = new ConstantExpression((ap!=null ? input.ToString(ap.Start, ap.Stop) : null));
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
        return result;
    }
    // $ANTLR end subExpression
    // $ANTLR start variableReference
	// SQSQLGrammar.g:474:1: variableReference returns [VariableReferenceExpression result] : name= Variable ;
	[GrammarRule("variableReference")]
	private VariableReferenceExpression variableReference() {
		VariableReferenceExpression result = null;

		Antlr.Runtime.IToken name = null;

		try
		{
    		// SQSQLGrammar.g:475:2: (name= Variable )
    		// SQSQLGrammar.g:476:3: name= Variable
    		{
    			name = (Antlr.Runtime.IToken)Match(input,Variable,Follow._Variable_in_variableReference1793); if (state.failed) return result;
    			if ( state.backtracking == 0 )
    			{
    			  result = new VariableReferenceExpression((name!=null?name.Text:null));
    			}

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
    // $ANTLR end variableReference
}
}
