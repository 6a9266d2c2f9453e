using System;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraReports.UI;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// Label reports through the label API of the web program: the editor gets a new label report, posts it back as the
	/// current report of the session with a label style and its fields, and gets it again; sizes are in the user's length units.
	/// </summary>
	public class LabelApiTests : IDisposable
	{
		private readonly string _folder;
		private readonly WebApiHost _host;

		public LabelApiTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioLabels" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			_host = new WebApiHost(_folder);
		}

		private static LabelReportFieldModel FieldModel(Field field)
		{
			var model = new LabelReportFieldModel { ID = Guid.NewGuid() };
			model.ReportFieldCommon.Field = field.ID;
			return model;
		}

		private LabelReport CurrentReport(Guid id)
		{
			return (LabelReport)RequestHelper.GetReportForContext(_host.Get<IDistributedCache>(), _host.Get<IServiceProvider>(), _host.Identity, id);
		}

		[Fact]
		public void LabelReportIsEditedAsTheCurrentReportWithItsStyleAndBarcode()
		{
			var name = FieldModel(_host.AddField("Customers", "Name", typeof(string)));
			var code = FieldModel(_host.AddField("Customers", "CustomerID", typeof(int)));
			code.ControlType = SQControlTypes.BarCode;
			code.BarcodeType = BarCodeTypes.QRCodeGenerator;
			code.BarcodeShowText = false;
			var style = LabelStyles.GetStyles().First(x => x.Name != "5160 Address" && x.PaperKind != DevExpress.Drawing.Printing.DXPaperKind.Letter);

			LabelReportModel model = _host.Controller<LabelReportController>().Get();
			Assert.Equal("5160 Address", model.LabelStyle);
			model.ReportCommon.Name = "Customer labels";
			model.ReportCommon.PaperKind = style.PaperKind.ToString();
			model.LabelStyle = style.Name;
			model.LabelWidth = style.Width;
			model.LabelHeight = style.Height;
			model.HorizontalPitch = style.HorizontalPitch;
			model.VerticalPitch = style.VerticalPitch;
			model.Fields.AddRange(new[] { name, code });

			Assert.IsType<CreatedAtActionResult>(_host.Controller<CurrentLabelReportController>().Post(model));

			var report = CurrentReport(model.ID);
			Assert.Equal((style.Name, style.PaperKind, style.Width, style.HorizontalPitch), (report.LabelStyle.Name, report.PaperKind, report.LabelWidth, report.HorizontalPitch));
			Assert.Equal(new[] { typeof(XRLabel), typeof(XRBarCode) }, report.Fields.Select(x => x.ControlType));
			Assert.IsType<QRCodeGenerator>(report.Fields[1].BarcodeOptions.Style);
			LabelReportModel current = _host.Controller<LabelReportController>().Get();
			var barcode = current.Fields.Single(x => x.ID == code.ID);
			Assert.Equal((SQControlTypes.BarCode, BarCodeTypes.QRCodeGenerator, false), (barcode.ControlType, barcode.BarcodeType, barcode.BarcodeShowText));
		}

		[Fact]
		public void SizesAreInCentimetersForAUserWhoMeasuresInCentimeters()
		{
			_host.Get<IUserSettingsCollection>()[SpecialNames.DefaultAdminUserName].LengthUnits = LengthUnit.Centimeters;
			var name = FieldModel(_host.AddField("Customers", "Name", typeof(string)));
			name.Width = 5.08f;

			LabelReportModel model = _host.Controller<LabelReportController>().Get();
			var style = LabelStyles.GetStyle("5160 Address");
			Assert.Equal(style.Width * 2.54f, model.LabelWidth, 3);
			model.LabelWidth = 7.62f;
			model.Fields.Add(name);
			_host.Controller<CurrentLabelReportController>().Post(model);

			var report = CurrentReport(model.ID);
			Assert.Equal(3f, report.LabelWidth, 3);
			Assert.Equal(2f, report.Fields[0].Width, 3);
		}

		public void Dispose()
		{
			_host.Dispose();
			try
			{
				Directory.Delete(_folder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
