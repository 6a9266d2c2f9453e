using System.Data;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataEngine;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Plugins;
using Microsoft.Extensions.Logging.Abstractions;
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
	}
}
