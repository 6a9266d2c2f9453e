using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Web;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class ReportParametersTests
	{
		[Fact]
		public void FormulasThatCallGetParameterAskForTheirParameterWithCaptionTypeAndDefault()
		{
			var orders = new Table("Orders");
			var fields = new List<Field>
			{
				new CalculatedField("Since") { Expression = "CASE WHEN Orders.OrderDate >= GetParameter(\"StartDate\", 'Start date', DateTime, '2024-01-31') THEN 1 ELSE 0 END", Table = orders },
				new CalculatedField("Top") { Expression = "GetParameter([TopCount], 'How many, at most', Int32, 'ten')", Table = orders },
				new CalculatedField("Net") { Expression = "Orders.Price * (1 - Orders.Discount)", Table = orders },
				new Field("OrderDate") { Table = orders }
			};
			var datadictionary = Fake.Of<IDataDictionary>(new()
			{
				["get_Fields"] = _ => Fake.Of<IFieldCollection>(new() { ["get_Item"] = args => fields.Single(x => x.ID == (Guid)args[0]) })
			});
			var reportengine = Fake.Of<IReportEngine>(new() { ["get_Reports"] = _ => Fake.Of<IReportCollection>() });
			var controller = LoggedInRequest.For(new ReportParametersController(datadictionary, Fake.Of<IPluginRepository>(), reportengine, NullLogger<ReportParametersController>.Instance), FakeSecurity.LoggedIn());

			var parameters = controller.Post(new ReportFieldsModel { Fields = fields.Select(x => x.ID).ToList() }).ToList();

			Assert.Equal(new[] { "StartDate", "TopCount" }, parameters.Select(x => x.Name));
			Assert.Equal(new[] { "Start date", "How many, at most" }, parameters.Select(x => x.Caption));
			Assert.Equal(new[] { typeof(DateTime).ToString(), typeof(int).ToString() }, parameters.Select(x => x.SerializedType));
			// a default that does not read as the parameter's type leaves the parameter without one
			Assert.Equal(new[] { new DateTime(2024, 1, 31).ToString(), null }, parameters.Select(x => x.Value));
		}
	}
}
