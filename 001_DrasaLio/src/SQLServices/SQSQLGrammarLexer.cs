using System;
using System.Collections.Generic;
using System.Globalization;
using Antlr.Runtime;

namespace DrasaLio.SQLServices
{
	/// <summary>
	/// Lexer of the SQL grammar: turns SQL text into the tokens that <see cref="SQSQLGrammarParser"/>
	/// (and <see cref="SQExpressionGrammarParser"/>) match. Whitespace and comments go to the hidden channel.
	/// </summary>
	[System.CLSCompliant(false)]
	public class SQSQLGrammarLexer : Lexer
	{
		#region Token types

		public const int EOF = -1;
		public const int ALL = 4;
		public const int AND = 5;
		public const int ANY = 6;
		public const int AS = 7;
		public const int ASC = 8;
		public const int ASSIGNEQUAL = 9;
		public const int AsciiStringLiteral = 10;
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
		public const int ELSE = 29;
		public const int END = 30;
		public const int ESCAPE = 31;
		public const int EXEC = 32;
		public const int EXISTS = 33;
		public const int EXTRACT = 34;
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
		public const int UNION = 94;
		public const int UNIQUE = 95;
		public const int UnicodeStringLiteral = 96;
		public const int Variable = 98;
		public const int WHEN = 99;
		public const int WHERE = 100;
		public const int Whitespace = 101;
		public const int YEAR = 103;

		#endregion Token types

		private static readonly Dictionary<string, int> _keywords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "ALL", ALL }, { "AND", AND }, { "ANY", ANY }, { "AS", AS }, { "ASC", ASC }, { "BETWEEN", BETWEEN },
			{ "BY", BY }, { "CASE", CASE }, { "CAST", CAST }, { "COUNT", COUNT }, { "CROSS", CROSS }, { "DAY", DAY },
			{ "DEFAULT", DEFAULT }, { "DESC", DESC }, { "DISTINCT", DISTINCT }, { "ELSE", ELSE }, { "END", END },
			{ "ESCAPE", ESCAPE }, { "EXEC", EXEC }, { "EXECUTE", EXEC }, { "EXISTS", EXISTS }, { "EXTRACT", EXTRACT },
			{ "FOR", FOR }, { "FROM", FROM }, { "FULL", FULL }, { "HAVING", HAVING }, { "HOUR", HOUR }, { "IN", IN },
			{ "INNER", INNER }, { "INTERVAL", INTERVAL }, { "INTO", INTO }, { "IS", IS }, { "JOIN", JOIN },
			{ "LEFT", LEFT }, { "LIKE", LIKE }, { "MAX", MAX }, { "MINUTE", MINUTE }, { "MONTH", MONTH }, { "NOT", NOT },
			{ "NULL", NULL }, { "ON", ON }, { "OR", OR }, { "OUTER", OUTER }, { "PERCENT", PERCENT }, { "RIGHT", RIGHT },
			{ "SECOND", SECOND }, { "SELECT", SELECT }, { "SOME", SOME }, { "SUBSTRING", SUBSTRING }, { "THEN", THEN },
			{ "TIMESTAMP", TIMESTAMP }, { "TOP", TOP }, { "UNION", UNION }, { "UNIQUE", UNIQUE }, { "WHEN", WHEN },
			{ "WHERE", WHERE }, { "YEAR", YEAR }
		};

		public SQSQLGrammarLexer()
		{
		}

		public SQSQLGrammarLexer(ICharStream input)
			: this(input, new RecognizerSharedState())
		{
		}

		public SQSQLGrammarLexer(ICharStream input, RecognizerSharedState state)
			: base(input, state)
		{
		}

		public override string GrammarFileName
		{
			get { return "SQSQLGrammar.g"; }
		}

		public override void ReportError(RecognitionException e)
		{
			throw new RecognitionException(e.Message, e);
		}

		public override void mTokens()
		{
			int c = input.LA(1);

			if (char.IsWhiteSpace((char)c))
			{
				mWhitespace();
				return;
			}
			if (c == '-' && input.LA(2) == '-')
			{
				// line comment
				while (input.LA(1) != CharStreamConstants.EndOfFile && input.LA(1) != '\n')
					input.Consume();
				Hide();
				return;
			}
			if (c == '/' && input.LA(2) == '*')
			{
				// block comment
				Match("/*");
				while (input.LA(1) != CharStreamConstants.EndOfFile && !(input.LA(1) == '*' && input.LA(2) == '/'))
					MatchAny();
				Match("*/");
				Hide();
				return;
			}
			if (char.IsDigit((char)c) || (c == '.' && char.IsDigit((char)input.LA(2))))
			{
				mNumber();
				return;
			}
			if ((c == 'N' || c == 'n') && input.LA(2) == '\'')
			{
				MatchAny();
				mStringRun();
				state.type = UnicodeStringLiteral;
				return;
			}
			if (c == '_' || char.IsLetter((char)c))
			{
				mWord();
				return;
			}

			switch (c)
			{
				case '\'':
					mStringOrIsoDate();
					return;
				case '[':
					mDelimitedIdentifier('[', ']');
					return;
				case '"':
					mDelimitedIdentifier('"', '"');
					return;
				case '`':
					mDelimitedIdentifier('`', '`');
					return;
				case '#':
					mAccessDateTime();
					return;
				case '{':
					mOdbcDateTime();
					return;
				case '@':
					MatchAny();
					while (IsWordChar(input.LA(1)) || input.LA(1) == '@')
						MatchAny();
					state.type = Variable;
					return;
				case '?':
					MatchAny();
					state.type = PLACEHOLDER;
					return;
				case '(':
					if (!TryOracleOuterJoin())
					{
						MatchAny();
						state.type = LPAREN;
					}
					return;
				case ')':
					MatchAny();
					state.type = RPAREN;
					return;
				case ',':
					MatchAny();
					state.type = COMMA;
					return;
				case ':':
					MatchAny();
					state.type = COLON;
					return;
				case '.':
					MatchAny();
					state.type = DOT;
					if (input.LA(1) == '*')
					{
						MatchAny();
						state.type = DOT_STAR;
					}
					return;
				case '*':
					MatchAny();
					state.type = STAR;
					return;
				case '/':
					MatchAny();
					state.type = DIVIDE;
					return;
				case '%':
					MatchAny();
					state.type = MOD;
					return;
				case '+':
					MatchAny();
					state.type = PLUS;
					return;
				case '-':
					MatchAny();
					state.type = MINUS;
					return;
				case '|':
					Match("||");
					state.type = STRCONCAT;
					return;
				case '=':
					MatchAny();
					state.type = ASSIGNEQUAL;
					return;
				case '!':
					Match("!=");
					state.type = NOTEQUAL1;
					return;
				case '<':
					MatchAny();
					state.type = LESSTHAN;
					if (input.LA(1) == '>')
					{
						MatchAny();
						state.type = NOTEQUAL2;
					}
					else if (input.LA(1) == '=')
					{
						MatchAny();
						state.type = LESSTHANOREQUALTO1;
					}
					return;
				case '>':
					MatchAny();
					state.type = GREATERTHAN;
					if (input.LA(1) == '=')
					{
						MatchAny();
						state.type = GREATERTHANOREQUALTO1;
					}
					return;
			}

			NoViableAltException nvae = new NoViableAltException("", 0, 0, input);
			Recover(nvae);
			throw nvae;
		}

		#region Rules

		private void Hide()
		{
			state.type = Whitespace;
			state.channel = Hidden;
		}

		private static bool IsWordChar(int c)
		{
			return c == '_' || c == '$' || c == '#' || (c > 0 && char.IsLetterOrDigit((char)c));
		}

		private void mWhitespace()
		{
			while (input.LA(1) != CharStreamConstants.EndOfFile && char.IsWhiteSpace((char)input.LA(1)))
				input.Consume();
			Hide();
		}

		/// <summary>
		/// Keywords (GROUP BY and ORDER BY are one token each) and unquoted identifiers.
		/// </summary>
		private void mWord()
		{
			int start = input.Index;
			while (IsWordChar(input.LA(1)))
				input.Consume();
			string word = input.Substring(start, input.Index - start);

			int type;
			if (word.Equals("GROUP", StringComparison.OrdinalIgnoreCase) && TryFollowingBy())
			{
				state.type = GROUPBY;
			}
			else if (word.Equals("ORDER", StringComparison.OrdinalIgnoreCase) && TryFollowingBy())
			{
				state.type = ORDERBY;
			}
			else if (_keywords.TryGetValue(word, out type))
			{
				state.type = type;
			}
			else
			{
				state.type = NonQuotedIdentifier;
			}
		}

		/// <summary>
		/// Consumes whitespace and BY after GROUP / ORDER when they follow; leaves the input as it was otherwise.
		/// </summary>
		private bool TryFollowingBy()
		{
			int i = 1;
			while (input.LA(i) != CharStreamConstants.EndOfFile && char.IsWhiteSpace((char)input.LA(i)))
				i++;
			if (i == 1 || char.ToUpperInvariant((char)input.LA(i)) != 'B' || char.ToUpperInvariant((char)input.LA(i + 1)) != 'Y' || IsWordChar(input.LA(i + 2)))
				return false;
			for (int j = 0; j < i + 1; j++)
				input.Consume();
			return true;
		}

		private bool TryOracleOuterJoin()
		{
			int i = 2;
			while (input.LA(i) == ' ' || input.LA(i) == '\t')
				i++;
			if (input.LA(i) != '+')
				return false;
			i++;
			while (input.LA(i) == ' ' || input.LA(i) == '\t')
				i++;
			if (input.LA(i) != ')')
				return false;
			for (int j = 0; j < i; j++)
				input.Consume();
			state.type = ORACLEOUTERJOIN;
			return true;
		}

		/// <summary>
		/// Integer, Real (digits with a fraction) and hex (0x..) literals.
		/// </summary>
		private void mNumber()
		{
			if (input.LA(1) == '0' && (input.LA(2) == 'x' || input.LA(2) == 'X') && Uri.IsHexDigit((char)input.LA(3)))
			{
				input.Consume();
				input.Consume();
				while (input.LA(1) > 0 && Uri.IsHexDigit((char)input.LA(1)))
					input.Consume();
				state.type = HexLiteral;
				return;
			}

			state.type = Integer;
			while (char.IsDigit((char)input.LA(1)))
				input.Consume();
			if (input.LA(1) == '.' && input.LA(2) != '*')
			{
				input.Consume();
				state.type = Real;
				while (char.IsDigit((char)input.LA(1)))
					input.Consume();
			}
		}

		/// <summary>
		/// '...' with '' for a quote inside.
		/// </summary>
		private void mStringRun()
		{
			Match('\'');
			while (true)
			{
				int c = input.LA(1);
				if (c == CharStreamConstants.EndOfFile)
				{
					Match('\'');
				}
				if (c == '\'')
				{
					if (input.LA(2) != '\'')
						break;
					input.Consume();
				}
				input.Consume();
			}
			Match('\'');
		}

		/// <summary>
		/// A string literal; one that holds just an ISO 8601 date (yyyy-MM-dd, optionally followed by
		/// Thh:mm[:ss[.fff]]) is an Iso8601DateTime.
		/// </summary>
		private void mStringOrIsoDate()
		{
			int start = input.Index;
			mStringRun();
			string text = input.Substring(start, input.Index - start);
			string content = text.Substring(1, text.Length - 2);
			DateTime date;
			state.type = IsIsoDate(content) && DateTime.TryParse(content.Replace('T', ' ').Replace('t', ' '), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				? Iso8601DateTime : AsciiStringLiteral;
		}

		private static bool IsIsoDate(string s)
		{
			// DateFragment
			if (s.Length < 10 || !Digits(s, 0, 4) || s[4] != '-' || !Digits(s, 5, 2) || s[7] != '-' || !Digits(s, 8, 2))
				return false;
			if (s.Length == 10)
				return true;
			// TimeFragment
			if (s[10] != 'T' && s[10] != 't')
				return false;
			string t = s.Substring(11);
			if (t.Length < 5 || !Digits(t, 0, 2) || t[2] != ':' || !Digits(t, 3, 2))
				return false;
			if (t.Length == 5)
				return true;
			if (t.Length < 8 || t[5] != ':' || !Digits(t, 6, 2))
				return false;
			if (t.Length == 8)
				return true;
			return t[8] == '.' && t.Length > 9 && Digits(t, 9, t.Length - 9);
		}

		private static bool Digits(string s, int start, int length)
		{
			for (int i = start; i < start + length; i++)
			{
				if (i >= s.Length || !char.IsDigit(s[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// [name], "name" (with "" inside) or `name`.
		/// </summary>
		private void mDelimitedIdentifier(char begin, char end)
		{
			Match(begin);
			while (true)
			{
				int c = input.LA(1);
				if (c == CharStreamConstants.EndOfFile)
				{
					Match(end);
				}
				if (c == end)
				{
					if (begin != end || input.LA(2) != end)
						break;
					input.Consume();
				}
				input.Consume();
			}
			Match(end);
			state.type = QuotedIdentifier;
		}

		/// <summary>
		/// #date# (MS Access).
		/// </summary>
		private void mAccessDateTime()
		{
			Match('#');
			while (input.LA(1) != '#')
			{
				if (input.LA(1) == CharStreamConstants.EndOfFile || input.LA(1) == '\n')
					Match('#');
				input.Consume();
			}
			Match('#');
			state.type = MAccessDateTime;
		}

		/// <summary>
		/// {d '...'}, {t '...'} or {ts '...'} (ODBC escape).
		/// </summary>
		private void mOdbcDateTime()
		{
			Match('{');
			while (char.IsWhiteSpace((char)input.LA(1)))
				input.Consume();
			while (char.IsLetter((char)input.LA(1)))
				input.Consume();
			while (char.IsWhiteSpace((char)input.LA(1)))
				input.Consume();
			mStringRun();
			while (char.IsWhiteSpace((char)input.LA(1)))
				input.Consume();
			Match('}');
			state.type = OdbcDateTime;
		}

		#endregion Rules
	}
}
