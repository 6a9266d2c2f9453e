using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using Microsoft.Data.Sqlite;
using DrasaLio.SQLServices;
using Xunit;

namespace DrasaLio.Tests.SQL
{
	public class SQLGrammarTests
	{
		public enum Dialect { SqlServer, MySql, SQLite }

		/// <summary>
		/// The options the connections' output helpers set for each database.
		/// </summary>
		private static string Print(string sql, Dialect dialect)
		{
			SQLStatement statement = SQLStatement.ParseSQL(sql, null);
			switch (dialect)
			{
				case Dialect.MySql:
					statement.OutputOptions.UseLimitKeyword = true;
					break;
				case Dialect.SQLite:
					statement.OutputOptions.UseLimitKeyword = true;
					statement.OutputOptions.UseStrConcatOperator = true;
					break;
			}
			return statement.ToString();
		}

		[Theory]
		// select list: modifiers, aliases (AS, bare, alias =), table.*, delimited identifiers
		[InlineData("select distinct a, b as x, c y, z = d, t.*, [e f], \"g h\" from dbo.t",
			"SELECT DISTINCT a, b AS x, c AS y, d AS z, t.*, [e f], \"g h\" FROM dbo.t")]
		// joins of each type, comma joins and derived tables
		[InlineData("SELECT a FROM t INNER JOIN u ON t.id = u.id LEFT OUTER JOIN v ON v.id = u.id RIGHT JOIN w ON w.id = v.id FULL OUTER JOIN x ON x.id = w.id CROSS JOIN y, z, (SELECT b FROM q) s",
			"SELECT a FROM t INNER JOIN u ON t.id=u.id LEFT OUTER JOIN v ON v.id=u.id RIGHT JOIN w ON w.id=v.id FULL OUTER JOIN x ON x.id=w.id CROSS JOIN y, z, (SELECT b FROM q) AS s")]
		// predicates: comparisons, BETWEEN, LIKE/ESCAPE, IS NULL, IN lists and sub-queries, EXISTS, quantifiers, NOT and brackets, (+)
		[InlineData("SELECT a FROM t WHERE a <> 1 AND b != 2 AND c <= 3 AND d >= 4 AND NOT (e < 5 OR f > 6) AND g BETWEEN 1 AND 2 AND h NOT LIKE N'x%' ESCAPE '!' AND i IS NOT NULL AND j IN (1, 2) AND k NOT IN (SELECT k FROM u) AND EXISTS (SELECT 1 FROM v) AND l = ANY (SELECT l FROM w) AND t.m (+) = w.m",
			"SELECT a FROM t WHERE (a<>1 AND b<>2 AND c<=3 AND d>=4 AND NOT (e<5 OR f>6) AND g BETWEEN 1 AND 2 AND h NOT LIKE N'x%' ESCAPE '!' AND i IS NOT NULL AND j IN (1,2) AND k NOT IN (SELECT k FROM u) AND EXISTS (SELECT 1 FROM v) AND l=ANY (SELECT l FROM w) AND t.m(+)=w.m)")]
		// sub-queries in brackets without an alias: in the select list, in arithmetic, as a derived table, on the left of a comparison
		[InlineData("SELECT (SELECT MAX(a) FROM u), b + (SELECT MIN(a) FROM u) FROM (SELECT a, b FROM t) WHERE (SELECT COUNT(*) FROM v) > 0",
			"SELECT (SELECT MAX(a) FROM u), b + (SELECT MIN(a) FROM u) FROM (SELECT a, b FROM t) WHERE (SELECT COUNT(*) FROM v)>0")]
		// grouping, having, ordering, unions
		[InlineData("select a, count(*) from t group by all a having count(distinct b) > 1 union all select c, 1 from u union select d, 2 from v order by 1 desc, 2 asc",
			"SELECT a, COUNT(*) FROM t GROUP BY ALL a HAVING COUNT(DISTINCT b)>1 UNION ALL SELECT c, 1 FROM u UNION SELECT d, 2 FROM v ORDER BY 1 DESC, 2")]
		// functions, arithmetic, CASE, CAST, sub-query in the select list
		[InlineData("SELECT UPPER(a) || 'x', LEFT(b, 2) + RIGHT(c, 3) * 2 % 5, dbo.fn(d, e > 1), SUBSTRING(f FROM 1 FOR 2), EXTRACT(YEAR FROM g), CASE WHEN h = 1 THEN 'one' ELSE 'other' END, CASE i WHEN 1 THEN 2 END, CAST(j AS DECIMAL(10, 2)), (SELECT MAX(k) FROM u) m FROM t",
			"SELECT UPPER(a) || 'x', LEFT(b, 2) + RIGHT(c, 3) * 2 % 5, dbo.fn(d, e>1), SUBSTRING(f FROM 1 FOR 2), EXTRACT(YEAR FROM g), CASE WHEN h=1 THEN 'one' ELSE 'other' END, CASE i WHEN 1 THEN 2 END, CAST(j AS DECIMAL(10,2)), (SELECT MAX(k) FROM u) AS m FROM t")]
		// literals: ISO, Access and ODBC dates, hex, reals, negatives, parameters
		[InlineData("SELECT a FROM t WHERE b = '2020-01-31' AND c = '2020-01-31T10:20:30' AND d = #2020-01-31# AND e = {ts '2020-01-31 10:20:30'} AND f = 0x1F AND g = -1.5 AND h = ? AND i = @p",
			"SELECT a FROM t WHERE (b='2020-01-31' AND c='2020-01-31T10:20:30' AND d='2020-01-31' AND e='2020-01-31T10:20:30' AND f=31 AND g=-1.5 AND h=? AND i=@p)")]
		// stored procedures; comments are skipped
		[InlineData("exec dbo.proc 1, 'x' -- run it", "EXEC dbo.proc 1, 'x'")]
		public void SqlParsesAndPrintsBack(string sql, string expected)
		{
			Assert.Equal(expected, Print(sql, Dialect.SqlServer));
		}

		[Theory]
		[InlineData(Dialect.SqlServer, "SELECT TOP 5 a, b || c FROM t WHERE d LIKE 'x%' || ?")]
		[InlineData(Dialect.MySql, "SELECT a, b || c FROM t WHERE d LIKE 'x%' || ? LIMIT 5")]
		[InlineData(Dialect.SQLite, "SELECT a, b || c FROM t WHERE d LIKE 'x%' || ? LIMIT 5")]
		public void TopIsPrintedForEachDatabase(Dialect dialect, string expected)
		{
			Assert.Equal(expected, Print("select top 5 a, b || c from t where d like 'x%' || ?", dialect));
		}

		[Fact]
		public void BothWildcardsOfALikeAreJoinedForSQLite()
		{
			Assert.Equal("SELECT a FROM t WHERE d LIKE '%' || ? || '%'", Print("select a from t where d like '%' + ? + '%'", Dialect.SQLite));
		}

		[Theory]
		[InlineData("SELECT TOP 2 [name] || '-' || CAST(qty AS TEXT) AS label, COUNT(*) AS n FROM [Order Items] i "
			+ "WHERE i.shipped >= '2020-01-01' AND name NOT LIKE 'x%' GROUP BY name, qty HAVING COUNT(*) > 0 ORDER BY qty DESC", "b-5:2|a-3:1")]
		// each part of a UNION keeps its own TOP, also in brackets with its own ORDER BY
		[InlineData("SELECT TOP 2 name FROM [Order Items] WHERE qty = 5 UNION SELECT TOP 1 name FROM [Order Items] WHERE name = 'c' "
			+ "UNION (SELECT TOP 1 name FROM [Order Items] ORDER BY qty DESC) ORDER BY name", "b|c|x")]
		// a sub-query keeps its own TOP and its brackets, also as a derived table without an alias
		[InlineData("SELECT TOP 1 name, (SELECT MAX(qty) FROM [Order Items]) FROM (SELECT TOP 3 name FROM [Order Items] ORDER BY qty) "
			+ "WHERE name IN (SELECT name FROM [Order Items] WHERE qty < 5) ORDER BY name DESC", "c:9")]
		public void SqlPrintedForSQLiteRunsOnSQLite(string sql, string expected)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=:memory:"))
			{
				connection.Open();
				SqliteCommand create = connection.CreateCommand();
				create.CommandText = "CREATE TABLE [Order Items] (name TEXT, qty INTEGER, shipped TEXT);"
					+ "INSERT INTO [Order Items] VALUES ('a', 3, '2020-02-01'), ('b', 5, '2020-03-01'), ('b', 5, '2020-03-02'), ('c', 1, '2020-04-01'), ('x', 9, '2020-05-01'), ('d', 7, '2019-12-31');";
				create.ExecuteNonQuery();

				SqliteCommand query = connection.CreateCommand();
				query.CommandText = Print(sql, Dialect.SQLite);

				List<string> rows = new List<string>();
				using (SqliteDataReader reader = query.ExecuteReader())
				{
					while (reader.Read())
					{
						rows.Add(string.Join(":", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
					}
				}
				Assert.Equal(expected, string.Join("|", rows));
			}
		}

		[Fact]
		public void ManualParametersFollowThePlaceholders()
		{
			SQLStatement statement = SQLStatement.ParseSQL("SELECT a FROM t WHERE b = ? AND c IN (?, ?)", null);
			statement.OutputOptions.ManualParameters.AddRange(new object[] { 1, "x", 2.5 });
			statement.OutputOptions.UseNamedParameters = true;

			Assert.Equal(new List<object> { 1, "x", 2.5 }, statement.ParameterValues);
			Assert.Equal("SELECT a FROM t WHERE (b=@0 AND c IN (@1,@2))", statement.ToString());
		}

		[Fact]
		public void PredicatesAndExpressionsParseOnTheirOwn()
		{
			CompoundPredicate predicate = Assert.IsType<CompoundPredicate>(SQLStatement.ParsePredicate("a = 1 OR b LIKE 'x%'"));
			Assert.IsType<ComparisonPredicate>(predicate.Predicates[0]);
			Assert.Equal(LogicalOperatorType.OR, predicate.Predicates[1].LogicalOperator);

			IExpression dbexpression = SQLStatement.ParseDbExpression("t.a * 2");
			Assert.IsType<DbObject>(Assert.IsType<CompoundExpression>(dbexpression).SubExpressions[0]);

			// the formula grammar: identifier chains become database objects, functions keep their arguments
			CompoundExpression formula = Assert.IsType<CompoundExpression>(SQLStatement.ParseExpression("[Orders].[Amount] * 2 + IIF([a] > 1, 'x', 'y')"));
			DbObject field = Assert.IsType<DbObject>(formula.SubExpressions[0]);
			Assert.Equal("Orders", field.Table.Name);
			Assert.Equal("Amount", field.Field.Name);
			GenericFunction iif = Assert.IsType<GenericFunction>(formula.SubExpressions[formula.SubExpressions.Count - 1]);
			Assert.Equal(3, iif.Arguments.Count);
			Assert.IsType<CastFunction>(SQLStatement.ParseExpression("CAST([a] AS Int32)"));
		}

		[Fact]
		public void ARealInAFormulaIsReadAlikeInEveryCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// in German the point groups thousands
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal(1.5m, Assert.IsType<ConstantExpression>(SQLStatement.ParseExpression("1.5")).Constant);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void InvalidSqlIsRejected()
		{
			Assert.ThrowsAny<RecognitionException>(() => SQLStatement.ParseSQL("SELECT a FROM WHERE", null));
			Assert.ThrowsAny<RecognitionException>(() => SQLStatement.ParseSQL("SELECT 'a FROM t", null));
		}

		[Fact]
		public async Task AnUnclosedCommentIsRejected()
		{
			await Assert.ThrowsAnyAsync<RecognitionException>(() => Task.Run(() => SQLStatement.ParseSQL("SELECT a FROM t /* a", null)).WaitAsync(TimeSpan.FromSeconds(10)));
		}
	}
}
