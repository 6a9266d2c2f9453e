#pragma warning disable 168, 219
#pragma warning disable 162
using System;
using Antlr.Runtime;
using System.Collections.Generic;
using DrasaLio.DataDictionary;

namespace DrasaLio.SQLServices
{
	[System.CodeDom.Compiler.GeneratedCode("ANTLR", "null")]
	[System.CLSCompliant(false)]
	public partial class SQSQLGrammarParser : Parser 
	{
		public const int EOF=-1;
		public const int ALL=4;
		public const int AND=5;
		public const int ANY=6;
		public const int AS=7;
		public const int ASC=8;
		public const int ASSIGNEQUAL=9;
		public const int AsciiStringLiteral=10;
		public const int AsciiStringRun=11;
		public const int BETWEEN=12;
		public const int BY=13;
		public const int CASE=14;
		public const int CAST=15;
		public const int COLON=16;
		public const int COMMA=17;
		public const int COUNT=18;
		public const int CROSS=19;
		public const int DAY=20;
		public const int DEFAULT=21;
		public const int DESC=22;
		public const int DISTINCT=23;
		public const int DIVIDE=24;
		public const int DOT=25;
		public const int DOT_STAR=26;
		public const int DateFragment=27;
		public const int Digit=28;
		public const int ELSE=29;
		public const int END=30;
		public const int ESCAPE=31;
		public const int EXEC=32;
		public const int EXISTS=33;
		public const int EXTRACT=34;
		public const int Exponent=35;
		public const int FOR=36;
		public const int FROM=37;
		public const int FULL=38;
		public const int GREATERTHAN=39;
		public const int GREATERTHANOREQUALTO1=40;
		public const int GROUPBY=41;
		public const int HAVING=42;
		public const int HOUR=43;
		public const int HexLiteral=44;
		public const int IN=45;
		public const int INNER=46;
		public const int INTERVAL=47;
		public const int INTO=48;
		public const int IS=49;
		public const int Integer=50;
		public const int Iso8601DateTime=51;
		public const int JOIN=52;
		public const int LEFT=53;
		public const int LESSTHAN=54;
		public const int LESSTHANOREQUALTO1=55;
		public const int LIKE=56;
		public const int LPAREN=57;
		public const int Letter=58;
		public const int MAX=59;
		public const int MAccessDateTime=60;
		public const int MINUS=61;
		public const int MINUTE=62;
		public const int MOD=63;
		public const int MONTH=64;
		public const int NOT=65;
		public const int NOTEQUAL1=66;
		public const int NOTEQUAL2=67;
		public const int NULL=68;
		public const int NonQuotedIdentifier=69;
		public const int Number=70;
		public const int ON=71;
		public const int OR=72;
		public const int ORACLEOUTERJOIN=73;
		public const int ORDERBY=74;
		public const int OUTER=75;
		public const int OdbcDateTime=76;
		public const int PERCENT=77;
		public const int PLACEHOLDER=78;
		public const int PLUS=79;
		public const int QuotedIdentifier=80;
		public const int RIGHT=81;
		public const int RPAREN=82;
		public const int Real=83;
		public const int SECOND=84;
		public const int SELECT=85;
		public const int SOME=86;
		public const int STAR=87;
		public const int STRCONCAT=88;
		public const int SUBSTRING=89;
		public const int THEN=90;
		public const int TIMESTAMP=91;
		public const int TOP=92;
		public const int TimeFragment=93;
		public const int UNION=94;
		public const int UNIQUE=95;
		public const int UnicodeStringLiteral=96;
		public const int UnicodeStringRun=97;
		public const int Variable=98;
		public const int WHEN=99;
		public const int WHERE=100;
		public const int Whitespace=101;
		public const int WordTail=102;
		public const int YEAR=103;

	    private IDataDictionary _datadictionary;

	    private DFA55 dfa55;

	    public SQSQLGrammarParser( ITokenStream input )
			: this(input, new RecognizerSharedState()) {
		}

		public SQSQLGrammarParser( ITokenStream input, RecognizerSharedState state )
			: base(input, state) {
		}
		

		public override string[] TokenNames {
			get { return SQSQLGrammarParser.tokenNames; }
		}

		public override string GrammarFileName {
			get { return "C:\\hr.net\\DrasaLio\\DrasaLio\\SQLServices\\Grammars\\SQSQLGrammar.g"; }
		}

	    
		public override void ReportError(RecognitionException e)
		{
		    throw new RecognitionException(e.Message, e);
		}

	    [GrammarRule("statement")]
	    public SQLStatement statement(IDataDictionary datadictionary)
	    {
	    	SQLStatement result = null;
	    	
	    	SQLStatement s1 = null;

	        this._datadictionary = datadictionary;

	        try 
	    	{
	    	    // SQSQLGrammar.g:142:24: ( s1= selectStatement EOF )
	    	    // SQSQLGrammar.g:143:2: s1= selectStatement EOF
	    	    {
	    	    	PushFollow(Follow._selectStatement_in_statement85);
	    	    	s1 = selectStatement();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	Match(input,EOF,Follow._EOF_in_statement87); if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  result = s1; 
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


	    // $ANTLR start "selectStatement"
	    // SQSQLGrammar.g:146:1: selectStatement returns [SQLStatement result] : (q1= queryExpression |sp1= storedProcExpression );
	    [GrammarRule("selectStatement")]
	    private SQLStatement selectStatement()
	    {
	    	SQLStatement result = null;
	    	
	    	SQLStatement q1 = null;

	    	SQLStatement sp1 = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:147:2: (q1= queryExpression |sp1= storedProcExpression )
	    	    int alt1 = 2;
	    	    int LA1_0 = input.LA(1);

	    	    if ( (LA1_0 == LPAREN || LA1_0 == SELECT) )
	    	    {
	    	        alt1 = 1;
	    	    }
	    	    else if ( (LA1_0 == EXEC) )
	    	    {
	    	        alt1 = 2;
	    	    }
	    	    else 
	    	    {
	    	        if ( state.backtracking > 0 ) {state.failed = true; return result;}
	    	        NoViableAltException nvae_d1s0 =
	    	            new NoViableAltException("", 1, 0, input);

	    	        throw nvae_d1s0;
	    	    }
	    	    switch (alt1) 
	    	    {
	    	        case 1 :
	    	            // SQSQLGrammar.g:148:2: q1= queryExpression
	    	            {
	    	            	PushFollow(Follow._queryExpression_in_selectStatement107);
	    	            	q1 = queryExpression();
	    	            	PopFollow();

	    	            	if (state.failed) return result;
	    	            	if ( state.backtracking == 0 ) 
	    	            	{
	    	            	  result = q1; 
	    	            	}

	    	            }
	    	            break;
	    	        case 2 :
	    	            // SQSQLGrammar.g:149:4: sp1= storedProcExpression
	    	            {
	    	            	PushFollow(Follow._storedProcExpression_in_selectStatement121);
	    	            	sp1 = storedProcExpression();
	    	            	PopFollow();

	    	            	if (state.failed) return result;
	    	            	if ( state.backtracking == 0 ) 
	    	            	{
	    	            	  result = sp1; 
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
	    // $ANTLR end "selectStatement"


	    // $ANTLR start "queryExpression"
	    // SQSQLGrammar.g:152:1: queryExpression returns [SQLStatement result] : q1= subQueryExpression (u= unionOperator q2= subQueryExpression )* ( orderByClause )? ;
	    [GrammarRule("queryExpression")]
	    private SQLStatement queryExpression()
	    {
	    	SQLStatement result = null;
	    	
	    	IQueryExpression q1 = null;

	    	IQueryExpression q2 = null;

	    	ParserRuleReturnScope<IToken> u = null;

	    	OrderByClause orderByClause2 = null;


	        SQLStatement s1 = new SQLStatement(this._datadictionary);

	    	try 
	    	{
	    	    // SQSQLGrammar.g:157:2: (q1= subQueryExpression (u= unionOperator q2= subQueryExpression )* ( orderByClause )? )
	    	    // SQSQLGrammar.g:158:2: q1= subQueryExpression (u= unionOperator q2= subQueryExpression )* ( orderByClause )?
	    	    {
	    	    	PushFollow(Follow._subQueryExpression_in_queryExpression148);
	    	    	q1 = subQueryExpression();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    		s1.QueryExpressions.Add(q1);
	    	    	}
	    	    	// SQSQLGrammar.g:159:2: (u= unionOperator q2= subQueryExpression )*
	    	    	do 
	    	    	{
	    	    	    int alt2 = 2;
	    	    	    int LA2_0 = input.LA(1);

	    	    	    if ( (LA2_0 == UNION) )
	    	    	    {
	    	    	        alt2 = 1;
	    	    	    }


	    	    	    switch (alt2) 
	    	    		{
	    	    			case 1 :
	    	    			    // SQSQLGrammar.g:160:4: u= unionOperator q2= subQueryExpression
	    	    			    {
	    	    			    	PushFollow(Follow._unionOperator_in_queryExpression156);
	    	    			    	u = unionOperator();
	    	    			    	PopFollow();

	    	    			    	if (state.failed) return result;
	    	    			    	PushFollow(Follow._subQueryExpression_in_queryExpression160);
	    	    			    	q2 = subQueryExpression();
	    	    			    	PopFollow();

	    	    			    	if (state.failed) return result;
	    	    			    	if ( state.backtracking == 0 ) 
	    	    			    	{
	    	    			    	  
	    	    			    	  	IQueryExpression query = q2;
	    	    			    	  	
	    	    			    	  	query.UnionOperator = UnionType.FromString(((u != null) ? input.ToString(u.Start,u.Stop) : null));
	    	    			    	  	
	    	    			    	  
	    	    			    	  	s1.QueryExpressions.Add(query);
	    	    			    	}

	    	    			    }
	    	    			    break;

	    	    			default:
	    	    			    goto loop2;
	    	    	    }
	    	    	} while (true);

	    	    	loop2:
	    	    		;	// Stops C# compiler whinging that label 'loop2' has no statements

	    	    	// SQSQLGrammar.g:168:2: ( orderByClause )?
	    	    	int alt3 = 2;
	    	    	int LA3_0 = input.LA(1);

	    	    	if ( (LA3_0 == ORDERBY) )
	    	    	{
	    	    	    alt3 = 1;
	    	    	}
	    	    	switch (alt3) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:169:4: orderByClause
	    	    	        {
	    	    	        	PushFollow(Follow._orderByClause_in_queryExpression173);
	    	    	        	orderByClause2 = orderByClause();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  s1.OrderBy = orderByClause2;
	    	    	  result = s1; 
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
	    // $ANTLR end "queryExpression"


	    // $ANTLR start "storedProcExpression"
	    // SQSQLGrammar.g:172:1: storedProcExpression returns [SQLStatement result] : e1= execExpression ;
	    [GrammarRule("storedProcExpression")]
	    private SQLStatement storedProcExpression()
	    {
	    	SQLStatement result = null;
	    	
	    	IQueryExpression e1 = null;


	        SQLStatement s1 = new SQLStatement(this._datadictionary);

	    	try 
	    	{
	    	    // SQSQLGrammar.g:177:2: (e1= execExpression )
	    	    // SQSQLGrammar.g:178:2: e1= execExpression
	    	    {
	    	    	PushFollow(Follow._execExpression_in_storedProcExpression204);
	    	    	e1 = execExpression();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  s1.QueryExpressions.Add(e1);
	    	    	  result = s1;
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
	    // $ANTLR end "storedProcExpression"


	    // $ANTLR start "execExpression"
	    // SQSQLGrammar.g:183:1: execExpression returns [IQueryExpression result] : EXEC d1= dbObject[true] ( selectItem )? ( COMMA selectItem )* ;
	    [GrammarRule("execExpression")]
	    private IQueryExpression execExpression()
	    {
	    	IQueryExpression result = null;
	    	
	    	ParserRuleReturnScope<IToken> d1 = null;

	    	IExpression selectItem3 = null;

	    	IExpression selectItem4 = null;


	        StoredProcedureExpression s1 = new StoredProcedureExpression();

	    	try 
	    	{
	    	    // SQSQLGrammar.g:190:2: EXEC d1= dbObject[true] ( selectItem )? ( COMMA selectItem )*
	    	    {
	    	    	Match(input,EXEC,Follow._EXEC_in_execExpression228); if (state.failed) return result;
	    	    	PushFollow(Follow._dbObject_in_execExpression230);
	    	    	d1 = dbObject(true);
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  s1.StoredProcedureName = ((d1 != null) ? ((SQSQLGrammarParser.dbObject_return)d1).result : null);
	    	    	}
	    	    	// SQSQLGrammar.g:192:2: ( selectItem )?
	    	    	int alt5 = 2;
	    	    	int LA5_0 = input.LA(1);

	    	    	if ( (LA5_0 == AsciiStringLiteral || (LA5_0 >= CASE && LA5_0 <= CAST) || LA5_0 == COUNT || LA5_0 == DAY || LA5_0 == EXTRACT || (LA5_0 >= HOUR && LA5_0 <= HexLiteral) || LA5_0 == INTERVAL || (LA5_0 >= Integer && LA5_0 <= Iso8601DateTime) || LA5_0 == LEFT || LA5_0 == LPAREN || (LA5_0 >= MAX && LA5_0 <= MINUTE) || (LA5_0 >= MONTH && LA5_0 <= NOT) || (LA5_0 >= NULL && LA5_0 <= NonQuotedIdentifier) || LA5_0 == OdbcDateTime || (LA5_0 >= PLACEHOLDER && LA5_0 <= RIGHT) || (LA5_0 >= Real && LA5_0 <= SECOND) || LA5_0 == STAR || LA5_0 == SUBSTRING || LA5_0 == TIMESTAMP || LA5_0 == UnicodeStringLiteral || LA5_0 == Variable || LA5_0 == YEAR) )
	    	    	{
	    	    	    alt5 = 1;
	    	    	}
	    	    	switch (alt5) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:193:4: selectItem
	    	    	        {
	    	    	        	PushFollow(Follow._selectItem_in_execExpression240);
	    	    	        	selectItem3 = selectItem();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;
	    	    	        	if ( state.backtracking == 0 ) 
	    	    	        	{
	    	    	        	  s1.ArgumentList.Add(selectItem3);
	    	    	        	}

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	// SQSQLGrammar.g:194:4: ( COMMA selectItem )*
	    	    	do 
	    	    	{
	    	    	    int alt4 = 2;
	    	    	    int LA4_0 = input.LA(1);

	    	    	    if ( (LA4_0 == COMMA) )
	    	    	    {
	    	    	        alt4 = 1;
	    	    	    }


	    	    	    switch (alt4) 
	    	    		{
	    	    			case 1 :
	    	    			    // SQSQLGrammar.g:195:6: COMMA selectItem
	    	    			    {
	    	    			    	Match(input,COMMA,Follow._COMMA_in_execExpression250); if (state.failed) return result;
	    	    			    	PushFollow(Follow._selectItem_in_execExpression254);
	    	    			    	selectItem4 = selectItem();
	    	    			    	PopFollow();

	    	    			    	if (state.failed) return result;
	    	    			    	if ( state.backtracking == 0 ) 
	    	    			    	{
	    	    			    	  s1.ArgumentList.Add(selectItem4);
	    	    			    	}

	    	    			    }
	    	    			    break;

	    	    			default:
	    	    			    goto loop4;
	    	    	    }
	    	    	} while (true);

	    	    	loop4:
	    	    		;	// Stops C# compiler whinging that label 'loop4' has no statements

	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  result = s1; 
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
	    // $ANTLR end "execExpression"


	    // $ANTLR start "subQueryExpression"
	    // SQSQLGrammar.g:205:1: subQueryExpression returns [IQueryExpression result] : ( querySpecification | LPAREN subQ1= queryExpression RPAREN );
	    [GrammarRule("subQueryExpression")]
	    private IQueryExpression subQueryExpression()
	    {
	    	IQueryExpression result = null;
	    	
	    	QueryExpression querySpecification5 = null;

	    	SQLStatement subQ1 = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:206:2: ( querySpecification | LPAREN subQ1= queryExpression RPAREN )
	    	    int alt6 = 2;
	    	    int LA6_0 = input.LA(1);

	    	    if ( (LA6_0 == SELECT) )
	    	    {
	    	        alt6 = 1;
	    	    }
	    	    else if ( (LA6_0 == LPAREN) )
	    	    {
	    	        alt6 = 2;
	    	    }
	    	    else 
	    	    {
	    	        if ( state.backtracking > 0 ) {state.failed = true; return result;}
	    	        NoViableAltException nvae_d6s0 =
	    	            new NoViableAltException("", 6, 0, input);

	    	        throw nvae_d6s0;
	    	    }
	    	    switch (alt6) 
	    	    {
	    	        case 1 :
	    	            // SQSQLGrammar.g:207:2: querySpecification
	    	            {
	    	            	PushFollow(Follow._querySpecification_in_subQueryExpression278);
	    	            	querySpecification5 = querySpecification();
	    	            	PopFollow();

	    	            	if (state.failed) return result;
	    	            	if ( state.backtracking == 0 ) 
	    	            	{
	    	            	  result = querySpecification5;
	    	            	}

	    	            }
	    	            break;
	    	        case 2 :
	    	            // SQSQLGrammar.g:208:4: LPAREN subQ1= queryExpression RPAREN
	    	            {
	    	            	Match(input,LPAREN,Follow._LPAREN_in_subQueryExpression285); if (state.failed) return result;
	    	            	PushFollow(Follow._queryExpression_in_subQueryExpression287);
	    	            	subQ1 = queryExpression();
	    	            	PopFollow();

	    	            	if (state.failed) return result;
	    	            	Match(input,RPAREN,Follow._RPAREN_in_subQueryExpression289); if (state.failed) return result;
	    	            	if ( state.backtracking == 0 ) 
	    	            	{
	    	            	  result = subQ1; 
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
	    // $ANTLR end "subQueryExpression"


	    // $ANTLR start "querySpecification"
	    // SQSQLGrammar.g:215:1: querySpecification returns [QueryExpression result] : s1= selectClause f1= fromClause (w1= whereClause )? ( groupByClause (h1= havingClause )? )? ;
	    [GrammarRule("querySpecification")]
	    private QueryExpression querySpecification()
	    {
	    	QueryExpression result = null;
	    	
	    	SelectClause s1 = null;

	    	FromClause f1 = null;

	    	WhereClause w1 = null;

	    	GroupByClause groupByClause6 = null;

	    	HavingClause h1 = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:216:2: (s1= selectClause f1= fromClause (w1= whereClause )? ( groupByClause (h1= havingClause )? )? )
	    	    // SQSQLGrammar.g:217:2: s1= selectClause f1= fromClause (w1= whereClause )? ( groupByClause (h1= havingClause )? )?
	    	    {
	    	    	PushFollow(Follow._selectClause_in_querySpecification306);
	    	    	s1 = selectClause();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	PushFollow(Follow._fromClause_in_querySpecification308);
	    	    	f1 = fromClause();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	// SQSQLGrammar.g:218:2: (w1= whereClause )?
	    	    	int alt7 = 2;
	    	    	int LA7_0 = input.LA(1);

	    	    	if ( (LA7_0 == WHERE) )
	    	    	{
	    	    	    alt7 = 1;
	    	    	}
	    	    	switch (alt7) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:219:4: w1= whereClause
	    	    	        {
	    	    	        	PushFollow(Follow._whereClause_in_querySpecification311);
	    	    	        	w1 = whereClause();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	// SQSQLGrammar.g:221:2: ( groupByClause (h1= havingClause )? )?
	    	    	int alt9 = 2;
	    	    	int LA9_0 = input.LA(1);

	    	    	if ( (LA9_0 == GROUPBY) )
	    	    	{
	    	    	    alt9 = 1;
	    	    	}
	    	    	switch (alt9) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:222:4: groupByClause (h1= havingClause )?
	    	    	        {
	    	    	        	PushFollow(Follow._groupByClause_in_querySpecification316);
	    	    	        	groupByClause6 = groupByClause();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;
	    	    	        	// SQSQLGrammar.g:222:18: (h1= havingClause )?
	    	    	        	int alt8 = 2;
	    	    	        	int LA8_0 = input.LA(1);

	    	    	        	if ( (LA8_0 == HAVING) )
	    	    	        	{
	    	    	        	    alt8 = 1;
	    	    	        	}
	    	    	        	switch (alt8) 
	    	    	        	{
	    	    	        	    case 1 :
	    	    	        	        // SQSQLGrammar.g:223:6: h1= havingClause
	    	    	        	        {
	    	    	        	        	PushFollow(Follow._havingClause_in_querySpecification319);
	    	    	        	        	h1 = havingClause();
	    	    	        	        	PopFollow();

	    	    	        	        	if (state.failed) return result;

	    	    	        	        }
	    	    	        	        break;

	    	    	        	}


	    	    	        }
	    	    	        break;

	    	    	}

	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  
	    	    	  		result = new QueryExpression();
	    	    	  		result.Select = s1;
	    	    	  		result.From = f1; 
	    	    	  		result.Where = w1; 
	    	    	  		result.GroupBy = groupByClause6; 
	    	    	  		result.Having = h1;
	    	    	  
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
	    // $ANTLR end "querySpecification"


	    // $ANTLR start "selectClause"
	    // SQSQLGrammar.g:232:1: selectClause returns [SelectClause result] : SELECT ( selectModifier )? ( topClause )? s1= selectList ;
	    [GrammarRule("selectClause")]
	    private SelectClause selectClause()
	    {
	    	SelectClause result = null;
	    	
	    	ParserRuleReturnScope<IToken> s1 = null;

	    	TopClause topClause7 = null;

	    	System.Collections.Generic.List<IExpression> s2 = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:233:2: ( SELECT ( selectModifier )? ( topClause )? s1= selectList )
	    	    // SQSQLGrammar.g:234:2: SELECT ( selectModifier )? ( topClause )? s1= selectList
	    	    {
	    	    	Match(input,SELECT,Follow._SELECT_in_selectClause344); if (state.failed) return result;
	    	    	// SQSQLGrammar.g:235:2: ( selectModifier )?
	    	    	int alt10 = 2;
	    	    	int LA10_0 = input.LA(1);

	    	    	if ( (LA10_0 == ALL || LA10_0 == DISTINCT || LA10_0 == UNIQUE) )
	    	    	{
	    	    	    alt10 = 1;
	    	    	}
	    	    	switch (alt10) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:236:4: selectModifier
	    	    	        {
	    	    	        	PushFollow(Follow._selectModifier_in_selectClause348);
	    	    	        	s1 = selectModifier();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	// SQSQLGrammar.g:238:2: ( topClause )?
	    	    	int alt11 = 2;
	    	    	int LA11_0 = input.LA(1);

	    	    	if ( (LA11_0 == TOP) )
	    	    	{
	    	    	    alt11 = 1;
	    	    	}
	    	    	switch (alt11) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:239:4: topClause
	    	    	        {
	    	    	        	PushFollow(Follow._topClause_in_selectClause351);
	    	    	        	topClause7 = topClause();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	PushFollow(Follow._selectList_in_selectClause354);
	    	    	s2 = selectList();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  
	    	    	  	 SelectModifierType modifierType = String.IsNullOrEmpty(((s1 != null) ? input.ToString(s1.Start,s1.Stop) : null)) ? (SelectModifierType)null : 
	    	    	  	 	SelectModifierType.FromString(((s1 != null) ? input.ToString(s1.Start,s1.Stop) : null));
	    	    	  	 result = new SelectClause(topClause7, modifierType, s2);
	    	    	  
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
	    // $ANTLR end "selectClause"


	    // $ANTLR start "selectModifier"
	    // SQSQLGrammar.g:246:1: selectModifier : ( ALL | DISTINCT | UNIQUE );
	    [GrammarRule("selectModifier")]
	    private ParserRuleReturnScope<IToken> selectModifier()
	    {
	    	ParserRuleReturnScope<IToken> result = new ParserRuleReturnScope<IToken>();
	    	result.Start = input.LT(1);

	    	try 
	    	{
	    	    // SQSQLGrammar.g:247:2: ( ALL | DISTINCT | UNIQUE )
	    	    {
	    	    	if ( input.LA(1) == ALL || input.LA(1) == DISTINCT || input.LA(1) == UNIQUE ) 
	    	    	{
	    	    	    input.Consume();
	    	    	    state.errorRecovery = false;state.failed = false;
	    	    	}
	    	    	else 
	    	    	{
	    	    	    if ( state.backtracking > 0 ) {state.failed = true; return result;}
	    	    	    MismatchedSetException mse = new MismatchedSetException(null,input);
	    	    	    throw mse;
	    	    	}


	    	    }

	            result.Stop = input.LT(-1);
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
	    // $ANTLR end "selectModifier"


	    // $ANTLR start "topClause"
	    // SQSQLGrammar.g:258:1: topClause returns [TopClause result] : TOP val= Integer ( PERCENT )? ;
	    [GrammarRule("topClause")]
	    private TopClause topClause()
	    {
	    	TopClause result = null;
	    	
	    	IToken val = null;
	    	IToken perStr = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:259:2: ( TOP val= Integer ( PERCENT )? )
	    	    // SQSQLGrammar.g:260:2: TOP val= Integer ( PERCENT )?
	    	    {
	    	    	Match(input,TOP,Follow._TOP_in_topClause393); if (state.failed) return result;
	    	    	val = (IToken)Match(input,Integer,Follow._Integer_in_topClause395); if (state.failed) return result;
	    	    	// SQSQLGrammar.g:261:2: ( PERCENT )?
	    	    	int alt12 = 2;
	    	    	int LA12_0 = input.LA(1);

	    	    	if ( (LA12_0 == PERCENT) )
	    	    	{
	    	    	    alt12 = 1;
	    	    	}
	    	    	switch (alt12) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:262:4: PERCENT
	    	    	        {
	    	    	        	perStr = (IToken)Match(input,PERCENT,Follow._PERCENT_in_topClause397); if (state.failed) return result;

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  result = new TopClause(val!=null? val.Text : null, !String.IsNullOrEmpty(perStr!=null? perStr.Text : null)); 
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
	    // $ANTLR end "topClause"


	    // $ANTLR start "whereClause"
	    // SQSQLGrammar.g:268:1: whereClause returns [WhereClause result] : WHERE search= searchCondition ;
	    [GrammarRule("whereClause")]
	    private WhereClause whereClause()
	    {
	    	WhereClause result = null;
	    	
	    	IPredicate search = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:269:2: ( WHERE search= searchCondition )
	    	    // SQSQLGrammar.g:270:2: WHERE search= searchCondition
	    	    {
	    	    	Match(input,WHERE,Follow._WHERE_in_whereClause417); if (state.failed) return result;
	    	    	PushFollow(Follow._searchCondition_in_whereClause419);
	    	    	search = searchCondition();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  result = new WhereClause(search); 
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
	    // $ANTLR end "whereClause"


	    // $ANTLR start "orderByClause"
	    // SQSQLGrammar.g:275:1: orderByClause returns [OrderByClause result] : ORDERBY o1= orderExpression ( COMMA o2= orderExpression )* ;
	    [GrammarRule("orderByClause")]
	    private OrderByClause orderByClause()
	    {
	    	OrderByClause result = null;
	    	
	    	OrderExpression o1 = null;

	    	OrderExpression o2 = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:276:2: ( ORDERBY o1= orderExpression ( COMMA o2= orderExpression )* )
	    	    // SQSQLGrammar.g:277:2: ORDERBY o1= orderExpression ( COMMA o2= orderExpression )*
	    	    {
	    	    	Match(input,ORDERBY,Follow._ORDERBY_in_orderByClause438); if (state.failed) return result;
	    	    	PushFollow(Follow._orderExpression_in_orderByClause442);
	    	    	o1 = orderExpression();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  
	    	    	  		result = new OrderByClause();
	    	    	  		result.OrderExpressions.Add(o1);
	    	    	  
	    	    	}
	    	    	// SQSQLGrammar.g:281:2: ( COMMA o2= orderExpression )*
	    	    	do 
	    	    	{
	    	    	    int alt13 = 2;
	    	    	    int LA13_0 = input.LA(1);

	    	    	    if ( (LA13_0 == COMMA) )
	    	    	    {
	    	    	        alt13 = 1;
	    	    	    }


	    	    	    switch (alt13) 
	    	    		{
	    	    			case 1 :
	    	    			    // SQSQLGrammar.g:282:4: COMMA o2= orderExpression
	    	    			    {
	    	    			    	Match(input,COMMA,Follow._COMMA_in_orderByClause452); if (state.failed) return result;
	    	    			    	PushFollow(Follow._orderExpression_in_orderByClause456);
	    	    			    	o2 = orderExpression();
	    	    			    	PopFollow();

	    	    			    	if (state.failed) return result;
	    	    			    	if ( state.backtracking == 0 ) 
	    	    			    	{
	    	    			    	  result.OrderExpressions.Add(o2); 
	    	    			    	}

	    	    			    }
	    	    			    break;

	    	    			default:
	    	    			    goto loop13;
	    	    	    }
	    	    	} while (true);

	    	    	loop13:
	    	    		;	// Stops C# compiler whinging that label 'loop13' has no statements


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
	    // $ANTLR end "orderByClause"


	    // $ANTLR start "orderExpression"
	    // SQSQLGrammar.g:289:1: orderExpression returns [OrderExpression result] : e= expression (d= orderDirection )? ;
	    [GrammarRule("orderExpression")]
	    private OrderExpression orderExpression()
	    {
	    	OrderExpression result = null;
	    	
	    	ParserRuleReturnScope<IToken> d = null;

	    	IExpression e = null;


	    	try 
	    	{
	    	    // SQSQLGrammar.g:290:2: (e= expression (d= orderDirection )? )
	    	    // SQSQLGrammar.g:291:2: e= expression (d= orderDirection )?
	    	    {
	    	    	PushFollow(Follow._expression_in_orderExpression475);
	    	    	e = expression();
	    	    	PopFollow();

	    	    	if (state.failed) return result;
	    	    	// SQSQLGrammar.g:292:2: (d= orderDirection )?
	    	    	int alt14 = 2;
	    	    	int LA14_0 = input.LA(1);

	    	    	if ( (LA14_0 == ASC || LA14_0 == DESC) )
	    	    	{
	    	    	    alt14 = 1;
	    	    	}
	    	    	switch (alt14) 
	    	    	{
	    	    	    case 1 :
	    	    	        // SQSQLGrammar.g:293:4: d= orderDirection
	    	    	        {
	    	    	        	PushFollow(Follow._orderDirection_in_orderExpression479);
	    	    	        	d = orderDirection();
	    	    	        	PopFollow();

	    	    	        	if (state.failed) return result;

	    	    	        }
	    	    	        break;

	    	    	}

	    	    	if ( state.backtracking == 0 ) 
	    	    	{
	    	    	  result = new OrderExpression(e, String.IsNullOrEmpty(((d != null) ? input.ToString(d.Start,d.Stop) : null)) ? OrderType.ASC : OrderType.FromString(((d != null) ? input.ToString(d.Start,d.Stop) : null))); 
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
	    // $ANTLR end "orderExpression"


	    // $ANTLR start "orderDirection"
	    // SQSQLGrammar.g:299:1: orderDirection : ( ASC | DESC );
	    [GrammarRule("orderDirection")]
	    private ParserRuleReturnScope<IToken> orderDirection()
	    {
	    	ParserRuleReturnScope<IToken> result = new ParserRuleReturnScope<IToken>();
	    	result.Start = input.LT(1);

	    	try 
	    	{
	    	    // SQSQLGrammar.g:300:2: ( ASC | DESC )
	    	    {
	    	    	IToken set17 = input.LT(1);

	    	    	if ( input.LA(1) == ASC || input.LA(1) == DESC ) 
	    	    	{
	    	    	    input.Consume();
	    	    	    state.errorRecovery = false;state.failed = false;
	    	    	}
	    	    	else 
	    	    	{
	    	    	    if ( state.backtracking > 0 ) {state.failed = true; return result;}
	    	    	    MismatchedSetException mse = new MismatchedSetException(null,input);
	    	    	    throw mse;
	    	    	}


	    	    }

	            result.Stop = input.LT(-1);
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
	    // $ANTLR end "orderDirection"
	}
}
