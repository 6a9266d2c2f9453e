using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Claims;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Security;
using DrasaLio.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

namespace DrasaLio.Tests.Reports
{
	/// <summary>
	/// The services of the web program as Startup registers them (AddDrasaLio on SQLite project and app databases
	/// in a temporary folder, a memory session cache), with ADMIN logged in inside the trial, and the API controllers
	/// called with that user's request. A second host over the same folder stands for a restart of the program.
	/// </summary>
	public sealed class WebApiHost : IDisposable
	{
		private const string SessionID = "session1";
		private readonly string _folder;
		private readonly ServiceProvider _services;
		private readonly ClaimsPrincipal _user;

		public WebApiHost(string folder)
		{
			_folder = folder;
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
			{
				[Defaults.ApplicationRootParameter] = folder,
				["CurrentProject"] = "1"
			}).Build();

			var services = new ServiceCollection();
			services.AddLogging();
			services.AddSingleton<IConfiguration>(configuration);
			services.AddSingleton<IHostEnvironment>(new TestHostEnvironment(folder));
			services.AddDistributedMemoryCache();
			services.AddDbContextFactory<DrasaLioContext, DrasaLioContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(folder, "project.db")));
			services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(o => o.UseSqlite("Data Source=" + Path.Combine(folder, "app.db")));
			services.AddDrasaLio(configuration.GetParams(), new UserContextSettings { CurrentUser = () => ContextHelper.GetContextValue(ContextHelper.CurrentUser), CurrentDatasource = () => ContextHelper.GetContextValue(ContextHelper.CurrentDatasource) }, true);
			_services = services.BuildServiceProvider();

			using (var ctx = _services.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>().CreateDbContext())
			{
				ctx.Database.EnsureCreated();
			}
			using (var ctx = _services.GetRequiredService<IDbContextFactory<DrasaLioContext>>().CreateDbContext())
			{
				if (ctx.Database.EnsureCreated())
				{
					ctx.Projects.Add(new ProjectInstance { ApplicationName = "Northwind reports" });
					ctx.SaveChanges();
				}
			}

			// as the account controller does at log in
			var security = Get<ISecurity>();
			security.Login(SpecialNames.DefaultAdminUserName, "admin");
			string datasource = Get<IConnectionManager>().GetCurrentDatasourceForUser(SpecialNames.DefaultAdminUserName, null);
			Get<IDistributedCache>().SetContextPropertiesForUser(SpecialNames.DefaultAdminUserName, datasource, SessionID, "en-us");
			_user = new ClaimsPrincipal(new ClaimsIdentity(new[]
			{
				new Claim(ClaimTypes.NameIdentifier, SpecialNames.DefaultAdminUserName),
				new Claim(ClaimTypes.Name, SpecialNames.DefaultAdminUserName),
				new Claim(IdentityHelper.SessionIDKey, SessionID)
			}, "Cookies"));
		}

		/// <summary>
		/// The identity of the logged in user's requests.
		/// </summary>
		public System.Security.Principal.IIdentity Identity => _user.Identity;

		/// <summary>
		/// Describes a field (and its table, the first time) in the data dictionary, in a SQLite database of the folder.
		/// </summary>
		public Field AddField(string table, string name, Type type)
		{
			var dictionary = Get<IDataDictionary>();
			var database = dictionary.Databases["Northwind"];
			if (database == null)
			{
				database = dictionary.Databases.New("Northwind");
				database.ConnectionString = "Provider=System.Data.SQLite;Data Source=" + Path.Combine(_folder, "northwind.db");
				dictionary.Databases.SaveItem(database);
			}
			var owner = dictionary.Tables[table];
			if (owner == null)
			{
				owner = dictionary.Tables.New(table);
				owner.Database = database;
				dictionary.Tables.SaveItem(owner);
			}
			var field = dictionary.Fields.New(table + "." + name);
			field.Table = owner;
			field.DataType = type;
			field.Caption = name;
			dictionary.Fields.SaveItem(field);
			// saving a field swaps in the table record of its own save; read the dictionary back so the fields share its tables
			dictionary.ReloadDataDictionary();
			return dictionary.Fields[field.ID];
		}

		public T Get<T>()
		{
			return _services.GetRequiredService<T>();
		}

		/// <summary>
		/// Makes the controller with its services, as for a request of the logged in user.
		/// </summary>
		public T Controller<T>() where T : ControllerBase
		{
			var controller = ActivatorUtilities.CreateInstance<T>(_services);
			controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { RequestServices = _services, User = _user } };
			return controller;
		}

		public void Dispose()
		{
			_services.Dispose();
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, null);
			ContextHelper.SetContextValue(ContextHelper.CurrentDatasource, null);
		}

		private sealed class TestHostEnvironment : IHostEnvironment
		{
			public TestHostEnvironment(string folder)
			{
				ContentRootPath = folder;
				ContentRootFileProvider = new PhysicalFileProvider(folder);
			}

			public string EnvironmentName { get; set; } = Environments.Development;
			public string ApplicationName { get; set; } = "DrasaLio.Web";
			public string ContentRootPath { get; set; }
			public IFileProvider ContentRootFileProvider { get; set; }
		}
	}
}
