// Stand-in for DevExtreme.AspNet.Data (not served): DataSourceLoader applies the load options of a
// DevExtreme request (filter, search, sort, skip/take, group, summaries, select) to the data it gets.
// Filtering and sorting are built as LINQ expressions, so a database query runs them on the server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExtreme.AspNet.Data.ResponseModel;

namespace DevExtreme.AspNet.Data
{
	public static class DataSourceLoader
	{
		public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
		{
			var query = ApplyFilterAndSort(source as IQueryable<T> ?? source.AsQueryable(), options);
			return BuildResult(query, options, q => q.ToList());
		}

		public static Task<LoadResult> LoadAsync<T>(IQueryable<T> source, DataSourceLoadOptionsBase options, CancellationToken cancellationToken = default)
		{
			return LoadAsyncCore(source, options, cancellationToken);
		}

		public static Task<LoadResult> LoadAsync<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options, CancellationToken cancellationToken = default)
		{
			return LoadAsyncCore(source as IQueryable<T> ?? source.AsQueryable(), options, cancellationToken);
		}

		static async Task<LoadResult> LoadAsyncCore<T>(IQueryable<T> source, DataSourceLoadOptionsBase options, CancellationToken cancellationToken)
		{
			var query = ApplyFilterAndSort(source, options);
			// database queries are read asynchronously; the result is then built like Load's
			async Task<List<T>> Read(IQueryable<T> q)
			{
				var list = new List<T>();
				if (q is IAsyncEnumerable<T> asyncSource)
				{
					await foreach (var item in asyncSource.WithCancellation(cancellationToken))
						list.Add(item);
				}
				else
					list.AddRange(q);
				return list;
			}
			var data = await Read(NeedsAllRows(options) ? query : Page(query, options));
			return BuildResult(query, options, q => data, alreadyPaged: !NeedsAllRows(options));
		}

		#region result

		static bool NeedsAllRows(DataSourceLoadOptionsBase options) =>
			options != null && ((options.Group != null && options.Group.Length > 0) || (options.TotalSummary != null && options.TotalSummary.Length > 0));

		static IQueryable<T> Page<T>(IQueryable<T> query, DataSourceLoadOptionsBase options)
		{
			if (options == null)
				return query;
			if (options.Skip > 0)
				query = query.Skip(options.Skip);
			if (options.Take > 0)
				query = query.Take(options.Take);
			return query;
		}

		static LoadResult BuildResult<T>(IQueryable<T> query, DataSourceLoadOptionsBase options, Func<IQueryable<T>, List<T>> read, bool alreadyPaged = false)
		{
			options = options ?? new DataSourceLoadOptionsBase();
			var result = new LoadResult();
			if (options.IsCountQuery)
			{
				result.totalCount = query.Count();
				return result;
			}

			if (!NeedsAllRows(options))
			{
				if (options.RequireTotalCount)
					result.totalCount = query.Count();
				var page = alreadyPaged ? read(query) : read(Page(query, options));
				result.data = Project(page, options.Select);
				return result;
			}

			var all = read(query);
			if (options.RequireTotalCount)
				result.totalCount = all.Count;
			if (options.TotalSummary != null && options.TotalSummary.Length > 0)
				result.summary = Summarize(all.Cast<object>(), typeof(T), options.TotalSummary);

			if (options.Group != null && options.Group.Length > 0)
			{
				var groups = GroupBy(all.Cast<object>(), typeof(T), options.Group, 0, options);
				if (options.RequireGroupCount)
					result.groupCount = groups.Count;
				IEnumerable<Group> paged = groups;
				if (options.Skip > 0)
					paged = paged.Skip(options.Skip);
				if (options.Take > 0)
					paged = paged.Take(options.Take);
				result.data = paged.ToList();
			}
			else
			{
				IEnumerable<T> paged = all;
				if (options.Skip > 0)
					paged = paged.Skip(options.Skip);
				if (options.Take > 0)
					paged = paged.Take(options.Take);
				result.data = Project(paged.ToList(), options.Select);
			}
			return result;
		}

		static IList Project<T>(List<T> items, string[] select)
		{
			if (select == null || select.Length == 0)
				return items;
			var getters = select.Select(s => (name: s, get: Getter(typeof(T), s))).ToList();
			return items.Select(item => (object)getters.ToDictionary(g => g.name, g => g.get(item))).ToList();
		}

		static List<Group> GroupBy(IEnumerable<object> items, Type itemType, GroupingInfo[] grouping, int level, DataSourceLoadOptionsBase options)
		{
			var info = grouping[level];
			var get = Getter(itemType, info.Selector);
			var grouped = items.GroupBy(i => GroupKey(get(i), info.GroupInterval));
			grouped = info.Desc ? grouped.OrderByDescending(g => g.Key, KeyComparer.Instance) : grouped.OrderBy(g => g.Key, KeyComparer.Instance);
			var last = level == grouping.Length - 1;
			var result = new List<Group>();
			foreach (var g in grouped)
			{
				var group = new Group { key = g.Key };
				if (!last)
					group.items = GroupBy(g, itemType, grouping, level + 1, options);
				else if (info.IsExpanded ?? true)
					group.items = Project(g.ToList(), options.Select);
				if (last && !(info.IsExpanded ?? true))
					group.count = g.Count();
				else if (!last)
					group.count = group.items.Count;
				if (options.GroupSummary != null && options.GroupSummary.Length > 0)
					group.summary = Summarize(g, itemType, options.GroupSummary);
				result.Add(group);
			}
			return result;
		}

		static object GroupKey(object value, string interval)
		{
			if (string.IsNullOrEmpty(interval) || value == null)
				return value;
			if (value is DateTime date)
			{
				switch (interval.ToLowerInvariant())
				{
					case "year": return date.Year;
					case "quarter": return (date.Month + 2) / 3;
					case "month": return date.Month;
					case "day": return date.Day;
					case "dayofweek": return (int)date.DayOfWeek;
					case "hour": return date.Hour;
					case "minute": return date.Minute;
					case "second": return date.Second;
				}
				return date;
			}
			if (decimal.TryParse(interval, NumberStyles.Any, CultureInfo.InvariantCulture, out var step) && step > 0 && IsNumber(value))
			{
				var number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				return Math.Floor(number / step) * step;
			}
			return value;
		}

		static object[] Summarize(IEnumerable<object> items, Type itemType, SummaryInfo[] summaries)
		{
			var list = items.ToList();
			return summaries.Select(s =>
			{
				var type = (s.SummaryType ?? "count").ToLowerInvariant();
				if (type == "count")
					return (object)list.Count;
				var get = Getter(itemType, s.Selector);
				var values = list.Select(get).Where(v => v != null).ToList();
				switch (type)
				{
					case "sum":
						return values.Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
					case "avg":
						return values.Count == 0 ? null : (object)values.Average(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
					case "min":
						return values.Count == 0 ? null : values.Min(KeyComparer.Instance);
					case "max":
						return values.Count == 0 ? null : values.Max(KeyComparer.Instance);
					default:
						throw new NotSupportedException("Summary type '" + s.SummaryType + "' is not supported");
				}
			}).ToArray();
		}

		static Func<object, object> Getter(Type itemType, string selector)
		{
			var p = Expression.Parameter(typeof(object), "x");
			var member = Member(Expression.Convert(p, itemType), selector);
			return Expression.Lambda<Func<object, object>>(Expression.Convert(member, typeof(object)), p).Compile();
		}

		sealed class KeyComparer : IComparer<object>
		{
			public static readonly KeyComparer Instance = new KeyComparer();

			public int Compare(object x, object y)
			{
				if (x == null || y == null)
					return x == null ? (y == null ? 0 : -1) : 1;
				if (IsNumber(x) && IsNumber(y))
					return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
				if (x is IComparable c && x.GetType() == y.GetType())
					return c.CompareTo(y);
				return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
			}
		}

		#endregion

		#region filter and sort

		static IQueryable<T> ApplyFilterAndSort<T>(IQueryable<T> query, DataSourceLoadOptionsBase options)
		{
			if (options == null)
				return query;
			var p = Expression.Parameter(typeof(T), "x");
			var filter = options.Filter != null && options.Filter.Count > 0 ? BuildFilter(options.Filter, p) : null;
			var search = BuildSearch(options, p);
			if (search != null)
				filter = filter == null ? search : Expression.AndAlso(filter, search);
			if (filter != null)
				query = query.Where(Expression.Lambda<Func<T, bool>>(filter, p));

			var sorts = new List<SortingInfo>();
			if (options.Group != null)
				sorts.AddRange(options.Group.Where(g => string.IsNullOrEmpty(g.GroupInterval)));
			if (options.Sort != null)
				sorts.AddRange(options.Sort);
			var first = true;
			foreach (var sort in sorts.Where(s => s != null))
			{
				var key = Member(p, sort.Selector);
				var method = first ? (sort.Desc ? "OrderByDescending" : "OrderBy") : (sort.Desc ? "ThenByDescending" : "ThenBy");
				var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), key.Type }, query.Expression, Expression.Quote(Expression.Lambda(key, p)));
				query = query.Provider.CreateQuery<T>(call);
				first = false;
			}
			return query;
		}

		static Expression BuildSearch(DataSourceLoadOptionsBase options, ParameterExpression p)
		{
			if (options.SearchValue == null || options.SearchExpr == null || options.SearchExpr.Length == 0)
				return null;
			if (options.SearchValue is string s && s.Length == 0)
				return null;
			Expression result = null;
			foreach (var field in options.SearchExpr)
			{
				var e = BuildCondition(p, field, options.SearchOperation ?? "contains", options.SearchValue);
				result = result == null ? e : Expression.OrElse(result, e);
			}
			return result;
		}

		static Expression BuildFilter(IList filter, ParameterExpression p)
		{
			if (filter.Count == 0)
				return Expression.Constant(true);
			if (filter[0] is string not && not == "!")
				return Expression.Not(BuildFilter((IList)filter[1], p));
			if (filter[0] is IList)
			{
				Expression result = null;
				var or = false;
				foreach (var item in filter)
				{
					if (item is string op)
					{
						or = op.Equals("or", StringComparison.OrdinalIgnoreCase);
						continue;
					}
					var e = BuildFilter((IList)item, p);
					result = result == null ? e : (or ? Expression.OrElse(result, e) : Expression.AndAlso(result, e));
				}
				return result ?? Expression.Constant(true);
			}
			var field = Convert.ToString(filter[0], CultureInfo.InvariantCulture);
			if (filter.Count == 2)
				return BuildCondition(p, field, "=", filter[1]);
			return BuildCondition(p, field, Convert.ToString(filter[1], CultureInfo.InvariantCulture), filter[2]);
		}

		static readonly MethodInfo ToLowerMethod = typeof(string).GetMethod(nameof(string.ToLower), Type.EmptyTypes);
		static readonly MethodInfo CompareMethod = typeof(string).GetMethod(nameof(string.Compare), new[] { typeof(string), typeof(string) });

		static Expression BuildCondition(ParameterExpression p, string field, string op, object value)
		{
			var member = Member(p, field);
			var memberType = Nullable.GetUnderlyingType(member.Type) ?? member.Type;
			op = op.ToLowerInvariant();

			if (op == "contains" || op == "notcontains" || op == "startswith" || op == "endswith")
			{
				Expression text = member.Type == typeof(string) ? member : Expression.Call(member, member.Type.GetMethod(nameof(ToString), Type.EmptyTypes));
				var notNull = member.Type.IsValueType && Nullable.GetUnderlyingType(member.Type) == null
					? (Expression)Expression.Constant(true)
					: Expression.NotEqual(member, Expression.Constant(null, member.Type));
				var pattern = Expression.Constant((Convert.ToString(value, CultureInfo.InvariantCulture) ?? "").ToLowerInvariant());
				var name = op == "startswith" ? nameof(string.StartsWith) : op == "endswith" ? nameof(string.EndsWith) : nameof(string.Contains);
				var call = Expression.Call(Expression.Call(text, ToLowerMethod), typeof(string).GetMethod(name, new[] { typeof(string) }), pattern);
				return op == "notcontains"
					? Expression.OrElse(Expression.Not(notNull), Expression.Not(call))
					: Expression.AndAlso(notNull, call);
			}

			if (value == null)
			{
				if (member.Type.IsValueType && Nullable.GetUnderlyingType(member.Type) == null)
					return Expression.Constant(op == "<>");
				var isNull = Expression.Equal(member, Expression.Constant(null, member.Type));
				if (op == "=") return isNull;
				if (op == "<>") return Expression.Not(isNull);
				return Expression.Constant(false);
			}

			if (memberType == typeof(string))
			{
				var right = Expression.Constant(Convert.ToString(value, CultureInfo.InvariantCulture).ToLowerInvariant());
				var notNull = Expression.NotEqual(member, Expression.Constant(null, typeof(string)));
				var left = Expression.Call(member, ToLowerMethod);
				if (op == "=")
					return Expression.AndAlso(notNull, Expression.Equal(left, right));
				if (op == "<>")
					return Expression.OrElse(Expression.Not(notNull), Expression.NotEqual(left, right));
				var compare = Expression.Call(CompareMethod, left, right);
				return Expression.AndAlso(notNull, Compare(op, compare, Expression.Constant(0)));
			}

			var constant = Expression.Constant(ConvertValue(value, memberType), member.Type);
			return Compare(op, member, constant);
		}

		static Expression Compare(string op, Expression left, Expression right)
		{
			switch (op)
			{
				case "=": return Expression.Equal(left, right);
				case "<>": return Expression.NotEqual(left, right);
				case ">": return Expression.GreaterThan(left, right);
				case ">=": return Expression.GreaterThanOrEqual(left, right);
				case "<": return Expression.LessThan(left, right);
				case "<=": return Expression.LessThanOrEqual(left, right);
			}
			throw new NotSupportedException("Filter operation '" + op + "' is not supported");
		}

		static object ConvertValue(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			var text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type.IsEnum)
				return value is string ? Enum.Parse(type, text, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type == typeof(Guid))
				return Guid.Parse(text);
			if (type == typeof(DateTime))
				return value is DateTimeOffset dto ? dto.DateTime : DateTime.Parse(text, CultureInfo.InvariantCulture);
			if (type == typeof(DateTimeOffset))
				return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
			if (type == typeof(TimeSpan))
				return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			if (type == typeof(bool) && value is string)
				return bool.Parse(text);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static Expression Member(Expression target, string selector)
		{
			if (string.IsNullOrEmpty(selector) || selector == "this")
				return target;
			foreach (var name in selector.Split('.'))
			{
				var type = target.Type;
				var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (prop != null)
				{
					target = Expression.Property(target, prop);
					continue;
				}
				var field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (field == null)
					throw new ArgumentException("'" + type.Name + "' has no member '" + name + "'");
				target = Expression.Field(target, field);
			}
			return target;
		}

		static bool IsNumber(object value) =>
			value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
			|| value is long || value is ulong || value is float || value is double || value is decimal;

		#endregion
	}
}
