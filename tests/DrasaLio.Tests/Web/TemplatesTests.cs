using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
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

		[Fact]
		public void ATemplateWithMarkupInItsNameAndCommentSavesAndLoadsBack()
		{
			var template = new Template { ID = Guid.NewGuid(), Name = "Sales & Costs <\"EU\">", Comment = "ends in ]]> here", UserName = "O'Brien", TemplateLayout = new ReportLayout() };

			var loaded = new Template();
			loaded.Load(template.ToStoredTemplate());

			Assert.Equal((template.Name, template.Comment, "O'Brien"), (loaded.Name, loaded.Comment, loaded.CreatedBy));
		}

		[Fact]
		public void ACopyOfTheShippedTemplateExportedWithItsLineEndsImportsAndReadsBack()
		{
			using var run = new FirstRun();
			var client = run.Program.Client;
			var standard = JObject.Parse(client.GetStringAsync("api/Enumerations").Result)["templates"].Single(x => (string)x["name"] == "Standard");
			var copied = client.PostAsync("api/Templates", JsonContent.Create(new { ID = (Guid)standard["id"], NewName = "Copy of Standard" })).Result;
			Guid id = copied.Content.ReadFromJsonAsync<Guid>().Result;
			string exported = client.GetStringAsync("api/ExportTemplate/" + id).Result;
			// the header ends with this program's line end, "\n" here
			Assert.Contains("/// </template>\n<?xml", exported);
			client.PostAsync("api/DeleteTemplate/" + id, null).Wait();

			var file = new MultipartFormDataContent { { new StringContent(exported), "file", "Copy of Standard.sqt" } };
			Assert.Equal(HttpStatusCode.Created, client.PostAsync("api/ImportTemplate", file).Result.StatusCode);
			var back = client.GetAsync("api/Templates/" + id).Result;
			Assert.Equal(HttpStatusCode.OK, back.StatusCode);
			var template = JObject.Parse(back.Content.ReadAsStringAsync().Result);
			Assert.Equal(("Copy of Standard", "Letter"), ((string)template["name"], (string)template["paperKind"]));
		}
	}
}
