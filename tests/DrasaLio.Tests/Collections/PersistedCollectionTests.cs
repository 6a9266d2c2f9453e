using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DrasaLio.Tests.Collections
{
	public class PersistedCollectionTests
	{
		[Fact]
		public void NamesMustBeUniqueUnlessAllowedAndItemsAreFoundByNameIDOrChangedID()
		{
			using var provider = new SQLiteTestProvider();
			var roles = new TestRoleCollection(provider);
			TestRole admin = roles.New("Administrator");

			Assert.Throws<ArgumentException>(() => roles.New("ADMINISTRATOR"));
			Assert.Single(roles);
			Assert.Same(admin, roles["administrator"]);
			Assert.Same(admin, roles[admin.ID.ToString()]);

			Guid builtIn = Guid.NewGuid();
			admin.ID = builtIn;
			Assert.Same(admin, roles[builtIn]);

			roles.AllowDuplicateNames = true;
			roles.New("Administrator");
			Assert.Equal(2, roles.Count);
		}

		[Fact]
		public void SavedItemsLoadBackAndASecondSaveUpdatesTheSameRow()
		{
			using var provider = new SQLiteTestProvider();
			var roles = new TestRoleCollection(provider);
			roles.CreateTable();
			TestRole everyone = roles.New("Everyone");
			everyone.Internal = true;
			Assert.True(everyone.Changed);
			Assert.True(roles.SaveItem(everyone));
			Assert.False(everyone.Changed);
			everyone.Name = "All users";
			roles.SaveItem(everyone);

			var loaded = new TestRoleCollection(provider);
			var added = new List<object>();
			loaded.CollectionChanged += (sender, e) => added.AddRange(e.NewItems?.Cast<object>() ?? Enumerable.Empty<object>());
			loaded.LoadCollection();

			TestRole role = Assert.Single(loaded);
			Assert.Same(role, Assert.Single(added));
			Assert.Equal(everyone.ID, role.ID);
			Assert.Equal("All users", role.Name);
			Assert.True(role.Internal);
			Assert.False(role.Changed);
			Assert.False(role.Loading);
		}

		[Fact]
		public void DeleteIsRefusedWhereCanRemoveItemSaysNo()
		{
			using var provider = new SQLiteTestProvider();
			var roles = new TestRoleCollection(provider);
			roles.CreateTable();
			TestRole builtIn = roles.New("Everyone");
			builtIn.Internal = true;
			TestRole sales = roles.New("Sales");
			roles.SaveItem(builtIn);
			roles.SaveItem(sales);

			Assert.False(roles.DeleteItem(builtIn));
			Assert.True(roles.DeleteItem(sales.ID.ToString()));

			Assert.Equal(new[] { "Everyone" }, roles.Select(r => r.Name));
			Assert.Equal(1L, provider.Scalar("select count(*) from Roles"));
		}

		[Fact]
		public void CreateTableAddsMissingColumnsToAnOlderTable()
		{
			using var provider = new SQLiteTestProvider();
			provider.Execute("create table Roles (ID char(36) not null primary key, Name varchar(60))");
			Guid id = Guid.NewGuid();
			provider.Execute("insert into Roles (ID, Name) values ('" + id + "', 'Sales')");

			var roles = new TestRoleCollection(provider);
			roles.CreateTable();
			roles.LoadCollection();

			TestRole sales = Assert.Single(roles);
			Assert.Equal(id, sales.ID);
			Assert.False(sales.Internal);
		}

		[Fact]
		public void ALaterDatabaseAddsOnlyItemsNotAlreadyLoaded()
		{
			using var first = new SQLiteTestProvider();
			using var second = new SQLiteTestProvider();
			var roles = new TestRoleCollection(first);
			roles.CreateTable();
			TestRole admin = roles.New("Administrator");
			roles.SaveItem(admin);
			roles.Provider = second;
			roles.CreateTable();
			roles.SaveItem(admin);
			roles.Remove(admin);
			roles.SaveItem(roles.New("administrator"));
			roles.SaveItem(roles.New("Sales"));

			var loaded = new TestRoleCollection(first, allowMultipleConnections: true);
			using (var conn = first.GetConnection())
			{
				loaded.LoadCollection(conn, false);
			}
			using (var conn = second.GetConnection())
			{
				loaded.LoadCollection(conn, true);
			}

			Assert.Equal(new[] { "Administrator", "Sales" }, loaded.Select(r => r.Name));
		}
	}
}
