// Stand-in for DevExtreme.AspNet.Mvc (not served): the option values of the chart widgets that
// Admin/ExtensionMethods.cs sets; each is written to the client as its DevExtreme option text.
using System.ComponentModel;

namespace DevExtreme.AspNet.Mvc
{
	public enum SeriesType
	{
		Area, Bar, Bubble, Candlestick, FullStackedArea, FullStackedBar, FullStackedLine, FullStackedSplineArea,
		Line, RangeArea, RangeBar, Scatter, Spline, SplineArea, StackedArea, StackedBar, StackedLine,
		StackedSplineArea, StepArea, StepLine, Stock
	}

	public enum ChartResolveLabelOverlapping { Hide, None, Stack }

	public enum ShiftLabelOverlap { Hide, None, Shift }

	public enum HorizontalAlignment { Center, Left, Right }

	public enum VerticalEdge { Bottom, Top }

	public enum Position { Bottom, Left, Right, Top }

	public enum ChartLabelDisplayMode { Rotate, Stagger, Standard }

	public enum VizPalette
	{
		[Description("Bright")] Bright,
		[Description("Harmony Light")] HarmonyLight,
		[Description("Ocean")] Ocean,
		[Description("Pastel")] Pastel,
		[Description("Soft")] Soft,
		[Description("Soft Pastel")] SoftPastel,
		[Description("Vintage")] Vintage,
		[Description("Violet")] Violet,
		[Description("Carmine")] Carmine,
		[Description("Dark Moon")] DarkMoon,
		[Description("Dark Violet")] DarkViolet,
		[Description("Green Mist")] GreenMist,
		[Description("Soft Blue")] SoftBlue,
		[Description("Material")] Material,
		[Description("Office")] Office
	}

	public enum VizPaletteExtensionMode { Alternate, Blend, Extrapolate }
}
