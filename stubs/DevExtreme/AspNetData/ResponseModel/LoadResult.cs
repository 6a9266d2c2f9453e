// Stand-in for DevExtreme.AspNet.Data (not served): the result that DataSourceLoader hands back,
// serialized with the member names the DevExtreme client reads (data, totalCount, groupCount, summary).
using System.Collections;
using System.ComponentModel;
using Newtonsoft.Json;

namespace DevExtreme.AspNet.Data.ResponseModel
{
	public class LoadResult
	{
		[System.Text.Json.Serialization.JsonInclude]
		public IEnumerable data;

		[DefaultValue(-1)]
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[System.Text.Json.Serialization.JsonInclude]
		public int totalCount = -1;

		[DefaultValue(-1)]
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[System.Text.Json.Serialization.JsonInclude]
		public int groupCount = -1;

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		[System.Text.Json.Serialization.JsonInclude]
		public object[] summary;
	}

	public class Group
	{
		[System.Text.Json.Serialization.JsonInclude]
		public object key;

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		[System.Text.Json.Serialization.JsonInclude]
		public IList items;

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		[System.Text.Json.Serialization.JsonInclude]
		public int? count;

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		[System.Text.Json.Serialization.JsonInclude]
		public object[] summary;
	}
}
