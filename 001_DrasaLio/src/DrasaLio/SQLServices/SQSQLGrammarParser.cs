using Antlr.Runtime;

namespace DrasaLio.SQLServices {
public partial class SQSQLGrammarParser : Parser
{
    // $ANTLR start "predicate"
    [GrammarRule("predicate")]
    private IPredicate predicate()
    {   
        IPredicate value = null;
        IToken leftOuterJoin = null;
        IToken rightOuterJoin = null;
        IToken notIsNull = null;
        IToken notLike = null;
        IToken notBetween = null;
        IToken notInSelect = null;
        IToken notInList = null;
        IExpression l = null;
        IExpression n_expression = null;
        IExpression o = null;
        IExpression p = null;
        IExpression r_expression = null;
        ComparisonOperatorType x_comparisonOperator = null;
        ParserRuleReturnScope< IToken > ANY10 = null;
        SQLStatement s = null;
        ComparisonOperatorType x_comparisonOperator2 = null;
        IExpression l_expression3 = null;
        SQLStatement s_selectStatement4 = null;
        SQLStatement s_existsStatement = null;
        InPredicate p_predicate = new InPredicate( (IExpression)null, false, (SQLStatement)null );

        try 
    	{
            int alt8 = 8;
            try 
            {
                switch ( input.LA( 1 ) ) 
                {
                case 61:
                case 65:
                case 79:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 50:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 83:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 68:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 47:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 44:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 60:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 51:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 76:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 91:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 10:
                case 96:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 98:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 78:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 89:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 34:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 18:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 69:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 80:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 53:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 81:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 59:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 103:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 64:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 20:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 43:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 62:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 84:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 57:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 14:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 15:
                {
                    int LA8_1 = input.LA(2);

                    if ( (EvaluatePredicate(synpred2_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 1;
                    }
                    else if ( (EvaluatePredicate(synpred3_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 2;
                    }
                    else if ( (EvaluatePredicate(synpred4_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 3;
                    }
                    else if ( (EvaluatePredicate(synpred5_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 4;
                    }
                    else if ( (EvaluatePredicate(synpred6_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 5;
                    }
                    else if ( (EvaluatePredicate(synpred7_SQSQLGrammar_fragment)) )
                    {
                        alt8 = 6;
                    }
                    else 
                    {
                        alt8 = 7;
                    }
                    break;
                }
                case 33:
                {
                    alt8 = 8;
                    break;
                }
            	default:
            	    if ( state.backtracking > 0 ) {state.failed = true; return value;}
            	    NoViableAltException nvae_d8s0 =
            	        new NoViableAltException("", 8, 0, input, 1);

            	    throw nvae_d8s0;
            }

            } finally 
    	    {
            }
            switch (alt8) 
            {
                case 1 :
                    {
                    	PushFollow(Follow._expression_in_predicate740);
                    	p = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	Match(input,IS,Follow._IS_in_predicate742); if (state.failed) return value;
                    	int alt2 = 2;
                    	try 
                    	{
                    	    int LA2_1 = input.LA(1);

                    	    if ( (LA2_1 == NOT) )
                    	    {
                    	        alt2 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt2) 
                        {
                            case 1 :
                                {
                                	notIsNull = (IToken)Match(input,NOT,Follow._NOT_in_predicate746); if (state.failed) return value;

                                }
                                break;

                        }

                        Match(input,NULL,Follow._NULL_in_predicate750); if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   		value = new IsNullPredicate( p, !string.IsNullOrEmpty( ( notIsNull!=null ? notIsNull.Text : null ) ) ); 
                          	   	}

                    }
                    break;
                case 2 :
                    {
                    	PushFollow(Follow._expression_in_predicate773);
                    	l = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	int alt3 = 2;
                    	try 
                    	{
                    	    int LA3_1 = input.LA(1);

                    	    if ( (LA3_1 == NOT) )
                    	    {
                    	        alt3 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt3) 
                        {
                            case 1 :
                                {
                                	notLike = (IToken)Match(input,NOT,Follow._NOT_in_predicate776); if (state.failed) return value;

                                }
                                break;

                        }

                        Match(input,LIKE,Follow._LIKE_in_predicate780); if (state.failed) return value;
                        PushFollow(Follow._expression_in_predicate784);
                        n_expression = expression();
                        PopFollow();
                        if (state.failed) return value;
                        int alt4 = 2;
                        try 
                        {
                            int LA4_1 = input.LA(1);

                            if ( (LA4_1 == ESCAPE) )
                            {
                                alt4 = 1;
                            }
                        }
                        finally 
                        {
                        }
                        switch (alt4) 
                        {
                            case 1 :
                                {
                                	Match(input,ESCAPE,Follow._ESCAPE_in_predicate787); if (state.failed) return value;
                                	PushFollow(Follow._expression_in_predicate791);
                                	o = expression();
                                	PopFollow();
                                	if (state.failed) return value;

                                }
                                break;

                        }

                        if (state.backtracking == 0)
                        {
                          	   		value = new LikePredicate( l, !string.IsNullOrEmpty( ( notLike!=null ? notLike.Text : null ) ), n_expression, o ); 
                          	   	}

                    }
                    break;
                case 3 :
                    {
                    	PushFollow(Follow._expression_in_predicate816);
                    	l = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	int alt5 = 2;
                    	try 
                    	{
                    	    int LA5_1 = input.LA(1);

                    	    if ( (LA5_1 == NOT) )
                    	    {
                    	        alt5 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt5) 
                        {
                            case 1 :
                                {
                                	notBetween = (IToken)Match(input,NOT,Follow._NOT_in_predicate819); if (state.failed) return value;

                                }
                                break;

                        }

                        Match(input,BETWEEN,Follow._BETWEEN_in_predicate823); if (state.failed) return value;
                        PushFollow(Follow._expression_in_predicate827);
                        n_expression = expression();
                        PopFollow();
                        if (state.failed) return value;
                        Match(input,5,Follow._AND_in_predicate829); if (state.failed) return value;
                        PushFollow(Follow._expression_in_predicate833);
                        o = expression();
                        PopFollow();
                        if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   		value = new BetweenPredicate( l, !string.IsNullOrEmpty( ( notBetween!=null ? notBetween.Text : null ) ), n_expression, o); 
                          	   	}

                    }
                    break;
                case 4 :
                    {
                    	PushFollow(Follow._expression_in_predicate855);
                    	r_expression = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	PushFollow(Follow._comparisonOperator_in_predicate857);
                    	x_comparisonOperator = comparisonOperator();
                    	PopFollow();
                    	if (state.failed) return value;
                    	int alt6 = 2;
                    	try 
                    	{
                    	    int LA6_1 = input.LA(1);

                    	    if ( (LA6_1 == 4 || LA6_1 == 6 || LA6_1 == SOME) )
                    	    {
                    	        alt6 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt6) 
                        {
                            case 1 :
                                {
                                	PushFollow(Follow._quantifierSpec_in_predicate859);
                                	ANY10 = quantifierSpec();
                                	PopFollow();
                                	if (state.failed) return value;

                                }
                                break;

                        }

                        Match(input,LPAREN,Follow._LPAREN_in_predicate862); if (state.failed) return value;
                        PushFollow(Follow._selectStatement_in_predicate864);
                        s = selectStatement();
                        PopFollow();
                        if (state.failed) return value;
                        Match(input,RPAREN,Follow._RPAREN_in_predicate866); if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   		value = new ComparisonPredicate( r_expression, x_comparisonOperator, ANY10 != null ? this.input.ToString(ANY10.Start,ANY10.Stop) : null, (IExpression)s ); 
                          	   	}

                    }
                    break;
                case 5 :
                    {
                    	PushFollow(Follow._expression_in_predicate891);
                    	l = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	int alt7 = 2;
                    	try 
                    	{
                    	    int LA7_1 = input.LA(1);

                    	    if ( (LA7_1 == ORACLEOUTERJOIN) )
                    	    {
                    	        alt7 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt7) 
                        {
                            case 1 :
                                {
                                	leftOuterJoin = (IToken)Match(input,ORACLEOUTERJOIN,Follow._ORACLEOUTERJOIN_in_predicate896); if (state.failed) return value;

                                }
                                break;

                        }

                        PushFollow(Follow._comparisonOperator_in_predicate900);
                        x_comparisonOperator2 = comparisonOperator();
                        PopFollow();
                        if (state.failed) return value;
                        PushFollow(Follow._expression_in_predicate904);
                        n_expression = expression();
                        PopFollow();
                        if (state.failed) return value;
                        int alt12 = 2;
                        try 
                        {
                            int LA12_1 = input.LA(1);

                            if ( (LA12_1 == ORACLEOUTERJOIN) )
                            {
                                alt12 = 1;
                            }
                        }
                        finally 
                        {
                        }
                        switch (alt12) 
                        {
                            case 1 :
                                {
                                	rightOuterJoin = (IToken)Match(input,ORACLEOUTERJOIN,Follow._ORACLEOUTERJOIN_in_predicate909); if (state.failed) return value;

                                }
                                break;

                        }

                        if (state.backtracking == 0)
                        {
                          	   		value = new ComparisonPredicate( l, leftOuterJoin != null ? leftOuterJoin.Text : null, x_comparisonOperator2, n_expression, rightOuterJoin != null ? rightOuterJoin.Text : null ); 
                          	   	}

                    }
                    break;
                case 6 :
                    {
                    	PushFollow(Follow._expression_in_predicate937);
                    	l_expression3 = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	int alt9 = 2;
                    	try 
                    	{
                    	    int LA9_1 = input.LA(1);

                    	    if ( (LA9_1 == NOT) )
                    	    {
                    	        alt9 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt9) 
                        {
                            case 1 :
                                {
                                	notInSelect = (IToken)Match(input,NOT,Follow._NOT_in_predicate939); if (state.failed) return value;

                                }
                                break;

                        }

                        Match(input,IN,Follow._IN_in_predicate942); if (state.failed) return value;
                        Match(input,LPAREN,Follow._LPAREN_in_predicate944); if (state.failed) return value;
                        PushFollow(Follow._selectStatement_in_predicate946);
                        s_selectStatement4 = selectStatement();
                        PopFollow();
                        if (state.failed) return value;
                        Match(input,RPAREN,Follow._RPAREN_in_predicate948); if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   		value = new InPredicate( l_expression3, !string.IsNullOrEmpty( ( notInSelect!=null ? notInSelect.Text : null ) ), s_selectStatement4 ); 
                          	   	}

                    }
                    break;
                case 7 :
                    {
                    	PushFollow(Follow._expression_in_predicate961);
                    	l = expression();
                    	PopFollow();
                    	if (state.failed) return value;
                    	int alt10 = 2;
                    	try 
                    	{
                    	    int LA10_1 = input.LA(1);

                    	    if ( (LA10_1 == NOT) )
                    	    {
                    	        alt10 = 1;
                    	    }
                    	}
                    	finally 
                    	{
                    	}
                        switch (alt10) 
                        {
                            case 1 :
                                {
                                	notInList = (IToken)Match(input,NOT,Follow._NOT_in_predicate963); if (state.failed) return value;

                                }
                                break;

                        }

                        Match(input,IN,Follow._IN_in_predicate966); if (state.failed) return value;
                        Match(input,LPAREN,Follow._LPAREN_in_predicate968); if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   		p_predicate = new InPredicate(l,!string.IsNullOrEmpty((notInList!=null?notInList.Text:null))); 
                          	   	}
                        PushFollow(Follow._expression_in_predicate974);
                        n_expression = expression();
                        PopFollow();
                        if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   		p_predicate.Expressions.Add(n_expression); 
                          	   	}
                        try 
                        {
                        	while (true) 
                        	{
                        	    int alt11 = 2;
                        	    try 
                        	    {
                        	        int LA11_1 = input.LA(1);

                        	        if ( (LA11_1 == COMMA) )
                        	        {
                        	            alt11 = 1;
                        	        }
                        	    }
                        	    finally 
                        	    {
                        	    }

                        	    if (alt11 != 1) break;

                        	    Match(input,COMMA,Follow._COMMA_in_predicate979); if (state.failed) return value;
                        	    PushFollow(Follow._expression_in_predicate983);
                        	    o = expression();
                        	    PopFollow();
                        	    if (state.failed) return value;
                        	    if (state.backtracking == 0)
                        	    {
                        	      	   								p_predicate.Expressions.Add(o); 
                        	      	   							}
                        	}
                        } finally 
                        {
                        }

                        Match(input,RPAREN,Follow._RPAREN_in_predicate989); if (state.failed) return value;
                        if (state.backtracking == 0)
                        {
                          	   			value = p_predicate; 
                          	   		}

                    }
                    break;
                case 8 :
                    {
                    	Match(input,EXISTS,Follow._EXISTS_in_predicate1000); if (state.failed) return value;
                    	Match(input,LPAREN,Follow._LPAREN_in_predicate1002); if (state.failed) return value;
                    	PushFollow(Follow._selectStatement_in_predicate1004);
                    	s_existsStatement = selectStatement();
                    	PopFollow();
                    	if (state.failed) return value;
                    	Match(input,RPAREN,Follow._RPAREN_in_predicate1006); if (state.failed) return value;
                    	if (state.backtracking == 0)
                    	{
                    	  	   		value = new ExistsPredicate( s_existsStatement ); 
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
        return value;
    }
}
}
