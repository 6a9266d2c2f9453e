using System.Data;
using DrasaLio.DataEngine;
using Flee.PublicTypes;
using Xunit;

namespace DrasaLio.Tests.Formulas
{
	public class CalculatedFieldTests
	{
		private static DataTable OrderLines()
		{
			var table = new DataTable();
			table.Columns.Add("Orders_Quantity", typeof(int));
			table.Columns.Add("Orders_Price", typeof(decimal));
			table.Rows.Add(2, 10.5m);
			table.Rows.Add(3, 1m);
			table.Rows.Add(DBNull.Value, 4m);
			return table;
		}

		[Fact]
		public void FormulaOverColumnsAndVariablesFillsItsColumnForEachRow()
		{
			var table = OrderLines();
			var context = new ExpressionContext();
			context.Variables["Discount"] = 1m;
			var field = new SQCalculatedField(context) { Name = "Total", Expression = "Orders_Quantity * Orders_Price - Discount", Table = table, DataType = typeof(decimal) };

			field.CompileExpression();
			foreach (DataRow row in table.Rows)
			{
				field.CurrentRow = row;
				row[field.Name] = field.Evaluator.Evaluate();
			}

			Assert.Equal(typeof(decimal), table.Columns["Total"].DataType);
			Assert.Equal(new object[] { 20m, 2m, -1m }, table.Rows.Cast<DataRow>().Select(r => r["Total"]).ToArray());
		}

		[Fact]
		public void FormulaOfTheWrongTypeGivesTheErrorTheFormulaPreviewReports()
		{
			var field = new SQCalculatedField(new ExpressionContext()) { Name = "Total", Expression = "\"x\" + Orders_Price", Table = OrderLines(), DataType = typeof(int) };

			var error = Assert.Throws<ExpressionCompileException>(() => field.CompileExpression());
			Assert.StartsWith("RootExpressionElement: Cannot convert type", error.Message);
		}
	}
}
