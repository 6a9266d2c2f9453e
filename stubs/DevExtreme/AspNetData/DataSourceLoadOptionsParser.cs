// Stand-in for DevExtreme.AspNet.Data (not served): reads the load options from the request values
// the way the DevExtreme client sends them (numbers and flags as text, the rest as JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DevExtreme.AspNet.Data.Helpers
{
	public static class DataSourceLoadOptionsParser
	{
		public static void Parse(DataSourceLoadOptionsBase loadOptions, Func<string, string> valueSource)
		{
			string Value(string key)
			{
				var v = valueSource(key);
				return string.IsNullOrEmpty(v) || v == "undefined" || v == "null" ? null : v;
			}
			if (Value("skip") is string skip)
				loadOptions.Skip = int.Parse(skip, CultureInfo.InvariantCulture);
			if (Value("take") is string take)
				loadOptions.Take = int.Parse(take, CultureInfo.InvariantCulture);
			if (Value("requireTotalCount") is string total)
				loadOptions.RequireTotalCount = bool.Parse(total);
			if (Value("requireGroupCount") is string groupCount)
				loadOptions.RequireGroupCount = bool.Parse(groupCount);
			if (Value("isCountQuery") is string countQuery)
				loadOptions.IsCountQuery = bool.Parse(countQuery);
			if (Value("sort") is string sort)
				loadOptions.Sort = ReadSorting<SortingInfo>(sort);
			if (Value("group") is string group)
				loadOptions.Group = ReadSorting<GroupingInfo>(group);
			if (Value("filter") is string filter)
				loadOptions.Filter = (IList)ToPlain(JToken.Parse(filter));
			if (Value("totalSummary") is string totalSummary)
				loadOptions.TotalSummary = JsonConvert.DeserializeObject<SummaryInfo[]>(totalSummary);
			if (Value("groupSummary") is string groupSummary)
				loadOptions.GroupSummary = JsonConvert.DeserializeObject<SummaryInfo[]>(groupSummary);
			if (Value("select") is string select)
				loadOptions.Select = ReadStrings(select);
			if (Value("searchExpr") is string searchExpr)
				loadOptions.SearchExpr = ReadStrings(searchExpr);
			if (Value("searchOperation") is string searchOperation)
				loadOptions.SearchOperation = searchOperation.Trim('"');
			if (Value("searchValue") is string searchValue)
				loadOptions.SearchValue = searchValue.StartsWith("\"") ? JsonConvert.DeserializeObject<string>(searchValue) : searchValue;
		}

		static T[] ReadSorting<T>(string json) where T : SortingInfo, new()
		{
			// the client sends either objects ({"selector":"name","desc":true}) or plain selector names
			return JArray.Parse(json).Select(t => t.Type == JTokenType.String
				? new T { Selector = t.Value<string>() }
				: t.ToObject<T>()).ToArray();
		}

		static string[] ReadStrings(string value)
		{
			if (value.StartsWith("["))
				return JArray.Parse(value).Select(t => t.Type == JTokenType.Array ? null : t.Value<string>()).Where(s => s != null).ToArray();
			return new[] { value.Trim('"') };
		}

		static object ToPlain(JToken token)
		{
			if (token is JArray array)
				return array.Select(ToPlain).ToList();
			if (token is JValue value)
				return value.Value;
			return token.ToString();
		}
	}
}
