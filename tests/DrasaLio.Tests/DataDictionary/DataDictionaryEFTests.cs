using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace DrasaLio.Tests.DataDictionary
{
	/// <summary>
	/// The data dictionary of a project through DataDictionaryEF on a real SQLite project database,
	/// registered the way AddDrasaLio registers it for the EF path; a second service provider over the
	/// same files stands for a restart of the program.
	/// </summary>
	public class DataDictionaryEFTests : IDisposable
	{
		private readonly string _folder;
		private readonly List<ServiceProvider> _providers = new List<ServiceProvider>();

		public DataDictionaryEFTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioDictionary" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
		}

		private IServiceProvider Start()
		{
			var provider = Start(_folder);
			_providers.Add(provider);
			return provider;
		}

		/// <summary>
		/// The services of the EF data dictionary over the project and app databases in the folder, made on first use
		/// with one project.
		/// </summary>
		internal static ServiceProvider Start(string folder)
		{
			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["CurrentProject"] = "1" }).Build());
			services.AddDbContextFactory<DrasaLioContext, DrasaLioContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(folder, "project.db")));
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(folder, "app.db")));
			services.AddSingleton<IEnvironmentSettings>(new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + folder }));
			services.AddSingleton<IApplicationSettings, ApplicationSettings>();
			services.AddSingleton<IUserContextSettings>(new UserContextSettings());
			services.AddSingleton<IProjectSettings>(x => new ProjectInstance(x.GetRequiredService<IEnvironmentSettings>(), null, x.GetRequiredService<IDbContextFactory<DrasaLioContext>>(), null));
			services.AddSingleton<ILocalizer, Localizer>();
			services.AddSingleton<IPluginRepository>(x => new PluginRepository(x.GetRequiredService<IProjectSettings>(), x.GetRequiredService<IApplicationSettings>(), x.GetRequiredService<ILogger<PluginRepository>>(), null));
			services.AddSingleton<IContextFactory, ContextFactory>();
			services.AddSingleton<IEvaluatorFactory<string>, EvaluatorFactory<string>>();
			services.AddSingleton<ILicenseLockProvider, LicenseFileLocker>();
			services.AddSingleton<ILicenseManager, LicenseManager>();
			services.AddSingleton<ITenantCollection, TenantCollection>();
			services.AddSingleton<IRoleCollection, RoleCollection>();
			services.AddSingleton<IUserCollection, UserCollection>();
			services.AddSingleton<ISecurity, DrasaLio.Security.Security>();
			services.AddSingleton<IDataDictionary, DataDictionaryEF>();
			services.AddSingleton<IDatabaseCollection, DatabaseCollectionEF>();
			services.AddSingleton<IDataGroupCollection, DataGroupCollectionEF>();
			services.AddSingleton<IFieldCollection, FieldCollectionEF>();
			services.AddSingleton<IJoinCollection, JoinCollectionEF>();
			services.AddSingleton<IJoinTreeCollection, JoinTreeCollectionEF>();
			services.AddSingleton<IMetaDataRoleCollection, MetaDataRoleCollectionEF>();
			services.AddSingleton<IStoredProcedureCollection, StoredProcedureCollectionEF>();
			services.AddSingleton<ITableCollection, TableCollectionEF>();
			var provider = services.BuildServiceProvider();

			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
			using (var ctx = provider.GetRequiredService<IDbContextFactory<DrasaLioContext>>().CreateDbContext())
			{
				if (ctx.Database.EnsureCreated())
				{
					ctx.Projects.Add(new ProjectInstance { ApplicationName = "Northwind reports" });
					ctx.SaveChanges();
				}
			}
			return provider;
		}

		[Fact]
		public void DictionaryIsSavedReloadedAndDeleted()
		{
			var dd = Start().GetRequiredService<IDataDictionary>();

			var northwind = dd.Databases.New("Northwind");
			northwind.ConnectionString = "Data Source=northwind.db";
			dd.Databases.SaveItem(northwind);
			var sales = dd.DataGroups.New("Sales");
			dd.DataGroups.SaveItem(sales);
			var customers = dd.Tables.New("Customers");
			customers.Database = northwind;
			customers.DataGroups.Add(sales);
			dd.Tables.SaveItem(customers);
			var orders = dd.Tables.New("Orders");
			orders.Database = northwind;
			dd.Tables.SaveItem(orders);
			var customerID = dd.Fields.New("Customers.CustomerID");
			customerID.Table = customers;
			dd.Fields.SaveItem(customerID);
			var orderCustomer = dd.Fields.New("Orders.CustomerID");
			orderCustomer.Table = orders;
			dd.Fields.SaveItem(orderCustomer);
			var calculated = new CalculatedField("Orders.Doubled") { ID = Guid.NewGuid(), Table = orders, Expression = "{Orders.CustomerID} * 2" };
			dd.Fields.Add(calculated);
			dd.Fields.SaveItem(calculated);
			var join = dd.Joins.New("CustomerOrders");
			join.ParentTable = customers;
			join.ChildTable = orders;
			join.JoinType = JoinTypes.FavorParent;
			join.Expressions.Add(new JoinExpression(orderCustomer, customerID, join));
			dd.Joins.SaveItem(join);
			var tree = dd.JoinTrees.New("Customers and orders");
			tree.Tables.Add(customers);
			tree.Tables.Add(orders);
			tree.Joins.Add(join);
			dd.JoinTrees.SaveItem(tree);
			var readers = dd.Roles.New("Readers");
			dd.Roles.SaveItem(readers);
			var procedure = dd.StoredProcedures.New("OrdersSince");
			procedure.AddParameter("@since", typeof(DateTime), "Since");
			dd.StoredProcedures.SaveItem(procedure);

			// after a restart everything comes back linked
			dd = Start().GetRequiredService<IDataDictionary>();
			customers = dd.Tables["Customers"];
			orders = dd.Tables["Orders"];
			Assert.Equal("Northwind", customers.Database.Name);
			Assert.Equal("Sales", Assert.Single(customers.DataGroups).Name);
			Assert.Equal(new[] { "Orders.CustomerID", "Orders.Doubled" }, dd.Fields.Where(f => f.Table?.ID == orders.ID).Select(f => f.Name).OrderBy(x => x));
			Assert.True(dd.Fields["Orders.Doubled"] is CalculatedField { UserDefinedFormula: true });
			join = Assert.Single(dd.Joins.GetJoinsForTable(orders));
			Assert.Same(customers, join.ParentTable);
			Assert.Equal(JoinTypes.FavorParent, join.JoinType);
			var expression = Assert.Single(join.Expressions);
			Assert.Equal(dd.Fields["Customers.CustomerID"].ID, expression.ParentField.ID);
			Assert.Equal(dd.Fields["Orders.CustomerID"].ID, expression.ChildField.ID);
			tree = dd.JoinTrees["Customers and orders"];
			Assert.Equal(new[] { customers, orders }, tree.Tables);
			Assert.Same(join, Assert.Single(tree.Joins));
			Assert.NotNull(dd.Roles["Readers"]);
			Assert.Equal("@since", Assert.Single(dd.StoredProcedures["OrdersSince"].Parameters).Name);

			// deleting a table takes its joins and its place in the join trees with it
			dd.DeleteTable(orders);
			dd.DeleteDataGroup(dd.DataGroups["Sales"]);
			dd.DeleteRole(dd.Roles["Readers"]);
			dd.DeleteStoredProcedure(dd.StoredProcedures["OrdersSince"]);
			dd = Start().GetRequiredService<IDataDictionary>();
			Assert.Null(dd.Tables["Orders"]);
			Assert.Empty(dd.Joins);
			Assert.Equal(new[] { "Customers" }, dd.JoinTrees["Customers and orders"].Tables.Select(t => t.Name));
			Assert.Empty(dd.Tables["Customers"].DataGroups);
			Assert.Empty(dd.DataGroups);
			Assert.Empty(dd.Roles);
			Assert.Empty(dd.StoredProcedures);

			dd.DeleteDatabase(dd.Databases["Northwind"]);
			dd = Start().GetRequiredService<IDataDictionary>();
			Assert.Empty(dd.Databases);
			Assert.Empty(dd.Tables);
		}

		[Fact]
		public void CollectionsEnumerateTheirItemsAsPlainEnumerables()
		{
			var dd = Start().GetRequiredService<IDataDictionary>();
			dd.Databases.New("Northwind");
			dd.DataGroups.New("Sales");
			dd.Tables.New("Customers");
			dd.Joins.New("CustomerOrders");
			dd.JoinTrees.New("Customers and orders");
			dd.Roles.New("Readers");
			dd.StoredProcedures.New("OrdersSince");

			foreach (System.Collections.IEnumerable collection in new System.Collections.IEnumerable[] { dd.Databases, dd.DataGroups, dd.Tables, dd.Joins, dd.JoinTrees, dd.Roles, dd.StoredProcedures })
			{
				foreach (object item in collection)
				{
					Assert.IsAssignableFrom<MetaDataObject>(item);
				}
			}
		}

		[Fact]
		public void ProjectReadFromTheDatabaseKeepsOnlyItsStoredUserResources()
		{
			var services = Start();
			var dd = services.GetRequiredService<IDataDictionary>();
			dd.Databases.SaveItem(dd.Databases.New("Northwind"));

			using (var ctx = services.GetRequiredService<IDbContextFactory<DrasaLioContext>>().CreateDbContext())
			{
				var project = ctx.Projects.Include(x => x._userResources).Single();
				Assert.Equal(ctx.UserResources.Count(), project.UserResources.Count);
				Assert.Equal(AccessRights.Full, project.UserResources["Scheduler"].Rights);
			}
		}

		[Fact]
		public void ProjectReadFromTheDatabaseIsStoredAgain()
		{
			var project = Start().GetRequiredService<IProjectSettings>();
			project.ApplicationName = "Northwind sales";
			Assert.True(project.StoreSettings());

			Assert.Equal("Northwind sales", Start().GetRequiredService<IProjectSettings>().ApplicationName);
		}

		[Fact]
		public void LegacyDictionaryOverProjectSettingsLoadsTheSame()
		{
			var projectFile = Path.Combine(_folder, Defaults.ProjectDataFolder, Defaults.ProjectFileName);
			var settings = new ProjectSettings(projectFile);
			settings.MetaDataConnectionSettings.Add(new ConnectionSetting("metadata", "Data Source=metadata.dat", "System.Data.SQLite", true));
			settings.StoreSettings();

			IDataDictionary Open()
			{
				var services = new ServiceCollection();
				services.AddLogging();
				services.AddSingleton<IEnvironmentSettings>(new EnvironmentSettings(new[] { Defaults.ApplicationRootParameter + "=" + _folder, Defaults.ProjectParameter + "=" + projectFile }));
				services.AddSingleton<IApplicationSettings, ApplicationSettings>();
				services.AddSingleton<IProjectSettings, ProjectSettings>();
				var provider = services.BuildServiceProvider();
				_providers.Add(provider);
				return new DrasaLio.DataDictionary.DataDictionary(provider, null, null, null, null, provider.GetRequiredService<ILogger<DrasaLio.DataDictionary.DataDictionary>>());
			}

			var dd = Open();
			var northwind = dd.Databases.New("Northwind");
			dd.Databases.SaveItem(northwind);
			var customers = dd.Tables.New("Customers");
			customers.Database = northwind;
			dd.Tables.SaveItem(customers);
			var orders = dd.Tables.New("Orders");
			orders.Database = northwind;
			dd.Tables.SaveItem(orders);
			var customerID = dd.Fields.New("Customers.CustomerID");
			customerID.Table = customers;
			dd.Fields.SaveItem(customerID);
			var orderCustomer = dd.Fields.New("Orders.CustomerID");
			orderCustomer.Table = orders;
			dd.Fields.SaveItem(orderCustomer);
			var join = dd.Joins.New("CustomerOrders");
			join.ParentTable = customers;
			join.ChildTable = orders;
			join.Expressions.Add(new JoinExpression(orderCustomer, customerID, join));
			dd.Joins.SaveItem(join);
			var tree = dd.JoinTrees.New("Customers and orders");
			tree.Tables.Add(customers);
			tree.Tables.Add(orders);
			tree.Joins.Add(join);
			dd.JoinTrees.SaveItem(tree);

			dd = Open();
			Assert.Equal("Northwind", dd.Tables["Customers"].Database.Name);
			join = Assert.Single(dd.Joins.GetJoinsForTable(dd.Tables["Orders"]));
			Assert.Equal("Customers.CustomerID = Orders.CustomerID", join.GetJoinExpression());
			Assert.Equal(new[] { "Customers", "Orders" }, Assert.Single(dd.JoinTrees).Tables.Select(t => t.Name));
			Assert.Equal("Data Source=metadata.dat", Assert.Single(new ProjectSettings(projectFile).MetaDataConnectionSettings).ConnectionString);
		}

		public void Dispose()
		{
			foreach (var provider in _providers)
			{
				provider.Dispose();
			}
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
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
