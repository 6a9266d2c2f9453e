using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Mvc.Builders;
using DrasaLio.ConfigurationManager;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Html;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;

using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;

namespace DrasaLio.Web
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Called on application starts.  Imports the default project into the database if there are no projects in the database.
        /// </summary>
        /// <param name="app">The dotnet configured application</param>
        /// <param name="envconfig">Environment settings read from appsettings files at application start</param>
        /// <returns>The dotnet application builder</returns>
        public static IApplicationBuilder ImportDefaultProject(this IApplicationBuilder app, ConfigurationSettings envconfig)
        {
            using (IServiceScope scope = app.ApplicationServices.CreateScope())
            {
                DrasaLioContext? context = scope.ServiceProvider.GetService<DrasaLioContext>();
                var factory = scope.ServiceProvider.GetService<IDbContextFactory<DrasaLioAppContext>>();

                //analyze the database and check if the database exists
                try
                {
                    if (!context.Database.CanConnect())
                    {
                        return app;
                    }
                }
                catch (Exception e)
                {
                    return app;
                }

                //if there are no projects, import the base project
                bool settingsExist = File.Exists(envconfig.Application.ApplicationSettingsFile);
                bool projectExists = File.Exists(envconfig.Project.ProjectFile);
                if (context != null && !(context.Projects.Any()) && settingsExist && projectExists)
                {
                    ProjectImporter.ImportProject(envconfig.Application.ApplicationSettingsFile, envconfig.Project.ProjectFile, context, factory);
                    //reload the recently imported settings
                    IProjectSettings projSettings = scope.ServiceProvider.GetService<IProjectSettings>();
                    IEnvironmentSettings envSettings = scope.ServiceProvider.GetService<IEnvironmentSettings>();
                    IHostEnvironment env = scope.ServiceProvider.GetService<IHostEnvironment>();
                    context.CurrentProj = 1;
                }

                return app;
            }
        }

        public static FileTypes ToSFOutputType(this string originalformat)
        {
            if (string.IsNullOrEmpty(originalformat))
            {
                return FileTypes.Undefined;
            }

            string format = originalformat;
            bool detailed = false;

            if (format == "txt")
            {
                format = "text";
            }

            if (format.Contains("-full"))
            {
                detailed = true;
                format = format.Replace("-full", "");
            }

            FileTypes eval = (FileTypes)Enum.Parse(typeof(FileTypes), format, true);

            if (eval == FileTypes.xlsx & detailed)
            {
                eval = FileTypes.xlsxFull;
            }
            else if (eval == FileTypes.docx & detailed)
            {
                eval = FileTypes.docxFull;
            }

            return eval;
        }

        public static List<ILocalizedEnumMember> GetLocalizedOutputTypes(this ILocalizer localizer)
        {
            List<ILocalizedEnumMember> types = localizer.GetLocalizedEnumMembers(typeof(FileTypes))
                .Where(x=> (int)(FileTypes)x.Value != 0).OrderBy(x => x.Value).ToList();
            return types;
        }

        public static float HundredthsToInches(this int hundredthsofinch) =>
           hundredthsofinch / 100.0f;

        public static float HundredthsToInches(this float hundredthsofinch) =>
            hundredthsofinch / 100.0f;

        public static float InchesToCentimeters(this float inches) =>
            (float)Math.Round(inches * 2.54f, 1);

        public static float CentimetersToInches(this float centimeters) =>
            centimeters / 2.54f;

        public static SeriesType ToSeriesType(this ViewType viewType)
        {
            switch (viewType)
            {
                case ViewType.Area:
                case ViewType.Area3D:
                    return SeriesType.Area;
                case ViewType.Bar:
                case ViewType.Bar3D:
                    return SeriesType.Bar;
                case ViewType.Bubble:
                    return SeriesType.Bubble;
                case ViewType.CandleStick:
                    return SeriesType.Candlestick;
                case ViewType.Doughnut:
                case ViewType.Doughnut3D:
                    throw new NotImplementedException("This chart type must be previewed inside a report");
                case ViewType.FullStackedArea:
                case ViewType.FullStackedArea3D:
                    return SeriesType.FullStackedArea;
                case ViewType.FullStackedBar:
                case ViewType.FullStackedBar3D:
                    return SeriesType.FullStackedBar;
                case ViewType.FullStackedLine:
                case ViewType.FullStackedLine3D:
                    return SeriesType.FullStackedLine;
                case ViewType.FullStackedSplineArea:
                case ViewType.FullStackedSplineArea3D:
                    return SeriesType.FullStackedSplineArea;
                case ViewType.FullStackedStepArea:
                    return SeriesType.StepArea;
                case ViewType.Funnel:
                case ViewType.Funnel3D:
                    throw new NotImplementedException("This chart type must be previewed inside a report");
                case ViewType.SideBySideGantt:
                case ViewType.Gantt:
                    throw new NotImplementedException("This chart type must be previewed inside a report");
                case ViewType.Line:
                case ViewType.Line3D:
                    return SeriesType.Line;
                case ViewType.Pie:
                case ViewType.Pie3D:
                    throw new NotImplementedException("This chart type must be previewed inside a report");
                case ViewType.Point:
                case ViewType.PolarPoint:
                case ViewType.RadarPoint:
                    throw new NotImplementedException("This chart type must be previewed inside a report");
                case ViewType.RangeArea:
                case ViewType.RangeArea3D:
                    return SeriesType.RangeArea;
                case ViewType.SideBySideRangeBar:
                case ViewType.RangeBar:
                    return SeriesType.RangeBar;
                case ViewType.ScatterLine:
                case ViewType.ScatterPolarLine:
                case ViewType.ScatterRadarLine:
                    return SeriesType.Scatter;
                case ViewType.SideBySideFullStackedBar:
                case ViewType.SideBySideFullStackedBar3D:
                    return SeriesType.FullStackedBar;
                case ViewType.StackedBar:
                case ViewType.SideBySideStackedBar:
                case ViewType.StackedBar3D:
                case ViewType.SideBySideStackedBar3D:
                    return SeriesType.StackedBar;
                case ViewType.StackedArea:
                case ViewType.StackedArea3D:
                    return SeriesType.StackedArea;
                case ViewType.Spline:
                case ViewType.Spline3D:
                    return SeriesType.Spline;
                case ViewType.SplineArea:
                case ViewType.SplineArea3D:
                    return SeriesType.SplineArea;
                case ViewType.StackedLine:
                case ViewType.StackedLine3D:
                    return SeriesType.StackedLine;
                case ViewType.StackedSplineArea:
                case ViewType.StackedSplineArea3D:
                    return SeriesType.StackedSplineArea;
                case ViewType.StepArea:
                case ViewType.StackedStepArea:
                case ViewType.StepArea3D:
                    return SeriesType.StepArea;
                case ViewType.StepLine:
                case ViewType.StepLine3D:
                    return SeriesType.StepLine;
                case ViewType.Stock:
                    return SeriesType.Stock;
                case ViewType.SwiftPlot:
                    throw new NotImplementedException("This chart type must be previewed inside a report");
                default:
                    throw new ArgumentException("Unknown chart type.");
            }
        }

        public static ChartResolveLabelOverlapping ToChartResolveLabelMode(this ResolveOverlappingMode mode)
        {
            switch (mode)
            {
                case ResolveOverlappingMode.Default:
                    return ChartResolveLabelOverlapping.None;
                case ResolveOverlappingMode.HideOverlapped:
                    return ChartResolveLabelOverlapping.Hide;
                case ResolveOverlappingMode.JustifyAllAroundPoint:
                    return ChartResolveLabelOverlapping.Stack;
                case ResolveOverlappingMode.JustifyAroundPoint:
                    return ChartResolveLabelOverlapping.Stack;
                case ResolveOverlappingMode.None:
                    return ChartResolveLabelOverlapping.None;
                default:
                    return ChartResolveLabelOverlapping.None;
            }
        }

        public static ShiftLabelOverlap ToPieChartResolveLabelMode(this ResolveOverlappingMode mode)
        {
            switch (mode)
            {
                case ResolveOverlappingMode.Default:
                    return ShiftLabelOverlap.None;
                case ResolveOverlappingMode.HideOverlapped:
                    return ShiftLabelOverlap.Hide;
                case ResolveOverlappingMode.JustifyAllAroundPoint:
                    return ShiftLabelOverlap.Shift;
                case ResolveOverlappingMode.JustifyAroundPoint:
                    return ShiftLabelOverlap.Shift;
                case ResolveOverlappingMode.None:
                    return ShiftLabelOverlap.None;
                default:
                    return ShiftLabelOverlap.None;
            }
        }

        public static void FromFont(this VizFontBuilder font, DevExpress.Drawing.DXFont origFont)
        {
            font.Family(origFont.Name);
            font.Size(origFont.Size);
        }

        public static AxisBase GetYAxis(this XRChart chart)
        {
            if (chart.Diagram is XYDiagram)
            {
                return (chart.Diagram as XYDiagram).AxisY;
            }

            if (chart.Diagram is XYDiagram3D)
            {
                return (chart.Diagram as XYDiagram3D).AxisY;
            }

            return null;
        }

        public static AxisBase GetYAxis(this DevExpress.Charts.Native.ISeries series)
        {
            if (series.SeriesView is XYDiagramSeriesViewBase)
            {
                return (series.SeriesView as XYDiagramSeriesViewBase).AxisY;
            }

            return null;
        }

        public static HorizontalAlignment ToHorizontalAlignment(this LegendAlignmentHorizontal align)
        {
            switch (align)
            {
                case LegendAlignmentHorizontal.Center:
                    return HorizontalAlignment.Center;
                case LegendAlignmentHorizontal.LeftOutside:
                case LegendAlignmentHorizontal.Left:
                    return HorizontalAlignment.Left;
                case LegendAlignmentHorizontal.Right:
                case LegendAlignmentHorizontal.RightOutside:
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Right;
            }
        }

        public static VerticalEdge ToVerticalAlignment(this LegendAlignmentVertical align)
        {
            switch (align)
            {
                case LegendAlignmentVertical.BottomOutside:
                case LegendAlignmentVertical.Bottom:
                    return VerticalEdge.Bottom;
                case LegendAlignmentVertical.TopOutside:
                    return VerticalEdge.Top;
                case LegendAlignmentVertical.Center:
                case LegendAlignmentVertical.Top:
                    return VerticalEdge.Top;
                default:
                    return VerticalEdge.Top;
            }
        }

        public static PieChartBuilder XRPieChart(this IHtmlHelper helper, XRChart chart, ChartReport sqchart)
        {
            PieChartBuilder pie = helper.DevExtreme().PieChart();
            pie.ID("chart");
            //This is case sensitive. Make sure value matches with resultset is name.
            string jsonSource = JsonConvert.SerializeObject(chart.DataSource, ScriptJsonSettings);
            pie.DataSource(new JS(jsonSource));

            string legendTotals = string.Empty;
            legendTotals = CalculateLegendTotals(chart, sqchart.DataFields[0].SummaryType);

            foreach (Series series in chart.Series.Cast<Series>())
            {
                ViewType vt = DevExpress.XtraCharts.Native.SeriesViewFactory.GetViewType(series.View);
                pie.Series(s => {
                    s.Add()
                        .Label(label =>
                        {
                            label.Visible(series.LabelsVisibility == DevExpress.Utils.DefaultBoolean.True);
                            label.Format(format => {
                                string stringformat = chart.Series.First().Label.TextPattern;

                                stringformat = string.Concat("{0", stringformat.AsSpan(2));
                                format.Formatter(
                                         "function (value) { return String.format(\"" + stringformat + "\", value); }");
                            });
                        })
                        .Name(series.Name)
                        .ArgumentField(series.ArgumentDataMember)
                        .ValueField(series.ValueDataMembers[0]);
                });

                pie.ResolveLabelOverlapping(series.Label.ResolveOverlappingMode.ToPieChartResolveLabelMode());
            }

            if (chart.Titles.Count > 0)
            {
                pie.Title(title =>
                {
                    DevExpress.XtraCharts.ChartTitle origTitle = chart.Titles[0];
                    title.Text(origTitle.Text);
                    title.Font(font =>
                    {
                        font.FromFont(origTitle.Font);
                        font.Color(origTitle.TextColor.ToHtmlHexadecimal());
                    });

                    if (chart.Titles.Count > 1)
                    {
                        DevExpress.XtraCharts.ChartTitle origSub = chart.Titles[1];
                        title.Subtitle(subTitle =>
                        {
                            subTitle.Text(origSub.Text);
                            subTitle.Font(font =>
                            {
                                font.FromFont(origSub.Font);
                                font.Color(origSub.TextColor.ToHtmlHexadecimal());
                            });
                        });
                    }
                });
            }

            pie.Legend(legend =>
            {
                legend.Visible(chart.Legend.Visibility == DevExpress.Utils.DefaultBoolean.True);
                legend.Font(font =>
                {
                    DevExpress.Drawing.DXFont font1 = new DevExpress.Drawing.DXFont(chart.Legend.DXFont.Name, chart.Legend.DXFont.Size + 2,
                        chart.Legend.DXFont.Style, chart.Legend.DXFont.Unit);
                    font.FromFont(font1);
                    font.Color(chart.Legend.TextColor.ToHtmlHexadecimal());
                });
                legend.HorizontalAlignment(chart.Legend.AlignmentHorizontal.ToHorizontalAlignment());
                legend.VerticalAlignment(chart.Legend.AlignmentVertical.ToVerticalAlignment());
                string prof = chart.Series[0].LegendTextPattern;
                if (prof.Contains("{A") && prof.Contains("{V"))
                {
                    legend.CustomizeText("function (pInfo) {var lTotals = " + legendTotals + " return pInfo.pointName + ' - ' + lTotals[pInfo.pointName]; }");
                }
                else if (prof.Contains("{V"))
                {
                    legend.CustomizeText("function (pInfo) {var lTotals = " + legendTotals + " return lTotals[pInfo.pointName]; }");
                }
            });

            return pie;
        }

        public static ChartBuilder XRChart(this IHtmlHelper helper, XRChart chart, ChartReport sqchart)
        {
            ChartBuilder graph = helper.DevExtreme().Chart();
            graph.Palette(VizPalette.HarmonyLight);
            graph.PaletteExtensionMode(VizPaletteExtensionMode.Blend);

            graph.ID("chart");

            //This is case sensitive. Make sure value matches with resultset is name.
            string jsonSource = JsonConvert.SerializeObject(chart.DataSource, ScriptJsonSettings);
            graph.DataSource(new JS(jsonSource));

            string legendTotals = string.Empty;
            try
            {
                legendTotals = CalculateLegendTotals(chart, sqchart.DataFields[0].SummaryType);

                if (sqchart.SeriesField != null)
                {
                    graph.SeriesTemplate(temp =>
                    {
                        temp.NameField(sqchart.SeriesField.ResultSetFieldName);
                    });

                    ViewType vt = DevExpress.XtraCharts.Native.SeriesViewFactory.GetViewType(chart.Series[0].View);
                    
                    var series = chart.Series[0];
                    graph.CommonSeriesSettings(s =>
                    {
                        s.IgnoreEmptyPoints(true);
                        s.Label(label =>
                        {
                            label.Visible(series.LabelsVisibility == DevExpress.Utils.DefaultBoolean.True);
                            label.Format(format =>
                            {
                                if (!string.IsNullOrEmpty(chart.GetYAxis().Label.TextPattern))
                                {
                                    string stringformat = chart.GetYAxis().Label.TextPattern;

                                    stringformat = string.Concat("{0", stringformat.AsSpan(2));
                                    format.Formatter(
                                         "function (value) { return String.format(\"" + stringformat + "\", value); }");
                                }
                            });
                        })
                            .ArgumentField(series.ArgumentDataMember)
                            .ValueField(series.ValueDataMembers[0])
                            .Type(vt.ToSeriesType());

                        if (series.GetYAxis() is SecondaryAxisY)
                        {
                            s.Axis(series.GetYAxis().Name);
                        }
                    });

                    graph.ResolveLabelOverlapping(series.Label.ResolveOverlappingMode.ToChartResolveLabelMode());
                }
                else if (DevExpress.XtraCharts.Native.SeriesViewFactory.GetViewType(chart.Series[0].View) == ViewType.Bar)
                {

                    //Is a column & no series field... treat as normal chart  
                    graph.SeriesTemplate(temp =>
                    {
                        temp.NameField(sqchart.CategoryField.ResultSetFieldName);
                    });
                    ViewType vt = DevExpress.XtraCharts.Native.SeriesViewFactory.GetViewType(chart.Series[0].View);

                    var series = chart.Series[0];
                    graph.CommonSeriesSettings(s =>
                    {
                        s.IgnoreEmptyPoints(true);
                        s.Label(label =>
                        {
                            label.Visible(series.LabelsVisibility == DevExpress.Utils.DefaultBoolean.True);
                            label.Format(format =>
                            {
                                if (!string.IsNullOrEmpty(chart.GetYAxis().Label.TextPattern))
                                {
                                    string stringformat = chart.GetYAxis().Label.TextPattern;

                                    stringformat = string.Concat("{0", stringformat.AsSpan(2));
                                    format.Formatter(
                                         "function (value) { return String.format(\"" + stringformat + "\", value); }");
                                }
                            });
                        })
                            .ArgumentField(series.ArgumentDataMember)
                            .ValueField(series.ValueDataMembers[0])
                            .Type(vt.ToSeriesType());

                        if (series.GetYAxis() is SecondaryAxisY)
                        {
                            s.Axis(series.GetYAxis().Name);
                        }
                    });

                    graph.ResolveLabelOverlapping(series.Label.ResolveOverlappingMode.ToChartResolveLabelMode());
                }
                else
                {
                    foreach (Series series in chart.Series.Cast<Series>())
                    {
                        ViewType vt = DevExpress.XtraCharts.Native.SeriesViewFactory.GetViewType(series.View);
                        graph.Series(s => {
                            var ser = s.Add();
                            ser.Label(label =>
                            {
                                label.Visible(series.LabelsVisibility == DevExpress.Utils.DefaultBoolean.True);
                                label.Format(format =>
                                {
                                    if (!string.IsNullOrEmpty(chart.GetYAxis().Label.TextPattern))
                                    {
                                        string stringformat = chart.GetYAxis().Label.TextPattern;

                                        stringformat = string.Concat("{0", stringformat.AsSpan(2));
                                        format.Formatter(
                                             "function (value) { return String.format(\"" + stringformat + "\", value); }");
                                    }
                                });
                            })
                            .Name(series.Name)
                            .ArgumentField(series.ArgumentDataMember)
                            .ValueField(series.ValueDataMembers[0])
                            .Type(vt.ToSeriesType());

                            if (series.GetYAxis() is SecondaryAxisY)
                            {
                                ser.Axis(series.GetYAxis().Name);
                            }
                        });

                        graph.ResolveLabelOverlapping(series.Label.ResolveOverlappingMode.ToChartResolveLabelMode());
                    }
                }

                if (chart.Titles.Count > 0)
                {
                    graph.Title(title =>
                    {
                        DevExpress.XtraCharts.ChartTitle origTitle = chart.Titles[0];
                        title.Text(origTitle.Text);
                        title.Font(font =>
                        {
                            font.FromFont(origTitle.Font);
                            font.Color(origTitle.TextColor.ToHtmlHexadecimal());
                        });

                        if (chart.Titles.Count > 1)
                        {
                            DevExpress.XtraCharts.ChartTitle origSub = chart.Titles[1];
                            title.Subtitle(subTitle =>
                            {
                                subTitle.Text(origSub.Text);
                                subTitle.Font(font =>
                                {
                                    font.FromFont(origSub.Font);
                                    font.Color(origSub.TextColor.ToHtmlHexadecimal());
                                });
                            });
                        }


                    });
                }

                //Align the background of our chart with the background of our report.
                {
                    graph.ContainerBackgroundColor(chart.BackColor.ToHtmlHexadecimal());
                }

                graph.Legend(legend =>
                {
                    legend.Visible(chart.Legend.Visibility == DevExpress.Utils.DefaultBoolean.True);
                    legend.Font(font =>
                    {
                        DevExpress.Drawing.DXFont font1 = new DevExpress.Drawing.DXFont(chart.Legend.DXFont.Name, chart.Legend.DXFont.Size + 2,
                            chart.Legend.DXFont.Style, chart.Legend.DXFont.Unit);
                        font.FromFont(font1);
                        font.Color(chart.Legend.TextColor.ToHtmlHexadecimal());
                    });
                    legend.HorizontalAlignment(chart.Legend.AlignmentHorizontal.ToHorizontalAlignment());
                    legend.VerticalAlignment(chart.Legend.AlignmentVertical.ToVerticalAlignment());

                    if (sqchart.LegendDisplayType == LegendDisplayTypes.LabelAndTotals)
                    {
                        legend.CustomizeText("function (pInfo) {var lTotals = " + legendTotals + " return pInfo.seriesName + ' - ' + lTotals[pInfo.seriesName]; }");
                    }
                    else if (sqchart.LegendDisplayType == LegendDisplayTypes.LabelOnly)
                    {
                        legend.CustomizeText("function (pInfo) { return pInfo.seriesName; }");
                    }
                    else
                    {
                        legend.CustomizeText("function (pInfo) {var lTotals = " + legendTotals + " return lTotals[pInfo.seriesName]; }");
                    }
                });

                if (chart.Diagram is DevExpress.Charts.Native.IXYDiagram diagram)
                {
                    var xaxis = diagram.AxisX as AxisBase;
                    var yaxis = diagram.AxisY as AxisBase;

                    graph.ArgumentAxis(axis =>
                    {
                        axis.Label(label =>
                        {
                            label.RotationAngle(xaxis.Label.Angle);
                            label.Visible(xaxis.Label.Visible);
                            label.Font(font =>
                            {
                                font.FromFont(xaxis.Label.Font);
                                font.Color(xaxis.Label.TextColor.ToHtmlHexadecimal());
                            });
                            label.DisplayMode(xaxis.Label.Staggered ? ChartLabelDisplayMode.Stagger : ChartLabelDisplayMode.Standard);
                        });
                        axis.Grid(grid =>
                        {
                            grid.Visible(xaxis.GridLines.Visible);
                            grid.Color(xaxis.GridLines.Color.ToHtmlHexadecimal());
                        });
                        axis.MinorTickCount(xaxis.MinorCount);
                        if (diagram.AxisX is Axis2D xaxis2D)
                        {
                            axis.Title(title =>
                            {
                                title.Text(xaxis2D.Title.Text);
                                title.Font(font =>
                                {
                                    font.FromFont(xaxis2D.Title.Font);
                                    font.Color(xaxis2D.Title.TextColor.ToHtmlHexadecimal());
                                });
                            });

                            axis.Tick(tick =>
                            {
                                tick.Visible(xaxis2D.Tickmarks.Visible);
                                tick.Length(xaxis2D.Tickmarks.Length);
                            });
                            axis.MinorTick(tick =>
                            {
                                tick.Visible(xaxis2D.Tickmarks.MinorVisible);
                                tick.Length(xaxis2D.Tickmarks.MinorLength);
                            });
                            axis.Color(xaxis2D.Color.ToHtmlHexadecimal());
                        }

                    });

                    graph.ValueAxis(a =>
                    {
                        var axis = a.Add();
                        axis.Label(label =>
                        {
                            label.RotationAngle(yaxis.Label.Angle);
                            label.Visible(yaxis.Label.Visible);
                            label.Font(font =>
                            {
                                font.FromFont(yaxis.Label.Font);
                                font.Color(yaxis.Label.TextColor.ToHtmlHexadecimal());
                            });
                            label.DisplayMode(yaxis.Label.Staggered ? ChartLabelDisplayMode.Stagger : ChartLabelDisplayMode.Standard);
                        });
                        axis.Grid(grid =>
                        {
                            grid.Visible(yaxis.GridLines.Visible);
                            grid.Color(yaxis.GridLines.Color.ToHtmlHexadecimal());
                        });
                        axis.MinorTickCount(yaxis.MinorCount);
                        if (diagram.AxisY is Axis2D yaxis2D)
                        {
                            axis.Title(title =>
                            {
                                title.Text(yaxis2D.Title.Text);
                                title.Font(font =>
                                {
                                    font.FromFont(yaxis2D.Title.Font);
                                    font.Color(yaxis2D.Title.TextColor.ToHtmlHexadecimal());
                                });
                            });

                            axis.Tick(tick =>
                            {
                                tick.Visible(yaxis2D.Tickmarks.Visible);
                                tick.Length(yaxis2D.Tickmarks.Length);
                            });
                            axis.MinorTick(tick =>
                            {
                                tick.Visible(yaxis2D.Tickmarks.MinorVisible);
                                tick.Length(yaxis2D.Tickmarks.MinorLength);
                            });
                            axis.Color(yaxis2D.Color.ToHtmlHexadecimal());
                            if (!yaxis2D.WholeRange.Auto)
                            {
                                axis.WholeRange(range =>
                                {
                                    if (yaxis2D.WholeRange.MinValue is DateTime asDateTime)
                                    {
                                        range.StartValue(asDateTime);
                                        range.EndValue((DateTime)yaxis2D.WholeRange.MaxValue);
                                    }
                                    else if (yaxis2D.WholeRange.MinValue is string)
                                    {
                                        range.StartValue(yaxis2D.WholeRange.MinValue.ToString());
                                        range.EndValue(yaxis2D.WholeRange.MaxValue.ToString());
                                    }
                                    else
                                    {
                                        range.StartValue(Convert.ToDouble(yaxis2D.WholeRange.MinValue));
                                        range.EndValue(Convert.ToDouble(yaxis2D.WholeRange.MaxValue));
                                    }
                                });
                            }
                        }
                    });

                    //secondary axis
                    if (chart.Series.Any(c => c.GetYAxis() is SecondaryAxisY))
                    {
                        var allSecondary = chart.Series
                                    .Select(x => x.GetYAxis())
                                    .Select(y => y as SecondaryAxisY)
                                    .OfType<SecondaryAxisY>();

                        var axis = allSecondary.First() as SecondaryAxisY;
                        graph.ValueAxis(a =>
                        {
                            var evenAxis = a.Add();
                            evenAxis.Position(Position.Right);
                            evenAxis.Title(title =>
                            {
                                title.Text(axis.Title.Text);
                                title.Font(font =>
                                {
                                    font.FromFont(axis.Title.Font);
                                    font.Color(axis.Title.TextColor.ToHtmlHexadecimal());
                                });
                            });
                            evenAxis.Name(axis.Name);
                            evenAxis.Label(label =>
                            {
                                label.RotationAngle(axis.Label.Angle);
                                label.Visible(axis.Label.Visible);
                                label.Font(font =>
                                {
                                    font.FromFont(axis.Label.Font);
                                    font.Color(axis.Label.TextColor.ToHtmlHexadecimal());
                                });
                                label.DisplayMode(axis.Label.Staggered ? ChartLabelDisplayMode.Stagger : ChartLabelDisplayMode.Standard);
                            });
                            evenAxis.Grid(grid =>
                            {
                                grid.Visible(axis.GridLines.Visible);
                                grid.Color(axis.GridLines.Color.ToHtmlHexadecimal());
                            });
                            evenAxis.MinorTickCount(axis.MinorCount);

                            evenAxis.Tick(tick =>
                            {
                                tick.Visible(axis.Tickmarks.Visible);
                                tick.Length(axis.Tickmarks.Length);
                            });
                            evenAxis.MinorTick(tick =>
                            {
                                tick.Visible(axis.Tickmarks.MinorVisible);
                                tick.Length(axis.Tickmarks.MinorLength);
                            });
                            evenAxis.Color(axis.Color.ToHtmlHexadecimal());
                            if (!axis.WholeRange.Auto)
                            {
                                evenAxis.WholeRange(range =>
                                {
                                    if (axis.WholeRange.MinValue is DateTime)
                                    {
                                        range.StartValue((DateTime)axis.WholeRange.MinValue);
                                        range.EndValue((DateTime)axis.WholeRange.MaxValue);
                                    }
                                    else if (axis.WholeRange.MinValue is string)
                                    {
                                        range.StartValue(axis.WholeRange.MinValue.ToString());
                                        range.EndValue(axis.WholeRange.MaxValue.ToString());
                                    }
                                    else
                                    {
                                        range.StartValue(Convert.ToDouble(axis.WholeRange.MinValue));
                                        range.EndValue(Convert.ToDouble(axis.WholeRange.MaxValue));
                                    }
                                });
                            }
                        });
                    }
                }
            }
            catch (Exception exp)
            {
            }

            graph.Tooltip(tooltip =>
            {
                tooltip.Enabled(true);
            });
            return graph;
        }

        private static string CalculateLegendTotals(XRChart chart, SummaryTypes sumType)
        {
            StringBuilder legendList = new StringBuilder();
            legendList.Append("{");

            if (chart.Series.Count > 1)
            {
                foreach (var ser in chart.Series.Cast<Series>())
                {
                    string format = string.Empty;
                    DataView view;
                    if (ser.DataSource is DataTable)
                    {
                        view = (ser.DataSource as DataTable).DefaultView;
                    }
                    else
                    {
                        view = ser.DataSource as DataView;
                    }

                    if (ser.Label.TextPattern.Contains("{V"))
                    {
                        format = ser.Label.TextPattern.Replace("{V:", "").Replace("}", "");
                    }

                    double value = 0.0;
                    try
                    {
                        switch (sumType)
                        {
                            case SummaryTypes.Maximum:
                                {
                                    var tempTotal = double.Parse(view.Table.Compute("max(" + ser.ValueDataMembers[0] + ")", view.RowFilter).ToString());
                                    value = tempTotal;
                                    break;
                                }
                            case SummaryTypes.Minimum:
                                {
                                    var tempTotal = double.Parse(view.Table.Compute("min(" + ser.ValueDataMembers[0] + ")", view.RowFilter).ToString());
                                    value = tempTotal;
                                    break;
                                }
                            default:
                                {
                                    var tempTotal = double.Parse(view.Table.Compute("sum(" + ser.ValueDataMembers[0] + ")", view.RowFilter).ToString());
                                    value = tempTotal;
                                    break;
                                }
                        }
                    }
                    catch (Exception exp)
                    {

                    }
                    legendList.Append(ToJsString(ser.Name) + ": ");
                    legendList.Append(ToJsString(value.ToString(format)) + ",");
                }
            }
            else
            {
                // Multiple Value Summary
                Series ser = chart.Series[0];

                string format = string.Empty;
                if (ser.Label.TextPattern.Contains("{V"))
                {
                    format = ser.Label.TextPattern.Replace("{V:", "").Replace("}", "");
                }

                DataTable data = chart.DataSource as DataTable;
                double calc;

                double multisum = 0.0;
                try
                {
                    var allLabels = data.DefaultView.ToTable(true, ser.ArgumentDataMember);
                    for (int i = 0; i < allLabels.Rows.Count; i++)
                    {
                        DataRow row = allLabels.Rows[i];
                        var currLabel = row[ser.ArgumentDataMember];
                        string filter = ser.ArgumentDataMember + "='" + currLabel.ToString().Replace("'", "''") + "'";
                        calc = double.Parse(data.Compute("sum(" + ser.ValueDataMembers[0] + ")", filter).ToString());

                        multisum += calc;

                        legendList.Append(ToJsString(currLabel.ToString()) + ": ");
                        legendList.Append(ToJsString(calc.ToString(format)) + ",");
                    }

                    legendList.Append(ToJsString("Series1") + ": ");
                    legendList.Append(ToJsString(multisum.ToString(format)) + ",");
                }
                catch (Exception exp)
                { }
            }
            legendList.Append("};");
            return legendList.ToString();
        }

        private static string ToJsString(string value) =>
            JsonConvert.ToString(value, '"', StringEscapeHandling.EscapeHtml);

        private static readonly JsonSerializerSettings ScriptJsonSettings =
            new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };

        public static IHtmlContent Theme(this IHtmlHelper helper, Theme theme)
        {
            Theme t = Globals.Themes.Where(x => x.Name == "Default").SingleOrDefault();
            if (theme != null)
            {
                t = theme;
            }
            TagBuilder builder = new TagBuilder("div");
            TagBuilder linker = new TagBuilder("link");
            linker.MergeAttribute("rel", "stylesheet");
            linker.GenerateId("themestylesheet", "");
            string contentPath = helper.ViewContext.HttpContext.Request.PathBase;
            if (t != null)
            {
                linker.MergeAttribute("href", contentPath + t.PrimaryStylesheet);
                builder.InnerHtml.AppendHtml(linker);
                if (!string.IsNullOrWhiteSpace(t.ExtraStyleSheet))
                {
                    TagBuilder linker2 = new TagBuilder("link");
                    linker2.MergeAttribute("rel", "stylesheet");
                    linker2.GenerateId("themestylesheet", "");
                    linker2.MergeAttribute("href", contentPath + t.ExtraStyleSheet);
                    builder.InnerHtml.AppendHtml(linker2);
                }
            }
            return builder;
        }

        public static IServiceCollection Remove<T>(this IServiceCollection services)
        {
            var serviceDescriptor = services.FirstOrDefault(descriptor => descriptor.ServiceType == typeof(T));
            if (serviceDescriptor != null)
                services.Remove(serviceDescriptor);
            return services;
        }

        public static void SetComplexData<T>(this IDistributedCache cache, string key, T value)
        {
            cache.SetString(key, JsonConvert.SerializeObject(value));
        }

        public static T? GetComplexData<T>(this IDistributedCache cache, string key)
        {
            var value = cache.GetString(key);
            if (value != null)
                return JsonConvert.DeserializeObject<T>(value);
            else { return default(T); }
        }

        public static void StoreConnectionSettings(this DefaultConnectionSettings model, IHostEnvironment _env)
        {
            string outputSettings = JsonConvert.SerializeObject(model, Formatting.Indented);
            string contentPath = _env.ContentRootPath;
            string datapath = Path.Combine(contentPath, "Project_Data");
            if (!Directory.Exists(datapath))
            {
                Directory.CreateDirectory(datapath);
            }
            //Check if hrsettings.json exists. If not, place it inside the Project_Data folder.
            string file = Path.Combine(contentPath, "hrsettings.json");
            string storagepath = Path.Combine(datapath, "hrsettings.json");
            if (File.Exists(file))
            {
                File.WriteAllText(file, outputSettings);
            }
            else
            {
                File.WriteAllText(storagepath, outputSettings);
            }
        }
    }

}
