// Stand-in for the DevExpress report expression language (as used in ExpressionBinding, CalculatedField
// and FormattingRule): a small interpreter for field references, parameters, operators, Iif,
// FormatString, string / date / math functions, summary functions (sumSum, sumCount, ...) and the
// functions registered through CriteriaOperator.RegisterCustomFunction.
using System.Globalization;
using System.Text;
using DevExpress.Data.Filtering;

namespace DevExpress.XtraReports.Native
{
	/// <summary>What an expression can see: the current row, the rows a summary runs over, and the parameters.</summary>
	internal interface IExpressionScope
	{
		object GetField(string name);
		object GetParameter(string name);
		IEnumerable<IExpressionScope> SummaryRows { get; }
		/// <summary>All rows of the data source, for aggregates like <c>[][[Field] == [^.Field]].Sum([Amount])</c>.</summary>
		IEnumerable<IExpressionScope> AllRows { get; }
		int RecordNumber { get; }
	}

	/// <summary>A row seen from inside a collection aggregate: <c>^.</c> names reach the outer row.</summary>
	internal sealed class NestedScope : IExpressionScope
	{
		private readonly IExpressionScope _inner, _outer;
		public NestedScope(IExpressionScope inner, IExpressionScope outer) { _inner = inner; _outer = outer; }
		public object GetField(string name) => name.StartsWith("^.") ? _outer?.GetField(name.Substring(2)) : _inner.GetField(name);
		public object GetParameter(string name) => _inner.GetParameter(name);
		public IEnumerable<IExpressionScope> SummaryRows => _inner.SummaryRows;
		public IEnumerable<IExpressionScope> AllRows => _inner.AllRows;
		public int RecordNumber => _inner.RecordNumber;
	}

	internal static class ReportExpression
	{
		private static readonly CultureInfo Cul = CultureInfo.CurrentCulture;

		public static object Evaluate(string expression, IExpressionScope scope)
		{
			if (string.IsNullOrWhiteSpace(expression)) return null;
			try
			{
				var p = new Parser(expression, scope);
				return p.ParseAll();
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static bool IsTrue(object value)
		{
			switch (value)
			{
				case null: return false;
				case bool b: return b;
				case string s: return bool.TryParse(s, out var r) ? r : s.Length > 0;
				default: return IsNumber(value) ? Convert.ToDouble(value) != 0 : true;
			}
		}

		private static bool IsNumber(object v) => v is int || v is long || v is double || v is decimal || v is float || v is short || v is byte || v is uint || v is ulong || v is ushort || v is sbyte;

		public static string Format(string format, object value)
		{
			if (value == null || value is DBNull) return "";
			if (string.IsNullOrEmpty(format)) return Convert.ToString(value, Cul);
			try
			{
				return format.Contains("{0") ? string.Format(Cul, format, value) : (value is IFormattable f ? f.ToString(format, Cul) : value.ToString());
			}
			catch (FormatException)
			{
				return Convert.ToString(value, Cul);
			}
		}

		private static int Compare(object a, object b)
		{
			if (a == null || a is DBNull) return b == null || b is DBNull ? 0 : -1;
			if (b == null || b is DBNull) return 1;
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
			if (a is DateTime da && b is DateTime db) return da.CompareTo(db);
			if (a is bool ba && b is bool bb) return ba.CompareTo(bb);
			return string.Compare(Convert.ToString(a, Cul), Convert.ToString(b, Cul), StringComparison.CurrentCulture);
		}

		private sealed class Parser
		{
			private readonly string _s;
			private readonly IExpressionScope _scope;
			private int _i;

			public Parser(string s, IExpressionScope scope) { _s = s; _scope = scope; }

			public object ParseAll()
			{
				var v = ParseOr();
				SkipWs();
				return v;
			}

			private void SkipWs() { while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++; }
			private bool Peek(string tok)
			{
				SkipWs();
				if (string.Compare(_s, _i, tok, 0, tok.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
				if (char.IsLetter(tok[0]) && _i + tok.Length < _s.Length && (char.IsLetterOrDigit(_s[_i + tok.Length]) || _s[_i + tok.Length] == '_')) return false;
				return true;
			}
			private bool Accept(string tok) { if (!Peek(tok)) return false; _i += tok.Length; return true; }
			private void Expect(string tok) { if (!Accept(tok)) throw new FormatException("Expected " + tok + " at " + _i); }

			private object ParseOr()
			{
				var l = ParseAnd();
				while (Accept("||") || Accept("Or")) { var r = ParseAnd(); l = IsTrue(l) || IsTrue(r); }
				return l;
			}
			private object ParseAnd()
			{
				var l = ParseNot();
				while (Accept("&&") || Accept("And")) { var r = ParseNot(); l = IsTrue(l) && IsTrue(r); }
				return l;
			}
			private object ParseNot()
			{
				if (Accept("Not") || (Peek("!") && !Peek("!=") && Accept("!"))) return !IsTrue(ParseNot());
				return ParseCompare();
			}
			private object ParseCompare()
			{
				var l = ParseAdd();
				while (true)
				{
					if (Accept("==") || Accept("=")) l = Compare(l, ParseAdd()) == 0;
					else if (Accept("<>") || Accept("!=")) l = Compare(l, ParseAdd()) != 0;
					else if (Accept("<=")) l = Compare(l, ParseAdd()) <= 0;
					else if (Accept(">=")) l = Compare(l, ParseAdd()) >= 0;
					else if (Accept("<")) l = Compare(l, ParseAdd()) < 0;
					else if (Accept(">")) l = Compare(l, ParseAdd()) > 0;
					else if (Accept("Is Null")) l = l == null || l is DBNull;
					else if (Accept("Is Not Null")) l = !(l == null || l is DBNull);
					else return l;
				}
			}
			private object ParseAdd()
			{
				var l = ParseMul();
				while (true)
				{
					if (Accept("+"))
					{
						var r = ParseMul();
						if (l is string || r is string) l = Convert.ToString(l, Cul) + Convert.ToString(r, Cul);
						else if (l is DateTime d && r is TimeSpan ts) l = d + ts;
						else l = Arith(l, r, '+');
					}
					else if (Accept("-")) l = Arith(l, ParseMul(), '-');
					else return l;
				}
			}
			private object ParseMul()
			{
				var l = ParseUnary();
				while (true)
				{
					if (Accept("*")) l = Arith(l, ParseUnary(), '*');
					else if (Accept("/")) l = Arith(l, ParseUnary(), '/');
					else if (Accept("%")) l = Arith(l, ParseUnary(), '%');
					else return l;
				}
			}
			private static object Arith(object a, object b, char op)
			{
				if (a == null || b == null || a is DBNull || b is DBNull) return null;
				if (a is DateTime da && b is DateTime db && op == '-') return da - db;
				if (a is int ia && b is int ib && op != '/')
					return op == '+' ? ia + ib : op == '-' ? ia - ib : op == '*' ? ia * ib : ia % ib;
				var x = Convert.ToDecimal(a, Cul); var y = Convert.ToDecimal(b, Cul);
				switch (op)
				{
					case '+': return x + y;
					case '-': return x - y;
					case '*': return x * y;
					case '/': return y == 0 ? (object)null : x / y;
					default: return y == 0 ? (object)null : x % y;
				}
			}
			private object ParseUnary()
			{
				if (Accept("-")) { var v = ParseUnary(); return v == null ? null : Arith(0, v, '-'); }
				if (Accept("+")) return ParseUnary();
				return ParsePrimary();
			}

			private object ParsePrimary()
			{
				SkipWs();
				if (_i >= _s.Length) throw new FormatException("Unexpected end");
				var c = _s[_i];
				if (c == '(') { _i++; var v = ParseOr(); Expect(")"); return v; }
				if (c == '\'')
				{
					var sb = new StringBuilder();
					_i++;
					while (true)
					{
						if (_i >= _s.Length) throw new FormatException("Unclosed string");
						if (_s[_i] == '\'')
						{
							if (_i + 1 < _s.Length && _s[_i + 1] == '\'') { sb.Append('\''); _i += 2; continue; }
							_i++; break;
						}
						sb.Append(_s[_i++]);
					}
					return sb.ToString();
				}
				if (c == '#')
				{
					var end = _s.IndexOf('#', _i + 1);
					var d = DateTime.Parse(_s.Substring(_i + 1, end - _i - 1), CultureInfo.InvariantCulture);
					_i = end + 1;
					return d;
				}
				if (c == '[' && _i + 1 < _s.Length && _s[_i + 1] == ']')
				{
					_i += 2;
					return CollectionAggregate();
				}
				if (c == '[')
				{
					var end = _s.IndexOf(']', _i + 1);
					var name = _s.Substring(_i + 1, end - _i - 1);
					_i = end + 1;
					if (name.StartsWith("Parameters.", StringComparison.OrdinalIgnoreCase)) return _scope?.GetParameter(name.Substring(11));
					return _scope?.GetField(name);
				}
				if (c == '?')
				{
					_i++;
					var st = _i;
					while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '_')) _i++;
					return _scope?.GetParameter(_s.Substring(st, _i - st));
				}
				if (char.IsDigit(c) || c == '.')
				{
					var st = _i;
					while (_i < _s.Length && (char.IsDigit(_s[_i]) || _s[_i] == '.')) _i++;
					var num = _s.Substring(st, _i - st);
					var suffix = _i < _s.Length ? char.ToLowerInvariant(_s[_i]) : ' ';
					if (suffix == 'm' || suffix == 'f' || suffix == 'd' || suffix == 'l') _i++;
					if (num.Contains('.') || suffix == 'm' || suffix == 'f' || suffix == 'd') return decimal.Parse(num, CultureInfo.InvariantCulture);
					return long.TryParse(num, out var l) && l <= int.MaxValue ? (object)(int)l : decimal.Parse(num, CultureInfo.InvariantCulture);
				}
				if (char.IsLetter(c) || c == '_')
				{
					var st = _i;
					while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '_' || _s[_i] == '.')) _i++;
					var name = _s.Substring(st, _i - st);
					if (name.Equals("True", StringComparison.OrdinalIgnoreCase)) return true;
					if (name.Equals("False", StringComparison.OrdinalIgnoreCase)) return false;
					if (name.Equals("Null", StringComparison.OrdinalIgnoreCase)) return null;
					SkipWs();
					if (_i < _s.Length && _s[_i] == '(')
					{
						_i++;
						return CallFunction(name);
					}
					return _scope?.GetField(name);
				}
				throw new FormatException("Unexpected '" + c + "' at " + _i);
			}

			/// <summary><c>[]</c>, an optional <c>[condition]</c>, then <c>.Sum(expr)</c> / Count / Avg / Min / Max / Exists over the rows.</summary>
			private object CollectionAggregate()
			{
				string condition = null;
				if (_i < _s.Length && _s[_i] == '[')
				{
					int depth = 0, st = _i + 1;
					bool inStr = false;
					for (; _i < _s.Length; _i++)
					{
						var ch = _s[_i];
						if (inStr) { if (ch == '\'') inStr = false; continue; }
						if (ch == '\'') inStr = true;
						else if (ch == '[') depth++;
						else if (ch == ']' && --depth == 0) break;
					}
					condition = _s.Substring(st, _i - st);
					_i++;
				}
				Expect(".");
				var fs = _i;
				while (_i < _s.Length && char.IsLetter(_s[_i])) _i++;
				var func = _s.Substring(fs, _i - fs).ToLowerInvariant();
				Expect("(");
				var raw = ReadRawArgs();
				var rows = (_scope?.AllRows ?? Enumerable.Empty<IExpressionScope>()).Select(r => (IExpressionScope)new NestedScope(r, _scope));
				if (condition != null)
					rows = rows.Where(r => IsTrue(new Parser(condition, r).ParseAll()));
				var list = rows.ToList();
				if (func == "exists") return list.Count > 0;
				if (func == "count" && raw.Count == 0) return list.Count;
				var values = list.Select(r => raw.Count > 0 ? new Parser(raw[0], r).ParseAll() : 1).Where(v => v != null && !(v is DBNull)).ToList();
				switch (func)
				{
					case "count": return values.Count;
					case "sum": return values.Sum(v => ToDecimal(v));
					case "avg": return values.Count == 0 ? (object)null : values.Average(v => ToDecimal(v));
					case "max": return values.Count == 0 ? null : values.Aggregate((x, y) => Compare(x, y) >= 0 ? x : y);
					case "min": return values.Count == 0 ? null : values.Aggregate((x, y) => Compare(x, y) <= 0 ? x : y);
					default: throw new FormatException("Unknown aggregate " + func);
				}
			}

			private static decimal ToDecimal(object v)
			{
				try { return Convert.ToDecimal(v, Cul); } catch (Exception) { return 0m; }
			}

			/// <summary>Reads the raw text of each argument so that summary functions can evaluate them per row.</summary>
			private List<string> ReadRawArgs()
			{
				var args = new List<string>();
				int depth = 0, st = _i;
				bool inStr = false;
				for (; _i < _s.Length; _i++)
				{
					var ch = _s[_i];
					if (inStr) { if (ch == '\'') inStr = false; continue; }
					if (ch == '\'') inStr = true;
					else if (ch == '(' || ch == '[') depth++;
					else if ((ch == ')' || ch == ']') && depth > 0) depth--;
					else if (ch == ',' && depth == 0) { args.Add(_s.Substring(st, _i - st)); st = _i + 1; }
					else if (ch == ')' && depth == 0)
					{
						var last = _s.Substring(st, _i - st);
						if (args.Count > 0 || last.Trim().Length > 0) args.Add(last);
						_i++;
						return args;
					}
				}
				throw new FormatException("Unclosed call");
			}

			private object CallFunction(string name)
			{
				var lower = name.ToLowerInvariant();
				if (lower.StartsWith("sum") && lower.Length > 3 && name != "Sum")
				{
					var raw = ReadRawArgs();
					return Summary(lower.Substring(3), raw.Count > 0 ? raw[0] : null);
				}
				if (lower == "iif")
				{
					var raw = ReadRawArgs();
					for (int k = 0; k + 1 < raw.Count; k += 2)
						if (IsTrue(new Parser(raw[k], _scope).ParseAll()))
							return new Parser(raw[k + 1], _scope).ParseAll();
					return raw.Count % 2 == 1 ? new Parser(raw[raw.Count - 1], _scope).ParseAll() : null;
				}
				var a = new List<object>();
				SkipWs();
				if (!Accept(")"))
				{
					do { a.Add(ParseOr()); } while (Accept(","));
					Expect(")");
				}
				return Call(lower, name, a);
			}

			private object Summary(string func, string argExpr)
			{
				var rows = _scope?.SummaryRows ?? Enumerable.Empty<IExpressionScope>();
				var values = argExpr == null ? rows.Select(r => (object)1).ToList() : rows.Select(r => new Parser(argExpr, r).ParseAll()).Where(v => v != null && !(v is DBNull)).ToList();
				switch (func)
				{
					case "count": return values.Count;
					case "dcount": return values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).Distinct().Count();
					case "recordnumber": return _scope?.RecordNumber ?? 0;
					case "sum": return values.Count == 0 ? 0m : values.Sum(v => ToDecimal(v));
					case "avg": return values.Count == 0 ? (object)null : values.Average(v => ToDecimal(v));
					case "max": return values.Count == 0 ? null : values.Aggregate((x, y) => Compare(x, y) >= 0 ? x : y);
					case "min": return values.Count == 0 ? null : values.Aggregate((x, y) => Compare(x, y) <= 0 ? x : y);
					case "median":
						var sorted = values.Select(v => ToDecimal(v)).OrderBy(v => v).ToList();
						return sorted.Count == 0 ? (object)null : sorted.Count % 2 == 1 ? sorted[sorted.Count / 2] : (sorted[sorted.Count / 2 - 1] + sorted[sorted.Count / 2]) / 2;
					default: return null;
				}
			}

			private static object Call(string lower, string name, List<object> a)
			{
				object A(int k) => k < a.Count ? (a[k] is DBNull ? null : a[k]) : null;
				string S(int k) => Convert.ToString(A(k), Cul) ?? "";
				int I(int k) => Convert.ToInt32(A(k), Cul);
				DateTime D(int k) => Convert.ToDateTime(A(k), Cul);
				switch (lower)
				{
					case "formatstring":
						return string.Format(Cul, S(0), a.Skip(1).Select(x => x is DBNull ? null : x).ToArray());
					case "tostr": return S(0);
					case "concat": return string.Concat(a.Select(x => Convert.ToString(x, Cul)));
					case "upper": return S(0).ToUpper(Cul);
					case "lower": return S(0).ToLower(Cul);
					case "trim": return S(0).Trim();
					case "len": return S(0).Length;
					case "substring": return a.Count > 2 ? S(0).Substring(I(1), Math.Min(I(2), S(0).Length - I(1))) : S(0).Substring(I(1));
					case "padleft": return S(0).PadLeft(I(1), a.Count > 2 ? S(2)[0] : ' ');
					case "padright": return S(0).PadRight(I(1), a.Count > 2 ? S(2)[0] : ' ');
					case "replace": return S(0).Replace(S(1), S(2));
					case "contains": return S(0).Contains(S(1));
					case "startswith": return S(0).StartsWith(S(1));
					case "endswith": return S(0).EndsWith(S(1));
					case "charindex": return S(1).IndexOf(S(0), StringComparison.Ordinal);
					case "isnull": return a.Count > 1 ? (A(0) ?? A(1)) : (object)(A(0) == null);
					case "isnullorempty": return string.IsNullOrEmpty(S(0));
					case "now": return DateTime.Now;
					case "today": return DateTime.Today;
					case "localdatetimetoday": return DateTime.Today;
					case "getdate": return A(0) == null ? null : (object)D(0).Date;
					case "getyear": return A(0) == null ? null : (object)D(0).Year;
					case "getmonth": return A(0) == null ? null : (object)D(0).Month;
					case "getday": return A(0) == null ? null : (object)D(0).Day;
					case "getdayofweek": return A(0) == null ? null : (object)(int)D(0).DayOfWeek;
					case "getdayofyear": return A(0) == null ? null : (object)D(0).DayOfYear;
					case "gethour": return A(0) == null ? null : (object)D(0).Hour;
					case "getminute": return A(0) == null ? null : (object)D(0).Minute;
					case "getsecond": return A(0) == null ? null : (object)D(0).Second;
					case "adddays": return D(0).AddDays(Convert.ToDouble(A(1), Cul));
					case "addmonths": return D(0).AddMonths(I(1));
					case "addyears": return D(0).AddYears(I(1));
					case "abs": return Math.Abs(Convert.ToDecimal(A(0), Cul));
					case "round": return Math.Round(Convert.ToDecimal(A(0), Cul), a.Count > 1 ? I(1) : 0);
					case "floor": return Math.Floor(Convert.ToDecimal(A(0), Cul));
					case "ceiling": return Math.Ceiling(Convert.ToDecimal(A(0), Cul));
					case "max": return Compare(A(0), A(1)) >= 0 ? A(0) : A(1);
					case "min": return Compare(A(0), A(1)) <= 0 ? A(0) : A(1);
					case "toint": return Convert.ToInt32(A(0), Cul);
					case "tolong": return Convert.ToInt64(A(0), Cul);
					case "todecimal": return Convert.ToDecimal(A(0), Cul);
					case "todouble": return Convert.ToDouble(A(0), Cul);
					case "tofloat": return Convert.ToSingle(A(0), Cul);
				}
				var custom = CriteriaOperator.GetCustomFunction(name);
				if (custom != null)
					return custom.Evaluate(a.ToArray());
				throw new FormatException("Unknown function " + name);
			}
		}
	}
}
