using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using DrasaLio.Tests.Reports;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The running program takes up the data dictionary of the first-run path and what the Studio saves, without a restart
	/// </summary>
	public class StudioTests : IClassFixture<FirstRun>
	{
		private readonly FirstRun _run;

		public StudioTests(FirstRun run) => _run = run;

		private HttpClient Client => _run.Program.Client;

		[Fact]
		public void FieldsAreListedAndAQuickReportRunsRightAfterTheFirstRun()
		{
			var fields = JArray.Parse(Client.GetStringAsync("api/Fields").Result).Select(x => (string)x["name"]);
			Assert.Contains("Customers.City", fields);
			Assert.Contains("Orders.Amount", fields);

			string report = RunQuickReport(false, "Customers.Name", "Customers.City");
			Assert.Contains(">Alfreds<", report);
			Assert.Contains(">Berlin<", report);
		}

		[Fact]
		public void AFieldCaptionSavedInTheStudioIsUsedByTheNextReport()
		{
			string page = Enumerable.Range(1, 20).Select(x => Client.GetAsync("/Studio/FieldEditor/" + x).Result)
				.Where(x => x.StatusCode == HttpStatusCode.OK).Select(x => x.Content.ReadAsStringAsync().Result)
				.First(x => x.Contains("name=\"Name\" value=\"Customers.City\""));
			var form = FormOf(page);
			form["Caption"] = "Town";
			Assert.Equal(HttpStatusCode.Created, _run.Post("/Studio/FieldEditor", page, form).StatusCode);

			string report = RunQuickReport(true, "Customers.City", "Customers.Name");
			Assert.Contains(">Town:<", report);
			Assert.Contains(">Tsawassen<", report);
		}

		[Fact]
		public void ACalculatedFieldSavedWithTheFieldsItUsesOnItsPageIsSummedInTheNextReport()
		{
			string table = Regex.Match(Client.GetStringAsync("/DatabaseTreeView/GetHierarchicalData").Result, "\"Name\":\"OrderLines\",\"DisplayName\":\"OrderLines\",\"Id\":(\\d+)").Groups[1].Value;
			string page = Client.GetStringAsync("/Studio/CalcFieldEditor/" + Client.GetStringAsync("/Studio/NewCalcField/" + table).Result).Result;
			var form = FormOf(page);
			form["Name"] = "OrderLines.LineTotal";
			form["Expression"] = "Quantity * Price";
			form["_dataType"] = "System.Decimal";
			// the fields it uses chosen by name in the page's list, posted by their ids
			var options = Regex.Matches(page, "<option value=\"([^\"]*)\">([^<]*)<").ToDictionary(x => x.Groups[2].Value, x => x.Groups[1].Value);
			var posted = form.Concat(new[] { "OrderLines.Quantity", "OrderLines.Price" }.Select(x => KeyValuePair.Create("FieldRefIDs", options[x])));
			Assert.Equal(HttpStatusCode.Created, Client.PostAsync("/Studio/CalcFieldEditor", new FormUrlEncodedContent(posted)).Result.StatusCode);

			var report = PostQuickReport(false, true, "OrderLines.Quantity", "OrderLines.LineTotal");
			string preview = Client.GetStringAsync("/ReportPreview/Report?id=" + report).Result;
			Assert.All(new[] { ">36<", ">58.5<", ">23.25<", ">117.75<" }, x => Assert.Contains(x, preview));
			var lines = ReportTestHost.ReadPdf(Client.GetByteArrayAsync("api/DirectExport/" + report).Result);
			Assert.Equal(new[] { "2 36", "3 58.5", "1 23.25", "Grand total", "117.75" }, lines.SkipWhile(x => x != "2 36").Take(5));
		}

		/// <summary>The inputs of a page's form as the browser posts them: a checked box before its hidden false, the empty format as it stands</summary>
		private static Dictionary<string, string> FormOf(string page)
		{
			var form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(page, "<input ([^>]*)>"))
			{
				string name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
				if (!input.Value.Contains("type=\"checkbox\"") || input.Value.Contains("checked"))
					form.TryAdd(name, WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value));
			}
			return form;
		}

		/// <summary>A quick report on the named fields, the first one grouped if asked, posted as the editor does and previewed</summary>
		private string RunQuickReport(bool groupFirst, params string[] names) => Client.GetStringAsync("/ReportPreview/Report?id=" + PostQuickReport(groupFirst, false, names)).Result;

		/// <summary>A quick report on the named fields, the first one grouped and the last one summed if asked, posted as the editor does; gives its id</summary>
		private JToken PostQuickReport(bool groupFirst, bool sumLast, params string[] names)
		{
			var fields = JArray.Parse(Client.GetStringAsync("api/Fields").Result).ToDictionary(x => (string)x["name"], x => (string)x["id"]);
			var model = JObject.Parse(Client.GetStringAsync("api/QuickReport").Result);
			model["fields"] = new JArray(names.Select((x, i) => new JObject
			{
				["id"] = Guid.NewGuid(),
				["reportFieldCommon"] = new JObject { ["field"] = fields[x], ["group"] = groupFirst && i == 0 ? 1 : 0, ["summaryType"] = sumLast && i == names.Length - 1 ? "Sum" : "None",
					["display"] = true, ["useDefaultFont"] = true, ["useDefaultFormat"] = true }
			}));
			var posted = Client.PostAsync("api/CurrentQuickReport", new StringContent(model.ToString(), Encoding.UTF8, "application/json")).Result;
			Assert.Equal(HttpStatusCode.Created, posted.StatusCode);
			return model["id"];
		}
	}
}
