using System.Data.SQLite;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.EFModels;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The projects pages (change, default, scheduler, databases, delete, import), users, roles, resource permissions,
	/// tenants and their logo, and the user's data source, through the controllers of the web program
	/// </summary>
	// the program's Quartz scheduler (HRScheduler) is one per process: the classes whose services make it do not run side by side
	[Collection("HRScheduler")]
	public class ProjectsAndSecurityTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "DrasaLioProjects" + Guid.NewGuid().ToString("N"));
		private readonly WebApiHost _host;

		public ProjectsAndSecurityTests()
		{
			Directory.CreateDirectory(_folder);
			_host = new WebApiHost(_folder);
			// as the account controller keeps it at log in
			_host.Get<IDistributedCache>().SetString("CurrentProject", "1");
		}

		public void Dispose()
		{
			_host.Dispose();
			SQLiteConnection.ClearAllPools();
			Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
			Directory.Delete(_folder, true);
		}

		#region projects

		[Fact]
		public async Task ProjectIsChangedMadeDefaultAndDeletedAndTheSchedulerToggled()
		{
			using var db = Projects(out ProjectsController projects);
			db.Projects.Add(new ProjectInstance { ApplicationName = "Sales" });
			db.SaveChanges();
			var cache = _host.Get<IDistributedCache>();

			Assert.IsType<CreatedResult>(projects.ChangeProject(new ChangeProjectModel { SelectedProject = "2" }));
			Assert.Equal("2", cache.GetString("CurrentProject"));

			projects.SetDefault(new ChangeProjectModel { SelectedProject = "2" });
			string settings = Path.Combine(_folder, "Project_Data", "hrsettings.json");
			Assert.Equal(2, (int)JObject.Parse(File.ReadAllText(settings))["CurrentProject"]);
			Assert.Equal(false, Assert.IsType<CreatedResult>(projects.ToggleScheduler()).Value);
			Assert.False((bool)JObject.Parse(File.ReadAllText(settings))["SchedulerEnabled"]);

			// deleting the current project opens the first one left
			Assert.Equal(1, Assert.IsType<CreatedResult>(await projects.DeleteProject(new ChangeProjectModel { SelectedProject = "2" })).Value);
			Assert.Equal("1", cache.GetString("CurrentProject"));
			Assert.Equal(new[] { "Northwind reports" }, db.Projects.Select(x => x.ApplicationName).ToArray());
		}

		[Fact]
		public async Task TheLastProjectIsDeletedWhileItIsCurrent()
		{
			using var db = Projects(out ProjectsController projects);
			Assert.Equal(1, Assert.IsType<CreatedResult>(await projects.DeleteProject(new ChangeProjectModel { SelectedProject = "1" })).Value);
			Assert.Empty(db.Projects);
		}

		[Fact]
		public async Task DatabaseIsAddedAndRefreshedFromASecondSQLiteFile()
		{
			string file = Path.Combine(_folder, "sales.db");
			Execute(file, "CREATE TABLE Customers (ID INTEGER PRIMARY KEY, Name TEXT)");
			using var db = Projects(out ProjectsController projects);

			var added = await projects.NewProject(new NewProjectModel { ConnectionString = "Provider=System.Data.SQLite;Data Source=" + file, Delimiters = "[]" });
			Assert.IsType<CreatedResult>(added);
			var table = db.Tables.AsNoTracking().ToList().Single(x => x.Name.Trim('[', ']') == "Customers");
			Assert.Equal(table.ID.ToString(), db.Projects.Find(1).DefaultTable);

			Execute(file, "ALTER TABLE Customers ADD COLUMN City TEXT");
			var page = Assert.IsType<ViewResult>(await projects.RefreshDatabase(table.DatabaseUId));
			var refresh = Assert.IsType<NewProjectModel>(page.Model);
			Assert.Equal(new[] { "[Customers]" }, refresh.TablesToRefresh.Select(x => "[" + x.Trim('[', ']') + "]").ToArray());

			Assert.IsType<CreatedResult>(await projects.NewProject(refresh));
			Assert.Contains("Customers.City", db.Fields.AsNoTracking().ToList().Select(x => x.Name.Replace("[", "").Replace("]", "")));

			// a database that cannot be opened is refused and leaves the project as it was
			using var failed = Projects(out ProjectsController again);
			var missing = await again.NewProject(new NewProjectModel { ConnectionString = "Provider=System.Data.SQLite;Data Source=" + Path.Combine(_folder, "none", "none.db"), Delimiters = "[]" });
			Assert.IsType<BadRequestObjectResult>(missing);
			Assert.Equal(1, failed.Databases.AsNoTracking().Count());
		}

		[Fact]
		public void ProjectFileIsImported()
		{
			string file = Path.Combine(_folder, "import", "project.config");
			new ProjectSettings(file) { ApplicationName = "Imported sales" }.StoreSettings();
			using var db = Projects(out ProjectsController projects);

			Assert.IsType<CreatedResult>(projects.ImportProject(new ImportProjectModel { Path = file }));
			Assert.Contains("Imported sales", db.Projects.Select(x => x.ApplicationName).ToList());
			Assert.IsType<BadRequestObjectResult>(projects.ImportProject(new ImportProjectModel { Path = Path.Combine(_folder, "none", "project.config") }));
		}

		#endregion

		#region users, roles and tenants

		[Fact]
		public void UserIsCreatedChangedLoggedOutAndRemoved()
		{
			var users = _host.Controller<UsersController>();
			var created = Assert.IsType<CreatedAtActionResult>(users.Post(new UserModel { Name = "CLERK", Password = "Clerk#2025", Email = "clerk@example.com", Active = true, Roles = new List<Guid>(), Tenants = new List<Guid>() }));
			var user = _host.Get<ISecurity>().Users.Single(x => x.Name == "CLERK");
			Assert.Equal(user.ID, (Guid)created.Value);

			UserModel model = users.Get(user.ID).Value;
			model.Email = "office@example.com";
			Assert.IsType<CreatedAtActionResult>(_host.Controller<UsersController>().Post(model));
			Assert.Equal("office@example.com", _host.Controller<UsersController>().Get(user.ID).Value.Email);

			Assert.Equal(LoginResult.Success, _host.Get<ISecurity>().Login("CLERK", "Clerk#2025"));
			Assert.IsType<CreatedAtActionResult>(_host.Controller<LogoutUserController>().Post(model));
			Assert.DoesNotContain("CLERK", _host.Get<ISecurity>().GetLoggedInUsers());

			// the logged in administrator cannot remove himself
			Assert.IsType<BadRequestObjectResult>(_host.Controller<DeleteUserController>().Post(_host.Get<ISecurity>().Users.Single(x => x.Name == LoggedInRequest.UserName).ID));
			Assert.IsType<CreatedAtActionResult>(_host.Controller<DeleteUserController>().Post(user.ID));
			Assert.IsType<NotFoundResult>(_host.Controller<UsersController>().Get(user.ID).Result);
		}

		[Fact]
		public void AUserWithAWeakPasswordIsRefused()
		{
			Assert.IsType<BadRequestObjectResult>(_host.Controller<UsersController>().Post(new UserModel { Name = "CLERK", Password = "clerk", Active = true, Roles = new List<Guid>(), Tenants = new List<Guid>() }));
			Assert.DoesNotContain(_host.Get<ISecurity>().Users, x => x.Name == "CLERK");
		}

		[Fact]
		public void RoleResourcePermissionTakesEffectForItsUsers()
		{
			var security = _host.Get<ISecurity>();
			var roles = _host.Controller<RolesController>();
			var posted = new RoleModel { ID = Guid.NewGuid(), Name = "Clerks", DatagroupsInRole = new(), DatasourcesInRole = new(), UserResourceAccess = new() { new UserResourceModel { Name = SecurityResources.SchedulerResourceName, Access = false } } };
			Assert.IsType<CreatedAtActionResult>(roles.Post(posted));
			Role role = security.Roles.Single(x => x.Name == "Clerks");
			_host.Controller<UsersController>().Post(new UserModel { Name = "CLERK", Password = "Clerk#2025", Active = true, Roles = new List<Guid> { role.ID }, Tenants = new List<Guid>() });
			Assert.False(ClerkHasAccess(SecurityResources.SchedulerResourceName));

			posted.UserResourceAccess[0].Access = true;
			Assert.IsType<CreatedAtActionResult>(_host.Controller<RolesController>().Post(posted));
			Assert.True(ClerkHasAccess(SecurityResources.SchedulerResourceName));
			Assert.True(_host.Controller<RolesController>().Get(role.ID).Value.CurrentUserCanEdit);

			Assert.IsType<BadRequestResult>(_host.Controller<DeleteRoleController>().Post(security.EveryoneRole.ID));
			Assert.IsType<CreatedAtActionResult>(_host.Controller<DeleteRoleController>().Post(role.ID));
			Assert.IsType<NotFoundResult>(_host.Controller<RolesController>().Get(role.ID).Result);
		}

		[Fact]
		public async Task TenantIsCreatedChangedAndRemovedAndTheLogoUploaded()
		{
			Guid id = _host.Controller<GuidsController>().Get().First();
			var tenants = _host.Controller<TenantsController>();
			Assert.IsType<CreatedAtActionResult>(tenants.Post(new TenantModel { ID = id, Name = "North", TenantID = "N1", LicenseLimit = 2 }));
			Assert.IsType<ForbidResult>(tenants.Post(new TenantModel { ID = Guid.Empty, Name = "None" }));
			Assert.IsType<CreatedAtActionResult>(_host.Controller<TenantsController>().Post(new TenantModel { ID = id, Name = "North East", TenantID = "N1", LicenseLimit = 3 }));
			Assert.Equal("North East", _host.Controller<TenantsController>().Get(id).Value.Name);
			// the list ends with the choice of no tenant
			Assert.Equal(new[] { id, Guid.Empty }, _host.Controller<TenantsController>().Get().Select(x => x.ID).ToArray());

			var upload = _host.Controller<UploadLogoController>();
			using var png = new MemoryStream();
			new DevExpress.Drawing.DXBitmap(8, 8).Save(png, DevExpress.Drawing.DXImageFormat.Png);
			upload.Request.Form = new FormCollection(new Dictionary<string, StringValues>(), new FormFileCollection { new FormFile(new MemoryStream(png.ToArray()), 0, png.Length, "file", "logo.png") });
			Assert.IsType<CreatedAtActionResult>(await upload.PostFormData());
			string logo = _host.Get<IApplicationSettings>().LogoPath;
			Assert.Equal(Path.Combine(_host.Get<IApplicationSettings>().ApplicationDataDirectory, "Logos"), Path.GetDirectoryName(logo));
			var served = Assert.IsType<FileStreamResult>(_host.Controller<UploadLogoController>().Get(1));
			Assert.Equal((Path.GetFileName(logo), new FileInfo(logo).Length), (served.FileDownloadName, served.FileStream.Length));

			Assert.IsType<CreatedAtActionResult>(_host.Controller<DeleteTenantController>().Post(id));
			Assert.IsType<NotFoundResult>(_host.Controller<TenantsController>().Get(id).Result);
		}

		[Fact]
		public async Task ProjectResourceIsAddedChangedAndRemoved()
		{
			using var db = _host.Get<IDbContextFactory<DrasaLioContext>>().CreateDbContext();
			var resources = Request(new UserResourcesController(db, _host.Get<IDistributedCache>()));
			// the grid's values pass the MVC validation of the program
			resources.ObjectValidator = Fake.Of<IObjectModelValidator>();

			Assert.IsType<JsonResult>(await resources.Post("{\"Name\":\"Export\",\"DefaultAccess\":false}"));
			var resource = db.UserResources.AsNoTracking().Single(x => x.Name == "Export");
			Assert.Equal((AccessRights.Denyed, 1), (resource.Rights, resource.ProjectId));

			Assert.IsType<OkResult>(await resources.Put(resource.Id, "{\"DefaultAccess\":true}"));
			Assert.Equal(AccessRights.Allowed, db.UserResources.AsNoTracking().Single(x => x.Name == "Export").Rights);
			Assert.IsType<ObjectResult>(await resources.Put(resource.Id + 1, "{}"));

			await resources.Delete(resource.Id);
			Assert.DoesNotContain(db.UserResources.AsNoTracking(), x => x.Name == "Export");
		}

		[Fact]
		public async Task OnlyAnAdministratorReloadsTheProgram()
		{
			_host.Controller<UsersController>().Post(new UserModel { Name = "CLERK", Password = "Clerk#2025", Active = true, Roles = new List<Guid>(), Tenants = new List<Guid>() });
			Assert.Equal(LoginResult.Success, _host.Get<ISecurity>().Login("CLERK", "Clerk#2025"));
			int stops = 0;
			var lifetime = Fake.Of<IHostApplicationLifetime>(new() { ["StopApplication"] = _ => stops++ });
			var clerk = LoggedInRequest.As("CLERK", new HomeController(_host.Get<ISecurity>(), Fake.Of<IWebHostEnvironment>(), null, Options.Create(new DefaultConnectionSettings()), _host.Get<IServiceProvider>(), lifetime),
				Fake.Of<IAuthenticationService>(new() { ["SignOutAsync"] = _ => Task.CompletedTask }), _host.Get<IServiceProvider>());
			clerk.Url = Fake.Of<IUrlHelper>();
			Assert.IsType<ForbidResult>(await clerk.Reload());
			Assert.Equal(0, stops);
		}

		#endregion

		#region data source

		[Fact]
		public void DataSourceIsSwitchedForTheUser()
		{
			Execute(Path.Combine(_folder, "northwind.db"), "CREATE TABLE Customers (Name TEXT)");
			_host.AddField("Customers", "Name", typeof(string));
			var connections = _host.Get<IConnectionManager>();
			var second = connections.DataSources.New("Second");
			second.AddConnection("Northwind", ConnectionSource.SQLite).ConnectionString = "Data Source=" + Path.Combine(_folder, "northwind.db");
			connections.DataSources.SaveDataSource(second);
			var switcher = Request(new CurrentDatasourceController(_host.Get<ISecurity>(), Hub(), connections, _host.Get<IPluginRepository>(), NullLogger<CurrentDatasourceController>.Instance));

			Assert.Equal("Second", Assert.IsType<CreatedAtActionResult>(switcher.Post("Second")).Value);
			Assert.Equal("Second", _host.Get<IDistributedCache>().GetContextPropertiesForUser(LoggedInRequest.UserName, _host.Get<ISecurity>()).Datasource);
			Assert.IsType<BadRequestResult>(switcher.Post("Missing"));
			Assert.Equal(20, _host.Controller<GuidsController>().Get().Distinct().Count());
		}

		#endregion

		#region helpers

		/// <summary>
		/// The projects controller with the services the program gives it, for a request of the logged in user
		/// </summary>
		private DrasaLioContext Projects(out ProjectsController controller)
		{
			var db = _host.Get<IDbContextFactory<DrasaLioContext>>().CreateDbContext();
			var env = Fake.Of<IWebHostEnvironment>(new() { ["get_ContentRootPath"] = _ => _folder });
			controller = Request(new ProjectsController(db, _host.Get<IDbContextFactory<DrasaLioAppContext>>(), env, _host.Get<IApplicationSettings>(), _host.Get<IDistributedCache>(),
				NullLogger<ProjectsController>.Instance, Hub(), Options.Create(new DefaultConnectionSettings()), Fake.Of<IHostApplicationLifetime>(), _host.Get<IServiceProvider>()));
			// the pages keep their messages in the temp data, as MVC gives it
			controller.TempData = new TempDataDictionary(controller.HttpContext, Fake.Of<ITempDataProvider>());
			return db;
		}

		/// <summary>
		/// The access of a request of the clerk to the resource
		/// </summary>
		private bool ClerkHasAccess(string resource)
		{
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, "CLERK");
			bool access = SecurityResources.CurrentUserHasAccess(resource, _host.Get<ISecurity>(), AccessRights.Enabled);
			ContextHelper.SetContextValue(ContextHelper.CurrentUser, LoggedInRequest.UserName);
			return access;
		}

		private T Request<T>(T controller) where T : ControllerBase
		{
			controller.ControllerContext = _host.Controller<GuidsController>().ControllerContext;
			return controller;
		}

		private static IHubContext<MessageHub> Hub()
		{
			var proxy = Fake.Of<IClientProxy>(new() { ["SendCoreAsync"] = _ => Task.CompletedTask });
			var clients = Fake.Of<IHubClients>(new() { ["get_All"] = _ => proxy, ["Group"] = _ => proxy });
			return Fake.Of<IHubContext<MessageHub>>(new() { ["get_Clients"] = _ => clients });
		}

		private static void Execute(string file, string sql)
		{
			using var connection = new SQLiteConnection("Data Source=" + file);
			connection.Open();
			using var command = new SQLiteCommand(sql, connection);
			command.ExecuteNonQuery();
		}

		#endregion
	}
}
