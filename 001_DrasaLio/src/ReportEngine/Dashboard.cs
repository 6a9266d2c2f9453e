using DevExpress.DashboardCommon;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DevExpress.XtraCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DrasaLio.DataDictionary;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace DrasaLio.ReportEngine
{
	public class Dashboard : ReportBase, IDashboard
	{
		private static readonly object lockobject = new object();
		public List<IDashboardReport> DashboardReports { get; set; }
		
		private string _Layout { get; set; }
		
		public int Rows
		{
			get
			{
				if (DashboardReports != null && DashboardReports.Count > 0)
				{
					return DashboardReports.Max(x => x.Row);
				}
				else
				{
					return 0;
				}
			}
		}
		public int Columns
		{
			get
			{
				if (DashboardReports != null && DashboardReports.Count > 0)
				{
					return DashboardReports.Max(x => x.Column);
				}
				else
				{
					return 0;
				}
			}
		}
		public bool Legacy { get; set; }
		public int RefreshInterval { get; set; }

		public Dashboard()
		{
			this.RefreshInterval = 120;
			this.DashboardReports = new List<IDashboardReport>();
		}

		protected override void SaveReportTypeSpecificProperties(XmlElement root)
		{
			XmlDocument doc = root.OwnerDocument;
			XmlElement element = null;

			element = doc.CreateElement("legacy");
			element.InnerText = this.Legacy.ToString();
			root.AppendChild(element);

			element = doc.CreateElement("refreshinterval");
			element.InnerText = this.RefreshInterval.ToString();
			root.AppendChild(element);

			XmlElement dr = doc.CreateElement(("dashboardreports"));
			root.AppendChild(dr);

			foreach (DashboardReport item in this.DashboardReports.Cast<DashboardReport>())
			{
				XmlElement r = doc.CreateElement("dashboardreport");
				dr.AppendChild(r);

				element = doc.CreateElement("report");
				element.InnerText = item.Report.ToString();
				r.AppendChild(element);

				element = doc.CreateElement("reportname");
				element.InnerText = item.ReportName.ToString();
				r.AppendChild(element);

				element = doc.CreateElement("row");
				element.InnerText = item.Row.ToString();
				r.AppendChild(element);

				element = doc.CreateElement("column");
				element.InnerText = item.Column.ToString();
				r.AppendChild(element);

				element = doc.CreateElement("height");
				element.InnerText = item.Height.ToString();
				r.AppendChild(element);

				element = doc.CreateElement("width");
				element.InnerText = item.Width.ToString();
				r.AppendChild(element);

				element = doc.CreateElement("refreshinterval");
				element.InnerText = item.RefreshInterval.ToString();
				r.AppendChild(element);
			}

			element = doc.CreateElement("layout");
			if (!string.IsNullOrEmpty(this._Layout))
			{
				var commentnode = doc.CreateCDataSection(this._Layout);
				element.AppendChild(commentnode);
			}
			root.AppendChild(element);
		}

		protected override void LoadReportTypeSpecificProperties(XmlNode root)
		{
			XmlNode element = root.SelectSingleNode("legacy");
			if (element != null)
			{
				this.Legacy = bool.Parse(element.InnerText);
			}
			else
			{
				this.Legacy = true;
			}

			element = root.SelectSingleNode("refreshinterval");
			if (element != null)
			{
				this.RefreshInterval = Convert.ToInt32(element.InnerText);
			}

			XmlNodeList nodeList = root.SelectNodes("dashboardreports/dashboardreport");
			this.DashboardReports.Clear();
			foreach (XmlNode node in nodeList)
			{
				DashboardReport report = new DashboardReport
				{
					Report = new Guid(node.SelectSingleNode("report").InnerText),
					ReportName = node.SelectSingleNode("reportname").InnerText,
					Row = Convert.ToInt32(node.SelectSingleNode("row").InnerText),
					Column = Convert.ToInt32(node.SelectSingleNode("column").InnerText),
					Height = Convert.ToInt32(node.SelectSingleNode("height").InnerText),
					Width = Convert.ToInt32(node.SelectSingleNode("width").InnerText),
					RefreshInterval = Convert.ToInt32(node.SelectSingleNode("refreshinterval").InnerText),
				};

				this.DashboardReports.Add(report);
			}

			element = root.SelectSingleNode("layout");
			if (element != null)
			{
				var node = root.SelectSingleNode("layout").ChildNodes[0];
				if (node != null)
				{
					this._Layout = node.InnerText;
				}
			}
		}

		public override void SetReferences(ISecurity security, ILocalizer localizer
			, IPluginRepository plugins, ITemplateCollection templates	
			, IReportCollection reports, ITagCollection tags, IContextFactory context
			, ILogger logger, IDataDictionary dataDictionary, IProjectSettings projsettings
			, IApplicationSettings appsettings, ILicenseManager licenseManager
			, IReportEngine reportEngine, IUserSettingsCollection users)
		{
			base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);
		}

		protected override void CloneReportTypeSpecificProperties(ReportBase clone)
		{
			var item = clone as Dashboard;
			item.Legacy = this.Legacy;
		}

		public void SetLayout(XDocument layout)
		{
			lock (lockobject)
			{
				_Layout = layout.ToString();
			}
		}

		public XDocument GetLayout()
		{
			try
			{
				if (!string.IsNullOrEmpty(_Layout))
				{
					XDocument doc = XDocument.Parse(_Layout);
					var dxDashboard = new DevExpress.DashboardCommon.Dashboard();
					dxDashboard.LoadFromXDocument(doc);

					var removeitems = dxDashboard.DataSources.Where(x => !DashboardReports.Any(y => y.ReportName == ((DevExpress.DashboardCommon.Native.IDashboardComponent)x).Name)).ToList();
					var additems = DashboardReports.Where(x => !dxDashboard.DataSources.Any(y => ((DevExpress.DashboardCommon.Native.IDashboardComponent)y).Name == x.ReportName)).ToList();

					dxDashboard.DataSources.RemoveRange(removeitems);
					dxDashboard.DataSources.AddRange(additems.Select(x => new DevExpress.DashboardCommon.DashboardObjectDataSource(x.ReportName)));
				
					return dxDashboard.SaveToXDocument();
				}
				else
				{
					return CreateDXLayout();
				}
			}
			catch (Exception)
			{

			}
			return null;
		}

		private XDocument CreateDXLayout()
		{
			var dxDashboard = new DevExpress.DashboardCommon.Dashboard();
			dxDashboard.Title.Text = this.Name;

			foreach (var ditem in this.DashboardReports)
			{
				var dataSource = new DevExpress.DashboardCommon.DashboardObjectDataSource(ditem.ReportName);
				dxDashboard.DataSources.Add(dataSource);

				if (this._reports != null)
				{
					var report = this._reports[ditem.Report];
					if (report is QuickReport)
					{
						var quickReport = (report as QuickReport);
						var gridItem = new GridDashboardItem { ComponentName = StringFunctions.CleanName(quickReport.Name), Name = quickReport.Name };
						foreach (var reportField in quickReport.Fields)
						{
							var dimension = new Dimension(reportField.ResultSetFieldName);
							var gridColumn = new GridDimensionColumn(dimension);
							gridItem.Columns.Add(gridColumn);
						}

						gridItem.DataSource = dataSource;
						dxDashboard.Items.Add(gridItem);
					}

					if (report is ChartReport)
					{
						var chartReport = (report as ChartReport);
						var type = chartReport.ChartTypes.Count > 0 ? chartReport.ChartTypes[0] : ViewType.Bar;
						if (type == ViewType.Pie || type == ViewType.Funnel3D)
						{
							var pieItem = new PieDashboardItem() { ComponentName = StringFunctions.CleanName(chartReport.Name), Name = chartReport.Name };

							pieItem.Arguments.Add(new Dimension(chartReport.CategoryField.ResultSetFieldName));

							if (chartReport.SeriesField != null)
							{
								pieItem.SeriesDimensions.Add(new Dimension(chartReport.SeriesField.ResultSetFieldName));
							}

							pieItem.Values.Add(new Measure(chartReport.DataFields[0].ResultSetFieldName));

							pieItem.DataSource = dataSource;
							dxDashboard.Items.Add(pieItem);
						}
						else
						{
							var chartItem = new ChartDashboardItem() { ComponentName = StringFunctions.CleanName(chartReport.Name), Name = chartReport.Name };

							chartItem.Arguments.Add(new Dimension(chartReport.CategoryField.ResultSetFieldName));

							if (chartReport.SeriesField != null)
							{
								chartItem.SeriesDimensions.Add(new Dimension(chartReport.SeriesField.ResultSetFieldName));
							}

							chartItem.Panes.Add(new ChartPane());
							var series = new SimpleSeries(SimpleSeriesType.Bar) { Value = new Measure(chartReport.DataFields[0].ResultSetFieldName) };
							chartItem.Panes[0].Series.Add(series);

							chartItem.DataSource = dataSource;
							dxDashboard.Items.Add(chartItem);
						}
					}

					if (report is CrossTabReport)
					{
						var crosstabReport = (report as CrossTabReport);
						var pivotItem = new PivotDashboardItem { ComponentName = StringFunctions.CleanName(crosstabReport.Name), Name = crosstabReport.Name };

						foreach (var field in crosstabReport.ColumnFields)
						{
							var column = new Dimension(field.ResultSetFieldName);
							pivotItem.Columns.Add(column);
						}

						foreach (var field in crosstabReport.RowFields)
						{
							var row = new Dimension(field.ResultSetFieldName);
							pivotItem.Rows.Add(row);
						}

						foreach (var field in crosstabReport.DataFields)
						{
							var value = new Measure(field.ResultSetFieldName);
							pivotItem.Values.Add(value);
						}

						pivotItem.DataSource = dataSource;
						dxDashboard.Items.Add(pivotItem);
					}
				}
			}

			dxDashboard.RebuildLayout();

			return dxDashboard.SaveToXDocument();
		}

		public void ResetLayout()
		{
			_Layout = string.Empty;
		}
	}
}
