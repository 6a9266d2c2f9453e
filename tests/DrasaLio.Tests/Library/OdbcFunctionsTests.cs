using System.Data;
using DrasaLio.Library;
using Microsoft.Data.Sqlite;
using Xunit;

namespace DrasaLio.Tests.Library
{
	/// <summary>
	/// Needs unixODBC and the SQLite ODBC driver (Debian packages unixodbc and libsqliteodbc)
	/// </summary>
	public class OdbcFunctionsTests
	{
		[Fact]
		public void ForeignKeysOfAnOdbcTableComeWithParentAndChildColumnsInKeyOrder()
		{
			string file = Path.Combine(Path.GetTempPath(), "odbcfk_" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				using (var conn = new SqliteConnection("Data Source=" + file))
				{
					conn.Open();
					using var cmd = conn.CreateCommand();
					cmd.CommandText = "CREATE TABLE Customers (Region TEXT, Code INTEGER, Name TEXT, PRIMARY KEY (Region, Code));" +
						"CREATE TABLE Orders (ID INTEGER PRIMARY KEY, CustRegion TEXT, CustCode INTEGER, " +
						"FOREIGN KEY (CustRegion, CustCode) REFERENCES Customers (Region, Code));";
					cmd.ExecuteNonQuery();
				}
				SqliteConnection.ClearAllPools();

				Assert.Contains("SQLite3", OdbcFunctions.GetOdbcDrivers());
				DataTable keys = OdbcFunctions.GetForeignKeys("Driver={SQLite3};Database=" + file, null, "Orders");

				Assert.Equal(2, keys.Rows.Count);
				var rows = keys.Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt16(r["ORDINAL"])).ToList();
				Assert.Equal(new short[] { 1, 2 }, rows.Select(r => Convert.ToInt16(r["ORDINAL"])));
				Assert.All(rows, r => Assert.Equal("Customers", r["PARENT_TABLE"]));
				Assert.All(rows, r => Assert.Equal("Orders", r["CHILD_TABLE"]));
				Assert.Equal(new[] { "Region", "Code" }, rows.Select(r => (string)r["PARENT_COLUMN"]));
				Assert.Equal(new[] { "CustRegion", "CustCode" }, rows.Select(r => (string)r["CHILD_COLUMN"]));
				Assert.Empty(OdbcFunctions.GetForeignKeys("Driver={SQLite3};Database=" + file, null, "Customers").Rows);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
