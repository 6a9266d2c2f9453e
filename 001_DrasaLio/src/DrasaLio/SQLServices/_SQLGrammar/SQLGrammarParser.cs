/*
 * Parses the GROUP BY, HAVING and boolean search-condition parts of SQL into clause and predicate
 * objects, as part of a partial recursive-descent parser built on the Antlr.Runtime library.
 * havingClause hands off to searchCondition, which, together with additiveSubSearchCondition,
 * fills one shared flat list of predicates, each tagged with its AND or OR operator.
 * subSearchCondition chooses between a parenthesised condition, which recurses back into
 * searchCondition, and a single predicate, and applies an optional NOT. Objects are built only
 * when state.backtracking is zero, so speculative parses build nothing. Recognition errors are
 * reported and recovered inside each rule, which then returns whatever it had built.
 */
#pragma warning disable 168, 219
#pragma warning disable 162

	using System.Collections.Generic;
	using Antlr.Runtime;



using Antlr.Runtime.Misc;

namespace	DrasaLio.SQLServices {
public partial class SQSQLGrammarParser : Parser {

    // $ANTLR start "groupByClause"
    // groupByClause returns [GroupByClause clause] : GROUPBY (v= ALL )? expression (c= COMMA ex= expression )* ;
    [GrammarRule("groupByClause")]
    private GroupByClause groupByClause()
    {
        GroupByClause clause = default(GroupByClause);
        IToken v = default(IToken);
        IToken c = default(IToken);
        IExpression ex = default(IExpression);

        IExpression firstExpression = default(IExpression);

        // The clause is created before any matching, so the caller always gets a non-null object.
        // After a recovered error, or during backtracking, it may hold no expressions.
        clause = new GroupByClause();
        try 
    	{
    	    {
    	    	// While backtracking, a mismatch sets state.failed instead of throwing. That is
    	    	// why every match and sub-rule call is followed by a failed check that returns
    	    	// early.
    	    	Match(input,GROUPBY,Follow._GROUPBY_in_groupByClause525); if (state.failed) return clause;
    	    	int alt27 = 2;
    	    	try { DebugEnterSubRule(27);
    	    	try { DebugEnterDecision(27, false);
    	    	int LA27_0 = input.LA(1);

    	    	// ALL is optional, and one token of lookahead decides whether to consume it.
    	    	if ((LA27_0==ALL))
    	    	{
    	    	    alt27 = 1;
    	    	}
    	    	} finally { DebugExitDecision(27); }
    	    	switch (alt27) 
    	    	{
    	    	    case 1:
    	    	        DebugEnterAlt(1);
    	    	        {
    	    	        	v=(IToken)Match(input,ALL,Follow._ALL_in_groupByClause528); if (state.failed) return clause;

    	    	        }
    	    	        break;

    	    	}
    	    	} finally { DebugExitSubRule(27); }

    	    	DebugLocation(935, 2);
    	    	// PushFollow records the tokens that may follow this expression, which Recover
    	    	// uses to resynchronise if the sub-rule fails. Each PushFollow must be paired with
    	    	// a PopFollow.
    	    	PushFollow(Follow._expression_in_groupByClause534);
    	    	firstExpression = expression();
    	    	PopFollow();
    	    	if (state.failed) return clause;
    	    	if ( state.backtracking == 0 ) {
    	    		// HasAll is true only when the ALL token was matched, because v stays null
    	    		// otherwise. Example: GROUP BY ALL a, b yields HasAll true and
    	    		// GroupExpressions [a, b].
    	    		clause.HasAll = !string.IsNullOrEmpty(v?.Text); clause.GroupExpressions.Add(firstExpression);
    	    	}
    	    	DebugLocation(936, 11);
    	    	try { DebugEnterSubRule(28);
    	    	// Each further expression must be preceded by a comma. The loop ends at the first
    	    	// token that is not COMMA and leaves that token for the calling rule.
    	    	while (true)
    	    	{
    	    	    int alt28 = 2;
    	    	    try { DebugEnterDecision(28, false);
    	    	    int LA28_0 = input.LA(1);

    	    	    if ((LA28_0==COMMA))
    	    	    {
    	    	        alt28 = 1;
    	    	    }


    	    	    } finally { DebugExitDecision(28); }
    	    	    if (alt28 != 1)
    	    	        break;

    	    	    DebugEnterAlt(1);
    	    	    {
    	    	    	DebugLocation(937, 6);
    	    	    	c=(IToken)Match(input,COMMA,Follow._COMMA_in_groupByClause543); if (state.failed) return clause;
    	    	    	DebugLocation(937, 17);
    	    	    	PushFollow(Follow._expression_in_groupByClause547);
    	    	    	ex = expression();
    	    	    	PopFollow();
    	    	    	if (state.failed) return clause;
    	    	    	if ( state.backtracking == 0 ) {
    	    	    	  clause.GroupExpressions.Add(ex);
    	    	    	}

    	    	    }
    	    	}

    	    	} finally { DebugExitSubRule(28); }


    	    }

    	}
        catch (RecognitionException e)
    	{
    		// ReportError logs the problem and Recover skips input tokens to resynchronise. The
    		// partly filled clause is still returned.
    		ReportError(e);
    		Recover(input,e);
    	}
        finally 
    	{
            TraceOut("groupByClause", 13);
        }
    	DebugLocation(940, 1);
        return clause;
    }
    // $ANTLR end "groupByClause"

    // $ANTLR start "havingClause"
    // havingClause returns [HavingClause clause] : HAVING pred= searchCondition ;
    [GrammarRule("havingClause")]
    private HavingClause havingClause()
    {
        // Unlike in groupByClause, the clause stays null unless the condition parsed successfully
        // with no backtracking under way.
        HavingClause clause = default(HavingClause);
        IPredicate pred = default(IPredicate);

        try 
    	{
    	    {
    	    	DebugLocation(944, 2);
    	    	Match(input,HAVING,Follow._HAVING_in_havingClause567); if (state.failed) return clause;
    	    	DebugLocation(944, 11);
    	    	PushFollow(Follow._searchCondition_in_havingClause569);
    	    	// The HAVING condition uses the same OR and AND handling as every other search
    	    	// condition.
    	    	pred = searchCondition();
    	    	PopFollow();
    	    	if (state.failed) return clause;
    	    	if ( state.backtracking == 0 ) {
    	    	  clause = new HavingClause(pred);
    	    	}

    	    }

    	}
        catch (RecognitionException e)
    	{
    		ReportError(e);
    		Recover(input,e);
    	}
        finally 
    	{
            TraceOut("havingClause", 14);
        }
    	DebugLocation(948, 1);
        return clause;
    }
    // $ANTLR end "havingClause"

    // $ANTLR start "searchCondition"
    // searchCondition returns [IPredicate searchCondition] : additiveSubSearchCondition[predList,null] (op= OR additiveSubSearchCondition[predList,$op.text] )* ;
    [GrammarRule("searchCondition")]
    public IPredicate searchCondition()
    {
        IPredicate searchCondition = default(IPredicate);
        IToken op = default(IToken);


        	// This single flat list is shared with every additiveSubSearchCondition call below.
        	// Grouping is carried only by the LogicalOperator on each item, not by nesting.
        	List<IPredicate> predList = new List<IPredicate>();

        try 
    	{
    	    {
    	    	DebugLocation(956, 2);
    	    	PushFollow(Follow._additiveSubSearchCondition_in_searchCondition595);
    	    	// A null operator is passed for the first group, so the very first predicate
    	    	// carries no logical operator.
    	    	additiveSubSearchCondition(predList, null);
    	    	PopFollow();
    	    	if (state.failed) return searchCondition;
    	    	DebugLocation(957, 3);
    	    	try { DebugEnterSubRule(29);
    	    	while (true)
    	    	{
    	    	    int alt29 = 2;
    	    	    try { DebugEnterDecision(29, false);
    	    	    int LA29_0 = input.LA(1);

    	    	    // Only OR continues the loop. Any other token ends the condition and is left
    	    	    // for the enclosing rule, such as the RPAREN in bracketedSearchCondition.
    	    	    if ((LA29_0==OR))
    	    	    {
    	    	        alt29 = 1;
    	    	    }


    	    	    } finally { DebugExitDecision(29); }
    	    	    if (alt29 != 1)
    	    	        break;

    	    	    DebugEnterAlt(1);
    	    	    {
    	    	    	DebugLocation(958, 5);
    	    	    	op=(IToken)Match(input,OR,Follow._OR_in_searchCondition602); if (state.failed) return searchCondition;
    	    	    	DebugLocation(959, 3);
    	    	    	PushFollow(Follow._additiveSubSearchCondition_in_searchCondition604);
    	    	    	// The OR token text is passed on so that the first predicate of the new
    	    	    	// group is tagged OR.
    	    	    	additiveSubSearchCondition(predList, op?.Text);
    	    	    	PopFollow();
    	    	    	if (state.failed) return searchCondition;

    	    	    }
    	    	}

    	    	} finally { DebugExitSubRule(29); }


    	    	if ( state.backtracking == 0 ) {
    	    	  // A single predicate is returned as is, without a wrapper. Example: a AND b OR c
    	    	  // gives the list [a with no operator, b with AND, c with OR], wrapped in one
    	    	  // CompoundPredicate. If nothing was added, the empty list still produces a
    	    	  // CompoundPredicate.
    	    	  if(predList.Count == 1) 
    	    	  { 
    	    	  	searchCondition = predList[0]; 
    	    	  } 
    	    	  else
    	    	  {
    	    	  	searchCondition = new CompoundPredicate {Predicates = predList};
    	    	  }
    	    	}

    	    }

    	}
        catch (RecognitionException e)
    	{
    		ReportError(e);
    		Recover(input,e);
    	}
        finally 
    	{
            TraceOut("searchCondition", 15);
        }
    	DebugLocation(970, 1);
        return searchCondition;
    }
    // $ANTLR end "searchCondition"

    // $ANTLR start "additiveSubSearchCondition"
    // additiveSubSearchCondition[List<IPredicate> predList, string orop] : p1= subSearchCondition ( ANDop= AND p2= subSearchCondition )* ;
    [GrammarRule("additiveSubSearchCondition")]
    private void additiveSubSearchCondition(List<IPredicate> predList, string orop)
    {
        IToken ANDop = default(IToken);
        IPredicate p1 = default(IPredicate);
        IPredicate p2 = default(IPredicate);

        try 
    	{
    	    {
    	    	DebugLocation(974, 4);
    	    	PushFollow(Follow._subSearchCondition_in_additiveSubSearchCondition625);
    	    	p1 = subSearchCondition();
    	    	PopFollow();
    	    	if (state.failed) return;
    	    	// Null predicates are skipped and never enter the list. orop is null only for the
    	    	// first group of a condition, so only that group's leading predicate gets a null
    	    	// LogicalOperator.
    	    	if ( state.backtracking == 0 && p1 != null ) {
    	    	            p1.LogicalOperator = string.IsNullOrEmpty(orop) ? (LogicalOperatorType?) null : LogicalOperatorType.FromString(orop); 
    	    	            predList.Add(p1);
    	    	}
    	    	DebugLocation(978, 11);
    	    	try { DebugEnterSubRule(30);
    	    	while (true)
    	    	{
    	    	    int alt30 = 2;
    	    	    try { DebugEnterDecision(30, false);
    	    	    int LA30_0 = input.LA(1);

    	    	    // AND is consumed here, inside one OR group. Its operands therefore stay
    	    	    // adjacent in the list, ahead of the next OR-tagged item.
    	    	    if ((LA30_0==AND))
    	    	    {
    	    	        alt30 = 1;
    	    	    }


    	    	    } finally { DebugExitDecision(30); }
    	    	    if (alt30 != 1)
    	    	        break;

    	    	    DebugEnterAlt(1);
    	    	    {
    	    	    	DebugLocation(979, 9);
    	    	    	ANDop=(IToken)Match(input,AND,Follow._AND_in_additiveSubSearchCondition635); if (state.failed) return;
    	    	    	DebugLocation(979, 29);
    	    	    	PushFollow(Follow._subSearchCondition_in_additiveSubSearchCondition639);
    	    	    	p2 = subSearchCondition();
    	    	    	PopFollow();
    	    	    	if (state.failed) return;
    	    	    	if ( state.backtracking == 0 && p2 != null ) {
    	    	    	    // Every predicate after the first in a group is tagged with the AND
    	    	    	    // token's text.
    	    	    	    p2.LogicalOperator  = LogicalOperatorType.FromString(ANDop?.Text); 
    	    	    	    predList.Add(p2);
    	    	    	}

    	    	    }
    	    	}

    	    	} finally { DebugExitSubRule(30); }


    	    }

    	}
        catch (RecognitionException e)
    	{
    		ReportError(e);
    		Recover(input,e);
    	}
        finally 
    	{
            TraceOut("additiveSubSearchCondition", 16);
        }
    	DebugLocation(984, 1);
        return;
    }
    // $ANTLR end "additiveSubSearchCondition"

    // $ANTLR start "bracketedSearchCondition"
    // bracketedSearchCondition returns [IPredicate pred] : LPAREN condition= searchCondition RPAREN ;
    [GrammarRule("bracketedSearchCondition")]
    private IPredicate bracketedSearchCondition()
    {
        IPredicate pred = default(IPredicate);


        	IPredicate condition;

        	try 
    	{
    	    {
    	    	DebugLocation(992, 2);
    	    	Match(input,LPAREN,Follow._LPAREN_in_bracketedSearchCondition660); if (state.failed) return pred;
    	    	DebugLocation(992, 13);
    	    	PushFollow(Follow._searchCondition_in_bracketedSearchCondition662);
    	    	condition = searchCondition();
    	    	PopFollow();
    	    	if (state.failed) return pred;
    	    	DebugLocation(992, 33);
    	    	Match(input,RPAREN,Follow._RPAREN_in_bracketedSearchCondition664); if (state.failed) return pred;
    	    	if ( state.backtracking == 0 ) {
    	    	  // Parentheses add no node of their own. The inner condition, either a single
    	    	  // predicate or a CompoundPredicate, is returned directly, so subSearchCondition
    	    	  // sets its unary operator on that same object.
    	    	  pred = condition; 
    	    	}

    	    }

    	}
        catch (RecognitionException e)
    	{
    		ReportError(e);
    		Recover(input,e);
    	}
        finally 
    	{
            TraceOut("bracketedSearchCondition", 17);
        }
    	DebugLocation(995, 1);
        return pred;
    }
    // $ANTLR end "bracketedSearchCondition"

    // $ANTLR start "subSearchCondition"
    // subSearchCondition returns [IPredicate pred] : (unaryOP= NOT )? bracketedSearchCondition | (unaryOP= NOT )? predicate ;
    [GrammarRule("subSearchCondition")]
    private IPredicate subSearchCondition()
    {
        IPredicate pred = default(IPredicate);
        IToken unaryOP = default(IToken);
        IPredicate bracketedSearchCondition1 = default(IPredicate);
        IPredicate predicate2 = default(IPredicate);


        	IPredicate searchCondition;

        try 
    	{
    	    int alt21 = 2;
    	    try { DebugEnterDecision(21, false);
    	    // NOT and LPAREN can begin either a parenthesised condition or a plain predicate, so
    	    // they need a further test. The numbered token types can only begin a predicate.
    	    switch (input.LA(1))
    	    {
    	    case NOT:
    	        {
    	        int LA21_1 = input.LA(2);
    	        // EvaluatePredicate runs the synpred1 fragment speculatively and rewinds the
    	        // input. If the fragment succeeds, the bracketed alternative is taken; otherwise
    	        // the predicate alternative is taken.
    	        if ((EvaluatePredicate(synpred1_SQSQLGrammar_fragment)))
    	        {
    	            alt21 = 1;
    	        }
    	        else
    	        {
    	            alt21 = 2;
    	        }
    	        }
    	        break;
    	    case LPAREN:
    	        {
    	        int LA21_2 = input.LA(2);
    	        if ((EvaluatePredicate(synpred1_SQSQLGrammar_fragment)))
    	        {
    	            alt21 = 1;
    	        }
    	        else
    	        {
    	            alt21 = 2;
    	        }
    	        }
    	        break;
    	    // Token types that can begin only a plain predicate go straight to alternative 2
    	    // without any speculative parse.
    	    case 10:
    	    case 14:
    	    case 15:
    	    case 18:
    	    case 20:
    	    case 33:
    	    case 34:
    	    case 43:
    	    case 44:
    	    case 47:
    	    case 50:
    	    case 51:
    	    case 53:
    	    case 59:
    	    case 60:
    	    case 61:
    	    case 62:
    	    case 64:
    	    case 68:
    	    case 69:
    	    case 76:
    	    case 78:
    	    case 79:
    	    case 80:
    	    case 81:
    	    case 83:
    	    case 84:
    	    case 89:
    	    case 91:
    	    case 96:
    	    case 98:
    	    case 103:
    	        {
    	        alt21 = 2;
    	        }
    	        break;
    	    default:
    	        {
    	            // For any other token, a speculative parse fails quietly. A real parse throws
    	            // NoViableAltException, which the catch below reports and recovers from,
    	            // leaving pred null.
    	            if (state.backtracking>0) {state.failed=true; return pred;}
    	            NoViableAltException nvae = new NoViableAltException("", 21, 0, input, 1);
    	            throw nvae;
    	        }
    	    }

    	    } finally { DebugExitDecision(21); }
    	switch (alt21)
    	{
    	case 1:
    	    DebugEnterAlt(1);
    	    {
    	    	DebugLocation(1001, 5);
    	    	int alt31 = 2;
    	    	try { DebugEnterSubRule(31);
    	    	try { DebugEnterDecision(31, false);
    	    	int LA31_0 = input.LA(1);

    	    	// NOT is matched here even though lookahead already saw it, because the decision
    	    	// above chose the alternative without consuming any tokens.
    	    	if ((LA31_0==NOT))
    	    	{
    	    	    alt31 = 1;
    	    	}
    	    	} finally { DebugExitDecision(31); }
    	    	switch (alt31) 
    	    	{
    	    	    case 1:
    	    	        DebugEnterAlt(1);
    	    	        {
    	    	        	unaryOP=(IToken)Match(input,NOT,Follow._NOT_in_subSearchCondition691); if (state.failed) return pred;

    	    	        }
    	    	        break;

    	    	}
    	    	} finally { DebugExitSubRule(31); }

    	    	DebugLocation(1002, 2);
    	    	PushFollow(Follow._bracketedSearchCondition_in_subSearchCondition694);
    	    	bracketedSearchCondition1 = bracketedSearchCondition();
    	    	PopFollow();
    	    	if (state.failed) return pred;
    	    	if ( state.backtracking == 0 ) {
    	    		 // The optional NOT becomes the UnaryLogicalOperator of the returned object.
    	    		 // When no NOT was matched, unaryOP stays null and the operator is set to
    	    		 // null.
    	    		 searchCondition = bracketedSearchCondition1; pred = searchCondition; pred.UnaryLogicalOperator= string.IsNullOrEmpty(unaryOP?.Text) ? (LogicalOperatorType?) null :LogicalOperatorType.FromString(unaryOP?.Text);
    	    	}

    	    }
    	    break;
    	case 2:
    	    DebugEnterAlt(2);
    	    {
    	    	DebugLocation(1004, 4);
    	    	int alt32 = 2;
    	    	try { DebugEnterSubRule(32);
    	    	try { DebugEnterDecision(32, false);
    	    	int LA32_0 = input.LA(1);

    	    	if ((LA32_0==NOT))
    	    	{
    	    	    alt32 = 1;
    	    	}
    	    	} finally { DebugExitDecision(32); }
    	    	switch (alt32) 
    	    	{
    	    	    case 1:
    	    	        DebugEnterAlt(1);
    	    	        {
    	    	        	unaryOP=(IToken)Match(input,NOT,Follow._NOT_in_subSearchCondition704); if (state.failed) return pred;

    	    	        }
    	    	        break;

    	    	}
    	    	} finally { DebugExitSubRule(32); }

    	    	DebugLocation(1005, 2);
    	    	PushFollow(Follow._predicate_in_subSearchCondition707);
    	    	predicate2 = predicate();
    	    	PopFollow();
    	    	if (state.failed) return pred;
    	    	if ( state.backtracking == 0 ) {
    	    		 // This is the same unary handling as in the bracketed case, applied to the
    	    		 // single predicate returned by predicate().
    	    		 searchCondition = predicate2; pred = searchCondition; pred.UnaryLogicalOperator=string.IsNullOrEmpty(unaryOP?.Text) ? (LogicalOperatorType?) null :LogicalOperatorType.FromString(unaryOP?.Text);
    	    	}

    	    }
    	    break;

    	}

    	}
        catch (RecognitionException e)
    	{
    		// After recovery, pred is whatever had been assigned before the error, which may be
    		// null.
    		ReportError(e);
    		Recover(input,e);
    	}
        finally 
    	{
            TraceOut("subSearchCondition", 18);
        }
    	DebugLocation(1008, 1);
        return pred;
    }
    // $ANTLR end "subSearchCondition"

}
}
#pragma warning restore 168, 219
