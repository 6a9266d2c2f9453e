using System.Data;
using System.Net;
using System.Net.Http;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataEngine;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Plugins;
using DrasaLio.Tests.Reports;
using DrasaLio.Tests.Web;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrasaLio.Tests.Formulas
{
	public class FormulaTests
	{
		// A project whose Functions folder holds the SampleFunctions plug-in, as the build lays it out;
		// the plug-in repository collects its functions and the context factory imports them.
		private static ContextFactory ProjectContextFactory()
		{
			var root = Directory.CreateTempSubdirectory("formulas").FullName;
			var functions = Path.Combine(root, Defaults.ProjectDataFolder, Defaults.FunctionsFolder);
			Directory.CreateDirectory(functions);
			File.Copy(Path.Combine(AppContext.BaseDirectory, "SampleFunctions.dll"), Path.Combine(functions, "SampleFunctions.dll"));
			var environment = new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + root });
			var plugins = new PluginRepository(new ProjectSettings(environment), new ApplicationSettings(environment), NullLogger<PluginRepository>.Instance, null);
			return new ContextFactory(plugins);
		}

		[Fact]
		public void FormulaOverVariablesBuiltInAndSampleFunctionsEvaluates()
		{
			var contextFactory = ProjectContextFactory();

			var text = new EvaluatorFactory<string>(contextFactory).GetEvaluator();
			text.Context.Variables["City"] = "Berlin";
			Assert.Equal("BER-6", text.Evaluate("Upper(Left(City, 3)) + \"-\" + Str(Len(City))"));

			Assert.Equal(10m, new EvaluatorFactory<decimal>(contextFactory).GetEvaluator().Evaluate("GetTax(200)"));
		}

		[Fact]
		public void IntReplaceAndStrTranGiveTheirDocumentedResults()
		{
			var contextFactory = ProjectContextFactory();

			Assert.Equal(2, new EvaluatorFactory<int>(contextFactory).GetEvaluator().Evaluate("Int(2.7)"));
			var text = new EvaluatorFactory<string>(contextFactory).GetEvaluator();
			Assert.Equal("Hello", text.Evaluate("Replace(\"Hello world\", 5, 6, \"\")"));
			Assert.Equal("a.b-c-d", text.Evaluate("StrTran(\"a.b.c.d\", \".\", \"-\", 2, 2, 0)"));
		}

		[Fact]
		public void CalculatedFieldWithASampleFunctionEvaluatesPerRow()
		{
			var table = new DataTable();
			table.Columns.Add("Customers_City", typeof(string));
			table.Columns.Add("Customers_PostalCode", typeof(string));
			table.Columns.Add("Customers_Country", typeof(string));
			table.Rows.Add("Berlin", "12209", "Germany");
			table.Rows.Add("Portland", "97219", "USA");
			var context = ProjectContextFactory().GetContext();
			context.Variables["Region"] = "OR";
			var field = new SQCalculatedField(context)
			{
				Name = "Address",
				Expression = "GetCSZ(Customers_City, Region, Customers_PostalCode, Customers_Country)",
				Table = table,
				DataType = typeof(string)
			};

			field.CompileExpression();
			foreach (DataRow row in table.Rows)
			{
				field.CurrentRow = row;
				row[field.Name] = field.Evaluator.Evaluate();
			}

			Assert.Equal(new[] { "12209 Berlin OR", "Portland, OR 97219" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Address"]).ToArray());
		}

		[Fact]
		public void NumericFormulaOfTheFormulaEditorPreviewsAndSumsInAQuickReport()
		{
			using var run = new FirstRun();
			var client = run.Program.Client;
			var fields = JArray.Parse(client.GetStringAsync("api/Fields").Result).ToDictionary(x => (string)x["name"]);
			var formula = new JObject { ["id"] = Guid.NewGuid(), ["name"] = "OrderLines.Total", ["caption"] = "Total", ["expression"] = "OrderLines.Quantity * OrderLines.Price", ["format"] = "",
				["tableID"] = fields["OrderLines.Price"]["tableID"], ["formulaType"] = "Formula", ["dataType"] = "Decimal" };

			var preview = client.PostAsync("api/FormulaPreview", new StringContent(formula.ToString(), System.Text.Encoding.UTF8, "application/json")).Result;
			Assert.Equal(HttpStatusCode.OK, preview.StatusCode);
			Assert.Equal(new[] { 36m, 58.5m, 23.25m }, JArray.Parse(preview.Content.ReadAsStringAsync().Result).Select(x => (decimal)x["total"]));
			Assert.Equal(HttpStatusCode.Created, client.PostAsync("api/Formulas", new StringContent(formula.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.StatusCode);

			var report = JObject.Parse(client.GetStringAsync("api/QuickReport").Result);
			report["reportCommon"]["title"] = "Order lines";
			report["fields"] = new JArray(new JObject { ["id"] = Guid.NewGuid(), ["reportFieldCommon"] = new JObject { ["field"] = fields["OrderLines.Quantity"]["id"], ["display"] = true, ["useDefaultFont"] = true, ["useDefaultFormat"] = true } },
				new JObject { ["id"] = Guid.NewGuid(), ["reportFieldCommon"] = new JObject { ["field"] = formula["id"], ["summaryType"] = "Sum", ["display"] = true, ["useDefaultFont"] = true, ["useDefaultFormat"] = true } });
			Assert.Equal(HttpStatusCode.Created, client.PostAsync("api/CurrentQuickReport", new StringContent(report.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.StatusCode);
			var lines = ReportTestHost.ReadPdf(client.GetByteArrayAsync("api/DirectExport/" + report["id"]).Result);
			// the title and the column headings (side by side, read as one word) of the shipped template, each line's product and their sum under its caption
			Assert.Equal(new[] { "Order lines", "QuantityTotal", "2 36", "3 58.5", "1 23.25", "Grand total", "117.75" }, lines.Take(7));
		}
	}
}
