// Stand-in for DevExtreme.AspNet.Mvc (not served): the builders gather a widget's options, and the
// widget writes itself as a <div> and the script that creates the DevExtreme widget on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Newtonsoft.Json;

namespace DevExtreme.AspNet.Mvc.Builders
{
	public abstract class OptionsBuilder
	{
		internal Dictionary<string, object> Options { get; } = new Dictionary<string, object>();

		internal void Set(string name, object value) => Options[name] = value;

		internal void Child<T>(string name, Action<T> configure) where T : OptionsBuilder, new()
		{
			var child = new T();
			if (Options.TryGetValue(name, out var existing) && existing is Dictionary<string, object> values)
				foreach (var pair in values)
					child.Options[pair.Key] = pair.Value;
			configure(child);
			Options[name] = child.Options;
		}

		internal void Items<T>(string name, Action<CollectionFactory<T>> configure) where T : OptionsBuilder, new()
		{
			if (!(Options.TryGetValue(name, out var existing) && existing is List<object> list))
				Options[name] = list = new List<object>();
			configure(new CollectionFactory<T>(list));
		}

		internal static void WriteValue(TextWriter writer, object value)
		{
			switch (value)
			{
				case null:
					writer.Write("null");
					break;
				case JS js:
					writer.Write(js.Expression);
					break;
				case string text:
					writer.Write(JsonConvert.ToString(text, '"', StringEscapeHandling.EscapeHtml));
					break;
				case bool flag:
					writer.Write(flag ? "true" : "false");
					break;
				case DateTime date:
					writer.Write("new Date({0}, {1}, {2}, {3}, {4}, {5})", date.Year, date.Month - 1, date.Day, date.Hour, date.Minute, date.Second);
					break;
				case Enum member:
					writer.Write(JsonConvert.ToString(EnumText(member)));
					break;
				case IDictionary<string, object> options:
					writer.Write("{");
					var first = true;
					foreach (var pair in options)
					{
						if (!first)
							writer.Write(",");
						writer.Write(JsonConvert.ToString(pair.Key));
						writer.Write(":");
						WriteValue(writer, pair.Value);
						first = false;
					}
					writer.Write("}");
					break;
				case IEnumerable items:
					writer.Write("[");
					var firstItem = true;
					foreach (var item in items)
					{
						if (!firstItem)
							writer.Write(",");
						WriteValue(writer, item);
						firstItem = false;
					}
					writer.Write("]");
					break;
				case IFormattable number:
					writer.Write(number.ToString(null, CultureInfo.InvariantCulture));
					break;
				default:
					writer.Write(JsonConvert.SerializeObject(value));
					break;
			}
		}

		static string EnumText(Enum member)
		{
			var name = member.ToString();
			var description = member.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
			if (description != null)
				return description.Description;
			return char.ToLowerInvariant(name[0]) + name.Substring(1);
		}
	}

	public class CollectionFactory<T> where T : OptionsBuilder, new()
	{
		readonly List<object> items;

		internal CollectionFactory(List<object> items)
		{
			this.items = items;
		}

		public T Add()
		{
			var item = new T();
			items.Add(item.Options);
			return item;
		}
	}

	public abstract class WidgetBuilder : OptionsBuilder, IHtmlContent
	{
		readonly string widgetName;
		string id = "dx-" + Guid.NewGuid().ToString("N");

		protected WidgetBuilder(string widgetName)
		{
			this.widgetName = widgetName;
		}

		internal void SetID(string value) => id = value;

		public void WriteTo(TextWriter writer, HtmlEncoder encoder)
		{
			writer.Write("<div id=\"{0}\"></div>", encoder.Encode(id));
			writer.Write("<script>$(function() {{ $({0}).{1}(", JsonConvert.ToString("#" + id, '"', StringEscapeHandling.EscapeHtml), widgetName);
			WriteValue(writer, Options);
			writer.Write("); }});</script>");
		}
	}
}
