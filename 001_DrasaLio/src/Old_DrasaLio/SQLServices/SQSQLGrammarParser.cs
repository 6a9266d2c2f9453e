#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.Collections;
using Antlr.Runtime;

using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

namespace DrasaLio.SQLServices {
public partial class SQSQLGrammarParser : Parser
{
			private int SpecialStateTransition55(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
		{	
			ITokenStream input = (ITokenStream)_input;
			int _s = s;
	        switch ( s )
	        {
	               	case 0 : 
	                   	int LA55_101 = input.LA(1);
	                   	
	                   	 
	                   	int index55_101 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_101 == DOT) )
	                   	{s = 37;}

	                   	else if ( (LA55_101 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_101 == 24 || LA55_101 == 63 || LA55_101 == STAR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 39;}

	                   	else if ( (LA55_101 == 61 || LA55_101 == 79 || LA55_101 == STRCONCAT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 40;}

	                   	else if ( (LA55_101 == 8 || LA55_101 == DESC) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 41;}

	                   	else if ( (LA55_101 == COMMA) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 42;}

	                   	else if ( (LA55_101 == EOF) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 43;}

	                   	else if ( (LA55_101 == RPAREN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 44;}

	                   	else if ( (LA55_101 == HAVING) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 45;}

	                   	else if ( (LA55_101 == UNION) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 46;}

	                   	else if ( (LA55_101 == ORDERBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 47;}

	                   	else if ( (LA55_101 == IS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 48;}

	                   	else if ( (LA55_101 == NOT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 49;}

	                   	else if ( (LA55_101 == LIKE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 50;}

	                   	else if ( (LA55_101 == ESCAPE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 51;}

	                   	else if ( (LA55_101 == 5) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 52;}

	                   	else if ( (LA55_101 == OR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 53;}

	                   	else if ( (LA55_101 == GROUPBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 54;}

	                   	else if ( (LA55_101 == WHERE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 55;}

	                   	else if ( (LA55_101 == CROSS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 56;}

	                   	else if ( (LA55_101 == INNER) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 57;}

	                   	else if ( (LA55_101 == 38 || LA55_101 == 53 || LA55_101 == RIGHT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 58;}

	                   	else if ( (LA55_101 == JOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 59;}

	                   	else if ( (LA55_101 == THEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 60;}

	                   	else if ( (LA55_101 == BETWEEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 61;}

	                   	else if ( (LA55_101 == 9) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 62;}

	                   	else if ( (LA55_101 == NOTEQUAL1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 63;}

	                   	else if ( (LA55_101 == NOTEQUAL2) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 64;}

	                   	else if ( (LA55_101 == LESSTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 65;}

	                   	else if ( (LA55_101 == LESSTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 66;}

	                   	else if ( (LA55_101 == GREATERTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 67;}

	                   	else if ( (LA55_101 == GREATERTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 68;}

	                   	else if ( (LA55_101 == ORACLEOUTERJOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 69;}

	                   	else if ( (LA55_101 == IN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 70;}

	                   	else if ( (LA55_101 == FROM) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 71;}

	                   	else if ( (LA55_101 == 7) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 72;}

	                   	else if ( (LA55_101 == NonQuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 73;}

	                   	else if ( (LA55_101 == QuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 74;}

	                   	else if ( (LA55_101 == FOR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 75;}

	                   	else if ( (LA55_101 == WHEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 76;}

	                   	else if ( (LA55_101 == END) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 77;}

	                   	else if ( (LA55_101 == ELSE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 78;}

	                   	 
	                   	input.Seek(index55_101);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 1 : 
	                   	int LA55_327 = input.LA(1);
	                   	
	                   	 
	                   	int index55_328 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_327 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_327 == DOT) )
	                   	{s = 37;}

	                   	else if ( (LA55_327 == 24 || LA55_327 == 63 || LA55_327 == STAR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 39;}

	                   	else if ( (LA55_327 == 61 || LA55_327 == 79 || LA55_327 == STRCONCAT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 40;}

	                   	else if ( (LA55_327 == 8 || LA55_327 == DESC) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 41;}

	                   	else if ( (LA55_327 == COMMA) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 42;}

	                   	else if ( (LA55_327 == EOF) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 43;}

	                   	else if ( (LA55_327 == RPAREN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 44;}

	                   	else if ( (LA55_327 == HAVING) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 45;}

	                   	else if ( (LA55_327 == UNION) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 46;}

	                   	else if ( (LA55_327 == ORDERBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 47;}

	                   	else if ( (LA55_327 == IS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 48;}

	                   	else if ( (LA55_327 == NOT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 49;}

	                   	else if ( (LA55_327 == LIKE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 50;}

	                   	else if ( (LA55_327 == ESCAPE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 51;}

	                   	else if ( (LA55_327 == 5) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 52;}

	                   	else if ( (LA55_327 == OR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 53;}

	                   	else if ( (LA55_327 == GROUPBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 54;}

	                   	else if ( (LA55_327 == WHERE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 55;}

	                   	else if ( (LA55_327 == CROSS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 56;}

	                   	else if ( (LA55_327 == INNER) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 57;}

	                   	else if ( (LA55_327 == 38 || LA55_327 == 53 || LA55_327 == RIGHT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 58;}

	                   	else if ( (LA55_327 == JOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 59;}

	                   	else if ( (LA55_327 == THEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 60;}

	                   	else if ( (LA55_327 == BETWEEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 61;}

	                   	else if ( (LA55_327 == 9) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 62;}

	                   	else if ( (LA55_327 == NOTEQUAL1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 63;}

	                   	else if ( (LA55_327 == NOTEQUAL2) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 64;}

	                   	else if ( (LA55_327 == LESSTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 65;}

	                   	else if ( (LA55_327 == LESSTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 66;}

	                   	else if ( (LA55_327 == GREATERTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 67;}

	                   	else if ( (LA55_327 == GREATERTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 68;}

	                   	else if ( (LA55_327 == ORACLEOUTERJOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 69;}

	                   	else if ( (LA55_327 == IN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 70;}

	                   	else if ( (LA55_327 == FROM) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 71;}

	                   	else if ( (LA55_327 == 7) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 72;}

	                   	else if ( (LA55_327 == NonQuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 73;}

	                   	else if ( (LA55_327 == QuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 74;}

	                   	else if ( (LA55_327 == FOR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 75;}

	                   	else if ( (LA55_327 == WHEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 76;}

	                   	else if ( (LA55_327 == END) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 77;}

	                   	else if ( (LA55_327 == ELSE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 78;}

	                   	 
	                   	input.Seek(index55_328);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 2 : 
	                   	int LA55_617 = input.LA(1);
	                   	
	                   	 
	                   	int index55_617 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_617 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_617 == 12 ||
						        LA55_617 == 17 ||
						        LA55_617 == 19 ||
						        LA55_617 == 22 ||
						        LA55_617 == 24 ||
						        (LA55_617 >= ELSE && LA55_617 <= ESCAPE) ||
						        (LA55_617 >= FOR && LA55_617 <= HAVING) ||
						        (LA55_617 >= IN && LA55_617 <= INNER) ||
						        LA55_617 == IS ||
						        (LA55_617 >= JOIN && LA55_617 <= LIKE) ||
						        LA55_617 == 61 ||
						        LA55_617 == 63 ||
						        (LA55_617 >= NOT && LA55_617 <= NOTEQUAL2) ||
						        LA55_617 == NonQuotedIdentifier ||
						        (LA55_617 >= OR && LA55_617 <= ORDERBY) ||
						        (LA55_617 >= PLUS && LA55_617 <= RPAREN) ||
						        (LA55_617 >= STAR && LA55_617 <= STRCONCAT) ||
						        LA55_617 == 90 ||
						        LA55_617 == 94 ||
						        (LA55_617 >= WHEN && LA55_617 <= WHERE) ||
						        LA55_617 == -1 || LA55_617 == 5 ||
						        (LA55_617 >= 7 && LA55_617 <= 9) ))
						{s = 79;}

	                   	 
	                   	input.Seek(index55_617);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 3 : 
	                   	int LA55_733 = input.LA(1);
	                   	
	                   	 
	                   	int index55_733 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_733 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_733 == DOT) )
	                   	{s = 37;}

	                   	else if ( (LA55_733 == 24 || LA55_733 == 63 || LA55_733 == STAR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 39;}

	                   	else if ( (LA55_733 == 61 || LA55_733 == 79 || LA55_733 == STRCONCAT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 40;}

	                   	else if ( (LA55_733 == 8 || LA55_733 == DESC) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 41;}

	                   	else if ( (LA55_733 == COMMA) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 42;}

	                   	else if ( (LA55_733 == EOF) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 43;}

	                   	else if ( (LA55_733 == RPAREN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 44;}

	                   	else if ( (LA55_733 == HAVING) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 45;}

	                   	else if ( (LA55_733 == UNION) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 46;}

	                   	else if ( (LA55_733 == ORDERBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 47;}

	                   	else if ( (LA55_733 == IS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 48;}

	                   	else if ( (LA55_733 == NOT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 49;}

	                   	else if ( (LA55_733 == LIKE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 50;}

	                   	else if ( (LA55_733 == ESCAPE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 51;}

	                   	else if ( (LA55_733 == 5) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 52;}

	                   	else if ( (LA55_733 == OR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 53;}

	                   	else if ( (LA55_733 == GROUPBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 54;}

	                   	else if ( (LA55_733 == WHERE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 55;}

	                   	else if ( (LA55_733 == CROSS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 56;}

	                   	else if ( (LA55_733 == INNER) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 57;}

	                   	else if ( (LA55_733 == 38 || LA55_733 == 53 || LA55_733 == RIGHT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 58;}

	                   	else if ( (LA55_733 == JOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 59;}

	                   	else if ( (LA55_733 == THEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 60;}

	                   	else if ( (LA55_733 == BETWEEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 61;}

	                   	else if ( (LA55_733 == 9) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 62;}

	                   	else if ( (LA55_733 == NOTEQUAL1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 63;}

	                   	else if ( (LA55_733 == NOTEQUAL2) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 64;}

	                   	else if ( (LA55_733 == LESSTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 65;}

	                   	else if ( (LA55_733 == LESSTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 66;}

	                   	else if ( (LA55_733 == GREATERTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 67;}

	                   	else if ( (LA55_733 == GREATERTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 68;}

	                   	else if ( (LA55_733 == ORACLEOUTERJOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 69;}

	                   	else if ( (LA55_733 == IN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 70;}

	                   	else if ( (LA55_733 == FROM) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 71;}

	                   	else if ( (LA55_733 == 7) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 72;}

	                   	else if ( (LA55_733 == NonQuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 73;}

	                   	else if ( (LA55_733 == QuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 74;}

	                   	else if ( (LA55_733 == FOR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 75;}

	                   	else if ( (LA55_733 == WHEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 76;}

	                   	else if ( (LA55_733 == END) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 77;}

	                   	else if ( (LA55_733 == ELSE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 78;}

	                   	 
	                   	input.Seek(index55_733);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 4 : 
	                   	int LA55_893 = input.LA(1);
	                   	
	                   	 
	                   	int index55_893 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_893 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_893 == 12 ||
						        LA55_893 == 17 ||
						        LA55_893 == 19 ||
						        LA55_893 == 22 ||
						        LA55_893 == 24 ||
						        (LA55_893 >= ELSE && LA55_893 <= ESCAPE) ||
						        (LA55_893 >= FOR && LA55_893 <= HAVING) ||
						        (LA55_893 >= IN && LA55_893 <= INNER) ||
						        LA55_893 == IS ||
						        (LA55_893 >= JOIN && LA55_893 <= LIKE) ||
						        LA55_893 == 61 ||
						        LA55_893 == 63 ||
						        (LA55_893 >= NOT && LA55_893 <= NOTEQUAL2) ||
						        LA55_893 == NonQuotedIdentifier ||
						        (LA55_893 >= OR && LA55_893 <= ORDERBY) ||
						        (LA55_893 >= PLUS && LA55_893 <= RPAREN) ||
						        (LA55_893 >= STAR && LA55_893 <= STRCONCAT) ||
						        LA55_893 == 90 ||
						        LA55_893 == 94 ||
						        (LA55_893 >= WHEN && LA55_893 <= WHERE) ||
						        LA55_893 == -1 || LA55_893 == 5 ||
						        (LA55_893 >= 7 && LA55_893 <= 9) ))
						{s = 79;}

	                   	 
	                   	input.Seek(index55_893);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 5 : 
	                   	int LA55_1027 = input.LA(1);
	                   	
	                   	 
	                   	int index55_1027 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_1027 == 61 || LA55_1027 == 65 || LA55_1027 == PLUS) )
	                   	{s = 1;}

	                   	else if ( (LA55_1027 == Integer) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 2;}

	                   	else if ( (LA55_1027 == Real) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 3;}

	                   	else if ( (LA55_1027 == NULL) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 4;}

	                   	else if ( (LA55_1027 == INTERVAL) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 5;}

	                   	else if ( (LA55_1027 == HexLiteral) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 6;}

	                   	else if ( (LA55_1027 == MAccessDateTime) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 7;}

	                   	else if ( (LA55_1027 == Iso8601DateTime) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 8;}

	                   	else if ( (LA55_1027 == OdbcDateTime) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 9;}

	                   	else if ( (LA55_1027 == TIMESTAMP) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 10;}

	                   	else if ( (LA55_1027 == AsciiStringLiteral || LA55_1027 == UnicodeStringLiteral) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 11;}

	                   	else if ( (LA55_1027 == Variable) && (EvaluatePredicate(synpred16_SQSQLGrammar_fragment)) )
	                   	{s = 12;}

	                   	else if ( (LA55_1027 == PLACEHOLDER) && (EvaluatePredicate(synpred17_SQSQLGrammar_fragment)) )
	                   	{s = 13;}

	                   	else if ( (LA55_1027 == SUBSTRING) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 14;}

	                   	else if ( (LA55_1027 == EXTRACT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 15;}

	                   	else if ( (LA55_1027 == COUNT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 16;}

	                   	else if ( (LA55_1027 == NonQuotedIdentifier) )
	                   	{s = 17;}

	                   	else if ( (LA55_1027 == QuotedIdentifier) )
	                   	{s = 18;}

	                   	else if ( (LA55_1027 == LEFT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 19;}

	                   	else if ( (LA55_1027 == RIGHT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 20;}

	                   	else if ( (LA55_1027 == MAX) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 21;}

	                   	else if ( (LA55_1027 == YEAR) )
	                   	{s = 22;}

	                   	else if ( (LA55_1027 == MONTH) )
	                   	{s = 23;}

	                   	else if ( (LA55_1027 == DAY) )
	                   	{s = 24;}

	                   	else if ( (LA55_1027 == HOUR) )
	                   	{s = 25;}

	                   	else if ( (LA55_1027 == MINUTE) )
	                   	{s = 26;}

	                   	else if ( (LA55_1027 == SECOND) )
	                   	{s = 27;}

	                   	else if ( (LA55_1027 == LPAREN) && (EvaluatePredicate(synpred19_SQSQLGrammar_fragment)) )
	                   	{s = 28;}

	                   	else if ( (LA55_1027 == CASE) && (EvaluatePredicate(synpred21_SQSQLGrammar_fragment)) )
	                   	{s = 29;}

	                   	else if ( (LA55_1027 == CAST) && (EvaluatePredicate(synpred22_SQSQLGrammar_fragment)) )
	                   	{s = 30;}

	                   	 
	                   	input.Seek(index55_1027);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 6 : 
	                   	int LA55_1139 = input.LA(1);
	                   	
	                   	 
	                   	int index55_1139 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_1139 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_1139 == 12 ||
						        LA55_1139 == 17 ||
						        LA55_1139 == 19 ||
						        LA55_1139 == 22 ||
						        LA55_1139 == 24 ||
						        (LA55_1139 >= ELSE && LA55_1139 <= ESCAPE) ||
						        (LA55_1139 >= FOR && LA55_1139 <= HAVING) ||
						        (LA55_1139 >= IN && LA55_1139 <= INNER) ||
						        LA55_1139 == IS ||
						        (LA55_1139 >= JOIN && LA55_1139 <= LIKE) ||
						        LA55_1139 == 61 ||
						        LA55_1139 == 63 ||
						        (LA55_1139 >= NOT && LA55_1139 <= NOTEQUAL2) ||
						        LA55_1139 == NonQuotedIdentifier ||
						        (LA55_1139 >= OR && LA55_1139 <= ORDERBY) ||
						        (LA55_1139 >= PLUS && LA55_1139 <= RPAREN) ||
						        (LA55_1139 >= STAR && LA55_1139 <= STRCONCAT) ||
						        LA55_1139 == 90 ||
						        LA55_1139 == 94 ||
						        (LA55_1139 >= WHEN && LA55_1139 <= WHERE) ||
						        LA55_1139 == -1 || LA55_1139 == 5 ||
						        (LA55_1139 >= 7 && LA55_1139 <= 9) ))
						{s = 79;}

	                   	 
	                   	input.Seek(index55_1139);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 7 : 
	                   	int LA55_1267 = input.LA(1);
	                   	
	                   	 
	                   	int index55_1267 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_1267 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_1267 == 12 ||
						        LA55_1267 == 17 ||
						        LA55_1267 == 19 ||
						        LA55_1267 == 22 ||
						        LA55_1267 == 24 ||
						        (LA55_1267 >= ELSE && LA55_1267 <= ESCAPE) ||
						        (LA55_1267 >= FOR && LA55_1267 <= HAVING) ||
						        (LA55_1267 >= IN && LA55_1267 <= INNER) ||
						        LA55_1267 == IS ||
						        (LA55_1267 >= JOIN && LA55_1267 <= LIKE) ||
						        LA55_1267 == 61 ||
						        LA55_1267 == 63 ||
						        (LA55_1267 >= NOT && LA55_1267 <= NOTEQUAL2) ||
						        LA55_1267 == NonQuotedIdentifier ||
						        (LA55_1267 >= OR && LA55_1267 <= ORDERBY) ||
						        (LA55_1267 >= PLUS && LA55_1267 <= RPAREN) ||
						        (LA55_1267 >= STAR && LA55_1267 <= STRCONCAT) ||
						        LA55_1267 == 90 ||
						        LA55_1267 == 94 ||
						        (LA55_1267 >= WHEN && LA55_1267 <= WHERE) ||
						        LA55_1267 == -1 || LA55_1267 == 5 ||
						        (LA55_1267 >= 7 && LA55_1267 <= 9) ))
						{s = 79;}

	                   	 
	                   	input.Seek(index55_1267);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 8 : 
	                   	int LA55_1379 = input.LA(1);
	                   	
	                   	 
	                   	int index55_1379 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_1379 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_1379 == 12 ||
						        LA55_1379 == 17 ||
						        LA55_1379 == 19 ||
						        LA55_1379 == 22 ||
						        LA55_1379 == 24 ||
						        (LA55_1379 >= ELSE && LA55_1379 <= ESCAPE) ||
						        (LA55_1379 >= FOR && LA55_1379 <= HAVING) ||
						        (LA55_1379 >= IN && LA55_1379 <= INNER) ||
						        LA55_1379 == IS ||
						        (LA55_1379 >= JOIN && LA55_1379 <= LIKE) ||
						        LA55_1379 == 61 ||
						        LA55_1379 == 63 ||
						        (LA55_1379 >= NOT && LA55_1379 <= NOTEQUAL2) ||
						        LA55_1379 == NonQuotedIdentifier ||
						        (LA55_1379 >= OR && LA55_1379 <= ORDERBY) ||
						        (LA55_1379 >= PLUS && LA55_1379 <= RPAREN) ||
						        (LA55_1379 >= STAR && LA55_1379 <= STRCONCAT) ||
						        LA55_1379 == 90 ||
						        LA55_1379 == 94 ||
						        (LA55_1379 >= WHEN && LA55_1379 <= WHERE) ||
						        LA55_1379 == -1 || LA55_1379 == 5 ||
						        (LA55_1379 >= 7 && LA55_1379 <= 9) ))
						{s = 79;}

	                   	 
	                   	input.Seek(index55_1379);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 9 : 
	                   	int LA55_2125 = input.LA(1);
	                   	
	                   	 
	                   	int index55_2125 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_2125 == DOT) )
	                   	{s = 37;}

	                   	else if ( (LA55_2125 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_2125 == 24 || LA55_2125 == 63 || LA55_2125 == STAR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 39;}

	                   	else if ( (LA55_2125 == 61 || LA55_2125 == 79 || LA55_2125 == STRCONCAT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 40;}

	                   	else if ( (LA55_2125 == 8 || LA55_2125 == DESC) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 41;}

	                   	else if ( (LA55_2125 == COMMA) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 42;}

	                   	else if ( (LA55_2125 == EOF) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 43;}

	                   	else if ( (LA55_2125 == RPAREN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 44;}

	                   	else if ( (LA55_2125 == HAVING) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 45;}

	                   	else if ( (LA55_2125 == UNION) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 46;}

	                   	else if ( (LA55_2125 == ORDERBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 47;}

	                   	else if ( (LA55_2125 == IS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 48;}

	                   	else if ( (LA55_2125 == NOT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 49;}

	                   	else if ( (LA55_2125 == LIKE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 50;}

	                   	else if ( (LA55_2125 == ESCAPE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 51;}

	                   	else if ( (LA55_2125 == 5) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 52;}

	                   	else if ( (LA55_2125 == OR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 53;}

	                   	else if ( (LA55_2125 == GROUPBY) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 54;}

	                   	else if ( (LA55_2125 == WHERE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 55;}

	                   	else if ( (LA55_2125 == CROSS) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 56;}

	                   	else if ( (LA55_2125 == INNER) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 57;}

	                   	else if ( (LA55_2125 == 38 || LA55_2125 == 53 || LA55_2125 == RIGHT) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 58;}

	                   	else if ( (LA55_2125 == JOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 59;}

	                   	else if ( (LA55_2125 == THEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 60;}

	                   	else if ( (LA55_2125 == BETWEEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 61;}

	                   	else if ( (LA55_2125 == 9) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 62;}

	                   	else if ( (LA55_2125 == NOTEQUAL1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 63;}

	                   	else if ( (LA55_2125 == NOTEQUAL2) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 64;}

	                   	else if ( (LA55_2125 == LESSTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 65;}

	                   	else if ( (LA55_2125 == LESSTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 66;}

	                   	else if ( (LA55_2125 == GREATERTHANOREQUALTO1) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 67;}

	                   	else if ( (LA55_2125 == GREATERTHAN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 68;}

	                   	else if ( (LA55_2125 == ORACLEOUTERJOIN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 69;}

	                   	else if ( (LA55_2125 == IN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 70;}

	                   	else if ( (LA55_2125 == FROM) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 71;}

	                   	else if ( (LA55_2125 == 7) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 72;}

	                   	else if ( (LA55_2125 == NonQuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 73;}

	                   	else if ( (LA55_2125 == QuotedIdentifier) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 74;}

	                   	else if ( (LA55_2125 == FOR) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 75;}

	                   	else if ( (LA55_2125 == WHEN) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 76;}

	                   	else if ( (LA55_2125 == END) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 77;}

	                   	else if ( (LA55_2125 == ELSE) && (EvaluatePredicate(synpred20_SQSQLGrammar_fragment)) )
	                   	{s = 78;}

	                   	 
	                   	input.Seek(index55_2125);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 10 : 
	                   	int LA55_2356 = input.LA(1);
	                   	
	                   	 
	                   	int index55_2356 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_2356 == Integer) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 2;}

	                   	else if ( (LA55_2356 == Real) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 3;}

	                   	else if ( (LA55_2356 == NULL) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 4;}

	                   	else if ( (LA55_2356 == INTERVAL) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 5;}

	                   	else if ( (LA55_2356 == HexLiteral) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 6;}

	                   	else if ( (LA55_2356 == MAccessDateTime) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 7;}

	                   	else if ( (LA55_2356 == Iso8601DateTime) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 8;}

	                   	else if ( (LA55_2356 == OdbcDateTime) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 9;}

	                   	else if ( (LA55_2356 == TIMESTAMP) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 10;}

	                   	else if ( (LA55_2356 == AsciiStringLiteral || LA55_2356 == UnicodeStringLiteral) && (EvaluatePredicate(synpred15_SQSQLGrammar_fragment)) )
	                   	{s = 11;}

	                   	else if ( (LA55_2356 == Variable) && (EvaluatePredicate(synpred16_SQSQLGrammar_fragment)) )
	                   	{s = 12;}

	                   	else if ( (LA55_2356 == PLACEHOLDER) && (EvaluatePredicate(synpred17_SQSQLGrammar_fragment)) )
	                   	{s = 13;}

	                   	else if ( (LA55_2356 == SUBSTRING) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 14;}

	                   	else if ( (LA55_2356 == EXTRACT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 15;}

	                   	else if ( (LA55_2356 == COUNT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 16;}

	                   	else if ( (LA55_2356 == NonQuotedIdentifier) )
	                   	{s = 17;}

	                   	else if ( (LA55_2356 == QuotedIdentifier) )
	                   	{s = 18;}

	                   	else if ( (LA55_2356 == LEFT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 19;}

	                   	else if ( (LA55_2356 == RIGHT) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 20;}

	                   	else if ( (LA55_2356 == MAX) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 21;}

	                   	else if ( (LA55_2356 == YEAR) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 31;}

	                   	else if ( (LA55_2356 == MONTH) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 32;}

	                   	else if ( (LA55_2356 == DAY) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 33;}

	                   	else if ( (LA55_2356 == HOUR) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 34;}

	                   	else if ( (LA55_2356 == MINUTE) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 35;}

	                   	else if ( (LA55_2356 == SECOND) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 36;}

	                   	else if ( (LA55_2356 == LPAREN) && (EvaluatePredicate(synpred19_SQSQLGrammar_fragment)) )
	                   	{s = 28;}

	                   	else if ( (LA55_2356 == CASE) && (EvaluatePredicate(synpred21_SQSQLGrammar_fragment)) )
	                   	{s = 29;}

	                   	else if ( (LA55_2356 == CAST) && (EvaluatePredicate(synpred22_SQSQLGrammar_fragment)) )
	                   	{s = 30;}

	                   	 
	                   	input.Seek(index55_2356);
	                   	if ( s >= 0 ) return s;
	                   	break;
	               	case 11 : 
	                   	int LA55_2472 = input.LA(1);
	                   	
	                   	 
	                   	int index55_2472 = input.Index;
	                   	input.Rewind();
	                   	s = -1;
	                   	if ( (LA55_2472 == LPAREN) && (EvaluatePredicate(synpred18_SQSQLGrammar_fragment)) )
	                   	{s = 38;}

	                   	else if ( (LA55_2472 == 12 ||
						        LA55_2472 == 17 ||
						        LA55_2472 == 19 ||
						        LA55_2472 == 22 ||
						        LA55_2472 == 24 ||
						        (LA55_2472 >= ELSE && LA55_2472 <= ESCAPE) ||
						        (LA55_2472 >= FOR && LA55_2472 <= HAVING) ||
						        (LA55_2472 >= IN && LA55_2472 <= INNER) ||
						        LA55_2472 == IS ||
						        (LA55_2472 >= JOIN && LA55_2472 <= LIKE) ||
						        LA55_2472 == 61 ||
						        LA55_2472 == 63 ||
						        (LA55_2472 >= NOT && LA55_2472 <= NOTEQUAL2) ||
						        LA55_2472 == NonQuotedIdentifier ||
						        (LA55_2472 >= OR && LA55_2472 <= ORDERBY) ||
						        (LA55_2472 >= PLUS && LA55_2472 <= RPAREN) ||
						        (LA55_2472 >= STAR && LA55_2472 <= STRCONCAT) ||
						        LA55_2472 == 90 ||
						        LA55_2472 == 94 ||
						        (LA55_2472 >= WHEN && LA55_2472 <= WHERE) ||
						        LA55_2472 == -1 || LA55_2472 == 5 ||
						        (LA55_2472 >= 7 && LA55_2472 <= 9) ))
						{s = 79;}

	                   	 
	                   	input.Seek(index55_2472);
	                   	if ( s >= 0 ) return s;
	                   	break;
	        }
	        if (state.backtracking > 0) {state.failed = true; return -1;}
	        NoViableAltException nvae55 =
	            new NoViableAltException(dfa.Description, 55, _s, input);
	        dfa.Error(nvae55);
	        throw nvae55;
	    }
}
}
