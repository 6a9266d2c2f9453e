using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.Localization;
using DrasaLio.Web;
using DrasaLio.Web.Controllers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The studio's data dictionary tree over a real SQLite project database
	/// </summary>
	public class TreeListDataTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "DrasaLioTree" + Guid.NewGuid().ToString("N"));

		public TreeListDataTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void ATablesFieldsNodeListsItsFieldsAndItsCalculatedFieldsNodeItsFormulas()
		{
			using var db = new DrasaLioContext(new DbContextOptionsBuilder<DrasaLioContext>().UseSqlite("Data Source=" + Path.Combine(_folder, "project.db")).Options);
			db.Database.EnsureCreated();
			var project = new ProjectInstance { ApplicationName = "Northwind reports" };
			var orders = new Table("Orders") { Project = project, Database = new Database("Northwind") { Project = project } };
			db.AddRange(
				new Field("Orders.Quantity") { Project = project, Table = orders },
				new Field("Orders.Price") { Project = project, Table = orders },
				new CalculatedField("Orders.Total") { Project = project, Table = orders, Expression = "Orders.Quantity * Orders.Price" });
			db.SaveChanges();
			var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
			cache.SetString("CurrentProject", project.Id.ToString());
			var controller = LoggedInRequest.For(new TreeListDataController(db, new Localizer(), null, cache));

			var fields = JsonConvert.DeserializeObject<List<TreeViewItem>>((string)controller.Get("Fields_" + orders.UId + "_0_Fields"));
			var formulas = JsonConvert.DeserializeObject<List<TreeViewItem>>((string)controller.Get("CalculatedFields_" + orders.UId + "_1_CalculatedFields"));

			Assert.Equal(new[] { "Orders.Price", "Orders.Quantity" }, fields.Select(x => x.Name));
			Assert.Equal(new[] { "Orders.Total" }, formulas.Select(x => x.Name));
		}
	}
}
