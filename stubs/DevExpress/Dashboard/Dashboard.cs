// Stand-in for DevExpress.DashboardCommon (+.Native, .ViewModel) and DevExpress.Dashboard.Model: the
// dashboard object model that ReportEngine/Dashboard.cs builds, saved and loaded as plain XML
// (data sources, grid / pie / chart / pivot items with their dimensions and measures, layout).
// DevExpress.DashboardCommon.ViewModel and DevExpress.Dashboard.Model are only imported by web files.
using System.Collections.ObjectModel;
using System.Xml.Linq;
using DevExpress.DashboardCommon.Native;

namespace DevExpress.DashboardCommon.Native
{
	public interface IDashboardComponent
	{
		string Name { get; set; }
		string ComponentName { get; set; }
	}
}

namespace DevExpress.DashboardCommon
{
	public class DashboardTitle
	{
		public string Text { get; set; } = "";
		public bool Visible { get; set; } = true;
	}

	public abstract class DashboardDataSource : IDashboardComponent, IDashboardDataSource
	{
		public string Name { get; set; } = "";
		public string ComponentName { get; set; } = "";
		internal abstract string Kind { get; }
		public XElement SaveToXml() => new XElement(Kind, new XAttribute("ComponentName", ComponentName ?? ""), new XAttribute("Name", Name ?? ""));
		public void LoadFromXml(XElement element)
		{
			Name = (string)element.Attribute("Name") ?? "";
			ComponentName = (string)element.Attribute("ComponentName") ?? "";
		}
	}

	public class DashboardObjectDataSource : DashboardDataSource
	{
		public DashboardObjectDataSource() { }
		public DashboardObjectDataSource(string name) { Name = name; ComponentName = DashboardNames.Clean(name); }
		public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		internal override string Kind => "ObjectDataSource";
	}

	public class DataSourceCollection : Collection<IDashboardDataSource>
	{
		public void AddRange(IEnumerable<IDashboardDataSource> items) { foreach (var i in items) Add(i); }
		public void RemoveRange(IEnumerable<IDashboardDataSource> items) { foreach (var i in items.ToList()) Remove(i); }
		public IDashboardDataSource this[string componentName] => this.FirstOrDefault(d => ((IDashboardComponent)d).ComponentName == componentName);
	}
	public interface IDashboardDataSource { }

	internal static class DashboardNames
	{
		public static string Clean(string name) => new string((name ?? "").Where(char.IsLetterOrDigit).ToArray());
	}

	public abstract class DataItem
	{
		protected DataItem() { }
		protected DataItem(string dataMember) { DataMember = dataMember; }
		public string DataMember { get; set; } = "";
		public string Name { get; set; } = "";
		internal abstract string Kind { get; }
		internal XElement Save() => new XElement(Kind, new XAttribute("DataMember", DataMember ?? ""), new XAttribute("Name", Name ?? ""));
		internal static DataItem Load(XElement e)
		{
			DataItem d = e.Name.LocalName == "Measure" ? new Measure() : (DataItem)new Dimension();
			d.DataMember = (string)e.Attribute("DataMember") ?? "";
			d.Name = (string)e.Attribute("Name") ?? "";
			return d;
		}
	}
	public class Dimension : DataItem { public Dimension() { } public Dimension(string dataMember) : base(dataMember) { } internal override string Kind => "Dimension"; }
	public class Measure : DataItem { public Measure() { } public Measure(string dataMember) : base(dataMember) { } internal override string Kind => "Measure"; }
	public class DimensionCollection : Collection<Dimension> { public void AddRange(IEnumerable<Dimension> items) { foreach (var i in items) Add(i); } }
	public class MeasureCollection : Collection<Measure> { public void AddRange(IEnumerable<Measure> items) { foreach (var i in items) Add(i); } }

	public abstract class DashboardItem : IDashboardComponent
	{
		public string Name { get; set; } = "";
		public string ComponentName { get; set; } = "";
		internal abstract string Kind { get; }
		internal virtual void SaveParts(XElement e) { }
		internal virtual void LoadParts(XElement e) { }
		protected static XElement List(string name, IEnumerable<DataItem> items) => new XElement(name, items.Select(i => i.Save()));
		protected static IEnumerable<T> Read<T>(XElement e, string name) where T : DataItem => e.Element(name)?.Elements().Select(DataItem.Load).OfType<T>() ?? Enumerable.Empty<T>();
	}

	public abstract class DataDashboardItem : DashboardItem
	{
		public IDashboardDataSource DataSource { get; set; }
		public string DataMember { get; set; } = "";
		internal string DataSourceName;
	}

	public class GridColumnBase { }
	public class GridDimensionColumn : GridColumnBase
	{
		public GridDimensionColumn() { }
		public GridDimensionColumn(Dimension dimension) { Dimension = dimension; }
		public Dimension Dimension { get; set; }
	}
	public class GridMeasureColumn : GridColumnBase
	{
		public GridMeasureColumn() { }
		public GridMeasureColumn(Measure measure) { Measure = measure; }
		public Measure Measure { get; set; }
	}
	public class GridColumnCollection : Collection<GridColumnBase> { }

	public class GridDashboardItem : DataDashboardItem
	{
		public GridColumnCollection Columns { get; } = new GridColumnCollection();
		internal override string Kind => "Grid";
		internal override void SaveParts(XElement e) => e.Add(List("Columns", Columns.Select(c => c is GridDimensionColumn d ? (DataItem)d.Dimension : ((GridMeasureColumn)c).Measure).Where(x => x != null)));
		internal override void LoadParts(XElement e)
		{
			foreach (var d in e.Element("Columns")?.Elements().Select(DataItem.Load) ?? Enumerable.Empty<DataItem>())
				Columns.Add(d is Measure m ? new GridMeasureColumn(m) : (GridColumnBase)new GridDimensionColumn((Dimension)d));
		}
	}

	public abstract class SeriesDashboardItem : DataDashboardItem
	{
		public DimensionCollection Arguments { get; } = new DimensionCollection();
		public DimensionCollection SeriesDimensions { get; } = new DimensionCollection();
		internal override void SaveParts(XElement e) { e.Add(List("Arguments", Arguments), List("SeriesDimensions", SeriesDimensions)); }
		internal override void LoadParts(XElement e) { Arguments.AddRange(Read<Dimension>(e, "Arguments")); SeriesDimensions.AddRange(Read<Dimension>(e, "SeriesDimensions")); }
	}

	public class PieDashboardItem : SeriesDashboardItem
	{
		public MeasureCollection Values { get; } = new MeasureCollection();
		internal override string Kind => "Pie";
		internal override void SaveParts(XElement e) { base.SaveParts(e); e.Add(List("Values", Values)); }
		internal override void LoadParts(XElement e) { base.LoadParts(e); Values.AddRange(Read<Measure>(e, "Values")); }
	}

	public enum SimpleSeriesType { Bar, StackedBar, FullStackedBar, Point, Line, StackedLine, FullStackedLine, StepLine, Spline, Area, StackedArea, FullStackedArea, StepArea, SplineArea, StackedSplineArea, FullStackedSplineArea }
	public abstract class ChartSeries { }
	public class SimpleSeries : ChartSeries
	{
		public SimpleSeries() { }
		public SimpleSeries(SimpleSeriesType type) { SeriesType = type; }
		public SimpleSeriesType SeriesType { get; set; }
		public Measure Value { get; set; }
	}
	public class ChartSeriesCollection : Collection<ChartSeries> { }
	public class ChartPane
	{
		public string Name { get; set; } = "";
		public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();
	}
	public class ChartPaneCollection : Collection<ChartPane> { }

	public class ChartDashboardItem : SeriesDashboardItem
	{
		public ChartPaneCollection Panes { get; } = new ChartPaneCollection();
		internal override string Kind => "Chart";
		internal override void SaveParts(XElement e)
		{
			base.SaveParts(e);
			e.Add(new XElement("Panes", Panes.Select(p => new XElement("Pane", new XAttribute("Name", p.Name ?? ""),
				p.Series.OfType<SimpleSeries>().Select(s => new XElement("Simple", new XAttribute("SeriesType", s.SeriesType), s.Value?.Save()))))));
		}
		internal override void LoadParts(XElement e)
		{
			base.LoadParts(e);
			foreach (var pe in e.Element("Panes")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var pane = new ChartPane { Name = (string)pe.Attribute("Name") ?? "" };
				foreach (var se in pe.Elements("Simple"))
					pane.Series.Add(new SimpleSeries((SimpleSeriesType)Enum.Parse(typeof(SimpleSeriesType), (string)se.Attribute("SeriesType"))) { Value = se.Elements().Select(DataItem.Load).OfType<Measure>().FirstOrDefault() });
				Panes.Add(pane);
			}
		}
	}

	public class PivotDashboardItem : DataDashboardItem
	{
		public DimensionCollection Columns { get; } = new DimensionCollection();
		public DimensionCollection Rows { get; } = new DimensionCollection();
		public MeasureCollection Values { get; } = new MeasureCollection();
		internal override string Kind => "Pivot";
		internal override void SaveParts(XElement e) { e.Add(List("Columns", Columns), List("Rows", Rows), List("Values", Values)); }
		internal override void LoadParts(XElement e) { Columns.AddRange(Read<Dimension>(e, "Columns")); Rows.AddRange(Read<Dimension>(e, "Rows")); Values.AddRange(Read<Measure>(e, "Values")); }
	}

	public class DashboardItemCollection : Collection<DashboardItem>
	{
		public DashboardItem this[string componentName] => this.FirstOrDefault(i => i.ComponentName == componentName);
		public void AddRange(IEnumerable<DashboardItem> items) { foreach (var i in items) Add(i); }
	}

	public class DashboardLayoutItem
	{
		public string DashboardItemName { get; set; } = "";
		public double Weight { get; set; } = 1;
	}
	public class DashboardLayoutGroup
	{
		public bool Horizontal { get; set; } = true;
		public List<DashboardLayoutItem> ChildNodes { get; } = new List<DashboardLayoutItem>();
	}

	public class Dashboard : IDisposable
	{
		public DashboardTitle Title { get; } = new DashboardTitle();
		public DataSourceCollection DataSources { get; } = new DataSourceCollection();
		public DashboardItemCollection Items { get; } = new DashboardItemCollection();
		public DashboardLayoutGroup LayoutRoot { get; private set; }

		/// <summary>Lays the items out side by side, in the order they were added.</summary>
		public void RebuildLayout()
		{
			LayoutRoot = new DashboardLayoutGroup();
			foreach (var i in Items)
				LayoutRoot.ChildNodes.Add(new DashboardLayoutItem { DashboardItemName = i.ComponentName });
		}

		public XDocument SaveToXDocument()
		{
			var root = new XElement("Dashboard",
				new XElement("Title", new XAttribute("Text", Title.Text ?? ""), new XAttribute("Visible", Title.Visible)),
				new XElement("DataSources", DataSources.OfType<DashboardDataSource>().Select(d => d.SaveToXml())),
				new XElement("Items", Items.Select(i =>
				{
					var e = new XElement(i.Kind, new XAttribute("ComponentName", i.ComponentName ?? ""), new XAttribute("Name", i.Name ?? ""));
					if (i is DataDashboardItem di && di.DataSource is IDashboardComponent ds)
						e.Add(new XAttribute("DataSource", ds.ComponentName ?? ""));
					i.SaveParts(e);
					return e;
				})));
			if (LayoutRoot != null)
				root.Add(new XElement("LayoutTree", new XElement("LayoutGroup", new XAttribute("Orientation", LayoutRoot.Horizontal ? "Horizontal" : "Vertical"),
					LayoutRoot.ChildNodes.Select(n => new XElement("LayoutItem", new XAttribute("DashboardItem", n.DashboardItemName ?? ""), new XAttribute("Weight", n.Weight))))));
			return new XDocument(root);
		}

		public void SaveToXml(Stream stream) => SaveToXDocument().Save(stream);

		public void LoadFromXDocument(XDocument document)
		{
			DataSources.Clear();
			Items.Clear();
			var root = document.Root;
			var title = root.Element("Title");
			Title.Text = (string)title?.Attribute("Text") ?? "";
			foreach (var de in root.Element("DataSources")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				var ds = new DashboardObjectDataSource();
				ds.LoadFromXml(de);
				DataSources.Add(ds);
			}
			foreach (var ie in root.Element("Items")?.Elements() ?? Enumerable.Empty<XElement>())
			{
				DashboardItem item;
				switch (ie.Name.LocalName)
				{
					case "Grid": item = new GridDashboardItem(); break;
					case "Pie": item = new PieDashboardItem(); break;
					case "Chart": item = new ChartDashboardItem(); break;
					case "Pivot": item = new PivotDashboardItem(); break;
					default: continue;
				}
				item.ComponentName = (string)ie.Attribute("ComponentName") ?? "";
				item.Name = (string)ie.Attribute("Name") ?? "";
				if (item is DataDashboardItem di)
					di.DataSource = DataSources[(string)ie.Attribute("DataSource") ?? ""];
				item.LoadParts(ie);
				Items.Add(item);
			}
			var group = root.Element("LayoutTree")?.Element("LayoutGroup");
			if (group != null)
			{
				LayoutRoot = new DashboardLayoutGroup { Horizontal = (string)group.Attribute("Orientation") != "Vertical" };
				foreach (var li in group.Elements("LayoutItem"))
					LayoutRoot.ChildNodes.Add(new DashboardLayoutItem { DashboardItemName = (string)li.Attribute("DashboardItem") ?? "", Weight = (double?)li.Attribute("Weight") ?? 1 });
			}
		}

		public void LoadFromXml(Stream stream) => LoadFromXDocument(XDocument.Load(stream));
		public void Dispose() { }
	}
}

namespace DevExpress.DashboardCommon.ViewModel
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Dashboard.Model
{
	internal static class NamespaceMarker
	{
	}
}
