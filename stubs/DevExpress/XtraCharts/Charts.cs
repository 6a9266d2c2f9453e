// Stand-in for DevExpress.XtraCharts (+.Native) and DevExpress.Charts.Native: the chart object model
// that chart reports build and read back (series with a View of the class matching their ViewType,
// diagrams, axes, titles, legend, labels, fill styles). Sub-objects are never null so that settings
// round-trip through the object graph. No chart is drawn (exports show a placeholder).
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Charts.Native;
using DevExpress.Drawing;
using DevExpress.Utils;

namespace DevExpress.Charts.Native
{
	public interface IAxisData { string Name { get; } }
	public interface IXYDiagram { IAxisData AxisX { get; } IAxisData AxisY { get; } }
	public interface ISeries { DevExpress.XtraCharts.SeriesViewBase SeriesView { get; } string Name { get; } }
}

namespace DevExpress.XtraCharts
{
	public enum ViewType
	{
		Bar, StackedBar, FullStackedBar, SideBySideStackedBar, SideBySideFullStackedBar, Pie, Doughnut, NestedDoughnut, Funnel,
		Point, Bubble, Line, StackedLine, FullStackedLine, StepLine, Spline, ScatterLine, SwiftPlot, Area, StepArea, SplineArea,
		StackedArea, StackedStepArea, StackedSplineArea, FullStackedArea, FullStackedStepArea, FullStackedSplineArea, RangeArea,
		Stock, CandleStick, SideBySideRangeBar, RangeBar, SideBySideGantt, Gantt, PolarPoint, PolarLine, ScatterPolarLine,
		PolarArea, PolarRangeArea, RadarPoint, RadarLine, ScatterRadarLine, RadarArea, RadarRangeArea, Bar3D, StackedBar3D,
		FullStackedBar3D, ManhattanBar, SideBySideStackedBar3D, SideBySideFullStackedBar3D, Pie3D, Doughnut3D, Funnel3D, Line3D,
		StackedLine3D, FullStackedLine3D, StepLine3D, Area3D, StackedArea3D, FullStackedArea3D, StepArea3D, Spline3D,
		SplineArea3D, StackedSplineArea3D, FullStackedSplineArea3D, RangeArea3D, BoxPlot, Waterfall,
	}

	public enum DashStyle { Empty, Solid, Dash, Dot, DashDot, DashDotDot }
	public enum FillMode { Empty, Solid, Gradient, Hatch }
	public enum RectangleGradientMode { TopToBottom, BottomToTop, LeftToRight, RightToLeft, TopLeftToBottomRight, BottomRightToTopLeft, TopRightToBottomLeft, BottomLeftToTopRight, FromCenterHorizontal, ToCenterHorizontal, FromCenterVertical, ToCenterVertical }
	public enum ChartTitleDockStyle { Top, Bottom, Left, Right }
	public enum LegendAlignmentHorizontal { LeftOutside, Left, Center, Right, RightOutside }
	public enum LegendAlignmentVertical { TopOutside, Top, Center, Bottom, BottomOutside }
	public enum ResolveOverlappingMode { None, Default, HideOverlapped, JustifyAroundPoint, JustifyAllAroundPoint }
	public enum BarSeriesLabelPosition { Auto, Top, Center, TopInside, BottomInside }
	public enum PointLabelPosition { Outside, Center, Inside }
	public enum PieSeriesLabelPosition { Inside, Outside, TwoColumns, Radial, Tangent, InsideAndOutside }
	public enum ScaleType { Qualitative, Numerical, DateTime, Auto, TimeSpan }
	public enum AxisAlignment { Near, Far, Zero }

	#region appearance parts

	public class LineStyle
	{
		public DashStyle DashStyle { get; set; } = DashStyle.Solid;
		public int Thickness { get; set; } = 1;
	}

	public class Shadow
	{
		public bool Visible { get; set; }
		public Color Color { get; set; } = Color.FromArgb(60, 0, 0, 0);
		public int Size { get; set; } = 2;
	}

	public abstract class FillOptionsBase { }
	public class SolidFillOptions : FillOptionsBase { }
	public class RectangleGradientFillOptions : FillOptionsBase
	{
		public Color Color2 { get; set; } = Color.Empty;
		public RectangleGradientMode GradientMode { get; set; }
	}
	public class HatchFillOptions : FillOptionsBase
	{
		public Color Color2 { get; set; } = Color.Empty;
		public HatchStyle HatchStyle { get; set; } = HatchStyle.BackwardDiagonal;
	}

	public class RectangleFillStyle
	{
		private FillMode _mode = FillMode.Empty;
		public FillMode FillMode
		{
			get => _mode;
			set
			{
				if (_mode == value && Options != null) return;
				_mode = value;
				Options = value == FillMode.Gradient ? new RectangleGradientFillOptions() : value == FillMode.Hatch ? new HatchFillOptions() : (FillOptionsBase)new SolidFillOptions();
			}
		}
		public FillOptionsBase Options { get; private set; } = new SolidFillOptions();
	}

	public abstract class TitleBase
	{
		public string Text { get; set; } = "";
		public DXFont DXFont { get; set; }
		[DevExpress.XtraReports.UI.NotInLayout] public DXFont Font { get => DXFont; set => DXFont = value; }
		public Color TextColor { get; set; } = Color.Empty;
		public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
		[DevExpress.XtraReports.UI.NotInLayout] public bool Visible { get => Visibility != DefaultBoolean.False; set => Visibility = value ? DefaultBoolean.True : DefaultBoolean.False; }
		public StringAlignment Alignment { get; set; } = StringAlignment.Center;
		public bool WordWrap { get; set; }
		public int MaxLineCount { get; set; }
	}

	public class ChartTitle : TitleBase
	{
		public ChartTitle() { DXFont = new DXFont("Tahoma", 18); }
		public ChartTitleDockStyle Dock { get; set; } = ChartTitleDockStyle.Top;
		public int Indent { get; set; } = 5;
	}
	public class ChartTitleCollection : Collection<ChartTitle>
	{
		public void AddRange(ChartTitle[] titles) { foreach (var t in titles) Add(t); }
	}

	public class AxisTitle : TitleBase
	{
		public AxisTitle() { DXFont = new DXFont("Tahoma", 10); Alignment = StringAlignment.Center; }
	}

	public class SmallChartText { public string Text { get; set; } = ""; }

	public class Legend
	{
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
		[DevExpress.XtraReports.UI.NotInLayout] public bool Visible { get => Visibility != DefaultBoolean.False; set => Visibility = value ? DefaultBoolean.True : DefaultBoolean.False; }
		public Shadow Shadow { get; } = new Shadow();
		public DXFont DXFont { get; set; } = new DXFont("Tahoma", 8);
		[DevExpress.XtraReports.UI.NotInLayout] public DXFont Font { get => DXFont; set => DXFont = value; }
		public Color TextColor { get; set; } = Color.Black;
		public Color BackColor { get; set; } = Color.Empty;
		public LegendAlignmentHorizontal AlignmentHorizontal { get; set; } = LegendAlignmentHorizontal.RightOutside;
		public LegendAlignmentVertical AlignmentVertical { get; set; } = LegendAlignmentVertical.Top;
		public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
		public int MaxHorizontalPercentage { get; set; } = 100;
		public int MaxVerticalPercentage { get; set; } = 100;
	}

	#endregion

	#region axes

	public class AxisLabel
	{
		public int Angle { get; set; }
		public bool Visible { get; set; } = true;
		public DXFont DXFont { get; set; } = new DXFont("Tahoma", 8);
		[DevExpress.XtraReports.UI.NotInLayout] public DXFont Font { get => DXFont; set => DXFont = value; }
		public bool Staggered { get; set; }
		public Color TextColor { get; set; } = Color.Empty;
		public string TextPattern { get; set; } = "";
		public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
	}

	public class GridLines
	{
		public bool Visible { get; set; }
		public Color Color { get; set; } = Color.Empty;
		public LineStyle LineStyle { get; } = new LineStyle();
		public bool MinorVisible { get; set; }
		public Color MinorColor { get; set; } = Color.Empty;
		public LineStyle MinorLineStyle { get; } = new LineStyle { DashStyle = DashStyle.Dash };
	}

	public class Tickmarks
	{
		public bool Visible { get; set; } = true;
		public int Length { get; set; } = 5;
		public bool MinorVisible { get; set; } = true;
		public int MinorLength { get; set; } = 2;
	}

	public class Range
	{
		public bool Auto { get; set; } = true;
		public object MinValue { get; set; }
		public object MaxValue { get; set; }
		public double SideMarginsValue { get; set; }
		public DefaultBoolean AutoSideMargins { get; set; } = DefaultBoolean.Default;
		public void SetMinMaxValues(object min, object max) { MinValue = min; MaxValue = max; Auto = false; }
	}
	public class WholeRange : Range { }
	public class VisualRange : Range { }

	public class QualitativeScaleOptions { public bool AutoGrid { get; set; } = true; }
	public class NumericScaleOptions { public bool AutoGrid { get; set; } = true; }
	public class DateTimeScaleOptions { public bool AutoGrid { get; set; } = true; }

	public abstract class AxisBase : IAxisData
	{
		public string Name { get; set; } = "";
		public AxisLabel Label { get; } = new AxisLabel();
		public GridLines GridLines { get; } = new GridLines();
		public int MinorCount { get; set; } = 2;
		public bool Interlaced { get; set; }
		public Color InterlacedColor { get; set; } = Color.Empty;
		public WholeRange WholeRange { get; } = new WholeRange();
		public VisualRange VisualRange { get; } = new VisualRange();
		public QualitativeScaleOptions QualitativeScaleOptions { get; } = new QualitativeScaleOptions();
		public NumericScaleOptions NumericScaleOptions { get; } = new NumericScaleOptions();
		public DateTimeScaleOptions DateTimeScaleOptions { get; } = new DateTimeScaleOptions();
		public bool Reverse { get; set; }
		public bool Logarithmic { get; set; }
	}

	public abstract class Axis2D : AxisBase
	{
		public AxisTitle Title { get; } = new AxisTitle();
		public Tickmarks Tickmarks { get; } = new Tickmarks();
		public Color Color { get; set; } = Color.Empty;
		public int Thickness { get; set; } = 1;
		public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
		[DevExpress.XtraReports.UI.NotInLayout] public bool Visible { get => Visibility != DefaultBoolean.False; set => Visibility = value ? DefaultBoolean.True : DefaultBoolean.False; }
		public AxisAlignment Alignment { get; set; }
	}

	public abstract class Axis : Axis2D { }
	public class AxisXBase : Axis { }
	public class AxisYBase : Axis { }
	public class AxisX : AxisXBase { public AxisX() { Name = "Primary AxisX"; } }
	public class AxisY : AxisYBase { public AxisY() { Name = "Primary AxisY"; GridLines.Visible = true; } }
	public class SecondaryAxisX : AxisXBase { public SecondaryAxisX() { } public SecondaryAxisX(string name) { Name = name; } }
	public class SecondaryAxisY : AxisYBase { public SecondaryAxisY() { } public SecondaryAxisY(string name) { Name = name; } }
	public class SecondaryAxisYCollection : Collection<SecondaryAxisY> { }
	public class SecondaryAxisXCollection : Collection<SecondaryAxisX> { }

	public class Axis3D : AxisBase { }
	public class AxisX3D : Axis3D { public AxisX3D() { Name = "Primary AxisX"; } }
	public class AxisY3D : Axis3D { public AxisY3D() { Name = "Primary AxisY"; GridLines.Visible = true; } }

	#endregion

	#region diagrams

	public abstract class Diagram { }

	public class XYDiagram2D : Diagram { }

	public class XYDiagram : XYDiagram2D, IXYDiagram
	{
		public AxisX AxisX { get; } = new AxisX();
		public AxisY AxisY { get; } = new AxisY();
		public SecondaryAxisYCollection SecondaryAxesY { get; } = new SecondaryAxisYCollection();
		public SecondaryAxisXCollection SecondaryAxesX { get; } = new SecondaryAxisXCollection();
		public bool Rotated { get; set; }
		public Color DefaultPaneBackColor { get; set; } = Color.Empty;
		IAxisData IXYDiagram.AxisX => AxisX;
		IAxisData IXYDiagram.AxisY => AxisY;
	}

	public class XYDiagram3D : Diagram, IXYDiagram
	{
		public AxisX3D AxisX { get; } = new AxisX3D();
		public AxisY3D AxisY { get; } = new AxisY3D();
		public int RotationAngleX { get; set; }
		public int RotationAngleY { get; set; }
		IAxisData IXYDiagram.AxisX => AxisX;
		IAxisData IXYDiagram.AxisY => AxisY;
	}

	public class SimpleDiagram : Diagram { public int Dimension { get; set; } = 3; }
	public class SimpleDiagram3D : Diagram { public int Dimension { get; set; } = 3; }

	#endregion

	#region series labels

	public abstract class SeriesLabelBase
	{
		public string TextPattern { get; set; } = "";
		public ResolveOverlappingMode ResolveOverlappingMode { get; set; } = ResolveOverlappingMode.Default;
		public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
		public bool Visible { get; set; } = true;
		public Color TextColor { get; set; } = Color.Empty;
		public Color BackColor { get; set; } = Color.Empty;
		public DXFont DXFont { get; set; } = new DXFont("Tahoma", 8);
		[DevExpress.XtraReports.UI.NotInLayout] public DXFont Font { get => DXFont; set => DXFont = value; }
		public int Angle { get; set; }
	}
	public class BarSeriesLabel : SeriesLabelBase { public BarSeriesLabelPosition Position { get; set; } = BarSeriesLabelPosition.Top; }
	public class SideBySideBarSeriesLabel : BarSeriesLabel { }
	public class StackedBarSeriesLabel : BarSeriesLabel { }
	public class PointSeriesLabel : SeriesLabelBase { public PointLabelPosition Position { get; set; } = PointLabelPosition.Outside; }
	public class PieSeriesLabel : SeriesLabelBase { public PieSeriesLabelPosition Position { get; set; } = PieSeriesLabelPosition.Outside; }
	public class DoughnutSeriesLabel : PieSeriesLabel { }
	public class FunnelSeriesLabel : SeriesLabelBase { }
	public class Bar3DSeriesLabel : SeriesLabelBase { }
	public class Line3DSeriesLabel : SeriesLabelBase { }
	public class Area3DSeriesLabel : SeriesLabelBase { }
	public class Pie3DSeriesLabel : PieSeriesLabel { }
	public class Funnel3DSeriesLabel : SeriesLabelBase { }
	public class RangeAreaSeriesLabel : SeriesLabelBase { }
	public class StockSeriesLabel : SeriesLabelBase { }

	#endregion

	#region series views

	public abstract class SeriesViewBase
	{
		public Color Color { get; set; } = Color.Empty;
		internal abstract ViewType ViewType { get; }
		internal virtual SeriesLabelBase CreateLabel() => new PointSeriesLabel();
		internal virtual Diagram CreateDiagram() => new XYDiagram();
	}

	public abstract class XYDiagramSeriesViewBase : SeriesViewBase
	{
		public AxisYBase AxisY { get; set; }
		public AxisXBase AxisX { get; set; }
		public Shadow Shadow { get; } = new Shadow();
	}

	public abstract class SeriesViewColorEachSupportBase : XYDiagramSeriesViewBase { public bool ColorEach { get; set; } }

	public abstract class BarSeriesView : SeriesViewColorEachSupportBase
	{
		public double BarWidth { get; set; } = 0.6;
		internal override SeriesLabelBase CreateLabel() => new SideBySideBarSeriesLabel();
	}
	public class SideBySideBarSeriesView : BarSeriesView { internal override ViewType ViewType => ViewType.Bar; }
	public class StackedBarSeriesView : BarSeriesView { internal override ViewType ViewType => ViewType.StackedBar; internal override SeriesLabelBase CreateLabel() => new StackedBarSeriesLabel(); }
	public class FullStackedBarSeriesView : StackedBarSeriesView { internal override ViewType ViewType => ViewType.FullStackedBar; }
	public class SideBySideStackedBarSeriesView : StackedBarSeriesView { internal override ViewType ViewType => ViewType.SideBySideStackedBar; }
	public class SideBySideFullStackedBarSeriesView : FullStackedBarSeriesView { internal override ViewType ViewType => ViewType.SideBySideFullStackedBar; }
	public class RangeBarSeriesView : BarSeriesView { internal override ViewType ViewType => ViewType.RangeBar; }
	public class SideBySideRangeBarSeriesView : RangeBarSeriesView { internal override ViewType ViewType => ViewType.SideBySideRangeBar; }
	public class GanttSeriesView : RangeBarSeriesView { internal override ViewType ViewType => ViewType.Gantt; }
	public class SideBySideGanttSeriesView : GanttSeriesView { internal override ViewType ViewType => ViewType.SideBySideGantt; }

	public class PointSeriesView : SeriesViewColorEachSupportBase { internal override ViewType ViewType => ViewType.Point; }
	public class BubbleSeriesView : PointSeriesView { internal override ViewType ViewType => ViewType.Bubble; }
	public class LineSeriesView : PointSeriesView { internal override ViewType ViewType => ViewType.Line; }
	public class StepLineSeriesView : LineSeriesView { internal override ViewType ViewType => ViewType.StepLine; }
	public class SplineSeriesView : LineSeriesView { internal override ViewType ViewType => ViewType.Spline; }
	public class ScatterLineSeriesView : LineSeriesView { internal override ViewType ViewType => ViewType.ScatterLine; }
	public class StackedLineSeriesView : LineSeriesView { internal override ViewType ViewType => ViewType.StackedLine; }
	public class FullStackedLineSeriesView : StackedLineSeriesView { internal override ViewType ViewType => ViewType.FullStackedLine; }
	public class SwiftPlotSeriesView : XYDiagramSeriesViewBase { internal override ViewType ViewType => ViewType.SwiftPlot; }

	public class AreaSeriesView : SeriesViewColorEachSupportBase { internal override ViewType ViewType => ViewType.Area; }
	public class StepAreaSeriesView : AreaSeriesView { internal override ViewType ViewType => ViewType.StepArea; }
	public class SplineAreaSeriesView : AreaSeriesView { internal override ViewType ViewType => ViewType.SplineArea; }
	public class StackedAreaSeriesView : AreaSeriesView { internal override ViewType ViewType => ViewType.StackedArea; }
	public class StackedStepAreaSeriesView : StackedAreaSeriesView { internal override ViewType ViewType => ViewType.StackedStepArea; }
	public class StackedSplineAreaSeriesView : StackedAreaSeriesView { internal override ViewType ViewType => ViewType.StackedSplineArea; }
	public class FullStackedAreaSeriesView : StackedAreaSeriesView { internal override ViewType ViewType => ViewType.FullStackedArea; }
	public class FullStackedStepAreaSeriesView : FullStackedAreaSeriesView { internal override ViewType ViewType => ViewType.FullStackedStepArea; }
	public class FullStackedSplineAreaSeriesView : FullStackedAreaSeriesView { internal override ViewType ViewType => ViewType.FullStackedSplineArea; }
	public class RangeAreaSeriesView : AreaSeriesView { internal override ViewType ViewType => ViewType.RangeArea; internal override SeriesLabelBase CreateLabel() => new RangeAreaSeriesLabel(); }
	public class StockSeriesView : SeriesViewColorEachSupportBase { internal override ViewType ViewType => ViewType.Stock; internal override SeriesLabelBase CreateLabel() => new StockSeriesLabel(); }
	public class CandleStickSeriesView : StockSeriesView { internal override ViewType ViewType => ViewType.CandleStick; }

	public abstract class RadarSeriesViewBase : SeriesViewBase { internal override Diagram CreateDiagram() => new SimpleDiagram(); }
	public class PolarPointSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.PolarPoint; }
	public class PolarLineSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.PolarLine; }
	public class ScatterPolarLineSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.ScatterPolarLine; }
	public class PolarAreaSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.PolarArea; }
	public class PolarRangeAreaSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.PolarRangeArea; }
	public class RadarPointSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.RadarPoint; }
	public class RadarLineSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.RadarLine; }
	public class ScatterRadarLineSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.ScatterRadarLine; }
	public class RadarAreaSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.RadarArea; }
	public class RadarRangeAreaSeriesView : RadarSeriesViewBase { internal override ViewType ViewType => ViewType.RadarRangeArea; }
	public class BoxPlotSeriesView : SeriesViewColorEachSupportBase { internal override ViewType ViewType => ViewType.BoxPlot; }
	public class WaterfallSeriesView : SeriesViewColorEachSupportBase { internal override ViewType ViewType => ViewType.Waterfall; }

	public abstract class PieSeriewViewBase : SeriesViewBase
	{
		internal override SeriesLabelBase CreateLabel() => new PieSeriesLabel();
		internal override Diagram CreateDiagram() => new SimpleDiagram();
		public int ExplodedDistancePercentage { get; set; } = 10;
	}
	public class PieSeriesView : PieSeriewViewBase { internal override ViewType ViewType => ViewType.Pie; }
	public class DoughnutSeriesView : PieSeriesView { internal override ViewType ViewType => ViewType.Doughnut; internal override SeriesLabelBase CreateLabel() => new DoughnutSeriesLabel(); public int HoleRadiusPercent { get; set; } = 60; }
	public class NestedDoughnutSeriesView : DoughnutSeriesView { internal override ViewType ViewType => ViewType.NestedDoughnut; }
	public class FunnelSeriesView : SeriesViewBase
	{
		internal override ViewType ViewType => ViewType.Funnel;
		internal override SeriesLabelBase CreateLabel() => new FunnelSeriesLabel();
		internal override Diagram CreateDiagram() => new SimpleDiagram();
	}

	public abstract class SeriesView3DBase : SeriesViewBase { internal override Diagram CreateDiagram() => new XYDiagram3D(); }
	public abstract class SeriesView3DColorEachSupportBase : SeriesView3DBase { public bool ColorEach { get; set; } }
	public abstract class Bar3DSeriesView : SeriesView3DColorEachSupportBase { internal override SeriesLabelBase CreateLabel() => new Bar3DSeriesLabel(); }
	public class SideBySideBar3DSeriesView : Bar3DSeriesView { internal override ViewType ViewType => ViewType.Bar3D; }
	public class StackedBar3DSeriesView : Bar3DSeriesView { internal override ViewType ViewType => ViewType.StackedBar3D; }
	public class FullStackedBar3DSeriesView : StackedBar3DSeriesView { internal override ViewType ViewType => ViewType.FullStackedBar3D; }
	public class SideBySideStackedBar3DSeriesView : StackedBar3DSeriesView { internal override ViewType ViewType => ViewType.SideBySideStackedBar3D; }
	public class SideBySideFullStackedBar3DSeriesView : FullStackedBar3DSeriesView { internal override ViewType ViewType => ViewType.SideBySideFullStackedBar3D; }
	public class ManhattanBarSeriesView : Bar3DSeriesView { internal override ViewType ViewType => ViewType.ManhattanBar; }
	public class Line3DSeriesView : SeriesView3DColorEachSupportBase { internal override ViewType ViewType => ViewType.Line3D; internal override SeriesLabelBase CreateLabel() => new Line3DSeriesLabel(); }
	public class StackedLine3DSeriesView : Line3DSeriesView { internal override ViewType ViewType => ViewType.StackedLine3D; }
	public class FullStackedLine3DSeriesView : StackedLine3DSeriesView { internal override ViewType ViewType => ViewType.FullStackedLine3D; }
	public class StepLine3DSeriesView : Line3DSeriesView { internal override ViewType ViewType => ViewType.StepLine3D; }
	public class Spline3DSeriesView : Line3DSeriesView { internal override ViewType ViewType => ViewType.Spline3D; }
	public class Area3DSeriesView : SeriesView3DColorEachSupportBase { internal override ViewType ViewType => ViewType.Area3D; internal override SeriesLabelBase CreateLabel() => new Area3DSeriesLabel(); }
	public class StackedArea3DSeriesView : Area3DSeriesView { internal override ViewType ViewType => ViewType.StackedArea3D; }
	public class FullStackedArea3DSeriesView : StackedArea3DSeriesView { internal override ViewType ViewType => ViewType.FullStackedArea3D; }
	public class StepArea3DSeriesView : Area3DSeriesView { internal override ViewType ViewType => ViewType.StepArea3D; }
	public class SplineArea3DSeriesView : Area3DSeriesView { internal override ViewType ViewType => ViewType.SplineArea3D; }
	public class StackedSplineArea3DSeriesView : StackedArea3DSeriesView { internal override ViewType ViewType => ViewType.StackedSplineArea3D; }
	public class FullStackedSplineArea3DSeriesView : FullStackedArea3DSeriesView { internal override ViewType ViewType => ViewType.FullStackedSplineArea3D; }
	public class RangeArea3DSeriesView : Area3DSeriesView { internal override ViewType ViewType => ViewType.RangeArea3D; }
	public class Pie3DSeriesView : SeriesView3DBase
	{
		internal override ViewType ViewType => ViewType.Pie3D;
		internal override SeriesLabelBase CreateLabel() => new Pie3DSeriesLabel();
		internal override Diagram CreateDiagram() => new SimpleDiagram3D();
	}
	public class Doughnut3DSeriesView : Pie3DSeriesView { internal override ViewType ViewType => ViewType.Doughnut3D; }
	public class Funnel3DSeriesView : SeriesView3DBase
	{
		internal override ViewType ViewType => ViewType.Funnel3D;
		internal override SeriesLabelBase CreateLabel() => new Funnel3DSeriesLabel();
		internal override Diagram CreateDiagram() => new SimpleDiagram3D();
	}

	#endregion

	#region series

	public class ValueDataMemberCollection : IEnumerable<string>
	{
		private readonly List<string> _members = new List<string> { "" };
		public string this[int index]
		{
			get => index < _members.Count ? _members[index] : "";
			set { while (_members.Count <= index) _members.Add(""); _members[index] = value; }
		}
		public int Count => _members.Count(m => !string.IsNullOrEmpty(m));
		/// <summary>Fills the members from the first empty slot on.</summary>
		public void AddRange(string[] members)
		{
			int i = _members.FindIndex(string.IsNullOrEmpty);
			if (i < 0) i = _members.Count;
			foreach (var m in members) this[i++] = m;
		}
		public void Clear() { _members.Clear(); _members.Add(""); }
		public IEnumerator<string> GetEnumerator() => _members.Where(m => !string.IsNullOrEmpty(m)).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class SeriesPoint
	{
		public SeriesPoint() { }
		public SeriesPoint(object argument, params double[] values) { Argument = Convert.ToString(argument); Values = values; }
		public string Argument { get; set; }
		public double[] Values { get; set; } = new double[0];
	}
	public class SeriesPointCollection : Collection<SeriesPoint> { public void AddRange(SeriesPoint[] points) { foreach (var p in points) Add(p); } }

	public abstract class SeriesBase
	{
		private SeriesViewBase _view;
		protected SeriesBase() : this(ViewType.Bar) { }
		protected SeriesBase(ViewType viewType) { ChangeView(viewType); }

		public SeriesViewBase View
		{
			get => _view;
			set
			{
				_view = value ?? SeriesViewFactoryCore.Create(ViewType.Bar);
				var old = Label;
				Label = _view.CreateLabel();
				if (old != null)
				{
					Label.TextPattern = old.TextPattern;
					Label.ResolveOverlappingMode = old.ResolveOverlappingMode;
					Label.EnableAntialiasing = old.EnableAntialiasing;
					Label.TextColor = old.TextColor;
					Label.DXFont = old.DXFont;
				}
			}
		}
		public void ChangeView(ViewType viewType) => View = SeriesViewFactoryCore.Create(viewType);
		public SeriesLabelBase Label { get; private set; }
		public DefaultBoolean LabelsVisibility { get; set; } = DefaultBoolean.Default;
		public string ArgumentDataMember { get; set; } = "";
		public ValueDataMemberCollection ValueDataMembers { get; } = new ValueDataMemberCollection();
		public ScaleType ArgumentScaleType { get; set; } = ScaleType.Auto;
		public ScaleType ValueScaleType { get; set; } = ScaleType.Numerical;
		public bool ShowInLegend { get; set; } = true;
		public string LegendTextPattern { get; set; } = "";
		public string CrosshairLabelPattern { get; set; } = "";
		public string ToolTipPointPattern { get; set; } = "";
		public string SummaryFunction { get; set; } = "";
		public string FilterString { get; set; } = "";
		public bool Visible { get; set; } = true;
	}

	public class SeriesTemplate : SeriesBase { }

	public class Series : SeriesBase, ISeries
	{
		public Series() { }
		public Series(string name, ViewType viewType) : base(viewType) { Name = name; }
		public string Name { get; set; } = "";
		public object DataSource { get; set; }
		public object Tag { get; set; }
		public SeriesPointCollection Points { get; } = new SeriesPointCollection();
		SeriesViewBase ISeries.SeriesView => View;
	}

	public class SeriesCollection : Collection<Series>
	{
		public void AddRange(Series[] series) { foreach (var s in series) Add(s); }
		public Series this[string name] => this.FirstOrDefault(s => s.Name == name);
	}

	internal static class SeriesViewFactoryCore
	{
		private static readonly Dictionary<ViewType, Type> Views = typeof(SeriesViewBase).Assembly.GetTypes()
			.Where(t => typeof(SeriesViewBase).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace == typeof(SeriesViewBase).Namespace)
			.Select(t => (type: t, view: ((SeriesViewBase)Activator.CreateInstance(t)).ViewType))
			.GroupBy(x => x.view).ToDictionary(g => g.Key, g => g.First().type);

		public static SeriesViewBase Create(ViewType type) => (SeriesViewBase)Activator.CreateInstance(Views.TryGetValue(type, out var t) ? t : typeof(SideBySideBarSeriesView));
	}

	#endregion
}

namespace DevExpress.XtraCharts.Native
{
	public static class SeriesViewFactory
	{
		public static ViewType GetViewType(SeriesViewBase view) => view?.ViewType ?? ViewType.Bar;
		public static SeriesViewBase CreateInstance(ViewType viewType) => SeriesViewFactoryCore.Create(viewType);
	}
}

namespace DevExpress.XtraReports.UI
{
	using DevExpress.XtraCharts;

	/// <summary>Report chart control: holds the chart object graph; exports print a placeholder in its place.</summary>
	public class XRChart : XRControl
	{
		private readonly Dictionary<Type, Diagram> _diagrams = new Dictionary<Type, Diagram>();

		public XRChart() { WidthF = 300f; HeightF = 200f; }

		[NotInLayout] public SeriesCollection Series { get; } = new SeriesCollection();
		[NotInLayout] public SeriesTemplate SeriesTemplate { get; } = new SeriesTemplate();
		public string SeriesDataMember { get; set; } = "";
		[NotInLayout] public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		[NotInLayout] public ChartTitleCollection Titles { get; } = new ChartTitleCollection();
		[NotInLayout] public Legend Legend { get; } = new Legend();
		[NotInLayout] public RectangleFillStyle FillStyle { get; } = new RectangleFillStyle();
		[NotInLayout] public SmallChartText SmallChartText { get; } = new SmallChartText();
		public string AppearanceName { get; set; } = "Default";
		public string PaletteName { get; set; } = "Office";
		public int PaletteBaseColorNumber { get; set; }
		public bool AutoLayout { get; set; }

		/// <summary>The diagram that suits the first series' view (XY, 3D or simple); kept per kind so its settings stay.</summary>
		[NotInLayout]
		public Diagram Diagram
		{
			get
			{
				var view = (Series.FirstOrDefault()?.View ?? SeriesTemplate.View);
				var d = view.CreateDiagram();
				if (!_diagrams.TryGetValue(d.GetType(), out var kept))
					_diagrams[d.GetType()] = kept = d;
				return kept;
			}
		}

		public string[] GetAppearanceNames() => new[] { "Default", "Chameleon", "Light", "Dark", "Gray", "Nature Colors", "Pastel Kit", "In A Fog", "Terracotta Pie", "Northern Lights", "Black and White" };
		public string[] GetPaletteNames() => new[] { "Office", "Office 2013", "Office 2016", "Bright", "Chameleon", "Nature Colors", "Pastel Kit", "In A Fog", "Terracotta Pie", "Northern Lights", "Mixed", "Grayscale", "Apex", "Aspect", "Civic", "Concourse", "Equity", "Flow", "Foundry", "Median", "Metro", "Module", "Opulent", "Oriel", "Origin", "Paper", "Solstice", "Technic", "Trek", "Urban", "Verve" };
	}
}
