using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.Localization;
using DrasaLio.ReportEngine;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class EnumerationsTests
	{
		[Fact]
		public void TheFilterEditorGetsTheOperatorsOfEachDataTypeAndTheirNotForms()
		{
			var localizer = new Localizer();
			var security = FakeSecurity.LoggedIn();
			var users = Fake.Of<IUserSettingsCollection>(new() { ["get_Item"] = _ => Fake.Of<IUserSettings>() });
			var reportengine = Fake.Of<IReportEngine>(new() { ["get_Templates"] = _ => Fake.Of<ITemplateCollection>() });
			var connections = Fake.Of<IConnectionManager>(new() { ["get_DataSources"] = _ => Fake.Of<IDataSourceCollection>() });
			var controller = LoggedInRequest.For(new EnumerationsController(localizer, reportengine, connections, null, security, NullLogger<EnumerationsController>.Instance, new FieldFormats(localizer)), security, users);

			var result = Assert.IsType<OkObjectResult>(controller.Get().Result);
			var model = Assert.IsType<EnumerationsCollectionModel>(result.Value);

			Assert.Equal(new[] { "is yes", "is no" }, model.OperatorsBoolean.Select(x => x.Name));
			Assert.Contains(model.OperatorsString, x => x.Name == "does not begin with");
			Assert.DoesNotContain(model.OperatorsNumeric, x => x.Name == "begins with" || x.Name == "is yes");
			Assert.Contains(model.OperatorsDateTime, x => x.Name == "is between" && x.MaximumNumberOfValues == 2);
			// each operator once, with its NOT form, or its own name again where it has none
			var operators = JArray.FromObject(model.LocalizedOperators);
			Assert.Equal(12, operators.Count);
			Assert.Equal("does not equal", (string)operators.Single(x => (string)x["OperatorName"] == "OperatorEquals")["NegativeForm"]);
			Assert.Equal("less than", (string)operators.Single(x => (string)x["OperatorName"] == "OperatorLess")["NegativeForm"]);
			Assert.NotEmpty(model.LabelStyles);
			// the custom format comes first; the pass-through report types leave out the cross-tab
			Assert.Equal("CUSTOM", model.FieldFormats.First().Format);
			Assert.DoesNotContain(model.ReportTypesSQLPassthrough, x => (ReportTypes)x.Value == ReportTypes.CrossTabReport);
			Assert.Contains("\"QuickReport\"", JsonConvert.SerializeObject(model.FieldFormats.First(), new Newtonsoft.Json.Converters.StringEnumConverter()));
		}
	}
}
