using Antlr.Runtime;

namespace DrasaLio.SQLServices
{
	/// <summary>
	/// Lexer of the expression grammar: its tokens are those of the SQL grammar.
	/// </summary>
	[System.CLSCompliant(false)]
	public class SQExpressionGrammarLexer : SQSQLGrammarLexer
	{
		public SQExpressionGrammarLexer()
		{
		}

		public SQExpressionGrammarLexer(ICharStream input)
			: this(input, new RecognizerSharedState())
		{
		}

		public SQExpressionGrammarLexer(ICharStream input, RecognizerSharedState state)
			: base(input, state)
		{
		}

		public override string GrammarFileName
		{
			get { return "SQExpressionGrammar.g"; }
		}
	}
}
