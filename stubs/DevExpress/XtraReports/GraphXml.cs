// Stand-in for the DevExpress layout serialization of charts and pivot grids: writes the object graph
// of an XRChart (series and their views, diagram and axes, titles, legend, fill style) or an
// XRPivotGrid (fields and options) into the layout XML by reflection, so that it loads back equal.
using System.Collections;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraReports.UI.PivotGrid;

namespace DevExpress.XtraReports.UI
{
	internal static class GraphXml
	{
		static GraphXml()
		{
			ExtraLayout.Write += Write;
			ExtraLayout.Read += Read;
		}

		/// <summary>Touching this hooks the chart and pivot parts into the layout XML.</summary>
		internal static void EnsureRegistered() { }

		private static bool InModel(Type t) => t.Namespace != null && t.Namespace.StartsWith("DevExpress.") && !t.IsEnum && t.IsClass && t != typeof(DevExpress.Drawing.DXFont);

		private static IEnumerable<PropertyInfo> Props(Type t) => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<NotInLayoutAttribute>() == null)
			.GroupBy(p => p.Name).Select(g => g.First()).OrderBy(p => p.MetadataToken);

		private static bool IsSimple(Type t)
		{
			t = Nullable.GetUnderlyingType(t) ?? t;
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(System.Drawing.Color)
				|| t == typeof(DevExpress.Drawing.DXFont) || t == typeof(DevExpress.XtraPrinting.PaddingInfo);
		}

		public static void WriteObject(XElement el, object obj, HashSet<object> seen)
		{
			if (!seen.Add(obj)) return;
			foreach (var p in Props(obj.GetType()))
			{
				object v;
				try { v = p.GetValue(obj); } catch { continue; }
				var t = p.PropertyType;
				if (IsSimple(t))
				{
					if (p.SetMethod?.IsPublic == true && v != null) el.Add(new XAttribute(p.Name, LayoutXml.ToText(v)));
					continue;
				}
				if (v == null) continue;
				if (v is AxisBase axisRef && obj is SeriesViewBase)
				{
					el.Add(new XAttribute(p.Name + ".Ref", axisRef.Name ?? ""));
					continue;
				}
				if (v is PivotGridFieldBase fieldRef && obj is PivotGridFieldSortBySummaryInfo)
				{
					el.Add(new XAttribute(p.Name + ".Ref", fieldRef.Name ?? ""));
					continue;
				}
				if (v is ValueDataMemberCollection members)
				{
					el.Add(new XElement(p.Name, members.Select(m => new XElement("Member", m))));
					continue;
				}
				if (v is IList list && t.IsGenericType == false && list.GetType().BaseType?.IsGenericType == true && InModel(list.GetType()))
				{
					var le = new XElement(p.Name);
					foreach (var item in list)
					{
						var ie = new XElement("Item", new XAttribute("Type", item.GetType().FullName));
						WriteObject(ie, item, seen);
						le.Add(ie);
					}
					el.Add(le);
					continue;
				}
				if (InModel(v.GetType()))
				{
					var se = new XElement(p.Name, new XAttribute("Type", v.GetType().FullName));
					WriteObject(se, v, seen);
					el.Add(se);
				}
			}
		}

		public static void ReadObject(XElement el, object obj, List<Action> fixups, Func<string, object> resolve)
		{
			var props = Props(obj.GetType()).ToDictionary(p => p.Name);
			foreach (var a in el.Attributes())
			{
				var name = a.Name.LocalName;
				if (name.EndsWith(".Ref"))
				{
					var p0 = props.GetValueOrDefault(name.Substring(0, name.Length - 4));
					var refName = a.Value;
					if (p0 != null && p0.CanWrite)
						fixups.Add(() => { var target = resolve(refName); if (target != null && p0.PropertyType.IsInstanceOfType(target)) p0.SetValue(obj, target); });
					continue;
				}
				if (name == "Type" || !props.TryGetValue(name, out var p) || !p.CanWrite || p.SetMethod?.IsPublic != true) continue;
				try { p.SetValue(obj, LayoutXml.FromText(a.Value, p.PropertyType)); } catch { }
			}
			foreach (var se in el.Elements())
			{
				if (!props.TryGetValue(se.Name.LocalName, out var p)) continue;
				var current = p.GetValue(obj);
				if (current is ValueDataMemberCollection members)
				{
					members.Clear();
					members.AddRange(se.Elements("Member").Select(m => m.Value).ToArray());
					continue;
				}
				if (current is IList list && !(current is Array))
				{
					list.Clear();
					foreach (var ie in se.Elements("Item"))
					{
						var it = LayoutXml.ResolveType((string)ie.Attribute("Type"));
						if (it == null) continue;
						var item = Activator.CreateInstance(it);
						ReadObject(ie, item, fixups, resolve);
						list.Add(item);
					}
					continue;
				}
				var type = LayoutXml.ResolveType((string)se.Attribute("Type"));
				if (current == null || (type != null && current.GetType() != type))
				{
					if (type == null || !p.CanWrite || p.SetMethod?.IsPublic != true || type.IsAbstract) continue;
					current = Activator.CreateInstance(type);
					p.SetValue(obj, current);
				}
				ReadObject(se, current, fixups, resolve);
			}
		}

		private static void Write(XRControl control, XElement el)
		{
			if (!(control is XRChart) && !(control is XRPivotGrid)) return;
			var graph = new XElement("Graph");
			var seen = new HashSet<object>();
			if (control is XRChart chart)
			{
				// series first: they decide the kind of diagram
				WriteObject(graph, new ChartParts(chart), seen);
			}
			else if (control is XRPivotGrid pivot)
				WriteObject(graph, new PivotParts(pivot), seen);
			el.Add(graph);
		}

		private static void Read(XRControl control, XElement el)
		{
			var graph = el.Element("Graph");
			if (graph == null) return;
			var fixups = new List<Action>();
			if (control is XRChart chart)
			{
				ReadObject(graph, new ChartParts(chart), fixups, name =>
				{
					var d = chart.Diagram as XYDiagram;
					return d == null ? null : (object)d.SecondaryAxesY.FirstOrDefault(a => a.Name == name) ?? (d.AxisY.Name == name ? d.AxisY : d.AxisX.Name == name ? (AxisBase)d.AxisX : null);
				});
			}
			else if (control is XRPivotGrid pivot)
				ReadObject(graph, new PivotParts(pivot), fixups, name => pivot.Fields[name]);
			foreach (var f in fixups) f();
		}

		/// <summary>The chart's parts in the order they are written and read.</summary>
		private sealed class ChartParts
		{
			private readonly XRChart _c;
			public ChartParts(XRChart c) { _c = c; }
			public SeriesCollection Series => _c.Series;
			public SeriesTemplate SeriesTemplate => _c.SeriesTemplate;
			public Diagram Diagram => _c.Diagram;
			public ChartTitleCollection Titles => _c.Titles;
			public Legend Legend => _c.Legend;
			public RectangleFillStyle FillStyle => _c.FillStyle;
			public SmallChartText SmallChartText => _c.SmallChartText;
		}

		private sealed class PivotParts
		{
			private readonly XRPivotGrid _p;
			public PivotParts(XRPivotGrid p) { _p = p; }
			public XRPivotGridFieldCollection Fields => _p.Fields;
			public PivotGridOptionsView OptionsView => _p.OptionsView;
			public PivotGridOptionsPrint OptionsPrint => _p.OptionsPrint;
			public PivotGridOptionsDataField OptionsDataField => _p.OptionsDataField;
		}
	}
}
