using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class TemplatesTests
	{
		[Fact]
		public void ATemplateShowsItsPageInTheUnitsOfTheUser()
		{
			var layout = new ReportLayout { PaperKind = DXPaperKind.Letter, Margins = new DXMargins(100, 50, 75, 125), Font = new DXFont("Arial", 10) };
			var template = new Template { ID = Guid.NewGuid(), Name = "Corporate", TemplateLayout = layout };
			var reportengine = Fake.Of<IReportEngine>(new() { ["get_Templates"] = _ => Fake.Of<ITemplateCollection>(new() { ["GetEnumerator"] = _ => new List<ITemplate> { template }.GetEnumerator() }) });
			var metric = Fake.Of<IUserSettings>(new() { ["get_LengthUnits"] = _ => LengthUnit.Centimeters });
			var users = Fake.Of<IUserSettingsCollection>(new() { ["get_Item"] = _ => metric });
			var controller = LoggedInRequest.For(new TemplatesController(reportengine, NullLogger<TemplatesController>.Instance), FakeSecurity.LoggedIn(), users);

			TemplateModel model = controller.Get(template.ID).Value;

			Assert.Equal(("Corporate", "Letter", "Arial", 10f), (model.Name, model.PaperKind, model.FontFamily, model.FontSize));
			Assert.Equal(new[] { 21.6f, 27.9f, 2.5f, 1.3f, 1.9f, 3.2f }, new[] { model.PaperWidth, model.PaperHeight, model.LeftMargin, model.RightMargin, model.TopMargin, model.BottomMargin });
			Assert.IsType<NotFoundResult>(controller.Get(Guid.NewGuid()).Result);
		}
	}
}
