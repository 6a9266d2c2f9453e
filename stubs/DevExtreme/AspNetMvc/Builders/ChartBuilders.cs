// Stand-in for DevExtreme.AspNet.Mvc (not served): the chart and pie chart builders, with the
// options Admin/ExtensionMethods.cs sets when it turns a chart report into a DevExtreme chart.
using System;

namespace DevExtreme.AspNet.Mvc.Builders
{
	public abstract class ChartBuilderBase<TSelf> : WidgetBuilder where TSelf : ChartBuilderBase<TSelf>
	{
		protected ChartBuilderBase(string widgetName) : base(widgetName)
		{
		}

		TSelf This => (TSelf)this;

		public TSelf ID(string id) { SetID(id); return This; }
		public TSelf DataSource(JS data) { Set("dataSource", data); return This; }
		public TSelf Title(Action<ChartTitleBuilder> configure) { Child("title", configure); return This; }
		public TSelf Legend(Action<ChartLegendBuilder> configure) { Child("legend", configure); return This; }
		public TSelf Palette(VizPalette palette) { Set("palette", palette); return This; }
		public TSelf PaletteExtensionMode(VizPaletteExtensionMode mode) { Set("paletteExtensionMode", mode); return This; }
		public TSelf Tooltip(Action<ChartTooltipBuilder> configure) { Child("tooltip", configure); return This; }
	}

	public class ChartBuilder : ChartBuilderBase<ChartBuilder>
	{
		public ChartBuilder() : base("dxChart")
		{
		}

		public ChartBuilder Series(Action<CollectionFactory<ChartSeriesBuilder>> configure) { Items("series", configure); return this; }
		public ChartBuilder SeriesTemplate(Action<ChartSeriesTemplateBuilder> configure) { Child("seriesTemplate", configure); return this; }
		public ChartBuilder CommonSeriesSettings(Action<ChartSeriesBuilder> configure) { Child("commonSeriesSettings", configure); return this; }
		public ChartBuilder ResolveLabelOverlapping(ChartResolveLabelOverlapping mode) { Set("resolveLabelOverlapping", mode); return this; }
		public ChartBuilder ContainerBackgroundColor(string color) { Set("containerBackgroundColor", color); return this; }
		public ChartBuilder ArgumentAxis(Action<ChartAxisBuilder> configure) { Child("argumentAxis", configure); return this; }
		public ChartBuilder ValueAxis(Action<CollectionFactory<ChartAxisBuilder>> configure) { Items("valueAxis", configure); return this; }
	}

	public class PieChartBuilder : ChartBuilderBase<PieChartBuilder>
	{
		public PieChartBuilder() : base("dxPieChart")
		{
		}

		public PieChartBuilder Series(Action<CollectionFactory<ChartSeriesBuilder>> configure) { Items("series", configure); return this; }
		public PieChartBuilder ResolveLabelOverlapping(ShiftLabelOverlap mode) { Set("resolveLabelOverlapping", mode); return this; }
	}

	public class ChartSeriesBuilder : OptionsBuilder
	{
		public ChartSeriesBuilder Name(string name) { Set("name", name); return this; }
		public ChartSeriesBuilder ArgumentField(string field) { Set("argumentField", field); return this; }
		public ChartSeriesBuilder ValueField(string field) { Set("valueField", field); return this; }
		public ChartSeriesBuilder Type(SeriesType type) { Set("type", type); return this; }
		public ChartSeriesBuilder Axis(string axis) { Set("axis", axis); return this; }
		public ChartSeriesBuilder IgnoreEmptyPoints(bool ignore) { Set("ignoreEmptyPoints", ignore); return this; }
		public ChartSeriesBuilder Label(Action<ChartSeriesLabelBuilder> configure) { Child("label", configure); return this; }
	}

	public class ChartSeriesTemplateBuilder : OptionsBuilder
	{
		public ChartSeriesTemplateBuilder NameField(string field) { Set("nameField", field); return this; }
	}

	public class ChartSeriesLabelBuilder : OptionsBuilder
	{
		public ChartSeriesLabelBuilder Visible(bool visible) { Set("visible", visible); return this; }
		public ChartSeriesLabelBuilder Format(Action<FormatBuilder> configure) { Child("format", configure); return this; }
	}

	public class FormatBuilder : OptionsBuilder
	{
		/// <summary>A JavaScript function that formats a value.</summary>
		public FormatBuilder Formatter(string function) { Set("formatter", new JS(function)); return this; }
	}

	public class ChartTitleBuilder : OptionsBuilder
	{
		public ChartTitleBuilder Text(string text) { Set("text", text); return this; }
		public ChartTitleBuilder Font(Action<VizFontBuilder> configure) { Child("font", configure); return this; }
		public ChartTitleBuilder Subtitle(Action<ChartTitleBuilder> configure) { Child("subtitle", configure); return this; }
	}

	public class ChartLegendBuilder : OptionsBuilder
	{
		public ChartLegendBuilder Visible(bool visible) { Set("visible", visible); return this; }
		public ChartLegendBuilder Font(Action<VizFontBuilder> configure) { Child("font", configure); return this; }
		public ChartLegendBuilder HorizontalAlignment(HorizontalAlignment alignment) { Set("horizontalAlignment", alignment); return this; }
		public ChartLegendBuilder VerticalAlignment(VerticalEdge alignment) { Set("verticalAlignment", alignment); return this; }
		/// <summary>A JavaScript function that returns the text of a legend item.</summary>
		public ChartLegendBuilder CustomizeText(string function) { Set("customizeText", new JS(function)); return this; }
	}

	public class ChartTooltipBuilder : OptionsBuilder
	{
		public ChartTooltipBuilder Enabled(bool enabled) { Set("enabled", enabled); return this; }
	}

	public class VizFontBuilder : OptionsBuilder
	{
		public VizFontBuilder Family(string family) { Set("family", family); return this; }
		public VizFontBuilder Size(double size) { Set("size", size); return this; }
		public VizFontBuilder Color(string color) { Set("color", color); return this; }
	}

	public class ChartAxisBuilder : OptionsBuilder
	{
		public ChartAxisBuilder Name(string name) { Set("name", name); return this; }
		public ChartAxisBuilder Position(Position position) { Set("position", position); return this; }
		public ChartAxisBuilder Color(string color) { Set("color", color); return this; }
		public ChartAxisBuilder MinorTickCount(int count) { Set("minorTickCount", count); return this; }
		public ChartAxisBuilder Label(Action<ChartAxisLabelBuilder> configure) { Child("label", configure); return this; }
		public ChartAxisBuilder Title(Action<ChartTitleBuilder> configure) { Child("title", configure); return this; }
		public ChartAxisBuilder Grid(Action<ChartGridBuilder> configure) { Child("grid", configure); return this; }
		public ChartAxisBuilder Tick(Action<ChartTickBuilder> configure) { Child("tick", configure); return this; }
		public ChartAxisBuilder MinorTick(Action<ChartTickBuilder> configure) { Child("minorTick", configure); return this; }
		public ChartAxisBuilder WholeRange(Action<ChartRangeBuilder> configure) { Child("wholeRange", configure); return this; }
	}

	public class ChartAxisLabelBuilder : OptionsBuilder
	{
		public ChartAxisLabelBuilder Visible(bool visible) { Set("visible", visible); return this; }
		public ChartAxisLabelBuilder RotationAngle(double angle) { Set("rotationAngle", angle); return this; }
		public ChartAxisLabelBuilder DisplayMode(ChartLabelDisplayMode mode) { Set("displayMode", mode); return this; }
		public ChartAxisLabelBuilder Font(Action<VizFontBuilder> configure) { Child("font", configure); return this; }
	}

	public class ChartGridBuilder : OptionsBuilder
	{
		public ChartGridBuilder Visible(bool visible) { Set("visible", visible); return this; }
		public ChartGridBuilder Color(string color) { Set("color", color); return this; }
	}

	public class ChartTickBuilder : OptionsBuilder
	{
		public ChartTickBuilder Visible(bool visible) { Set("visible", visible); return this; }
		public ChartTickBuilder Length(double length) { Set("length", length); return this; }
	}

	public class ChartRangeBuilder : OptionsBuilder
	{
		public ChartRangeBuilder StartValue(object value) { Set("startValue", value); return this; }
		public ChartRangeBuilder EndValue(object value) { Set("endValue", value); return this; }
	}
}
