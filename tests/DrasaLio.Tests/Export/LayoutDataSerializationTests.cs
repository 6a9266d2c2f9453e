using System.Data;
using System.IO;
using System.Text;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;
using Xunit;

namespace DrasaLio.Tests.Export
{
	public class LayoutDataSerializationTests
	{
		[Fact]
		public void LayoutSavedWithItsDataTableLoadsBackAndExportsTheRows()
		{
			// as the program does: the serializer is registered at start and named by the stored layouts
			SerializationService.RegisterSerializer(UntypedDataTableSerializer.Name, new UntypedDataTableSerializer());
			var table = new DataTable();
			table.Columns.Add("Customer", typeof(string));
			table.Columns.Add("Amount", typeof(decimal));
			table.Rows.Add("Alpha Ltd", 12.5m);
			table.Rows.Add("Beta plc", 7m);

			var report = new XtraReport { DataSource = table };
			var detail = new DetailBand();
			report.Bands.Add(detail);
			var label = new XRLabel { Name = "Customer" };
			label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", "[Customer]"));
			detail.Controls.Add(label);
			report.Extensions["DataSerializationExtension"] = UntypedDataTableSerializer.Name;

			using var layout = new MemoryStream();
			report.SaveLayoutToXml(layout);
			layout.Position = 0;
			var loaded = new XtraReport();
			loaded.LoadLayoutFromXml(layout);

			using var csv = new MemoryStream();
			loaded.ExportToCsv(csv);
			var text = Encoding.UTF8.GetString(csv.ToArray());
			Assert.Contains("Alpha Ltd", text);
			Assert.Contains("Beta plc", text);
		}
	}
}
