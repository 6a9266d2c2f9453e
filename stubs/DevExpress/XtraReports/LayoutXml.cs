// Stand-in for the DevExpress.XtraReports layout serialization (XtraReport.SaveLayoutToXml /
// LoadLayoutFromXml): writes the report in its own plain XML format (bands, controls and their
// settable properties, styles, formatting rules, bindings, parameters, calculated fields) so that a
// saved layout loads back equal.
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
	public partial class XtraReport
	{
		public void SaveLayoutToXml(Stream stream)
		{
			var doc = new XDocument(LayoutXml.WriteReport(this));
			doc.Save(stream);
		}
		public void SaveLayoutToXml(string fileName) { using (var fs = File.Create(fileName)) SaveLayoutToXml(fs); }

		public void LoadLayoutFromXml(Stream stream) => LoadLayoutFromXml(stream, true);
		public void LoadLayoutFromXml(Stream stream, bool throwOnError)
		{
			try
			{
				var doc = XDocument.Load(stream);
				LayoutXml.ReadReport(this, doc.Root);
			}
			catch (Exception) when (!throwOnError) { }
		}
		public void LoadLayoutFromXml(string fileName) { using (var fs = File.OpenRead(fileName)) LoadLayoutFromXml(fs); }

		public static XtraReport FromXmlStream(Stream stream)
		{
			var doc = XDocument.Load(stream);
			var type = LayoutXml.ResolveType((string)doc.Root.Attribute("Type")) ?? typeof(XtraReport);
			if (!typeof(XtraReport).IsAssignableFrom(type)) type = typeof(XtraReport);
			var report = (XtraReport)Activator.CreateInstance(type);
			LayoutXml.ReadReport(report, doc.Root);
			return report;
		}
		public static XtraReport FromStream(Stream stream, bool loadState = true) => FromXmlStream(stream);
		public static XtraReport FromFile(string path, bool loadState = true) { using (var fs = File.OpenRead(path)) return FromXmlStream(fs); }
	}

	internal static class LayoutXml
	{
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static Type ResolveType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			var t = Type.GetType(name, false);
			if (t != null) return t;
			var full = name.Split(',')[0].Trim();
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = asm.GetType(full, false);
				if (t != null) return t;
			}
			return null;
		}
		private static string TypeName(Type t) => t.FullName + ", " + t.Assembly.GetName().Name;

		#region values

		private static bool IsSimple(Type t)
		{
			t = Nullable.GetUnderlyingType(t) ?? t;
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid)
				|| t == typeof(Color) || t == typeof(DXFont) || t == typeof(PaddingInfo) || t == typeof(DXMargins) || t == typeof(Type) || t == typeof(TimeSpan);
		}

		public static string ToText(object value)
		{
			switch (value)
			{
				case null: return null;
				case string s: return s;
				case Color c: return c.IsEmpty ? "" : c.IsNamedColor ? c.Name : "#" + c.ToArgb().ToString("X8");
				case DXFont f: return f.ToInvariantString();
				case PaddingInfo p: return p.ToString();
				case DXMargins m: return string.Format(Inv, "{0},{1},{2},{3}", m.Left, m.Right, m.Top, m.Bottom);
				case Type t: return t.FullName;
				case DateTime d: return d.ToString("o", Inv);
				case IFormattable fm: return fm.ToString(null, Inv);
				default: return value.ToString();
			}
		}

		public static object FromText(string text, Type type)
		{
			var t = Nullable.GetUnderlyingType(type) ?? type;
			if (text == null) return null;
			if (t == typeof(string)) return text;
			if (t.IsEnum) return Enum.Parse(t, text);
			if (t == typeof(Color))
			{
				if (text.Length == 0) return Color.Empty;
				if (text.StartsWith("#")) return Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber));
				return Color.FromName(text);
			}
			if (t == typeof(DXFont)) return DXFont.Parse(text);
			if (t == typeof(PaddingInfo)) return PaddingInfo.Parse(text);
			if (t == typeof(DXMargins))
			{
				var p = text.Split(',').Select(x => float.Parse(x, Inv)).ToArray();
				return new DXMargins(p[0], p[1], p[2], p[3]);
			}
			if (t == typeof(Type)) return ResolveType(text) ?? typeof(string);
			if (t == typeof(Guid)) return Guid.Parse(text);
			if (t == typeof(DateTime)) return DateTime.Parse(text, Inv, DateTimeStyles.RoundtripKind);
			if (t == typeof(TimeSpan)) return TimeSpan.Parse(text, Inv);
			return Convert.ChangeType(text, t, Inv);
		}

		private static IEnumerable<PropertyInfo> LayoutProperties(Type type)
		{
			return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<NotInLayoutAttribute>() == null)
				.GroupBy(p => p.Name).Select(g => g.First());
		}

		/// <summary>Writes the settable simple properties that differ from a fresh instance, and the marked sub-objects.</summary>
		private static void WriteProperties(XElement el, object obj, object fresh)
		{
			foreach (var p in LayoutProperties(obj.GetType()))
			{
				if (p.GetCustomAttribute<LayoutObjectAttribute>() != null)
				{
					var sub = p.GetValue(obj);
					if (sub == null) continue;
					var subEl = new XElement(p.Name);
					WriteProperties(subEl, sub, fresh == null ? null : p.GetValue(fresh));
					if (subEl.HasAttributes || subEl.HasElements) el.Add(subEl);
					continue;
				}
				if (!p.CanWrite || p.SetMethod == null || !p.SetMethod.IsPublic || !IsSimple(p.PropertyType)) continue;
				var value = p.GetValue(obj);
				if (fresh != null && Equals(value, p.GetValue(fresh))) continue;
				if (value == null) { el.Add(new XAttribute(p.Name + ".Null", "true")); continue; }
				el.Add(new XAttribute(p.Name, ToText(value)));
			}
		}

		private static void ReadProperties(XElement el, object obj)
		{
			var props = LayoutProperties(obj.GetType()).ToDictionary(p => p.Name);
			foreach (var a in el.Attributes())
			{
				var name = a.Name.LocalName;
				var isNull = name.EndsWith(".Null");
				if (isNull) name = name.Substring(0, name.Length - 5);
				if (!props.TryGetValue(name, out var p) || !p.CanWrite) continue;
				try { p.SetValue(obj, isNull ? null : FromText(a.Value, p.PropertyType)); }
				catch (Exception) { }
			}
			foreach (var sub in el.Elements())
			{
				if (props.TryGetValue(sub.Name.LocalName, out var p) && p.GetCustomAttribute<LayoutObjectAttribute>() != null)
				{
					var target = p.GetValue(obj);
					if (target == null && p.CanWrite) { target = Activator.CreateInstance(p.PropertyType); p.SetValue(obj, target); }
					if (target != null) ReadProperties(sub, target);
				}
			}
		}

		private static object Fresh(Type t)
		{
			try { return Activator.CreateInstance(t); } catch { return null; }
		}

		#endregion

		#region report

		public static XElement WriteReport(XtraReport report)
		{
			GraphXml.EnsureRegistered();
			var el = new XElement("XtraReportsLayout", new XAttribute("Type", TypeName(report.GetType())), new XAttribute("FormatVersion", "1"));
			WriteProperties(el, report, null);

			var styles = new XElement("StyleSheet");
			foreach (XRControlStyle s in report.StyleSheet)
			{
				var se = new XElement("Style");
				WriteProperties(se, s, new XRControlStyle());
				styles.Add(se);
			}
			el.Add(styles);

			var rules = new XElement("FormattingRuleSheet");
			foreach (var r in report.FormattingRuleSheet)
			{
				var re = new XElement("Rule");
				WriteProperties(re, r, new FormattingRule());
				rules.Add(re);
			}
			el.Add(rules);

			var parameters = new XElement("Parameters");
			foreach (var p in report.Parameters)
			{
				var pe = new XElement("Parameter");
				WriteProperties(pe, p, null);
				if (p.Value != null && !(p.Value is System.Collections.IEnumerable && !(p.Value is string)))
					pe.Add(new XAttribute("Value", ToText(p.Value)), new XAttribute("ValueType", p.Value.GetType().FullName));
				parameters.Add(pe);
			}
			el.Add(parameters);

			var calc = new XElement("CalculatedFields");
			foreach (var c in report.CalculatedFields)
			{
				var ce = new XElement("CalculatedField");
				WriteProperties(ce, c, null);
				calc.Add(ce);
			}
			el.Add(calc);

			var ext = new XElement("Extensions");
			foreach (var kv in report.Extensions)
				ext.Add(new XElement("Extension", new XAttribute("Key", kv.Key), new XAttribute("Value", kv.Value ?? "")));
			el.Add(ext);

			if (report.DataSource != null && report.Extensions.TryGetValue("DataSerializationExtension", out var serializerName)
				&& SerializationService.TryGetSerializer(serializerName, out var serializer) && serializer.CanSerialize(report.DataSource, report))
			{
				el.Add(new XElement("DataSource", new XAttribute("Serializer", serializerName), new XAttribute("TypeName", report.DataSource.GetType().FullName), serializer.Serialize(report.DataSource, report)));
			}

			var bands = new XElement("Bands");
			foreach (XRControl band in report.Controls)
				bands.Add(WriteControl(band));
			el.Add(bands);
			return el;
		}

		public static void ReadReport(XtraReport report, XElement el)
		{
			GraphXml.EnsureRegistered();
			report.Controls.Clear();
			report.StyleSheet.Clear();
			report.FormattingRuleSheet.Clear();
			report.Parameters.Clear();
			report.CalculatedFields.Clear();
			report.Extensions.Clear();
			ReadProperties(el, report);

			foreach (var se in el.Element("StyleSheet")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var s = new XRControlStyle();
				ReadProperties(se, s);
				report.StyleSheet.Add(s);
			}
			foreach (var re in el.Element("FormattingRuleSheet")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var r = new FormattingRule();
				ReadProperties(re, r);
				report.FormattingRuleSheet.Add(r);
			}
			foreach (var pe in el.Element("Parameters")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var p = new Parameter();
				ReadProperties(pe, p);
				var vt = (string)pe.Attribute("ValueType");
				if (vt != null)
					p.Value = FromText((string)pe.Attribute("Value"), ResolveType(vt) ?? typeof(string));
				report.Parameters.Add(p);
			}
			foreach (var ce in el.Element("CalculatedFields")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var c = new CalculatedField();
				ReadProperties(ce, c);
				report.CalculatedFields.Add(c);
			}
			foreach (var xe in el.Element("Extensions")?.Elements() ?? Enumerable.Empty<XElement>())
				report.Extensions[(string)xe.Attribute("Key")] = (string)xe.Attribute("Value");

			var ds = el.Element("DataSource");
			if (ds != null && SerializationService.TryGetSerializer((string)ds.Attribute("Serializer"), out var serializer)
				&& serializer.CanDeserialize(ds.Value, (string)ds.Attribute("TypeName"), report))
				report.DataSource = serializer.Deserialize(ds.Value, (string)ds.Attribute("TypeName"), report);

			foreach (var be in el.Element("Bands")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var band = ReadControl(be);
				if (band != null) report.Controls.Add(band);
			}
		}

		private static XElement WriteControl(XRControl control)
		{
			var el = new XElement("Control", new XAttribute("Type", TypeName(control.GetType())));
			WriteProperties(el, control, Fresh(control.GetType()));
			if (control.Tag != null && IsSimple(control.Tag.GetType()))
				el.Add(new XAttribute("Tag", ToText(control.Tag)), new XAttribute("TagType", control.Tag.GetType().FullName));

			if (control.ExpressionBindings.Count > 0)
				el.Add(new XElement("ExpressionBindings", control.ExpressionBindings.Select(b =>
					new XElement("Binding", new XAttribute("EventName", b.EventName ?? ""), new XAttribute("PropertyName", b.PropertyName ?? ""), new XAttribute("Expression", b.Expression ?? "")))));
			if (control.DataBindings.Count > 0)
				el.Add(new XElement("DataBindings", control.DataBindings.Select(b =>
					new XElement("Binding", new XAttribute("PropertyName", b.PropertyName ?? ""), new XAttribute("DataMember", b.DataMember ?? ""), new XAttribute("FormatString", b.FormatString ?? "")))));
			if (control.FormattingRules.Count > 0)
				el.Add(new XElement("FormattingRules", control.FormattingRules.Select(r => new XElement("Rule", new XAttribute("Name", r.Name ?? "")))));

			switch (control)
			{
				case GroupHeaderBand gh when gh.GroupFields.Count > 0:
					el.Add(new XElement("GroupFields", gh.GroupFields.Select(WriteGroupField)));
					break;
				case DetailBand d when d.SortFields.Count > 0:
					el.Add(new XElement("SortFields", d.SortFields.Select(WriteGroupField)));
					break;
				case XRSubreport sub when sub.ParameterBindings.Count > 0:
					el.Add(new XElement("ParameterBindings", sub.ParameterBindings.Select(b =>
						new XElement("Binding", new XAttribute("ParameterName", b.ParameterName ?? ""), new XAttribute("DataMember", b.DataMember ?? ""), new XAttribute("Parameter", b.Parameter?.Name ?? "")))));
					break;
				case XRShape shape:
					el.Add(new XAttribute("ShapeKind", shape.Shape?.GetType().Name ?? nameof(ShapeRectangle)));
					break;
				case XRBarCode bar:
					el.Add(new XAttribute("Symbology", bar.Symbology?.GetType().FullName ?? ""));
					break;
			}
			ExtraLayout.Write?.Invoke(control, el);

			if (control.Controls.Count > 0)
				el.Add(new XElement("Controls", control.Controls.Cast<XRControl>().Select(WriteControl)));
			return el;
		}

		private static XElement WriteGroupField(GroupField f) => new XElement("Field", new XAttribute("FieldName", f.FieldName ?? ""), new XAttribute("SortOrder", f.SortOrder));
		private static GroupField ReadGroupField(XElement e) => new GroupField((string)e.Attribute("FieldName"), (XRColumnSortOrder)Enum.Parse(typeof(XRColumnSortOrder), (string)e.Attribute("SortOrder")));

		private static XRControl ReadControl(XElement el)
		{
			var type = ResolveType((string)el.Attribute("Type"));
			if (type == null || !typeof(XRControl).IsAssignableFrom(type)) return null;
			var control = (XRControl)Activator.CreateInstance(type);
			if (control is XtraReport) return null;
			control.Controls.Clear();
			ReadProperties(el, control);
			var tagType = (string)el.Attribute("TagType");
			if (tagType != null)
				control.Tag = FromText((string)el.Attribute("Tag"), ResolveType(tagType) ?? typeof(string));

			foreach (var b in el.Element("ExpressionBindings")?.Elements() ?? Enumerable.Empty<XElement>())
				control.ExpressionBindings.Add(new ExpressionBinding((string)b.Attribute("EventName"), (string)b.Attribute("PropertyName"), (string)b.Attribute("Expression")));
			foreach (var b in el.Element("DataBindings")?.Elements() ?? Enumerable.Empty<XElement>())
				control.DataBindings.Add((string)b.Attribute("PropertyName"), null, (string)b.Attribute("DataMember"), (string)b.Attribute("FormatString"));
			foreach (var r in el.Element("FormattingRules")?.Elements() ?? Enumerable.Empty<XElement>())
				control.FormattingRules.Add(new FormattingRule { Name = (string)r.Attribute("Name") });

			switch (control)
			{
				case GroupHeaderBand gh:
					foreach (var f in el.Element("GroupFields")?.Elements() ?? Enumerable.Empty<XElement>()) gh.GroupFields.Add(ReadGroupField(f));
					break;
				case DetailBand d:
					foreach (var f in el.Element("SortFields")?.Elements() ?? Enumerable.Empty<XElement>()) d.SortFields.Add(ReadGroupField(f));
					break;
				case XRSubreport sub:
					foreach (var b in el.Element("ParameterBindings")?.Elements() ?? Enumerable.Empty<XElement>())
						sub.ParameterBindings.Add(new ParameterBinding((string)b.Attribute("ParameterName"), null, (string)b.Attribute("DataMember")));
					break;
				case XRShape shape:
					switch ((string)el.Attribute("ShapeKind"))
					{
						case nameof(ShapeEllipse): shape.Shape = new ShapeEllipse(); break;
						case nameof(ShapeLine): shape.Shape = new ShapeLine(); break;
						default: shape.Shape = new ShapeRectangle(); break;
					}
					break;
				case XRBarCode bar:
					var st = ResolveType((string)el.Attribute("Symbology"));
					if (st != null) bar.Symbology = (DevExpress.XtraPrinting.BarCode.BarCodeGeneratorBase)Activator.CreateInstance(st);
					break;
			}
			ExtraLayout.Read?.Invoke(control, el);

			foreach (var ce in el.Element("Controls")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var child = ReadControl(ce);
				if (child != null) control.Controls.Add(child);
			}
			return control;
		}

		#endregion
	}

	/// <summary>Hooks for controls defined in other areas (charts, pivot grids) to add their own layout parts.</summary>
	internal static class ExtraLayout
	{
		public static Action<XRControl, XElement> Write;
		public static Action<XRControl, XElement> Read;
	}
}

namespace DevExpress.XtraReports.Native
{
	/// <summary>Serializes a report's data source into the layout (the "DataSerializationExtension").</summary>
	public interface IDataSerializer
	{
		bool CanSerialize(object data, object extensionProvider);
		string Serialize(object data, object extensionProvider);
		bool CanDeserialize(string value, string typeName, object extensionProvider);
		object Deserialize(string value, string typeName, object extensionProvider);
	}

	public static class SerializationService
	{
		private static readonly Dictionary<string, IDataSerializer> _serializers = new Dictionary<string, IDataSerializer>();
		public static void RegisterSerializer(string name, IDataSerializer serializer) { lock (_serializers) _serializers[name] = serializer; }
		public static bool TryGetSerializer(string name, out IDataSerializer serializer)
		{
			lock (_serializers)
				return _serializers.TryGetValue(name ?? "", out serializer);
		}
	}
}
