using System;
using Antlr.Runtime;
using Antlr.Runtime.Debug;
using BitSet	= Antlr.Runtime.BitSet;
using IList		= System.Collections.IList;
using ArrayList	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable		= System.Collections.Hashtable;

namespace DrasaLio.SQLServices {
using IToken	= Antlr.Runtime.IToken;
public partial class SQSQLGrammarParser : Parser
{
    #region Synpreds

    private void synpred20_SQSQLGrammar_fragment()
         {
        // SQSQLGrammar.g3:197:4: ( unaryOperator )? dbObject
        {
        // SQSQLGrammar.g3:197:4: ( unaryOperator )?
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
                // SQSQLGrammar.g3:0:0: unaryOperator
                {
                PushFollow(Follow._unaryOperator_in_synpred20_SQSQLGrammar1709);
                unaryOperator();

                state._fsp--;
                if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._dbObject_in_synpred20_SQSQLGrammar1712);
        dbObject(false);

        state._fsp--;
        if (state.failed) return ;

        }
    }

    // $ANTLR start synpred21_SQSQLGrammar
    private void synpred21_SQSQLGrammar_fragment()
         {
        // SQSQLGrammar.g3:198:4: ( unaryOperator )? caseFunction
        {
        // SQSQLGrammar.g3:198:4: ( unaryOperator )?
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
                // SQSQLGrammar.g3:0:0: unaryOperator
                {
                PushFollow(Follow._unaryOperator_in_synpred21_SQSQLGrammar1731);
                unaryOperator();

                state._fsp--;
                if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._caseFunction_in_synpred21_SQSQLGrammar1734);
        caseFunction();

        state._fsp--;
        if (state.failed) return ;

        }
    }

    // $ANTLR start synpred22_SQSQLGrammar
    private void synpred22_SQSQLGrammar_fragment()
         {
        // SQSQLGrammar.g3:199:4: ( unaryOperator )? castFunction
        {
        // SQSQLGrammar.g3:199:4: ( unaryOperator )?
        int alt66 = 2;
        try
        {
            int LA66_0 = input.LA(1);


            if ( (LA66_0 == 61 || LA66_0 == 65 || LA66_0 == PLUS) )
            {
                alt66 = 1;
            }
        }
        finally
        {
        }
        switch (alt66)
        {
            case 1 :
                // SQSQLGrammar.g3:0:0: unaryOperator
                {
                PushFollow(Follow._unaryOperator_in_synpred22_SQSQLGrammar1751);
                unaryOperator();

                state._fsp--;
                if (state.failed) return ;

                }
                break;

        }

        PushFollow(Follow._castFunction_in_synpred22_SQSQLGrammar1754);
        castFunction();

        state._fsp--;
        if (state.failed) return ;

        }
    }

    // $ANTLR start synpred23_SQSQLGrammar
    private void synpred23_SQSQLGrammar_fragment()
         {
        // SQSQLGrammar.g3:274:5: ( expression comparisonOperator )
        {
        // SQSQLGrammar.g3:274:5: ( expression comparisonOperator )
        // SQSQLGrammar.g3:274:6: expression comparisonOperator
        {
        PushFollow(Follow._expression_in_synpred23_SQSQLGrammar2015);
        expression();

        state._fsp--;
        if (state.failed) return ;
        PushFollow(Follow._comparisonOperator_in_synpred23_SQSQLGrammar2017);
        comparisonOperator();

        state._fsp--;
        if (state.failed) return ;

        }


        }
    }

    // $ANTLR start synpred24_SQSQLGrammar
    private void synpred24_SQSQLGrammar_fragment()
         {
        // SQSQLGrammar.g3:309:4: ( WHEN searchCondition )
        // SQSQLGrammar.g3:309:5: WHEN searchCondition
        {
        Match(input,WHEN,Follow._WHEN_in_synpred24_SQSQLGrammar2150); if (state.failed) return ;
        PushFollow(Follow._searchCondition_in_synpred24_SQSQLGrammar2152);
        searchCondition();

        state._fsp--;
        if (state.failed) return ;

        }
    }

    #endregion Synpreds

	private bool EvaluatePredicate(System.Action fragment)
	{
	    bool success = false;
	    state.backtracking++;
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
	    state.backtracking--;
	    state.failed = false;
	    return success;
	}


	protected override void InitDFAs() {
		base.InitDFAs();
		dfa55 = new DFA55(this, new SpecialStateTransitionHandler(SpecialStateTransition55));
	}


}
}
