// $ANTLR 3.4 SQLServices/Grammars/SQExpressionGrammar.g

#pragma warning disable 168, 219
#pragma warning disable 162

namespace DrasaLio.SQLServices {
using System.Collections.Generic;
using System;

using Antlr.Runtime;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "3.4")]
[System.CLSCompliant(false)]
public class SQExpressionGrammarParser : Parser
{
    internal static readonly string[] tokenNames = new string[] {
        "<invalid>", "<EOR>", "<DOWN>", "<UP>", "ALL", "AND", "ANY", "AS", "ASC", "ASSIGNEQUAL", "AsciiStringLiteral", "AsciiStringRun", "BETWEEN", "BY", "CASE", "CAST", "COLON", "COMMA", "COUNT", "CROSS", "DAY", "DEFAULT", "DESC", "DISTINCT", "DIVIDE", "DOT", "DOT_STAR", "DateFragment", "Digit", "ELSE", "END", "ESCAPE", "EXEC", "EXISTS", "EXTRACT", "Exponent", "FOR", "FROM", "FULL", "GREATERTHAN", "GREATERTHANOREQUALTO1", "GROUPBY", "HAVING", "HOUR", "HexLiteral", "IN", "INNER", "INTERVAL", "INTO", "IS", "Integer", "Iso8601DateTime", "JOIN", "LEFT", "LESSTHAN", "LESSTHANOREQUALTO1", "LIKE", "LPAREN", "Letter", "MAX", "MAccessDateTime", "MINUS", "MINUTE", "MOD", "MONTH", "NOT", "NOTEQUAL1", "NOTEQUAL2", "NULL", "NonQuotedIdentifier", "Number", "ON", "OR", "ORACLEOUTERJOIN", "ORDERBY", "OUTER", "OdbcDateTime", "PERCENT", "PLACEHOLDER", "PLUS", "QuotedIdentifier", "RIGHT", "RPAREN", "Real", "SECOND", "SELECT", "SOME", "STAR", "STRCONCAT", "SUBSTRING", "THEN", "TIMESTAMP", "TOP", "TimeFragment", "UNION", "UNIQUE", "UnicodeStringLiteral", "UnicodeStringRun", "Variable", "WHEN", "WHERE", "Whitespace", "WordTail", "YEAR"
    };

    public const int EOF = -1;
    public const int ALL = 4;
    public const int AND = 5;
    public const int ANY = 6;
    public const int AS = 7;
    public const int ASC = 8;
    public const int ASSIGNEQUAL = 9;
    public const int AsciiStringLiteral = 10;
    public const int AsciiStringRun = 11;
    public const int BETWEEN = 12;
    public const int BY = 13;
    public const int CASE = 14;
    public const int CAST = 15;
    public const int COLON = 16;
    public const int COMMA = 17;
    public const int COUNT = 18;
    public const int CROSS = 19;
    public const int DAY = 20;
    public const int DEFAULT = 21;
    public const int DESC = 22;
    public const int DISTINCT = 23;
    public const int DIVIDE = 24;
    public const int DOT = 25;
    public const int DOT_STAR = 26;
    public const int DateFragment = 27;
    public const int Digit = 28;
    public const int ELSE = 29;
    public const int END = 30;
    public const int ESCAPE = 31;
    public const int EXEC = 32;
    public const int EXISTS = 33;
    public const int EXTRACT = 34;
    public const int Exponent = 35;
    public const int FOR = 36;
    public const int FROM = 37;
    public const int FULL = 38;
    public const int GREATERTHAN = 39;
    public const int GREATERTHANOREQUALTO1 = 40;
    public const int GROUPBY = 41;
    public const int HAVING = 42;
    public const int HOUR = 43;
    public const int HexLiteral = 44;
    public const int IN = 45;
    public const int INNER = 46;
    public const int INTERVAL = 47;
    public const int INTO = 48;
    public const int IS = 49;
    public const int Integer = 50;
    public const int Iso8601DateTime = 51;
    public const int JOIN = 52;
    public const int LEFT = 53;
    public const int LESSTHAN = 54;
    public const int LESSTHANOREQUALTO1 = 55;
    public const int LIKE = 56;
    public const int LPAREN = 57;
    public const int Letter = 58;
    public const int MAX = 59;
    public const int MAccessDateTime = 60;
    public const int MINUS = 61;
    public const int MINUTE = 62;
    public const int MOD = 63;
    public const int MONTH = 64;
    public const int NOT = 65;
    public const int NOTEQUAL1 = 66;
    public const int NOTEQUAL2 = 67;
    public const int NULL = 68;
    public const int NonQuotedIdentifier = 69;
    public const int Number = 70;
    public const int ON = 71;
    public const int OR = 72;
    public const int ORACLEOUTERJOIN = 73;
    public const int ORDERBY = 74;
    public const int OUTER = 75;
    public const int OdbcDateTime = 76;
    public const int PERCENT = 77;
    public const int PLACEHOLDER = 78;
    public const int PLUS = 79;
    public const int QuotedIdentifier = 80;
    public const int RIGHT = 81;
    public const int RPAREN = 82;
    public const int Real = 83;
    public const int SECOND = 84;
    public const int SELECT = 85;
    public const int SOME = 86;
    public const int STAR = 87;
    public const int STRCONCAT = 88;
    public const int SUBSTRING = 89;
    public const int THEN = 90;
    public const int TIMESTAMP = 91;
    public const int TOP = 92;
    public const int TimeFragment = 93;
    public const int UNION = 94;
    public const int UNIQUE = 95;
    public const int UnicodeStringLiteral = 96;
    public const int UnicodeStringRun = 97;
    public const int Variable = 98;
    public const int WHEN = 99;
    public const int WHERE = 100;
    public const int Whitespace = 101;
    public const int WordTail = 102;
    public const int YEAR = 103;

    public SQExpressionGrammarParser(ITokenStream input)
        : this(input, new RecognizerSharedState()) {
    }
    public SQExpressionGrammarParser(ITokenStream input, RecognizerSharedState state)
        : base(input, state) {
    }

    public override string[] TokenNames {
		get { return SQExpressionGrammarParser.tokenNames; }
    }

    public override string GrammarFileName {
		get { return "D:\\SQ.NET\\DrasaLio Query\\SQLServices\\Grammars\\SQExpressionGrammar.g"; }
    }


    public override void ReportError(RecognitionException e)
       {
         throw new RecognitionException(e.Message, e);
       }


    #region Rules

    /// <summary>
    /// $ANTLR start "sqexpression"
    /// sqexpression returns [IExpression result] : expression EOF ;
    /// </summary>
    [GrammarRule("sqexpression")]
    public IExpression sqexpression()
    {
    		IExpression result = null;
    		SQExpressionGrammarParser.expression_return expression1 = default(SQExpressionGrammarParser.expression_return);


    		try 
    		{
            {
            	PushFollow(Follow._expression_in_sqexpression80);
            	expression1 = expression();
            	PopFollow();
            	if (state.failed) return result;
            	Match(input,EOF,Follow._EOF_in_sqexpression82); if (state.failed) return result;
            	if ( state.backtracking == 0 )
            	{


            	  		result = (expression1 != null ? expression1.result : default(IExpression));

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
    // $ANTLR end "sqexpression"

    public sealed class expression_return : ParserRuleReturnScope<IToken>
    {
        public IExpression result;
        public expression_return(SQExpressionGrammarParser grammar) { }
    }

    /// <summary>
    /// $ANTLR start "expression"
    /// expression returns [IExpression result] : additiveSubExpression[subExpressions] ( additiveOperator additiveSubExpression[subExpressions, $additiveOperator.text] )* ;
    /// </summary>
    [GrammarRule("expression")]
    public SQExpressionGrammarParser.expression_return expression()
    {
    		SQExpressionGrammarParser.expression_return retval = new SQExpressionGrammarParser.expression_return(this);
    		retval.Start = input.LT(1);

    		ParserRuleReturnScope<IToken> additiveOperator2 = default(ParserRuleReturnScope<IToken>);


    			List<IExpression> subExpressions = new List<IExpression>();


    		try 
    		{
            {
            	PushFollow(Follow._additiveSubExpression_in_expression106);
            	additiveSubExpression(subExpressions, null);
            	PopFollow();
            	if (state.failed) return retval;
            	do 
            	{
            	    int alt1 = 2;
            	    int LA1_0 = input.LA(1);

            	    if ( (LA1_0 == MINUS || LA1_0 == OR || LA1_0 == PLUS || LA1_0 == STRCONCAT) )
            	    {
            	        alt1 = 1;
            	    }


            	    switch (alt1) 
            		{
            			case 1 :
            			    {
            			    	PushFollow(Follow._additiveOperator_in_expression113);
            			    	additiveOperator2 = additiveOperator();
            			    	PopFollow();
            			    	if (state.failed) return retval;
            			    	PushFollow(Follow._additiveSubExpression_in_expression115);
            			    	additiveSubExpression(subExpressions,  ( (additiveOperator2 != null) ? input.ToString(additiveOperator2.Start,additiveOperator2.Stop) : null) );
            			    	PopFollow();
            			    	if (state.failed) return retval;

            			    }
            			    break;

            			default:
            			    goto loop1;
            	    }
            	} while (true);

            	loop1:
            		;	// Stops C# compiler whining that label 'loop1' has no statements


            	  // Combine the result expression
            	  	if (state.backtracking == 0)
            	  	{
            	  		if (subExpressions.Count == 1)
            	  		{
            	  			retval.result = subExpressions[0];
            	  		}
            	  		else
            	  		{
            	  			CompoundExpression compEx = new CompoundExpression();
            	  			compEx.SubExpressions = subExpressions;
            	  			retval.result = compEx;
            	  		}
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
    // $ANTLR end "expression"



    /// <summary>
    /// $ANTLR start "additiveSubExpression"
    /// additiveSubExpression[List<IExpression> exprList, string addop] : subExpression ( multiplicativeArithmeticOperator subExpression )* ;
    /// </summary>
    [GrammarRule("additiveSubExpression")]
    private void additiveSubExpression(List<IExpression> exprList, string addop)
    {
    		IExpression subExpression3 = default(IExpression);
    		IExpression subExpression4 = default(IExpression);
    		ParserRuleReturnScope<IToken> multiplicativeArithmeticOperator5 = default(ParserRuleReturnScope<IToken>);


    		try 
    		{
            {
            	PushFollow(Follow._subExpression_in_additiveSubExpression138);
            	subExpression3 = subExpression();
            	PopFollow();
            	if (state.failed) return;
            	if ( state.backtracking == 0 )
            	{

            	  		subExpression3.Operator = (string.IsNullOrEmpty(addop) ? null : OperatorType.FromString(addop));
            	  		exprList.Add(subExpression3);
            	  	}
            	do 
            	{
            	    int alt2 = 2;
            	    int LA2_0 = input.LA(1);

            	    if ( (LA2_0 == AND || LA2_0 == DIVIDE || LA2_0 == DOT || LA2_0 == ASSIGNEQUAL || (LA2_0 >= GREATERTHAN && LA2_0 <= GREATERTHANOREQUALTO1) || LA2_0 == IS || (LA2_0 >= LESSTHAN && LA2_0 <= LIKE) || LA2_0 == MOD || (LA2_0 >= NOTEQUAL1 && LA2_0 <= NOTEQUAL2) || LA2_0 == STAR) )
            	    {
            	        alt2 = 1;
            	    }


            	    switch (alt2) 
            		{
            			case 1 :
            			    {
            			    	PushFollow(Follow._multiplicativeArithmeticOperator_in_additiveSubExpression148);
            			    	multiplicativeArithmeticOperator5 = multiplicativeArithmeticOperator();
            			    	PopFollow();
            			    	if (state.failed) return;
            			    	PushFollow(Follow._subExpression_in_additiveSubExpression152);
            			    	subExpression4 = subExpression();
            			    	PopFollow();
            			    	if (state.failed) return;
            			    	if ( state.backtracking == 0 )
            			    	{


            			    	  						subExpression4.Operator = OperatorType.FromString(( (multiplicativeArithmeticOperator5 != null) ? input.ToString(multiplicativeArithmeticOperator5.Start,multiplicativeArithmeticOperator5.Stop) : null));
            			    	  						exprList.Add(subExpression4);
            			    	  					}

            			    }
            			    break;

            			default:
            			    goto loop2;
            	    }
            	} while (true);

            	loop2:
            		;	// Stops C# compiler whining that label 'loop2' has no statements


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
        return;
    }
    // $ANTLR end "additiveSubExpression"



    /// <summary>
    /// $ANTLR start "bracketedTerm"
    /// bracketedTerm returns [IExpression result] : LPAREN expression RPAREN ;
    /// </summary>
    [GrammarRule("bracketedTerm")]
    private IExpression bracketedTerm()
    {
    		IExpression result = null;
    		SQExpressionGrammarParser.expression_return expression6 = default(SQExpressionGrammarParser.expression_return);


    		try 
    		{
            {
            	Match(input,LPAREN,Follow._LPAREN_in_bracketedTerm183); if (state.failed) return result;
            	PushFollow(Follow._expression_in_bracketedTerm185);
            	expression6 = expression();
            	PopFollow();
            	if (state.failed) return result;
            	Match(input,RPAREN,Follow._RPAREN_in_bracketedTerm187); if (state.failed) return result;
            	if ( state.backtracking == 0 )
            	{


            	  		result = (expression6 != null ? expression6.result : default(IExpression));
            	  		result.Bracketed = true;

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
    // $ANTLR end "bracketedTerm"



    /// <summary>
    /// $ANTLR start "subExpression"
    /// subExpression returns [IExpression result] : ( ( ( unaryOperator )? constant )=> ( unaryOperator )? constant | ( ( unaryOperator )? variableReference )=> ( unaryOperator )? variableReference | ( ( unaryOperator )? PLACEHOLDER )=> ( unaryOperator )? PLACEHOLDER | ( ( unaryOperator )? function )=> ( unaryOperator )? function | ( ( unaryOperator )? bracketedTerm )=> ( unaryOperator )? bracketedTerm | ( ( unaryOperator )? identifier )=> ( unaryOperator )? identifier | ( ( unaryOperator )? caseFunction )=> ( unaryOperator )? caseFunction | ( ( unaryOperator )? castFunction )=> ( unaryOperator )? castFunction | datetimeField );
    /// </summary>
    [GrammarRule("subExpression")]
    private IExpression subExpression()
    {
      IExpression result = null;
      Antlr.Runtime.IToken PLACEHOLDER7;
      ConstantExpression constant8 = default(ConstantExpression);
      ParserRuleReturnScope<IToken> unaryOperator9 = default(ParserRuleReturnScope<IToken>);
      VariableReferenceExpression variableReference10 = default(VariableReferenceExpression);
      ParserRuleReturnScope<IToken> unaryOperator11 = default(ParserRuleReturnScope<IToken>);
      ParserRuleReturnScope<IToken> unaryOperator12 = default(ParserRuleReturnScope<IToken>);
      IExpression function13 = default(IExpression);
      ParserRuleReturnScope<IToken> unaryOperator14 = default(ParserRuleReturnScope<IToken>);
      IExpression bracketedTerm15 = default(IExpression);
      ParserRuleReturnScope<IToken> unaryOperator16 = default(ParserRuleReturnScope<IToken>);
      SQExpressionGrammarParser.identifier_return identifier17 = default(SQExpressionGrammarParser.identifier_return);
      ParserRuleReturnScope<IToken> unaryOperator18 = default(ParserRuleReturnScope<IToken>);
      CaseFunction caseFunction19 = default(CaseFunction);
      ParserRuleReturnScope<IToken> unaryOperator20 = default(ParserRuleReturnScope<IToken>);
      CastFunction castFunction21 = default(CastFunction);
      ParserRuleReturnScope<IToken> unaryOperator22 = default(ParserRuleReturnScope<IToken>);
      SQExpressionGrammarParser.datetimeField_return datetimeField22 = default(SQExpressionGrammarParser.datetimeField_return);

      try 
      {
          int alt14 = 9;
          alt14 = dfa11.Predict(input);
          switch (alt14) 
          {
            case 1 :
                {
                	int alt3 = 2;
                	int LA3_0 = input.LA(1);

                	if ( (LA3_0 == MINUS || LA3_0 == NOT || LA3_0 == PLUS) )
                	{
                	    alt3 = 1;
                	}
                	switch (alt3) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression217);
                	        	unaryOperator9 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._constant_in_subExpression220);
                	constant8 = constant();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		ConstantExpression constantEx = constant8;
                	  		constant8.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator9 != null ? input.ToString(unaryOperator9.Start,unaryOperator9.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator9 != null ? input.ToString(unaryOperator9.Start,unaryOperator9.Stop) : null) ));
                	  		result = constantEx;
                	  	}

                }
                break;
            case 2 :
                {
                	int alt4 = 2;
                	int LA4_0 = input.LA(1);

                	if ( (LA4_0 == MINUS || LA4_0 == NOT || LA4_0 == PLUS) )
                	{
                	    alt4 = 1;
                	}
                	switch (alt4) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression240);
                	        	unaryOperator11 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._variableReference_in_subExpression243);
                	variableReference10 = variableReference();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = variableReference10;
                	  		variableReference10.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator11 != null ? input.ToString(unaryOperator11.Start,unaryOperator11.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator11 != null ? input.ToString(unaryOperator11.Start,unaryOperator11.Stop) : null) ));
                	  	}

                }
                break;
            case 3 :
                {
                	int alt5 = 2;
                	int LA5_0 = input.LA(1);

                	if ( (LA5_0 == MINUS || LA5_0 == NOT || LA5_0 == PLUS) )
                	{
                	    alt5 = 1;
                	}
                	switch (alt5) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression260);
                	        	unaryOperator12 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PLACEHOLDER7 = (Antlr.Runtime.IToken)Match(input,PLACEHOLDER,Follow._PLACEHOLDER_in_subExpression263); if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = new VariableReferenceExpression( (PLACEHOLDER7 != null ? PLACEHOLDER7.Text : null) );
                	  		result.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator12 != null ? input.ToString(unaryOperator12.Start,unaryOperator12.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator12 != null ? input.ToString(unaryOperator12.Start,unaryOperator12.Stop) : null) ));
                	  	}

                }
                break;
            case 4 :
                {
                	int alt6 = 2;
                	int LA6_0 = input.LA(1);

                	if ( (LA6_0 == MINUS || LA6_0 == NOT || LA6_0 == PLUS) )
                	{
                	    alt6 = 1;
                	}
                	switch (alt6) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression282);
                	        	unaryOperator14 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._function_in_subExpression285);
                	function13 = function();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = function13;
                	  		function13.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator14 != null ? input.ToString(unaryOperator14.Start,unaryOperator14.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator14 != null ? input.ToString(unaryOperator14.Start,unaryOperator14.Stop) : null) ));
                	  	}

                }
                break;
            case 5 :
                {
                	int alt7 = 2;
                	int LA7_0 = input.LA(1);

                	if ( (LA7_0 == MINUS || LA7_0 == NOT || LA7_0 == PLUS) )
                	{
                	    alt7 = 1;
                	}
                	switch (alt7) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression302);
                	        	unaryOperator16 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._bracketedTerm_in_subExpression305);
                	bracketedTerm15 = bracketedTerm();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = bracketedTerm15;
                	  		bracketedTerm15.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator16 != null ? input.ToString(unaryOperator16.Start,unaryOperator16.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator16 != null ? input.ToString(unaryOperator16.Start,unaryOperator16.Stop) : null) ));
                	  	}

                }
                break;
            case 6 :
                {
                	int alt8 = 2;
                	int LA8_0 = input.LA(1);

                	if ( (LA8_0 == MINUS || LA8_0 == NOT || LA8_0 == PLUS) )
                	{
                	    alt8 = 1;
                	}
                	switch (alt8) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression322);
                	        	unaryOperator18 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._identifier_in_subExpression325);
                	identifier17 = identifier();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = (identifier17 != null ? identifier17.result : default(IExpression));
                	  		result.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator18 != null ? input.ToString(unaryOperator18.Start,unaryOperator18.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator18 != null ? input.ToString(unaryOperator18.Start,unaryOperator18.Stop) : null) ));
                	  	}

                }
                break;
            case 7 :
                {
                	int alt9 = 2;
                	int LA9_0 = input.LA(1);

                	if ( (LA9_0 == MINUS || LA9_0 == NOT || LA9_0 == PLUS) )
                	{
                	    alt9 = 1;
                	}
                	switch (alt9) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression342);
                	        	unaryOperator20 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._caseFunction_in_subExpression345);
                	caseFunction19 = caseFunction();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = caseFunction19;
                	  		caseFunction19.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator20 != null ? input.ToString(unaryOperator20.Start,unaryOperator20.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator20 != null ? input.ToString(unaryOperator20.Start,unaryOperator20.Stop) : null) ));
                	  	}

                }
                break;
            case 8 :
                {
                	int alt10 = 2;
                	int LA10_0 = input.LA(1);

                	if ( (LA10_0 == MINUS || LA10_0 == NOT || LA10_0 == PLUS) )
                	{
                	    alt10 = 1;
                	}
                	switch (alt10) 
                	{
                	    case 1 :
                	        {
                	        	PushFollow(Follow._unaryOperator_in_subExpression362);
                	        	unaryOperator22 = unaryOperator();
                	        	PopFollow();
                	        	if (state.failed) return result;

                	        }
                	        break;

                	}

                	PushFollow(Follow._castFunction_in_subExpression365);
                	castFunction21 = castFunction();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = castFunction21;
                	  		castFunction21.UnaryOperator = (string.IsNullOrEmpty( (unaryOperator22 != null ? input.ToString(unaryOperator22.Start,unaryOperator22.Stop) : null) ) ? (OperatorType)null : OperatorType.FromString( (unaryOperator22 != null ? input.ToString(unaryOperator22.Start,unaryOperator22.Stop) : null) ));
                	  	}

                }
                break;
            case 9 :
                {
                	PushFollow(Follow._datetimeField_in_subExpression379);
                	datetimeField22 = datetimeField();
                	PopFollow();
                	if (state.failed) return result;
                	if ( state.backtracking == 0 )
                	{

                	  		result = new ConstantExpression( (datetimeField22 != null ? input.ToString(datetimeField22.Start,datetimeField22.Stop) : null) );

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
    // $ANTLR end "subExpression"



    /// <summary>
    /// $ANTLR start "variableReference"
    /// variableReference returns [VariableReferenceExpression result] : Variable ;
    /// </summary>
    [GrammarRule("variableReference")]
    private VariableReferenceExpression variableReference()
    {
    		VariableReferenceExpression result = null;
    		Antlr.Runtime.IToken Variable23;

    		try 
    		{
            {
            	Variable23 = (Antlr.Runtime.IToken)Match(input,Variable,Follow._Variable_in_variableReference396); if (state.failed) return result;
            	if ( state.backtracking == 0 )
            	{

            	  		result = new VariableReferenceExpression( (Variable23 != null ? Variable23.Text : null) );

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
    // $ANTLR end "variableReference"



    /// <summary>
    /// $ANTLR start "function"
    /// function returns [IExpression result] : ( SUBSTRING LPAREN expression FROM expression ( FOR expression )? RPAREN | EXTRACT LPAREN datetimeField FROM expression RPAREN | genericFunction );
    /// </summary>
    [GrammarRule("function")]
    private IExpression function()
    {
    		IExpression result = null;
    		SQExpressionGrammarParser.expression_return substringExpression = default(SQExpressionGrammarParser.expression_return);
    		SQExpressionGrammarParser.expression_return substringLenExpression = default(SQExpressionGrammarParser.expression_return);
    		SQExpressionGrammarParser.expression_return substringForExpression = default(SQExpressionGrammarParser.expression_return);
    		SQExpressionGrammarParser.datetimeField_return datetimeField24 = default(SQExpressionGrammarParser.datetimeField_return);
    		SQExpressionGrammarParser.expression_return extractExpression = default(SQExpressionGrammarParser.expression_return);
    		GenericFunction genericFunction25 = default(GenericFunction);

    		try 
    		{
            int alt16 = 3;
            switch ( input.LA(1) ) 
            {
            case SUBSTRING:
            	{
                alt16 = 1;
                }
                break;
            case EXTRACT:
            	{
                alt16 = 2;
                }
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
            	{
                alt16 = 3;
                }
                break;
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return result;}
            	    NoViableAltException nvae_d16s0 =
            	        new NoViableAltException("", 13, 0, input);

            	    throw nvae_d16s0;
            }

            switch (alt16) 
            {
                case 1 :
                    {
                    	Match(input,SUBSTRING,Follow._SUBSTRING_in_function417); if (state.failed) return result;
                    	Match(input,LPAREN,Follow._LPAREN_in_function419); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_function423);
                    	substringExpression = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	Match(input,FROM,Follow._FROM_in_function425); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_function429);
                    	substringLenExpression = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	int alt15 = 2;
                    	int LA15_0 = input.LA(1);

                    	if ( (LA15_0 == FOR) )
                    	{
                    	    alt15 = 1;
                    	}
                    	switch (alt15) 
                    	{
                    	    case 1 :
                    	        {
                    	        	Match(input,FOR,Follow._FOR_in_function433); if (state.failed) return result;
                    	        	PushFollow(Follow._expression_in_function437);
                    	        	substringForExpression = expression();
                    	        	PopFollow();
                    	        	if (state.failed) return result;

                    	        }
                    	        break;

                    	}

                    	Match(input,RPAREN,Follow._RPAREN_in_function441); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new SubstringFunction((substringExpression != null ? substringExpression.result : default(IExpression)), (substringLenExpression != null ? substringLenExpression.result : default(IExpression)), (substringForExpression != null ? substringForExpression.result : default(IExpression)));

                    	  	}

                    }
                    break;
                case 2 :
                    {
                    	Match(input,EXTRACT,Follow._EXTRACT_in_function451); if (state.failed) return result;
                    	Match(input,LPAREN,Follow._LPAREN_in_function453); if (state.failed) return result;
                    	PushFollow(Follow._datetimeField_in_function455);
                    	datetimeField24 = datetimeField();
                    	PopFollow();
                    	if (state.failed) return result;
                    	Match(input,FROM,Follow._FROM_in_function457); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_function459);
                    	extractExpression = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	Match(input,RPAREN,Follow._RPAREN_in_function461); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ExtractFunction((datetimeField24 != null ? datetimeField24.result : default(DateTimePartType)), (extractExpression != null ? extractExpression.result : default(IExpression)));

                    	  	}

                    }
                    break;
                case 3 :
                    {
                    	PushFollow(Follow._genericFunction_in_function471);
                    	genericFunction25 = genericFunction();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = genericFunction25;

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
    // $ANTLR end "function"



    /// <summary>
    /// $ANTLR start "genericFunction"
    /// genericFunction returns [GenericFunction result] : functionName LPAREN ( functionArgument ( COMMA functionArgument )* )? RPAREN ;
    /// </summary>
    [GrammarRule("genericFunction")]
    private GenericFunction genericFunction()
    {
    		GenericFunction result = null;
    		ISQLElement argument26 = default(ISQLElement);

    		ISQLElement argument27 = default(ISQLElement);

    		string functionName28 = default(string);


    			result = new GenericFunction();

    		try 
    		{
            {
            	PushFollow(Follow._functionName_in_genericFunction494);
            	functionName28 = functionName();
            	PopFollow();
            	if (state.failed) return result;
            	if ( state.backtracking == 0 )
            	{ result.FunctionName = functionName28; }
            	Match(input,LPAREN,Follow._LPAREN_in_genericFunction502); if (state.failed) return result;
            	int alt18 = 2;
            	int LA18_0 = input.LA(1);

            	if ( (LA18_0 == AsciiStringLiteral || LA18_0 == CASE || LA18_0 == CAST || LA18_0 == DAY || LA18_0 == EXTRACT || (LA18_0 >= HOUR && LA18_0 <= HexLiteral) || LA18_0 == INTERVAL || (LA18_0 >= Integer && LA18_0 <= Iso8601DateTime) || LA18_0 == LEFT || LA18_0 == LPAREN || LA18_0 == MAX || (LA18_0 >= MAccessDateTime && LA18_0 <= MINUTE) || (LA18_0 >= MONTH && LA18_0 <= NOT) || (LA18_0 >= NULL && LA18_0 <= NonQuotedIdentifier) || LA18_0 == OdbcDateTime || (LA18_0 >= PLACEHOLDER && LA18_0 <= RIGHT) || (LA18_0 >= Real && LA18_0 <= SECOND) || LA18_0 == SUBSTRING || LA18_0 == TIMESTAMP || LA18_0 == UnicodeStringLiteral || LA18_0 == Variable || LA18_0 == YEAR) )
            	{
            	    alt18 = 1;
            	}
            	switch (alt18) 
            	{
            	    case 1 :
            	        {
            	        	PushFollow(Follow._functionArgument_in_genericFunction507);
            	        	argument26 = functionArgument();
            	        	PopFollow();
            	        	if (state.failed) return result;
            	        	if ( state.backtracking == 0 )
            	        	{ result.Arguments.Add(argument26); }
            	        	do 
            	        	{
            	        	    int alt17 = 2;
            	        	    int LA17_0 = input.LA(1);

            	        	    if ( (LA17_0 == COMMA) )
            	        	    {
            	        	        alt17 = 1;
            	        	    }


            	        	    switch (alt17) 
            	        		{
            	        			case 1 :
            	        			    {
            	        			    	Match(input,COMMA,Follow._COMMA_in_genericFunction515); if (state.failed) return result;
            	        			    	PushFollow(Follow._functionArgument_in_genericFunction519);
            	        			    	argument27 = functionArgument();
            	        			    	PopFollow();
            	        			    	if (state.failed) return result;
            	        			    	if ( state.backtracking == 0 )
            	        			    	{ result.Arguments.Add(argument27); }

            	        			    }
            	        			    break;

            	        			default:
            	        			    goto loop17;
            	        	    }
            	        	} while (true);

            	        	loop17:
            	        		;	// Stops C# compiler whining that label 'loop17' has no statements


            	        }
            	        break;

            	}

            	Match(input,RPAREN,Follow._RPAREN_in_genericFunction527); if (state.failed) return result;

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
    // $ANTLR end "genericFunction"



    /// <summary>
    /// $ANTLR start "functionName"
    /// functionName returns [string result] : ( identifier | LEFT | RIGHT | MAX | datetimeField );
    /// </summary>
    [GrammarRule("functionName")]
    private string functionName()
    {
    		string result = null;
    		Antlr.Runtime.IToken LEFT29 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken RIGHT30 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken MAX31 = default(Antlr.Runtime.IToken);
    		SQExpressionGrammarParser.identifier_return identifier32 = default(SQExpressionGrammarParser.identifier_return);

    		SQExpressionGrammarParser.datetimeField_return datetimeField33 = default(SQExpressionGrammarParser.datetimeField_return);


    		try 
    		{
            int alt19 = 5;
            switch ( input.LA(1) ) 
            {
            case NonQuotedIdentifier:
            case QuotedIdentifier:
            	{
                alt19 = 1;
                }
                break;
            case LEFT:
            	{
                alt19 = 2;
                }
                break;
            case RIGHT:
            	{
                alt19 = 3;
                }
                break;
            case MAX:
            	{
                alt19 = 4;
                }
                break;
            case DAY:
            case HOUR:
            case MINUTE:
            case MONTH:
            case SECOND:
            case YEAR:
            	{
                alt19 = 5;
                }
                break;
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return result;}
            	    NoViableAltException nvae_d19s0 =
            	        new NoViableAltException("", 16, 0, input);

            	    throw nvae_d19s0;
            }

            switch (alt19) 
            {
                case 1 :
                    {
                    	PushFollow(Follow._identifier_in_functionName544);
                    	identifier32 = identifier();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{ result = (identifier32 != null ? input.ToString(identifier32.Start,identifier32.Stop) : null); }

                    }
                    break;
                case 2 :
                    {
                    	LEFT29 = (Antlr.Runtime.IToken)Match(input,LEFT,Follow._LEFT_in_functionName551); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{ result = (LEFT29 != null ? LEFT29.Text : null); }

                    }
                    break;
                case 3 :
                    {
                    	RIGHT30 = (Antlr.Runtime.IToken)Match(input,RIGHT,Follow._RIGHT_in_functionName558); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{ result = (RIGHT30 != null ? RIGHT30.Text : null); }

                    }
                    break;
                case 4 :
                    {
                    	MAX31 = (Antlr.Runtime.IToken)Match(input,MAX,Follow._MAX_in_functionName566); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{ result = (MAX31 != null ? MAX31.Text : null); }

                    }
                    break;
                case 5 :
                    {
                    	PushFollow(Follow._datetimeField_in_functionName573);
                    	datetimeField33 = datetimeField();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{ result = ( (datetimeField33 != null ? datetimeField33.result : default(DateTimePartType)) ).ToString(); }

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
    // $ANTLR end "functionName"



    /// <summary>
    /// $ANTLR start "functionArgument"
    /// functionArgument returns [ISQLElement result] : expression ;
    /// </summary>
    [GrammarRule("functionArgument")]
    private ISQLElement functionArgument()
    {
    		ISQLElement result = null;
    		SQExpressionGrammarParser.expression_return expression34 = default(SQExpressionGrammarParser.expression_return);


    		try 
    		{
            {
            	PushFollow(Follow._expression_in_functionArgument592);
            	expression34 = expression();
            	PopFollow();
            	if (state.failed) return result;
            	if ( state.backtracking == 0 )
            	{ result = (expression34 != null ? expression34.result : default(IExpression)); }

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
    // $ANTLR end "functionArgument"



    /// <summary>
    /// $ANTLR start "caseFunction"
    /// caseFunction returns [CaseFunction result] : ( CASE expression ( subCase )+ ( ELSE expression )? END ( CASE )? | CASE ( subCase )+ ( ELSE expression )? END ( CASE )? );
    /// </summary>
    [GrammarRule("caseFunction")]
    private CaseFunction caseFunction()
    {
    		CaseFunction result = null;
    		Antlr.Runtime.IToken END35 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken CASE36 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken CASE37 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken END38 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken CASE39 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken CASE40 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken END41 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken CASE42 = default(Antlr.Runtime.IToken);
    		SQExpressionGrammarParser.expression_return mainExpression = default(SQExpressionGrammarParser.expression_return);

    		SQExpressionGrammarParser.expression_return expression43 = default(SQExpressionGrammarParser.expression_return);

    		SubCase subCase44 = default(SubCase);

    		SubCase subCase45 = default(SubCase);

    		SQExpressionGrammarParser.expression_return expression46 = default(SQExpressionGrammarParser.expression_return);


    			result = new CaseFunction();

    		try 
    		{
            int alt23 = 2;
            int LA23_0 = input.LA(1);

            if ( (LA23_0 == CASE) )
            {
                int LA23_1 = input.LA(2);

                if ( (LA23_1 == AsciiStringLiteral || LA23_1 == CASE || LA23_1 == CAST || LA23_1 == DAY || LA23_1 == EXTRACT || (LA23_1 >= HOUR && LA23_1 <= HexLiteral) || LA23_1 == INTERVAL || (LA23_1 >= Integer && LA23_1 <= Iso8601DateTime) || LA23_1 == LEFT || LA23_1 == LPAREN || LA23_1 == MAX || (LA23_1 >= MAccessDateTime && LA23_1 <= MINUTE) || (LA23_1 >= MONTH && LA23_1 <= NOT) || (LA23_1 >= NULL && LA23_1 <= NonQuotedIdentifier) || LA23_1 == OdbcDateTime || (LA23_1 >= PLACEHOLDER && LA23_1 <= RIGHT) || (LA23_1 >= Real && LA23_1 <= SECOND) || LA23_1 == SUBSTRING || LA23_1 == TIMESTAMP || LA23_1 == UnicodeStringLiteral || LA23_1 == Variable || LA23_1 == YEAR) )
                {
                    alt23 = 1;
                }
                else if ( (LA23_1 == WHEN) )
                {
                    alt23 = 2;
                }
                else 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return result;}
                    NoViableAltException nvae_d23s1 =
                        new NoViableAltException("", 23, 1, input);

                    throw nvae_d23s1;
                }
            }
            else 
            {
                if ( state.backtracking > 0 ) {state.failed = true; return result;}
                NoViableAltException nvae_d23s0 =
                    new NoViableAltException("", 23, 0, input);

                throw nvae_d23s0;
            }
            switch (alt23) 
            {
                case 1 :
                    {
                    	Match(input,CASE,Follow._CASE_in_caseFunction616); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_caseFunction620);
                    	mainExpression = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		result.MainExpression = (mainExpression != null ? mainExpression.result : default(IExpression));
                    	  	}
                    	int cnt20 = 0;
                    	do 
                    	{
                    	    int alt20 = 2;
                    	    int LA20_0 = input.LA(1);

                    	    if ( (LA20_0 == WHEN) )
                    	    {
                    	        alt20 = 1;
                    	    }


                    	    switch (alt20) 
                    		{
                    			case 1 :
                    			    {
                    			    	PushFollow(Follow._subCase_in_caseFunction627);
                    			    	subCase44 = subCase();
                    			    	PopFollow();
                    			    	if (state.failed) return result;
                    			    	if ( state.backtracking == 0 )
                    			    	{
                    			    	  			result.SubCases.Add(subCase44);
                    			    	  		}

                    			    }
                    			    break;

                    			default:
                    			    if ( cnt20 >= 1 ) goto loop20;
                    			    if ( state.backtracking > 0 ) {state.failed = true; return result;}
                    		            EarlyExitException eee20 =
                    		                new EarlyExitException(17, input);
                    		            throw eee20;
                    	    }
                    	    cnt20++;
                    	} while (true);

                    	loop20:
                    		;	// Stops C# compiler whining that label 'loop20' has no statements

                    	int alt21 = 2;
                    	int LA21_0 = input.LA(1);

                    	if ( (LA21_0 == ELSE) )
                    	{
                    	    alt21 = 1;
                    	}
                    	switch (alt21) 
                    	{
                    	    case 1 :
                    	        {
                    	        	Match(input,ELSE,Follow._ELSE_in_caseFunction637); if (state.failed) return result;
                    	        	PushFollow(Follow._expression_in_caseFunction641);
                    	        	expression43 = expression();
                    	        	PopFollow();
                    	        	if (state.failed) return result;
                    	        	if ( state.backtracking == 0 )
                    	        	{
                    	        	  			result.ElseExpression = (expression43 != null ? expression43.result : default(IExpression));
                    	        	  		}

                    	        }
                    	        break;

                    	}

                    	Match(input,END,Follow._END_in_caseFunction647); if (state.failed) return result;
                    	int alt22 = 2;
                    	int LA22_0 = input.LA(1);

                    	if ( (LA22_0 == CASE) )
                    	{
                    	    alt22 = 1;
                    	}
                    	switch (alt22) 
                    	{
                    	    case 1 :
                    	        {
                    	        	CASE36 = (Antlr.Runtime.IToken)Match(input,CASE,Follow._CASE_in_caseFunction652); if (state.failed) return result;
                    	        	if ( state.backtracking == 0 )
                    	        	{
                    	        	  			result.EndCase = (CASE36 != null ? CASE36.Text : null);
                    	        	  		}

                    	        }
                    	        break;

                    	}


                    }
                    break;
                case 2 :
                    {
                    	CASE37 = (Antlr.Runtime.IToken)Match(input,CASE,Follow._CASE_in_caseFunction662); if (state.failed) return result;
                    	int cnt24 = 0;
                    	do 
                    	{
                    	    int alt24 = 2;
                    	    int LA24_0 = input.LA(1);

                    	    if ( (LA24_0 == WHEN) )
                    	    {
                    	        alt24 = 1;
                    	    }


                    	    switch (alt24) 
                    		{
                    			case 1 :
                    			    {
                    			    	PushFollow(Follow._subCase_in_caseFunction665);
                    			    	subCase45 = subCase();
                    			    	PopFollow();
                    			    	if (state.failed) return result;
                    			    	if ( state.backtracking == 0 )
                    			    	{
                    			    	  			result.SubCases.Add(subCase45);
                    			    	  		}

                    			    }
                    			    break;

                    			default:
                    			    if ( cnt24 >= 1 ) goto loop24;
                    			    if ( state.backtracking > 0 ) {state.failed = true; return result;}
                    		            EarlyExitException eee24 =
                    		                new EarlyExitException(20, input);
                    		            throw eee24;
                    	    }
                    	    cnt24++;
                    	} while (true);

                    	loop24:
                    		;	// Stops C# compiler whining that label 'loop24' has no statements

                    	int alt25 = 2;
                    	int LA25_0 = input.LA(1);

                    	if ( (LA25_0 == ELSE) )
                    	{
                    	    alt25 = 1;
                    	}
                    	switch (alt25) 
                    	{
                    	    case 1 :
                    	        {
                    	        	Match(input,ELSE,Follow._ELSE_in_caseFunction675); if (state.failed) return result;
                    	        	PushFollow(Follow._expression_in_caseFunction679);
                    	        	expression46 = expression();
                    	        	PopFollow();
                    	        	if (state.failed) return result;
                    	        	if ( state.backtracking == 0 )
                    	        	{
                    	        	  			result.ElseExpression = (expression46 != null ? expression46.result : default(IExpression));
                    	        	  		}

                    	        }
                    	        break;

                    	}

                    	Match(input,END,Follow._END_in_caseFunction685); if (state.failed) return result;
                    	int alt26 = 2;
                    	int LA26_0 = input.LA(1);

                    	if ( (LA26_0 == CASE) )
                    	{
                    	    alt26 = 1;
                    	}
                    	switch (alt26) 
                    	{
                    	    case 1 :
                    	        {
                    	        	CASE42 = (Antlr.Runtime.IToken)Match(input,CASE,Follow._CASE_in_caseFunction690); if (state.failed) return result;
                    	        	if ( state.backtracking == 0 )
                    	        	{
                    	        	  			result.EndCase = (CASE42 != null ? CASE42.Text : null);
                    	        	  		}

                    	        }
                    	        break;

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
    // $ANTLR end "caseFunction"



    /// <summary>
    /// $ANTLR start "subCase"
    /// subCase returns [SubCase result] : WHEN expression THEN expression ;
    /// </summary>
    [GrammarRule("subCase")]
    private SubCase subCase()
    {
    		SubCase result = null;
    		SQExpressionGrammarParser.expression_return subCaseStatement = default(SQExpressionGrammarParser.expression_return);

    		SQExpressionGrammarParser.expression_return subCaseResult = default(SQExpressionGrammarParser.expression_return);


    		try 
    		{
            {
            	Match(input,WHEN,Follow._WHEN_in_subCase709); if (state.failed) return result;
            	PushFollow(Follow._expression_in_subCase713);
            	subCaseStatement = expression();
            	PopFollow();
            	if (state.failed) return result;
            	Match(input,THEN,Follow._THEN_in_subCase715); if (state.failed) return result;
            	PushFollow(Follow._expression_in_subCase719);
            	subCaseResult = expression();
            	PopFollow();
            	if (state.failed) return result;
            	if ( state.backtracking == 0 )
            	{

            	  		result = new SubCase((subCaseStatement != null ? subCaseStatement.result : default(IExpression)),
            	  							(subCaseResult != null ? subCaseResult.result : default(IExpression)));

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
    // $ANTLR end "subCase"



    /// <summary>
    /// $ANTLR start "castFunction"
    /// castFunction returns [CastFunction result] : ( CAST LPAREN expression AS typeIdentifier ( LPAREN castTypeArgument ( COMMA nonNegativeInteger )? RPAREN )? RPAREN | CAST LPAREN expression COMMA expression RPAREN );
    /// </summary>
    [GrammarRule("castFunction")]
    private CastFunction castFunction()
    {
    		CastFunction result = null;
    		ParserRuleReturnScope<IToken> castTypeArgument47 = default(ParserRuleReturnScope<IToken>);
    		ParserRuleReturnScope<IToken> nonNegativeInteger48 = default(ParserRuleReturnScope<IToken>);
    		ParserRuleReturnScope<IToken> typeIdentifier49 = default(ParserRuleReturnScope<IToken>);
    		SQExpressionGrammarParser.expression_return expression50 = default(SQExpressionGrammarParser.expression_return);

    		SQExpressionGrammarParser.expression_return expression51 = default(SQExpressionGrammarParser.expression_return);

    		SQExpressionGrammarParser.expression_return expression52 = default(SQExpressionGrammarParser.expression_return);


    		try 
    		{
            int alt27 = 2;
            int LA27_0 = input.LA(1);

            if ( (LA27_0 == CAST) )
            {
                int LA27_1 = input.LA(2);

                if ( (EvaluatePredicate(synpred10_SQExpressionGrammar_fragment)) )
                {
                    alt27 = 1;
                }
                else 
                {
                    alt27 = 2;
                }
            }
            else 
            {
                if ( state.backtracking > 0 ) {state.failed = true; return result;}
                NoViableAltException nvae_d27s0 =
                    new NoViableAltException("", 26, 0, input);

                throw nvae_d27s0;
            }
            switch (alt27) 
            {
                case 1 :
                    {
                    	Match(input,CAST,Follow._CAST_in_castFunction748); if (state.failed) return result;
                    	Match(input,LPAREN,Follow._LPAREN_in_castFunction750); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_castFunction752);
                    	expression50 = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	Match(input,AS,Follow._AS_in_castFunction754); if (state.failed) return result;
                    	PushFollow(Follow._typeIdentifier_in_castFunction756);
                    	typeIdentifier49 = typeIdentifier();
                    	PopFollow();
                    	if (state.failed) return result;
                    	int alt29 = 2;
                    	int LA29_0 = input.LA(1);

                    	if ( (LA29_0 == LPAREN) )
                    	{
                    	    alt29 = 1;
                    	}
                    	switch (alt29) 
                    	{
                    	    case 1 :
                    	        {
                    	        	Match(input,LPAREN,Follow._LPAREN_in_castFunction759); if (state.failed) return result;
                    	        	PushFollow(Follow._castTypeArgument_in_castFunction763);
                    	        	castTypeArgument47 = castTypeArgument();
                    	        	PopFollow();
                    	        	if (state.failed) return result;
                    	        	int alt28 = 2;
                    	        	int LA28_0 = input.LA(1);

                    	        	if ( (LA28_0 == COMMA) )
                    	        	{
                    	        	    alt28 = 1;
                    	        	}
                    	        	switch (alt28) 
                    	        	{
                    	        	    case 1 :
                    	        	        {
                    	        	        	Match(input,COMMA,Follow._COMMA_in_castFunction766); if (state.failed) return result;
                    	        	        	PushFollow(Follow._nonNegativeInteger_in_castFunction770);
                    	        	        	nonNegativeInteger48 = nonNegativeInteger();
                    	        	        	PopFollow();
                    	        	        	if (state.failed) return result;

                    	        	        }
                    	        	        break;

                    	        	}

                    	        	Match(input,RPAREN,Follow._RPAREN_in_castFunction774); if (state.failed) return result;

                    	        }
                    	        break;

                    	}

                    	Match(input,RPAREN,Follow._RPAREN_in_castFunction779); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new CastFunction((expression50 != null ? expression50.result : default(IExpression)), (typeIdentifier49 != null ? input.ToString(typeIdentifier49.Start,typeIdentifier49.Stop) : null), (castTypeArgument47 != null ? input.ToString(castTypeArgument47.Start,castTypeArgument47.Stop) : null), (nonNegativeInteger48 != null ? input.ToString(nonNegativeInteger48.Start,nonNegativeInteger48.Stop) : null));

                    	  	}

                    }
                    break;
                case 2 :
                    {
                    	Match(input,CAST,Follow._CAST_in_castFunction788); if (state.failed) return result;
                    	Match(input,LPAREN,Follow._LPAREN_in_castFunction790); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_castFunction794);
                    	expression51 = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	Match(input,COMMA,Follow._COMMA_in_castFunction796); if (state.failed) return result;
                    	PushFollow(Follow._expression_in_castFunction800);
                    	expression52 = expression();
                    	PopFollow();
                    	if (state.failed) return result;
                    	Match(input,RPAREN,Follow._RPAREN_in_castFunction802); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new CastFunction((expression51 != null ? expression51.result : default(IExpression)), (expression52 != null ? input.ToString(expression52.Start,expression52.Stop) : null));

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
    // $ANTLR end "castFunction"



    /// <summary>
    /// $ANTLR start "castTypeArgument"
    /// castTypeArgument : ( nonNegativeInteger | MAX );
    /// </summary>
    [GrammarRule("castTypeArgument")]
    private ParserRuleReturnScope<IToken> castTypeArgument()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);
    		ParserRuleReturnScope<IToken> nonNegativeInteger53 = default(ParserRuleReturnScope<IToken>);

    		try 
    		{
            int alt30 = 2;
            int LA30_0 = input.LA(1);

            if ( (LA30_0 == Integer) )
            {
                alt30 = 1;
            }
            else if ( (LA30_0 == MAX) )
            {
                alt30 = 2;
            }
            else 
            {
                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
                NoViableAltException nvae_d30s0 =
                    new NoViableAltException("", 27, 0, input);

                throw nvae_d30s0;
            }
            switch (alt30) 
            {
                case 1 :
                    {
                    	PushFollow(Follow._nonNegativeInteger_in_castTypeArgument818);
                    	nonNegativeInteger53 = nonNegativeInteger();
                    	PopFollow();
                    	if (state.failed) return retval;

                    }
                    break;
                case 2 :
                    {
                    	Match(input,MAX,Follow._MAX_in_castTypeArgument823); if (state.failed) return retval;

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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "castTypeArgument"



    /// <summary>
    /// $ANTLR start "quantifierSpec"
    /// quantifierSpec : ( ALL | SOME | ANY );
    /// </summary>
    [GrammarRule("quantifierSpec")]
    private void quantifierSpec()
    {

    		try 
    		{
            {
            	if ( input.LA(1) == ALL || input.LA(1) == ANY || input.LA(1) == SOME ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;
            	    state.failed = false;
            	}
            	else 
            	{
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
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
    // $ANTLR end "quantifierSpec"



    /// <summary>
    /// $ANTLR start "stringLiteral"
    /// stringLiteral : singleStringLiteral ( singleStringLiteral )* ;
    /// </summary>
    [GrammarRule("stringLiteral")]
    private ParserRuleReturnScope<IToken> stringLiteral()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);

    		try 
    		{
            {
            	PushFollow(Follow._singleStringLiteral_in_stringLiteral861);
            	singleStringLiteral();
            	PopFollow();
            	if (state.failed) return retval;
            	do 
            	{
            	    int alt31 = 2;
            	    int LA31_0 = input.LA(1);

            	    if ( (LA31_0 == AsciiStringLiteral || LA31_0 == UnicodeStringLiteral) )
            	    {
            	        alt31 = 1;
            	    }


            	    switch (alt31) 
            		{
            			case 1 :
            			    {
            			    	PushFollow(Follow._singleStringLiteral_in_stringLiteral864);
            			    	singleStringLiteral();
            			    	PopFollow();
            			    	if (state.failed) return retval;

            			    }
            			    break;

            			default:
            			    goto loop31;
            	    }
            	} while (true);

            	loop31:
            		;	// Stops C# compiler whining that label 'loop31' has no statements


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
    // $ANTLR end "stringLiteral"



    /// <summary>
    /// $ANTLR start "singleStringLiteral"
    /// singleStringLiteral : ( AsciiStringLiteral | UnicodeStringLiteral );
    /// </summary>
    [GrammarRule("singleStringLiteral")]
    private void singleStringLiteral()
    {

    		try 
    		{
            {
            	if ( input.LA(1) == AsciiStringLiteral || input.LA(1) == UnicodeStringLiteral ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;
            	    state.failed = false;
            	}
            	else 
            	{
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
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
    // $ANTLR end "singleStringLiteral"

    private sealed class identifier_return : ParserRuleReturnScope<IToken>
    {
        public Identifier result;
        public identifier_return(SQExpressionGrammarParser grammar) { }
    }

    /// <summary>
    /// $ANTLR start "identifier"
    /// identifier returns [Identifier result] : ( NonQuotedIdentifier | QuotedIdentifier );
    /// </summary>
    [GrammarRule("identifier")]
    private SQExpressionGrammarParser.identifier_return identifier()
    {
    		SQExpressionGrammarParser.identifier_return retval = new SQExpressionGrammarParser.identifier_return(this);
    		retval.Start = input.LT(1);
    		Antlr.Runtime.IToken NonQuotedIdentifier54 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken QuotedIdentifier55 = default(Antlr.Runtime.IToken);

    		try 
    		{
            int alt32 = 2;
            int LA32_0 = input.LA(1);

            if ( (LA32_0 == NonQuotedIdentifier) )
            {
                alt32 = 1;
            }
            else if ( (LA32_0 == QuotedIdentifier) )
            {
                alt32 = 2;
            }
            else 
            {
                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
                NoViableAltException nvae_d32s0 =
                    new NoViableAltException("", 29, 0, input);

                throw nvae_d32s0;
            }
            switch (alt32) 
            {
                case 1 :
                    {
                    	NonQuotedIdentifier54 = (Antlr.Runtime.IToken)Match(input,NonQuotedIdentifier,Follow._NonQuotedIdentifier_in_identifier899); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		retval.result = new Identifier( (NonQuotedIdentifier54 != null ? NonQuotedIdentifier54.Text : null), false);

                    	  	}

                    }
                    break;
                case 2 :
                    {
                    	QuotedIdentifier55 = (Antlr.Runtime.IToken)Match(input,QuotedIdentifier,Follow._QuotedIdentifier_in_identifier907); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		retval.result = new Identifier( (QuotedIdentifier55 != null ? QuotedIdentifier55.Text : null), true);

                    	  	}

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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "identifier"



    /// <summary>
    /// $ANTLR start "typeIdentifier"
    /// typeIdentifier : NonQuotedIdentifier ;
    /// </summary>
    [GrammarRule("typeIdentifier")]
    private ParserRuleReturnScope<IToken> typeIdentifier()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);
    		Antlr.Runtime.IToken NonQuotedIdentifier56 = default(Antlr.Runtime.IToken);

    		try 
    		{
            {
            	NonQuotedIdentifier56 = (Antlr.Runtime.IToken)Match(input,NonQuotedIdentifier,Follow._NonQuotedIdentifier_in_typeIdentifier921); if (state.failed) return retval;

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
    // $ANTLR end "typeIdentifier"



    /// <summary>
    /// $ANTLR start "constant"
    /// constant returns [ConstantExpression result] : ( nonNegativeInteger | Real | NULL | intervalLiteral | HexLiteral | MAccessDateTime | Iso8601DateTime | OdbcDateTime | TIMESTAMP stringLiteral | stringLiteral );
    /// </summary>
    [GrammarRule("constant")]
    private ConstantExpression constant()
    {
    		ConstantExpression result = null;
    		Antlr.Runtime.IToken Real57 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken NULL58 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken HexLiteral59 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken MAccessDateTime60 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken Iso8601DateTime61 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken OdbcDateTime62 = default(Antlr.Runtime.IToken);
    		Antlr.Runtime.IToken TIMESTAMP63 = default(Antlr.Runtime.IToken);
    		ParserRuleReturnScope<IToken> nonNegativeInteger64 = default(ParserRuleReturnScope<IToken>);
    		ParserRuleReturnScope<IToken> intervalLiteral65 = default(ParserRuleReturnScope<IToken>);
    		ParserRuleReturnScope<IToken> stringLiteral66 = default(ParserRuleReturnScope<IToken>);
    		ParserRuleReturnScope<IToken> stringLiteral67 = default(ParserRuleReturnScope<IToken>);

    		try 
    		{
            int alt33 = 10;
            switch ( input.LA(1) ) 
            {
            case Integer:
            	{
                alt33 = 1;
                }
                break;
            case Real:
            	{
                alt33 = 2;
                }
                break;
            case NULL:
            	{
                alt33 = 3;
                }
                break;
            case INTERVAL:
            	{
                alt33 = 4;
                }
                break;
            case HexLiteral:
            	{
                alt33 = 5;
                }
                break;
            case MAccessDateTime:
            	{
                alt33 = 6;
                }
                break;
            case Iso8601DateTime:
            	{
                alt33 = 7;
                }
                break;
            case OdbcDateTime:
            	{
                alt33 = 8;
                }
                break;
            case TIMESTAMP:
            	{
                alt33 = 9;
                }
                break;
            case AsciiStringLiteral:
            case UnicodeStringLiteral:
            	{
                alt33 = 10;
                }
                break;
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return result;}
            	    NoViableAltException nvae_d33s0 =
            	        new NoViableAltException("", 30, 0, input);

            	    throw nvae_d33s0;
            }

            switch (alt33) 
            {
                case 1 :
                    {
                    	PushFollow(Follow._nonNegativeInteger_in_constant936);
                    	nonNegativeInteger64 = nonNegativeInteger();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression(Convert.ToInt32( (nonNegativeInteger64 != null ? input.ToString(nonNegativeInteger64.Start,nonNegativeInteger64.Stop) : null), 10));

                    	  	}

                    }
                    break;
                case 2 :
                    {
                    	Real57 = (Antlr.Runtime.IToken)Match(input,Real,Follow._Real_in_constant944); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression(decimal.Parse( (Real57 != null ? Real57.Text : null), System.Globalization.CultureInfo.InvariantCulture ));

                    	  	}

                    }
                    break;
                case 3 :
                    {
                    	NULL58 = (Antlr.Runtime.IToken)Match(input,NULL,Follow._NULL_in_constant952); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression( (NULL58 != null ? NULL58.Text : null) );

                    	  	}

                    }
                    break;
                case 4 :
                    {
                    	PushFollow(Follow._intervalLiteral_in_constant959);
                    	intervalLiteral65 = intervalLiteral();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression( (intervalLiteral65 != null ? input.ToString(intervalLiteral65.Start,intervalLiteral65.Stop) : null) );

                    	  	}

                    }
                    break;
                case 5 :
                    {
                    	HexLiteral59 = (Antlr.Runtime.IToken)Match(input,HexLiteral,Follow._HexLiteral_in_constant967); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression(Convert.ToInt32((HexLiteral59 != null ? HexLiteral59.Text : null), 16));

                    	  	}

                    }
                    break;
                case 6 :
                    {
                    	MAccessDateTime60 = (Antlr.Runtime.IToken)Match(input,MAccessDateTime,Follow._MAccessDateTime_in_constant975); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression();
                    	  		result.ParseDelimitedDateTime((MAccessDateTime60 != null ? MAccessDateTime60.Text : null));

                    	  	}

                    }
                    break;
                case 7 :
                    {
                    	Iso8601DateTime61 = (Antlr.Runtime.IToken)Match(input,Iso8601DateTime,Follow._Iso8601DateTime_in_constant986); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression();
                    	  		result.ParseDelimitedDateTime((Iso8601DateTime61 != null ? Iso8601DateTime61.Text : null));

                    	  	}

                    }
                    break;
                case 8 :
                    {
                    	OdbcDateTime62 = (Antlr.Runtime.IToken)Match(input,OdbcDateTime,Follow._OdbcDateTime_in_constant996); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression();
                    	  		result.ParseOdbcDateTime((OdbcDateTime62 != null ? OdbcDateTime62.Text : null));

                    	  	}

                    }
                    break;
                case 9 :
                    {
                    	TIMESTAMP63 = (Antlr.Runtime.IToken)Match(input,TIMESTAMP,Follow._TIMESTAMP_in_constant1007); if (state.failed) return result;
                    	PushFollow(Follow._stringLiteral_in_constant1009);
                    	stringLiteral66 = stringLiteral();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression( (TIMESTAMP63 != null ? TIMESTAMP63.Text : null) + (stringLiteral66 != null ? input.ToString(stringLiteral66.Start,stringLiteral66.Stop) : null) );

                    	  	}

                    }
                    break;
                case 10 :
                    {
                    	PushFollow(Follow._stringLiteral_in_constant1017);
                    	stringLiteral67 = stringLiteral();
                    	PopFollow();
                    	if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = new ConstantExpression( (stringLiteral67 != null ? input.ToString(stringLiteral67.Start,stringLiteral67.Stop) : null) );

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
    // $ANTLR end "constant"



    /// <summary>
    /// $ANTLR start "intervalLiteral"
    /// intervalLiteral : INTERVAL ( unaryOperator )? AsciiStringLiteral datetimeField ( LPAREN Integer RPAREN )? ;
    /// </summary>
    [GrammarRule("intervalLiteral")]
    private ParserRuleReturnScope<IToken> intervalLiteral()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);

    		try 
    		{
            {
            	Match(input,INTERVAL,Follow._INTERVAL_in_intervalLiteral1031); if (state.failed) return retval;
            	int alt34 = 2;
            	int LA34_0 = input.LA(1);

            	if ( (LA34_0 == MINUS || LA34_0 == NOT || LA34_0 == PLUS) )
            	{
            	    alt34 = 1;
            	}
            	switch (alt34) 
            	{
            	    case 1 :
            	        {
            	        	PushFollow(Follow._unaryOperator_in_intervalLiteral1034);
            	        	unaryOperator();
            	        	PopFollow();
            	        	if (state.failed) return retval;

            	        }
            	        break;

            	}

            	Match(input,AsciiStringLiteral,Follow._AsciiStringLiteral_in_intervalLiteral1038); if (state.failed) return retval;
            	PushFollow(Follow._datetimeField_in_intervalLiteral1040);
            	datetimeField();
            	PopFollow();
            	if (state.failed) return retval;
            	int alt35 = 2;
            	int LA35_0 = input.LA(1);

            	if ( (LA35_0 == LPAREN) )
            	{
            	    alt35 = 1;
            	}
            	switch (alt35) 
            	{
            	    case 1 :
            	        {
            	        	Match(input,LPAREN,Follow._LPAREN_in_intervalLiteral1043); if (state.failed) return retval;
            	        	Match(input,Integer,Follow._Integer_in_intervalLiteral1045); if (state.failed) return retval;
            	        	Match(input,RPAREN,Follow._RPAREN_in_intervalLiteral1047); if (state.failed) return retval;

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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "intervalLiteral"



    /// <summary>
    /// $ANTLR start "nonNegativeInteger"
    /// nonNegativeInteger : Integer ;
    /// </summary>
    [GrammarRule("nonNegativeInteger")]
    private ParserRuleReturnScope<IToken> nonNegativeInteger()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);

    		try 
    		{
            {
            	Match(input,Integer,Follow._Integer_in_nonNegativeInteger1061); if (state.failed) return retval;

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
    // $ANTLR end "nonNegativeInteger"



    /// <summary>
    /// $ANTLR start "unaryOperator"
    /// unaryOperator : ( PLUS | MINUS | NOT );
    /// </summary>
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
            	    state.errorRecovery = false;
            	    state.failed = false;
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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "unaryOperator"



    /// <summary>
    /// $ANTLR start "additiveOperator"
    /// additiveOperator : ( PLUS | MINUS | STRCONCAT | OR );
    /// </summary>
    [GrammarRule("additiveOperator")]
    private ParserRuleReturnScope<IToken> additiveOperator()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);

    		try 
    		{
            {
            	if ( input.LA(1) == MINUS || input.LA(1) == OR || input.LA(1) == PLUS || input.LA(1) == STRCONCAT ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;
            	    state.failed = false;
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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "additiveOperator"



    /// <summary>
    /// $ANTLR start "multiplicativeArithmeticOperator"
    /// multiplicativeArithmeticOperator : ( STAR | DIVIDE | MOD | AND | DOT | comparisonOperator );
    /// </summary>
    [GrammarRule("multiplicativeArithmeticOperator")]
    private ParserRuleReturnScope<IToken> multiplicativeArithmeticOperator()
    {
    		ParserRuleReturnScope<IToken> retval = new ParserRuleReturnScope<IToken>();
    		retval.Start = input.LT(1);

    		try 
    		{
            int alt36 = 6;
            switch ( input.LA(1) ) 
            {
            case STAR:
            	{
                alt36 = 1;
                }
                break;
            case DIVIDE:
            	{
                alt36 = 2;
                }
                break;
            case MOD:
            	{
                alt36 = 3;
                }
                break;
            case AND:
            	{
                alt36 = 4;
                }
                break;
            case DOT:
            	{
                alt36 = 5;
                }
                break;
            case ASSIGNEQUAL:
            case GREATERTHAN:
            case GREATERTHANOREQUALTO1:
            case IS:
            case LESSTHAN:
            case LESSTHANOREQUALTO1:
            case LIKE:
            case NOTEQUAL1:
            case NOTEQUAL2:
            	{
                alt36 = 6;
                }
                break;
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
            	    NoViableAltException nvae_d36s0 =
            	        new NoViableAltException("", 33, 0, input);

            	    throw nvae_d36s0;
            }

            switch (alt36) 
            {
                case 1 :
                    {
                    	Match(input,STAR,Follow._STAR_in_multiplicativeArithmeticOperator1130); if (state.failed) return retval;

                    }
                    break;
                case 2 :
                    {
                    	Match(input,DIVIDE,Follow._DIVIDE_in_multiplicativeArithmeticOperator1136); if (state.failed) return retval;

                    }
                    break;
                case 3 :
                    {
                    	Match(input,MOD,Follow._MOD_in_multiplicativeArithmeticOperator1142); if (state.failed) return retval;

                    }
                    break;
                case 4 :
                    {
                    	Match(input,AND,Follow._AND_in_multiplicativeArithmeticOperator1147); if (state.failed) return retval;

                    }
                    break;
                case 5 :
                    {
                    	Match(input,DOT,Follow._DOT_in_multiplicativeArithmeticOperator1152); if (state.failed) return retval;

                    }
                    break;
                case 6 :
                    {
                    	PushFollow(Follow._comparisonOperator_in_multiplicativeArithmeticOperator1157);
                    	comparisonOperator();
                    	PopFollow();
                    	if (state.failed) return retval;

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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "multiplicativeArithmeticOperator"



    /// <summary>
    /// $ANTLR start "comparisonOperator"
    /// comparisonOperator returns [OperatorType result] : ( ASSIGNEQUAL | NOTEQUAL1 | NOTEQUAL2 | LESSTHANOREQUALTO1 | LESSTHAN | GREATERTHANOREQUALTO1 | GREATERTHAN | IS | LIKE );
    /// </summary>
    [GrammarRule("comparisonOperator")]
    private OperatorType comparisonOperator()
    {
    		OperatorType result = null;

    		try 
    		{
            int alt37 = 9;
            switch ( input.LA(1) ) 
            {
            case ASSIGNEQUAL:
            	{
                alt37 = 1;
                }
                break;
            case NOTEQUAL1:
            	{
                alt37 = 2;
                }
                break;
            case NOTEQUAL2:
            	{
                alt37 = 3;
                }
                break;
            case LESSTHANOREQUALTO1:
            	{
                alt37 = 4;
                }
                break;
            case LESSTHAN:
            	{
                alt37 = 5;
                }
                break;
            case GREATERTHANOREQUALTO1:
            	{
                alt37 = 6;
                }
                break;
            case GREATERTHAN:
            	{
                alt37 = 7;
                }
                break;
            case IS:
            	{
                alt37 = 8;
                }
                break;
            case LIKE:
            	{
                alt37 = 9;
                }
                break;
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return result;}
            	    NoViableAltException nvae_d37s0 =
            	        new NoViableAltException("", 34, 0, input);

            	    throw nvae_d37s0;
            }

            switch (alt37) 
            {
                case 1 :
                    {
                    	Match(input,ASSIGNEQUAL,Follow._ASSIGNEQUAL_in_comparisonOperator1176); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.EQUAL;

                    	  	}

                    }
                    break;
                case 2 :
                    {
                    	Match(input,NOTEQUAL1,Follow._NOTEQUAL1_in_comparisonOperator1184); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.NOTEQUAL;

                    	  	}

                    }
                    break;
                case 3 :
                    {
                    	Match(input,NOTEQUAL2,Follow._NOTEQUAL2_in_comparisonOperator1191); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.NOTEQUAL;

                    	  	}

                    }
                    break;
                case 4 :
                    {
                    	Match(input,LESSTHANOREQUALTO1,Follow._LESSTHANOREQUALTO1_in_comparisonOperator1199); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.LESSTHANOREQUAL;

                    	  	}

                    }
                    break;
                case 5 :
                    {
                    	Match(input,LESSTHAN,Follow._LESSTHAN_in_comparisonOperator1207); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.LESSTHAN;

                    	  	}

                    }
                    break;
                case 6 :
                    {
                    	Match(input,GREATERTHANOREQUALTO1,Follow._GREATERTHANOREQUALTO1_in_comparisonOperator1215); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.GREATERTHANOREQUAL;

                    	  	}

                    }
                    break;
                case 7 :
                    {
                    	Match(input,GREATERTHAN,Follow._GREATERTHAN_in_comparisonOperator1223); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.GREATERTHAN;

                    	  	}

                    }
                    break;
                case 8 :
                    {
                    	Match(input,IS,Follow._IS_in_comparisonOperator1231); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.IS;

                    	  	}

                    }
                    break;
                case 9 :
                    {
                    	Match(input,LIKE,Follow._LIKE_in_comparisonOperator1239); if (state.failed) return result;
                    	if ( state.backtracking == 0 )
                    	{

                    	  		result = OperatorType.LIKE;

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
    // $ANTLR end "comparisonOperator"



    /// <summary>
    /// $ANTLR start "unionOperator"
    /// unionOperator : UNION ( ALL )? ;
    /// </summary>
    [GrammarRule("unionOperator")]
    private void unionOperator()
    {

    		try 
    		{
            {
            	Match(input,UNION,Follow._UNION_in_unionOperator1253); if (state.failed) return ;
            	int alt38 = 2;
            	int LA38_0 = input.LA(1);

            	if ( (LA38_0 == ALL) )
            	{
            	    alt38 = 1;
            	}
            	switch (alt38) 
            	{
            	    case 1 :
            	        {
            	        	Match(input,ALL,Follow._ALL_in_unionOperator1256); if (state.failed) return ;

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
        return ;
    }
    // $ANTLR end "unionOperator"

    private sealed class datetimeField_return : ParserRuleReturnScope<IToken>
    {
        public DateTimePartType result;
        public datetimeField_return(SQExpressionGrammarParser grammar) { }
    }

    /// <summary>
    /// $ANTLR start "datetimeField"
    /// datetimeField returns [DateTimePartType result] : ( YEAR | MONTH | DAY | HOUR | MINUTE | SECOND );
    /// </summary>
    [GrammarRule("datetimeField")]
    private SQExpressionGrammarParser.datetimeField_return datetimeField()
    {
    		SQExpressionGrammarParser.datetimeField_return retval = new SQExpressionGrammarParser.datetimeField_return(this);
    		retval.Start = input.LT(1);

    		try 
    		{
            int alt39 = 6;
            switch ( input.LA(1) ) 
            {
            case YEAR:
            	{
                alt39 = 1;
                }
                break;
            case MONTH:
            	{
                alt39 = 2;
                }
                break;
            case DAY:
            	{
                alt39 = 3;
                }
                break;
            case HOUR:
            	{
                alt39 = 4;
                }
                break;
            case MINUTE:
            	{
                alt39 = 5;
                }
                break;
            case SECOND:
            	{
                alt39 = 6;
                }
                break;
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
            	    NoViableAltException nvae_d39s0 =
            	        new NoViableAltException("", 36, 0, input);

            	    throw nvae_d39s0;
            }

            switch (alt39) 
            {
                case 1 :
                    {
                    	Match(input,YEAR,Follow._YEAR_in_datetimeField1273); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		retval.result = DateTimePartType.YEAR;
                    	  	}

                    }
                    break;
                case 2 :
                    {
                    	Match(input,MONTH,Follow._MONTH_in_datetimeField1281); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		retval.result = DateTimePartType.MONTH;
                    	  	}

                    }
                    break;
                case 3 :
                    {
                    	Match(input,DAY,Follow._DAY_in_datetimeField1289); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		retval.result = DateTimePartType.DAY;
                    	  	}

                    }
                    break;
                case 4 :
                    {
                    	Match(input,HOUR,Follow._HOUR_in_datetimeField1297); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		retval.result = DateTimePartType.HOUR;
                    	  	}

                    }
                    break;
                case 5 :
                    {
                    	Match(input,MINUTE,Follow._MINUTE_in_datetimeField1305); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		retval.result = DateTimePartType.MINUTE;
                    	  	}

                    }
                    break;
                case 6 :
                    {
                    	Match(input,SECOND,Follow._SECOND_in_datetimeField1313); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{
                    	  		retval.result = DateTimePartType.SECOND;
                    	  	}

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
    	finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "datetimeField"

    // $ANTLR start synpred2_SQExpressionGrammar
    public void synpred2_SQExpressionGrammar_fragment()
    {
        int alt41 = 2;
        int LA41_0 = input.LA(1);

        if ( (LA41_0 == MINUS || LA41_0 == NOT || LA41_0 == PLUS) )
        {
            alt41 = 1;
        }
        switch (alt41) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred2_SQExpressionGrammar209);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._constant_in_synpred2_SQExpressionGrammar212);
        constant();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred2_SQExpressionGrammar

    // $ANTLR start synpred3_SQExpressionGrammar
    public void synpred3_SQExpressionGrammar_fragment()
    {
        int alt42 = 2;
        int LA42_0 = input.LA(1);

        if ( (LA42_0 == MINUS || LA42_0 == NOT || LA42_0 == PLUS) )
        {
            alt42 = 1;
        }
        switch (alt42) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred3_SQExpressionGrammar232);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._variableReference_in_synpred3_SQExpressionGrammar235);
        variableReference();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred3_SQExpressionGrammar

    // $ANTLR start synpred4_SQExpressionGrammar
    public void synpred4_SQExpressionGrammar_fragment()
    {
        int alt43 = 2;
        int LA43_0 = input.LA(1);

        if ( (LA43_0 == MINUS || LA43_0 == NOT || LA43_0 == PLUS) )
        {
            alt43 = 1;
        }
        switch (alt43) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred4_SQExpressionGrammar252);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        Match(input,PLACEHOLDER,Follow._PLACEHOLDER_in_synpred4_SQExpressionGrammar255); if (state.failed) return ;

    }
    // $ANTLR end synpred4_SQExpressionGrammar

    // $ANTLR start synpred5_SQExpressionGrammar
    public void synpred5_SQExpressionGrammar_fragment()
    {
        int alt44 = 2;
        int LA44_0 = input.LA(1);

        if ( (LA44_0 == MINUS || LA44_0 == NOT || LA44_0 == PLUS) )
        {
            alt44 = 1;
        }
        switch (alt44) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred5_SQExpressionGrammar274);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._function_in_synpred5_SQExpressionGrammar277);
        function();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred5_SQExpressionGrammar

    // $ANTLR start synpred6_SQExpressionGrammar
    public void synpred6_SQExpressionGrammar_fragment()
    {
        int alt45 = 2;
        int LA45_0 = input.LA(1);

        if ( (LA45_0 == MINUS || LA45_0 == NOT || LA45_0 == PLUS) )
        {
            alt45 = 1;
        }
        switch (alt45) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred6_SQExpressionGrammar294);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._bracketedTerm_in_synpred6_SQExpressionGrammar297);
        bracketedTerm();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred6_SQExpressionGrammar

    // $ANTLR start synpred7_SQExpressionGrammar
    public void synpred7_SQExpressionGrammar_fragment()
    {
        int alt46 = 2;
        int LA46_0 = input.LA(1);

        if ( (LA46_0 == MINUS || LA46_0 == NOT || LA46_0 == PLUS) )
        {
            alt46 = 1;
        }
        switch (alt46) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred7_SQExpressionGrammar314);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._identifier_in_synpred7_SQExpressionGrammar317);
        identifier();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred7_SQExpressionGrammar

    // $ANTLR start synpred8_SQExpressionGrammar
    public void synpred8_SQExpressionGrammar_fragment()
    {
        int alt47 = 2;
        int LA47_0 = input.LA(1);

        if ( (LA47_0 == MINUS || LA47_0 == NOT || LA47_0 == PLUS) )
        {
            alt47 = 1;
        }
        switch (alt47) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred8_SQExpressionGrammar334);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._caseFunction_in_synpred8_SQExpressionGrammar337);
        caseFunction();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred8_SQExpressionGrammar

    // $ANTLR start synpred9_SQExpressionGrammar
    public void synpred9_SQExpressionGrammar_fragment()
    {
        int alt48 = 2;
        int LA48_0 = input.LA(1);

        if ( (LA48_0 == MINUS || LA48_0 == NOT || LA48_0 == PLUS) )
        {
            alt48 = 1;
        }
        switch (alt48) 
        {
            case 1 :
                {
                	PushFollow(Follow._unaryOperator_in_synpred9_SQExpressionGrammar354);
                	unaryOperator();
                	PopFollow();
                	if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._castFunction_in_synpred9_SQExpressionGrammar357);
        castFunction();
        PopFollow();
        if (state.failed) return ;

    }
    // $ANTLR end synpred9_SQExpressionGrammar

    // $ANTLR start synpred10_SQExpressionGrammar
    public void synpred10_SQExpressionGrammar_fragment()
    {
        {
        	Match(input,CAST,Follow._CAST_in_synpred10_SQExpressionGrammar737); if (state.failed) return ;
        	Match(input,LPAREN,Follow._LPAREN_in_synpred10_SQExpressionGrammar739); if (state.failed) return ;
        	PushFollow(Follow._expression_in_synpred10_SQExpressionGrammar741);
        	expression();
        	PopFollow();
        	if (state.failed) return ;
        	Match(input,AS,Follow._AS_in_synpred10_SQExpressionGrammar743); if (state.failed) return ;

        }

    }
    // $ANTLR end synpred10_SQExpressionGrammar

    private bool EvaluatePredicate(System.Action fragment)
    {
        bool success = false;
        state.backtracking++;
        try
        {
            int start = input.Mark();
            try
            {
                fragment();
            }
            catch (RecognitionException re)
            {
                Console.Error.WriteLine("impossible: "+re);
            }
            success = !state.failed;
            input.Rewind(start);
        }
        finally { }
        state.backtracking--;
        state.failed = false;
        return success;
    }
    #endregion

    #region DFA
    DFA11 dfa11;

    protected override void InitDFAs()
    {
        base.InitDFAs();
        dfa11 = new DFA11(this, SpecialStateTransition11);
    }

    private int SpecialStateTransition11(DFA dfa, int s, IIntStream _input)
    {
        ITokenStream input = (ITokenStream)_input;
        int _s = s;
        switch (s)
        {
            case 0:
            case 1:
            case 4:
            case 6:
            case 8:
            case 9:
            {
                int LA11 = input.LA(1);
                int index11 = input.Index;
                input.Rewind();
                s = -1;
                if ( (LA11 == LPAREN) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 36; }
                else if ( (LA11 == EOF || LA11 == AND || LA11 == AS || LA11 == ASSIGNEQUAL || LA11 == COMMA || (LA11 >= DIVIDE && LA11 <= DOT) || (LA11 >= ELSE && LA11 <= END) || (LA11 >= FOR && LA11 <= FROM) || (LA11 >= GREATERTHAN && LA11 <= GREATERTHANOREQUALTO1) || LA11 == IS || (LA11 >= LESSTHAN && LA11 <= LIKE) || LA11 == MINUS || LA11 == MOD || (LA11 >= NOTEQUAL1 && LA11 <= NOTEQUAL2) || LA11 == OR || LA11 == PLUS || LA11 == RPAREN || (LA11 >= STAR && LA11 <= STRCONCAT) || LA11 == THEN || LA11 == WHEN) ) { s = 62; }

                input.Seek(index11);
                if ( s >= 0 ) return s;
                break;
            }
            case 2:
            {
                int LA11_2 = input.LA(1);
                int index11_2 = input.Index;
                input.Rewind();
                s = -1;
                if ( (LA11_2 == Integer) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 2; }
                else if ( (LA11_2 == Real) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 3; }
                else if ( (LA11_2 == NULL) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 4; }
                else if ( (LA11_2 == INTERVAL) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 5; }
                else if ( (LA11_2 == HexLiteral) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 6; }
                else if ( (LA11_2 == MAccessDateTime) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 7; }
                else if ( (LA11_2 == Iso8601DateTime) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 8; }
                else if ( (LA11_2 == OdbcDateTime) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 9; }
                else if ( (LA11_2 == TIMESTAMP) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 10; }
                else if ( (LA11_2 == AsciiStringLiteral || LA11_2 == UnicodeStringLiteral) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 11; }
                else if ( (LA11_2 == Variable) && (EvaluatePredicate(synpred3_SQExpressionGrammar_fragment)) ) { s = 12; }
                else if ( (LA11_2 == PLACEHOLDER) && (EvaluatePredicate(synpred4_SQExpressionGrammar_fragment)) ) { s = 13; }
                else if ( (LA11_2 == SUBSTRING) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 14; }
                else if ( (LA11_2 == EXTRACT) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 15; }
                else if ( (LA11_2 == NonQuotedIdentifier) ) { s = 16; }
                else if ( (LA11_2 == QuotedIdentifier) ) { s = 17; }
                else if ( (LA11_2 == LEFT) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 18; }
                else if ( (LA11_2 == RIGHT) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 19; }
                else if ( (LA11_2 == MAX) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 20; }
                else if ( (LA11_2 == YEAR) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 30; }
                else if ( (LA11_2 == MONTH) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 31; }
                else if ( (LA11_2 == DAY) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 32; }
                else if ( (LA11_2 == HOUR) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 33; }
                else if ( (LA11_2 == MINUTE) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 34; }
                else if ( (LA11_2 == SECOND) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 35; }
                else if ( (LA11_2 == LPAREN) && (EvaluatePredicate(synpred6_SQExpressionGrammar_fragment)) ) { s = 27; }
                else if ( (LA11_2 == CASE) && (EvaluatePredicate(synpred8_SQExpressionGrammar_fragment)) ) { s = 28; }
                else if ( (LA11_2 == CAST) && (EvaluatePredicate(synpred9_SQExpressionGrammar_fragment)) ) { s = 29; }

                input.Seek(index11_2);
                if ( s >= 0 ) return s;
                break;
            }
            case 3:
            case 5:
            {
                int LA11_3 = input.LA(1);
                int index11_3 = input.Index;
                input.Rewind();
                s = -1;
                if ( (LA11_3 == LPAREN) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 36; }
                else if ( (LA11_3 == STAR) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 37; }
                else if ( (LA11_3 == DIVIDE) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 38; }
                else if ( (LA11_3 == MOD) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 39; }
                else if ( (LA11_3 == AND) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 40; }
                else if ( (LA11_3 == DOT) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 41; }
                else if ( (LA11_3 == ASSIGNEQUAL) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 42; }
                else if ( (LA11_3 == NOTEQUAL1) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 43; }
                else if ( (LA11_3 == NOTEQUAL2) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 44; }
                else if ( (LA11_3 == LESSTHANOREQUALTO1) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 45; }
                else if ( (LA11_3 == LESSTHAN) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 46; }
                else if ( (LA11_3 == GREATERTHANOREQUALTO1) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 47; }
                else if ( (LA11_3 == GREATERTHAN) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 48; }
                else if ( (LA11_3 == IS) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 49; }
                else if ( (LA11_3 == LIKE) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 50; }
                else if ( (LA11_3 == MINUS || LA11_3 == OR || LA11_3 == PLUS || LA11_3 == STRCONCAT) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 51; }
                else if ( (LA11_3 == EOF) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 52; }
                else if ( (LA11_3 == RPAREN) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 53; }
                else if ( (LA11_3 == FROM) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 54; }
                else if ( (LA11_3 == FOR) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 55; }
                else if ( (LA11_3 == COMMA) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 56; }
                else if ( (LA11_3 == WHEN) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 57; }
                else if ( (LA11_3 == END) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 58; }
                else if ( (LA11_3 == THEN) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 59; }
                else if ( (LA11_3 == ELSE) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 60; }
                else if ( (LA11_3 == AS) && (EvaluatePredicate(synpred7_SQExpressionGrammar_fragment)) ) { s = 61; }

                input.Seek(index11_3);
                if ( s >= 0 ) return s;
                break;
            }
            case 7:
            {
                int LA11_7 = input.LA(1);
                int index11_7 = input.Index;
                input.Rewind();
                s = -1;
                if ( (LA11_7 == MINUS || LA11_7 == NOT || LA11_7 == PLUS) ) { s = 1; }
                else if ( (LA11_7 == Integer) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 2; }
                else if ( (LA11_7 == Real) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 3; }
                else if ( (LA11_7 == NULL) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 4; }
                else if ( (LA11_7 == INTERVAL) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 5; }
                else if ( (LA11_7 == HexLiteral) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 6; }
                else if ( (LA11_7 == MAccessDateTime) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 7; }
                else if ( (LA11_7 == Iso8601DateTime) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 8; }
                else if ( (LA11_7 == OdbcDateTime) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 9; }
                else if ( (LA11_7 == TIMESTAMP) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 10; }
                else if ( (LA11_7 == AsciiStringLiteral || LA11_7 == UnicodeStringLiteral) && (EvaluatePredicate(synpred2_SQExpressionGrammar_fragment)) ) { s = 11; }
                else if ( (LA11_7 == Variable) && (EvaluatePredicate(synpred3_SQExpressionGrammar_fragment)) ) { s = 12; }
                else if ( (LA11_7 == PLACEHOLDER) && (EvaluatePredicate(synpred4_SQExpressionGrammar_fragment)) ) { s = 13; }
                else if ( (LA11_7 == SUBSTRING) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 14; }
                else if ( (LA11_7 == EXTRACT) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 15; }
                else if ( (LA11_7 == NonQuotedIdentifier) ) { s = 16; }
                else if ( (LA11_7 == QuotedIdentifier) ) { s = 17; }
                else if ( (LA11_7 == LEFT) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 18; }
                else if ( (LA11_7 == RIGHT) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 19; }
                else if ( (LA11_7 == MAX) && (EvaluatePredicate(synpred5_SQExpressionGrammar_fragment)) ) { s = 20; }
                else if ( (LA11_7 == YEAR) ) { s = 21; }
                else if ( (LA11_7 == MONTH) ) { s = 22; }
                else if ( (LA11_7 == DAY) ) { s = 23; }
                else if ( (LA11_7 == HOUR) ) { s = 24; }
                else if ( (LA11_7 == MINUTE) ) { s = 25; }
                else if ( (LA11_7 == SECOND) ) { s = 26; }
                else if ( (LA11_7 == LPAREN) && (EvaluatePredicate(synpred6_SQExpressionGrammar_fragment)) ) { s = 27; }
                else if ( (LA11_7 == CASE) && (EvaluatePredicate(synpred8_SQExpressionGrammar_fragment)) ) { s = 28; }
                else if ( (LA11_7 == CAST) && (EvaluatePredicate(synpred9_SQExpressionGrammar_fragment)) ) { s = 29; }

                input.Seek(index11_7);
                if ( s >= 0 ) return s;
                break;
            }
        }
        if (state.backtracking > 0) {state.failed = true; return -1;}
        NoViableAltException nvae = new NoViableAltException(dfa.Description, 11, _s, input);
        dfa.Error(nvae);
        throw nvae;
    }


    private sealed class DFA11 : DFA
    {
        const string DFA11_eotS =
            "\x3f\uffff";
        const string DFA11_eofS =
            "\x3f\uffff";
        const string DFA11_minS =
            "\x3f\u0000";
        const string DFA11_maxS =
            "\x3f\u0000";
        const string DFA11_acceptS =
            "\u0002\uffff\u000a\u0001\u0001\u0002\u0001\u0003\u0002\u0004\u0002\uffff\u0003\u0004\u0006\uffff\u0001\u0005\u0001\u0007\u0001\u0008\u0007\u0004\u0019\u0006\u0001\u0009";
        const string DFA11_specialS =
            "\u0001\u0007\u0001\u0002\u000e\uffff\u0001\u0003\u0001\u0005\u0003\uffff\u0001\u0000\u0001\u0001\u0001\u0004\u0001\u0006\u0001\u0008\u0001\u0009\u0024\uffff";
        static readonly string[] DFA11_transitionS = {
        	"", "", "", "", "", "", "", "", "",
        	"", "", "", "", "", "", "", "", "",
        	"", "", "", "", "", "", "", "", "",
        	"", "", "", "", "", "", "", "", "",
        	"", "", "", "", "", "", "", "", "",
        	"", "", "", "", "", "", "", "", "",
        	"", "", "", "", "", "", "", "", ""
        };

        static readonly short[] DFA11_eot = DFA.UnpackEncodedString(DFA11_eotS);
        static readonly short[] DFA11_eof = DFA.UnpackEncodedString(DFA11_eofS);
        static readonly char[] DFA11_min = DFA.UnpackEncodedStringToUnsignedChars(DFA11_minS);
        static readonly char[] DFA11_max = DFA.UnpackEncodedStringToUnsignedChars(DFA11_maxS);
        static readonly short[] DFA11_accept = DFA.UnpackEncodedString(DFA11_acceptS);
        static readonly short[] DFA11_special = DFA.UnpackEncodedString(DFA11_specialS);
        static readonly short[][] DFA11_transition;

        static DFA11()
        {
            int numStates = DFA11_transitionS.Length;
            DFA11_transition = new short[numStates][];
            for (int i = 0; i < numStates; i++)
            {
                DFA11_transition[i] = DFA.UnpackEncodedString(DFA11_transitionS[i]);
            }
        }

        public DFA11(BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition)
            : base(specialStateTransition)
        {
            this.recognizer = recognizer;
            this.decisionNumber = 11;
            this.eot = DFA11_eot;
            this.eof = DFA11_eof;
            this.min = DFA11_min;
            this.max = DFA11_max;
            this.accept = DFA11_accept;
            this.special = DFA11_special;
            this.transition = DFA11_transition;
        }

        public override string Description
        {
        	get { return "86:1: subExpression returns [IExpression result] : ( ( ( unaryOperator )? constant )=> ( unaryOperator )? constant | ( ( unaryOperator )? variableReference )=> ( unaryOperator )? variableReference | ( ( unaryOperator )? PLACEHOLDER )=> ( unaryOperator )? PLACEHOLDER | ( ( unaryOperator )? function )=> ( unaryOperator )? function | ( ( unaryOperator )? bracketedTerm )=> ( unaryOperator )? bracketedTerm | ( ( unaryOperator )? identifier )=> ( unaryOperator )? identifier | ( ( unaryOperator )? caseFunction )=> ( unaryOperator )? caseFunction | ( ( unaryOperator )? castFunction )=> ( unaryOperator )? castFunction | datetimeField );"; }
        }


        public override void Error(NoViableAltException nvae)
        {

        }

    }
    #endregion

    #region Follow sets
    private static class Follow
    {
        public static readonly BitSet _expression_in_sqexpression80 = new BitSet(new ulong[]{0x0UL});
        public static readonly BitSet _EOF_in_sqexpression82 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _additiveSubExpression_in_expression106 = new BitSet(new ulong[]{0x2000000000000002UL,0x1008100UL});
        public static readonly BitSet _additiveOperator_in_expression113 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _additiveSubExpression_in_expression115 = new BitSet(new ulong[]{0x2000000000000002UL,0x1008100UL});
        public static readonly BitSet _subExpression_in_additiveSubExpression138 = new BitSet(new ulong[]{0x81C2018003000222UL,0x80000CUL});
        public static readonly BitSet _multiplicativeArithmeticOperator_in_additiveSubExpression148 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _subExpression_in_additiveSubExpression152 = new BitSet(new ulong[]{0x81C2018003000222UL,0x80000CUL});
        public static readonly BitSet _LPAREN_in_bracketedTerm183 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_bracketedTerm185 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_bracketedTerm187 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression217 = new BitSet(new ulong[]{0x100C900000000400UL,0x108081010UL});
        public static readonly BitSet _constant_in_subExpression220 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression240 = new BitSet(new ulong[]{0x0UL,0x400000000UL});
        public static readonly BitSet _variableReference_in_subExpression243 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression260 = new BitSet(new ulong[]{0x0UL,0x4000UL});
        public static readonly BitSet _PLACEHOLDER_in_subExpression263 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression282 = new BitSet(new ulong[]{0x4820080400100000UL,0x8002130021UL});
        public static readonly BitSet _function_in_subExpression285 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression302 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _bracketedTerm_in_subExpression305 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression322 = new BitSet(new ulong[]{0x0UL,0x10020UL});
        public static readonly BitSet _identifier_in_subExpression325 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression342 = new BitSet(new ulong[]{0x4000UL});
        public static readonly BitSet _caseFunction_in_subExpression345 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_subExpression362 = new BitSet(new ulong[]{0x8000UL});
        public static readonly BitSet _castFunction_in_subExpression365 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _datetimeField_in_subExpression379 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _Variable_in_variableReference396 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _SUBSTRING_in_function417 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _LPAREN_in_function419 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_function423 = new BitSet(new ulong[]{0x2000000000UL});
        public static readonly BitSet _FROM_in_function425 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_function429 = new BitSet(new ulong[]{0x1000000000UL,0x40000UL});
        public static readonly BitSet _FOR_in_function433 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_function437 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_function441 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _EXTRACT_in_function451 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _LPAREN_in_function453 = new BitSet(new ulong[]{0x4000080000100000UL,0x8000100001UL});
        public static readonly BitSet _datetimeField_in_function455 = new BitSet(new ulong[]{0x2000000000UL});
        public static readonly BitSet _FROM_in_function457 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_function459 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_function461 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _genericFunction_in_function471 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _functionName_in_genericFunction494 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _LPAREN_in_genericFunction502 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1FD033UL});
        public static readonly BitSet _functionArgument_in_genericFunction507 = new BitSet(new ulong[]{0x20000UL,0x40000UL});
        public static readonly BitSet _COMMA_in_genericFunction515 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _functionArgument_in_genericFunction519 = new BitSet(new ulong[]{0x20000UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_genericFunction527 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _identifier_in_functionName544 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _LEFT_in_functionName551 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _RIGHT_in_functionName558 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _MAX_in_functionName566 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _datetimeField_in_functionName573 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _expression_in_functionArgument592 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _CASE_in_caseFunction616 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_caseFunction620 = new BitSet(new ulong[]{0x0UL,0x800000000UL});
        public static readonly BitSet _subCase_in_caseFunction627 = new BitSet(new ulong[]{0x60000000UL,0x800000000UL});
        public static readonly BitSet _ELSE_in_caseFunction637 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_caseFunction641 = new BitSet(new ulong[]{0x40000000UL});
        public static readonly BitSet _END_in_caseFunction647 = new BitSet(new ulong[]{0x4002UL});
        public static readonly BitSet _CASE_in_caseFunction652 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _CASE_in_caseFunction662 = new BitSet(new ulong[]{0x0UL,0x800000000UL});
        public static readonly BitSet _subCase_in_caseFunction665 = new BitSet(new ulong[]{0x60000000UL,0x800000000UL});
        public static readonly BitSet _ELSE_in_caseFunction675 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_caseFunction679 = new BitSet(new ulong[]{0x40000000UL});
        public static readonly BitSet _END_in_caseFunction685 = new BitSet(new ulong[]{0x4002UL});
        public static readonly BitSet _CASE_in_caseFunction690 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _WHEN_in_subCase709 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_subCase713 = new BitSet(new ulong[]{0x0UL,0x4000000UL});
        public static readonly BitSet _THEN_in_subCase715 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_subCase719 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _CAST_in_castFunction748 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _LPAREN_in_castFunction750 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_castFunction752 = new BitSet(new ulong[]{0x80UL});
        public static readonly BitSet _AS_in_castFunction754 = new BitSet(new ulong[]{0x0UL,0x20UL});
        public static readonly BitSet _typeIdentifier_in_castFunction756 = new BitSet(new ulong[]{0x200000000000000UL,0x40000UL});
        public static readonly BitSet _LPAREN_in_castFunction759 = new BitSet(new ulong[]{0x804000000000000UL});
        public static readonly BitSet _castTypeArgument_in_castFunction763 = new BitSet(new ulong[]{0x20000UL,0x40000UL});
        public static readonly BitSet _COMMA_in_castFunction766 = new BitSet(new ulong[]{0x4000000000000UL});
        public static readonly BitSet _nonNegativeInteger_in_castFunction770 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_castFunction774 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_castFunction779 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _CAST_in_castFunction788 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _LPAREN_in_castFunction790 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_castFunction794 = new BitSet(new ulong[]{0x20000UL});
        public static readonly BitSet _COMMA_in_castFunction796 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_castFunction800 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_castFunction802 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _nonNegativeInteger_in_castTypeArgument818 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _MAX_in_castTypeArgument823 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _singleStringLiteral_in_stringLiteral861 = new BitSet(new ulong[]{0x402UL,0x0000000100000000UL});
        public static readonly BitSet _singleStringLiteral_in_stringLiteral864 = new BitSet(new ulong[]{0x402UL,0x0000000100000000UL});
        public static readonly BitSet _NonQuotedIdentifier_in_identifier899 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _QuotedIdentifier_in_identifier907 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _NonQuotedIdentifier_in_typeIdentifier921 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _nonNegativeInteger_in_constant936 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _Real_in_constant944 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _NULL_in_constant952 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _intervalLiteral_in_constant959 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _HexLiteral_in_constant967 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _MAccessDateTime_in_constant975 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _Iso8601DateTime_in_constant986 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _OdbcDateTime_in_constant996 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _TIMESTAMP_in_constant1007 = new BitSet(new ulong[]{0x400UL,0x0000000100000000UL});
        public static readonly BitSet _stringLiteral_in_constant1009 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _stringLiteral_in_constant1017 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _INTERVAL_in_intervalLiteral1031 = new BitSet(new ulong[]{0x2000000000000400UL,0x8002UL});
        public static readonly BitSet _unaryOperator_in_intervalLiteral1034 = new BitSet(new ulong[]{0x400UL});
        public static readonly BitSet _AsciiStringLiteral_in_intervalLiteral1038 = new BitSet(new ulong[]{0x4000080000100000UL,0x8000100001UL});
        public static readonly BitSet _datetimeField_in_intervalLiteral1040 = new BitSet(new ulong[]{0x200000000000002UL});
        public static readonly BitSet _LPAREN_in_intervalLiteral1043 = new BitSet(new ulong[]{0x4000000000000UL});
        public static readonly BitSet _Integer_in_intervalLiteral1045 = new BitSet(new ulong[]{0x0UL,0x40000UL});
        public static readonly BitSet _RPAREN_in_intervalLiteral1047 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _Integer_in_nonNegativeInteger1061 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _STAR_in_multiplicativeArithmeticOperator1130 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _DIVIDE_in_multiplicativeArithmeticOperator1136 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _MOD_in_multiplicativeArithmeticOperator1142 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _AND_in_multiplicativeArithmeticOperator1147 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _DOT_in_multiplicativeArithmeticOperator1152 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _comparisonOperator_in_multiplicativeArithmeticOperator1157 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _ASSIGNEQUAL_in_comparisonOperator1176 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _NOTEQUAL1_in_comparisonOperator1184 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _NOTEQUAL2_in_comparisonOperator1191 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _LESSTHANOREQUALTO1_in_comparisonOperator1199 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _LESSTHAN_in_comparisonOperator1207 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _GREATERTHANOREQUALTO1_in_comparisonOperator1215 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _GREATERTHAN_in_comparisonOperator1223 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _IS_in_comparisonOperator1231 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _LIKE_in_comparisonOperator1239 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _UNION_in_unionOperator1253 = new BitSet(new ulong[]{0x12UL});
        public static readonly BitSet _ALL_in_unionOperator1256 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _YEAR_in_datetimeField1273 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _MONTH_in_datetimeField1281 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _DAY_in_datetimeField1289 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _HOUR_in_datetimeField1297 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _MINUTE_in_datetimeField1305 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _SECOND_in_datetimeField1313 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred2_SQExpressionGrammar209 = new BitSet(new ulong[]{0x100C900000000400UL,0x108081010UL});
        public static readonly BitSet _constant_in_synpred2_SQExpressionGrammar212 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred3_SQExpressionGrammar232 = new BitSet(new ulong[]{0x0UL,0x400000000UL});
        public static readonly BitSet _variableReference_in_synpred3_SQExpressionGrammar235 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred4_SQExpressionGrammar252 = new BitSet(new ulong[]{0x0UL,0x4000UL});
        public static readonly BitSet _PLACEHOLDER_in_synpred4_SQExpressionGrammar255 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred5_SQExpressionGrammar274 = new BitSet(new ulong[]{0x4820080400100000UL,0x8002130021UL});
        public static readonly BitSet _function_in_synpred5_SQExpressionGrammar277 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred6_SQExpressionGrammar294 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _bracketedTerm_in_synpred6_SQExpressionGrammar297 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred7_SQExpressionGrammar314 = new BitSet(new ulong[]{0x0UL,0x10020UL});
        public static readonly BitSet _identifier_in_synpred7_SQExpressionGrammar317 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred8_SQExpressionGrammar334 = new BitSet(new ulong[]{0x4000UL});
        public static readonly BitSet _caseFunction_in_synpred8_SQExpressionGrammar337 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _unaryOperator_in_synpred9_SQExpressionGrammar354 = new BitSet(new ulong[]{0x8000UL});
        public static readonly BitSet _castFunction_in_synpred9_SQExpressionGrammar357 = new BitSet(new ulong[]{0x2UL});
        public static readonly BitSet _CAST_in_synpred10_SQExpressionGrammar737 = new BitSet(new ulong[]{0x200000000000000UL});
        public static readonly BitSet _LPAREN_in_synpred10_SQExpressionGrammar739 = new BitSet(new ulong[]{0x7A2C98040010C400UL,0x850A1BD033UL});
        public static readonly BitSet _expression_in_synpred10_SQExpressionGrammar741 = new BitSet(new ulong[]{0x80UL});
        public static readonly BitSet _AS_in_synpred10_SQExpressionGrammar743 = new BitSet(new ulong[]{0x2UL});
    }
    #endregion
}

} // namespace DrasaLio.SQLServices
