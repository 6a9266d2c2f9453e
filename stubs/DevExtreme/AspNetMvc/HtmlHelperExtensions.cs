// Stand-in for DevExtreme.AspNet.Mvc (not served): Html.DevExtreme() gives the factory of the
// widgets the views build (the chart and pie chart of a chart report's preview).
using DevExtreme.AspNet.Mvc.Builders;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace DevExtreme.AspNet.Mvc
{
	public static class HtmlHelperExtensions
	{
		public static WidgetFactory DevExtreme(this IHtmlHelper html) => new WidgetFactory(html);
	}

	public class WidgetFactory
	{
		public WidgetFactory(IHtmlHelper html)
		{
			Html = html;
		}

		public IHtmlHelper Html { get; }

		public ChartBuilder Chart() => new ChartBuilder();

		public PieChartBuilder PieChart() => new PieChartBuilder();
	}
}
