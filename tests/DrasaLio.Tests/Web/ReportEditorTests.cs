using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The report editor's calls as a logged-in ADMIN makes them: the editor model goes to the Current*Report controllers as the
	/// program's JSON carries it, and comes back from the report controllers for the report of the user's context.
	/// </summary>
	public class ReportEditorTests : IDisposable
	{
		private readonly ReportTestHost _host = new ReportTestHost();
		private readonly RequestServices _services;

		public ReportEditorTests()
		{
			_services = new RequestServices(_host.Services);
			// what logging in leaves in the session cache for the user
			var session = new RequestContextProperties { Datasource = ContextHelper.GetContextValue(ContextHelper.CurrentDatasource), SessionID = "session", MainCulture = "en" };
			_services.Cache.Set(SpecialNames.DefaultAdminUserName.ToUpper(), System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(session));
		}

		private T Controller<T>() where T : ControllerBase
		{
			var controller = ActivatorUtilities.CreateInstance<T>(_services);
			var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, SpecialNames.DefaultAdminUserName), new Claim(ClaimTypes.Name, SpecialNames.DefaultAdminUserName), new Claim(IdentityHelper.SessionIDKey, "session") }, "Cookies");
			controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { RequestServices = _services, User = new ClaimsPrincipal(identity) } };
			return controller;
		}

		// the JSON settings of the program's MVC
		internal static T ThroughJson<T>(T model)
		{
			var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
			settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
			return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(model, settings), settings);
		}

		[Fact]
		public async Task QuickReportEditedInTheEditorComesBackAndRuns()
		{
			QuickReportModel model = Controller<QuickReportController>().Get();
			var name = new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Customers.Name"].ID, Group = 1, Display = true, UseDefaultFont = true, UseDefaultFormat = true } };
			var amount = new QuickReportFieldModel { ID = Guid.NewGuid(), InGroupHeader = name.ID, ReportFieldCommon = { Field = _host["Orders.Amount"].ID, SummaryType = SummaryTypes.Sum, Display = true, UseDefaultFont = true, UseDefaultFormat = true } };
			model.Fields.AddRange(new[] { name, amount });
			model.GroupSorting = new GroupSortModel { Field = amount.ID, Direction = SortDirection.Descending, SummaryType = SummaryTypes.Sum };
			model.ReportCommon.Name = "Orders between 60 and 500";
			model.ReportCommon.FilterConditions.Add(new FilterConditionModel { Field = _host["Orders.Amount"].ID, Operator = "OperatorBetween", Values = { "60", "500" } });
			Assert.IsType<CreatedAtActionResult>(Controller<CurrentQuickReportController>().Post(ThroughJson(model)));

			QuickReportModel back = ThroughJson(Controller<QuickReportController>().Get());
			Assert.Equal(model.ID, back.ID);
			Assert.Equal(new[] { name.ID, amount.ID }, back.Fields.Select(x => x.ID));
			Assert.Equal(name.ID, back.Fields[1].InGroupHeader);
			Assert.Equal(SortDirection.Descending, back.GroupSorting.Direction);
			var between = Assert.Single(back.ReportCommon.FilterConditions);
			Assert.Equal(("OperatorBetween", "is between"), (between.Operator, between.OperatorName));
			Assert.Equal(new[] { "60", "500" }, between.Values);

			var report = (QuickReport)RequestHelper.GetReportForContext(_services.Cache, _services, Controller<QuickReportController>().User.Identity, model.ID);
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(new[] { "Alfreds:300", "Chop-suey:120", "Chop-suey:90" }, report.ResultSet.Rows.Cast<System.Data.DataRow>().Select(r => r[report.Fields[0].ResultSetFieldName] + ":" + r[report.Fields[1].ResultSetFieldName]).OrderBy(x => x));
		}

		[Fact]
		public async Task ConditionTheEditorDoesNotShowStaysWhenTheReportIsSavedAgain()
		{
			QuickReportModel model = Controller<QuickReportController>().Get();
			model.Fields.Add(new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Customers.Name"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } });
			model.Fields.Add(new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Orders.Amount"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } });
			model.ReportCommon.FilterConditions.Add(new FilterConditionModel { Field = _host["Orders.Amount"].ID, Operator = "OperatorBetween", Values = { "60", "500" } });
			model.ReportCommon.FilterConditions.Add(new FilterConditionModel { Field = _host["Customers.Name"].ID, Operator = "OperatorBegins", Connection = "OrConnection", Values = { "B" } });
			Assert.IsType<CreatedAtActionResult>(Controller<CurrentQuickReportController>().Post(ThroughJson(model)));
			Assert.IsType<CreatedAtActionResult>(Controller<SaveReportController>().Post(model.ID));

			// the editor leaves out the condition on a field that is no longer filterable, and sends the others back
			_host["Customers.Name"].Filterable = false;
			QuickReportModel back = ThroughJson(Controller<QuickReportController>().Get());
			Assert.Single(back.ReportCommon.FilterConditions);
			Assert.IsType<CreatedAtActionResult>(Controller<CurrentQuickReportController>().Post(back));

			var report = (QuickReport)RequestHelper.GetReportForContext(_services.Cache, _services, Controller<QuickReportController>().User.Identity, model.ID);
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(new[] { "Alfreds:300", "Bottom-Dollar:700", "Chop-suey:120", "Chop-suey:90" }, report.ResultSet.Rows.Cast<System.Data.DataRow>().Select(r => r[report.Fields[0].ResultSetFieldName] + ":" + r[report.Fields[1].ResultSetFieldName]).OrderBy(x => x));
		}

		[Fact]
		public async Task QuickReportSavedFromTheEditorIsListedAndRunsFromTheList()
		{
			QuickReportModel model = Controller<QuickReportController>().Get();
			model.ReportCommon.Name = "Orders of the customers";
			model.Fields.Add(new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Customers.Name"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } });
			model.Fields.Add(new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Orders.Amount"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } });
			Assert.IsType<CreatedAtActionResult>(Controller<CurrentQuickReportController>().Post(ThroughJson(model)));

			Assert.IsType<CreatedAtActionResult>(Controller<SaveReportController>().Post(model.ID));

			Assert.Equal("Orders of the customers", Assert.Single(Controller<ReportsController>().Get(), x => x.ID == model.ID).Name);
			// the list opens the report of the report collection, as POST api/Reports/{id} does for a new session
			var report = (QuickReport)_host.Engine.Reports[model.ID].Clone();
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(new[] { "Alfreds:300", "Alfreds:50", "Bottom-Dollar:700", "Chop-suey:120", "Chop-suey:90" }, report.ResultSet.Rows.Cast<System.Data.DataRow>().Select(r => r[report.Fields[0].ResultSetFieldName] + ":" + r[report.Fields[1].ResultSetFieldName]).OrderBy(x => x));
		}

		[Fact]
		public async Task PassthroughReportWithAParameterIsTheCurrentReportAndRunsWhenSaved()
		{
			var options = new SQLPassthruOptions
			{
				sql = "SELECT Customers.Name, SUM(Orders.Amount) AS Total FROM Customers JOIN Orders ON Orders.CustomerID = Customers.CustomerID WHERE Orders.Amount > @0 GROUP BY Customers.Name ORDER BY Total DESC",
				reportType = ReportTypes.QuickReport,
				Parameters = { new ParameterModel { Name = "minimum", SerializedType = typeof(int).ToString(), Value = "100" } }
			};
			var created = Assert.IsType<CreatedAtActionResult>(await Controller<CurrentSQLPassthruController>().Post(options));
			var id = Guid.Parse((string)created.Value);
			Assert.Equal(id, Controller<QuickReportController>().Get().ID);

			Assert.IsType<CreatedAtActionResult>(Controller<SaveReportController>().Post(id));

			var report = (QuickReport)_host.Engine.Reports[id].Clone();
			Assert.True(await _host.Engine.RunReportAsync(report), _host.Engine.Error);
			Assert.Equal(new[] { "Bottom-Dollar|700", "Alfreds|300", "Chop-suey|120" }, report.ResultSet.Rows.Cast<System.Data.DataRow>().Select(r => r["Name"] + "|" + r["Total"]));
		}

		[Fact]
		public void FilterModelsKeepNotConnectionsAndGroupFiltersAndRefuseUnknownOperators()
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			var amount = report.AddField(_host["Orders.Amount"]);
			var oneOf = report.FilterConditions.New(_host["Customers.Country"]);
			new FilterConditionModel { Operator = "OperatorOneOf", Not = true, Values = { "Canada", "China" }, OpenParentheses = 1, CloseParentheses = 1 }.SetModelProperties(oneOf, _host.Dictionary);
			var begins = report.FilterConditions.New(_host["Customers.Name"]);
			new FilterConditionModel { Operator = "OperatorBegins", Connection = "OrConnection", Values = { "B" }, Description = "B customers" }.SetModelProperties(begins, _host.Dictionary);
			var total = report.GroupFilterConditions.New(amount.ID, report);
			new GroupFilterConditionModel { AggregateField = amount.ID, AggregateFunction = SummaryTypes.Sum, Operator = "OperatorGreater", Values = { "200" } }.SetModelProperties(total, _host.Dictionary, report);

			var models = ThroughJson(new ReportCommonModel(report, _host.Services.GetRequiredService<IUserSettingsCollection>()[SpecialNames.DefaultAdminUserName], _host.Services.GetRequiredService<DrasaLio.Plugins.IPluginRepository>()));
			Assert.Equal(new[] { ("OperatorOneOf", true, "", "is not one of"), ("OperatorBegins", false, "OrConnection", "begins with") }, models.FilterConditions.Select(x => (x.Operator, x.Not, x.Connection, x.OperatorName)));
			Assert.Equal(new[] { "Canada", "China" }, models.FilterConditions[0].Values);
			Assert.Equal(("", "B customers"), (models.FilterConditions[0].Description, models.FilterConditions[1].Description));
			var group = Assert.Single(models.GroupFilterConditions);
			Assert.Equal((amount.ID, SummaryTypes.Sum, "200"), (group.AggregateField, group.AggregateFunction, group.Values.Single()));

			var unknown = report.FilterConditions.New(_host["Customers.Name"]);
			Assert.Throws<ArgumentException>(() => new FilterConditionModel { Operator = "OperatorSoundsLike" }.SetModelProperties(unknown, _host.Dictionary));
		}

		[Fact]
		public void EditorDataObjectsAreTheTablesJoinsAndStatementOfTheReport()
		{
			QuickReportModel model = Controller<QuickReportController>().Get();
			model.Fields.Add(new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Customers.Name"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } });
			model.Fields.Add(new QuickReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Orders.Amount"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } });

			ReportDataObjectsModel objects = ThroughJson(Controller<QuickReportDataObjectsController>().Post(ThroughJson(model)));

			Assert.Equal(new[] { "Customers", "Orders" }, objects.Tables.Select(x => _host.Dictionary.Tables.Single(t => t.ID == x).Name).OrderBy(x => x));
			Assert.Equal(_host.Dictionary.Joins.Single().ID, Assert.Single(objects.CustomJoins).ID);
			var statement = Assert.Single(objects.SQLStatements).SQLStatement;
			Assert.Contains("Customers", statement);
			Assert.Contains("Orders", statement);
		}

		[Fact]
		public async Task ChartDrillthroughPassesTheClickedCategoryToTheLinkedReport()
		{
			var child = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			child.Name = "Orders of a customer";
			child.AddField(_host["Orders.Amount"]);
			var customer = child.FilterConditions.New(_host["Customers.Name"]);
			customer.Values.Add("");
			_host.Engine.Reports.Add(child);
			_host.Engine.Reports.SaveReport(child);

			ChartReportModel chart = Controller<ChartReportController>().Get();
			var category = new ChartReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Customers.Name"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } };
			var data = new ChartReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Orders.Amount"].ID, SummaryType = SummaryTypes.Sum, Display = true, UseDefaultFont = true, UseDefaultFormat = true } };
			chart.Fields.AddRange(new[] { category, data });
			chart.CategoryField.Add(category.ID.ToString());
			chart.DataFields.Add(data.ID.ToString());
			chart.ReportCommon.Name = "Amounts by customer";
			chart.LinkedReports.Add(new LinkedReportModel { ReportID = child.ID.ToString(), Type = LinkedReportTypes.Drillthrough, Parameters = { new LinkedReportParameterModel { Condition = customer.ID, Value = category.ID, Type = LinkedReportParameterTypes.ChartField } } });
			Assert.IsType<CreatedAtActionResult>(Controller<CurrentChartReportController>().Post(ThroughJson(chart)));

			var clicked = new ChartDrillthroughOptions { ParentID = chart.ID, ChildID = child.ID, Category = "Chop-suey" };
			Assert.IsType<CreatedAtActionResult>(Controller<ChartDrillthroughController>().Post(clicked));

			var drilled = (QuickReport)RequestHelper.GetReportForContext(_services.Cache, _services, Controller<QuickReportController>().User.Identity, child.ID);
			Assert.Equal("Chop-suey", drilled.FilterConditions[customer.ID].Values.Single().Value);
			Assert.True(await _host.Engine.RunReportAsync(drilled), _host.Engine.Error);
			Assert.Equal(new[] { 90L, 120L }, drilled.ResultSet.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt64(r[0])).OrderBy(x => x));
		}

		[Fact]
		public void ChartPreviewImageIsMadeForThePostedChart()
		{
			ChartReportModel chart = Controller<ChartReportController>().Get();
			var category = new ChartReportFieldModel { ID = Guid.NewGuid(), ReportFieldCommon = { Field = _host["Customers.Name"].ID, Display = true, UseDefaultFont = true, UseDefaultFormat = true } };
			chart.Fields.Add(category);
			chart.CategoryField.Add(category.ID.ToString());
			chart.ChartTypes[0] = "Pie";
			Assert.IsType<CreatedAtActionResult>(Controller<ChartPreviewImageController>().Post(ThroughJson(chart)));

			var image = Assert.IsType<FileContentResult>(Controller<ChartPreviewImageController>().Get(chart.ID, 1));
			Assert.Equal("image/png", image.ContentType);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, image.FileContents.Take(4));
		}

		[Fact]
		public void BatchReportSavedFromTheEditorExportsItsReportWithTheTaskValues()
		{
			var report = (QuickReport)_host.Engine.Reports.New(ReportTypes.QuickReport);
			report.Name = "Orders of a country";
			report.AddField(_host["Customers.Name"]);
			report.AddField(_host["Orders.Amount"]);
			var country = report.FilterConditions.New(_host["Customers.Country"]);
			country.AskAtRuntime = true;
			country.Values.Add("Germany");
			_host.Engine.Reports.Add(report);
			_host.Engine.Reports.SaveReport(report);

			BatchReportModel batch = Controller<BatchReportController>().Get();
			batch.Name = "Canada";
			var task = new BatchReportTaskModel { ReportID = report.ID, AskAtRuntimeFilterValues = Controller<ReportFilterController>().Get(report.ID).Where(x => x.AskAtRuntime).ToList() };
			task.AskAtRuntimeFilterValues.Single().Values[0] = "Canada";
			batch.BatchReportTasks.Add(task);
			Assert.IsType<CreatedAtActionResult>(Controller<BatchReportController>().Post(ThroughJson(batch)));

			BatchReportModel back = Controller<BatchReportController>().Get(batch.ID).Value;
			Assert.Equal(new[] { "Canada" }, Assert.Single(Assert.Single(back.BatchReportTasks).AskAtRuntimeFilterValues).Values);
			var saved = (IBatchReport)_host.Engine.Reports[batch.ID];
			Assert.Equal(new[] { "Name|Amount", "Bottom-Dollar|700" }, ReportTestHost.ReadXlsx(ReportTestHost.Export(saved, FileTypes.XLSX)));
		}

		public void Dispose()
		{
			_host.Dispose();
		}

		/// <summary>
		/// The program's services with the distributed cache its host adds for sessions.
		/// </summary>
		private sealed class RequestServices : IServiceProvider
		{
			private readonly IServiceProvider _services;

			public RequestServices(IServiceProvider services)
			{
				_services = services;
			}

			public IDistributedCache Cache { get; } = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

			public object GetService(Type serviceType)
			{
				return serviceType == typeof(IDistributedCache) ? Cache : _services.GetService(serviceType);
			}
		}
	}
}
