using System;
using System.IO;
using System.Linq;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Xunit;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// Cross-tab reports through the cross-tab API of the web program: the editor gets a new cross-tab, posts it back as
	/// the current report of the session with its row, column and data fields, and gets it again.
	/// </summary>
	public class CrossTabApiTests : IDisposable
	{
		private readonly string _folder;
		private readonly WebApiHost _host;

		public CrossTabApiTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioCrossTab" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			_host = new WebApiHost(_folder);
		}

		private static CrossTabReportFieldModel FieldModel(Field field)
		{
			var model = new CrossTabReportFieldModel { ID = Guid.NewGuid() };
			model.ReportFieldCommon.Field = field.ID;
			return model;
		}

		[Fact]
		public void CrossTabIsEditedAsTheCurrentReportAndComesBackWithItsAreas()
		{
			var country = FieldModel(_host.AddField("Customers", "Country", typeof(string)));
			var name = FieldModel(_host.AddField("Customers", "Name", typeof(string)));
			var quarter = FieldModel(_host.AddField("Orders", "Quarter", typeof(string)));
			var amount = FieldModel(_host.AddField("Orders", "Amount", typeof(int)));
			amount.ReportFieldCommon.SummaryType = SummaryTypes.Sum;
			amount.ShowPercentOfTotal = PercentOfTotalTypes.Row;

			CrossTabReportModel model = _host.Controller<CrossTabReportController>().Get();
			Assert.True(model.ShowRowTotals);
			Assert.Empty(model.Fields);
			model.ReportCommon.Name = "Amount by country and quarter";
			model.Fields.AddRange(new[] { country, name, quarter, amount });
			// the areas keep the order of their IDs, not of the fields; an ID of no field is left out
			model.RowFields.AddRange(new[] { name.ID.ToString(), country.ID.ToString() });
			model.ColumnFields.AddRange(new[] { quarter.ID.ToString(), Guid.NewGuid().ToString() });
			model.DataFields.Add(amount.ID.ToString());
			model.ShowRowTotals = false;
			model.ColumnTotalLocation = TotalLocations.BeforeValues;

			Assert.IsType<CreatedAtActionResult>(_host.Controller<CurrentCrossTabReportController>().Post(model));
			CrossTabReportModel current = _host.Controller<CrossTabReportController>().Get();

			Assert.Equal(model.ID, current.ID);
			Assert.Equal("Amount by country and quarter", current.ReportCommon.Name);
			Assert.Equal(new[] { name.ID, country.ID }.Select(x => x.ToString()), current.RowFields);
			Assert.Equal(new[] { quarter.ID.ToString() }, current.ColumnFields);
			Assert.Equal(new[] { amount.ID.ToString() }, current.DataFields);
			var data = current.Fields.Single(x => x.ID == amount.ID);
			Assert.Equal((SummaryTypes.Sum, PercentOfTotalTypes.Row), (data.ReportFieldCommon.SummaryType, data.ShowPercentOfTotal));
			Assert.False(current.ShowRowTotals);
			Assert.Equal(TotalLocations.BeforeValues, current.ColumnTotalLocation);
		}

		[Fact]
		public void DataObjectsOfTheEditedCrossTabAreItsTablesAndTheirJoin()
		{
			var country = _host.AddField("Customers", "Country", typeof(string));
			var customerID = _host.AddField("Customers", "CustomerID", typeof(int));
			var amount = _host.AddField("Orders", "Amount", typeof(int));
			var orderCustomer = _host.AddField("Orders", "CustomerID", typeof(int));
			var dictionary = _host.Get<IDataDictionary>();
			var join = dictionary.Joins.New("CustomerOrders");
			join.ParentTable = country.Table;
			join.ChildTable = amount.Table;
			join.Expressions.Add(new JoinExpression(orderCustomer, customerID, join));
			dictionary.Joins.SaveItem(join);
			dictionary.ReloadDataDictionary();

			CrossTabReportModel model = _host.Controller<CrossTabReportController>().Get();
			model.Fields.AddRange(new[] { FieldModel(country), FieldModel(amount) });
			model.RowFields.Add(model.Fields[0].ID.ToString());
			model.DataFields.Add(model.Fields[1].ID.ToString());

			ReportDataObjectsModel objects = _host.Controller<CrossTabReportDataObjectsController>().Post(model);

			Assert.Equal(new[] { country.Table.ID, amount.Table.ID }.OrderBy(x => x), objects.Tables.OrderBy(x => x));
			Assert.Equal(join.ID, Assert.Single(objects.CustomJoins).ID);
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
