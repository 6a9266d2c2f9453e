/*
 * Administrator-only controller that manages projects and the database schemas they hold. The
 * current project for a session lives in the distributed cache under "CurrentProject", and the
 * constructor copies it into the context's CurrentProj on every request. SetDefault and
 * ToggleScheduler instead change the shared DefaultConnection settings and write them back.
 * Creating a project, adding a database or refreshing one all go through SchemaDiscovery in the
 * POST NewProject action, and its progress is broadcast over SignalR to all clients. Choosing
 * tables is a two-step flow: SetProject or RefreshDatabase caches a NewProjectModel and empties
 * the cached table list, then GetAllTables discovers the available tables once and caches them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.EFModels;
using DrasaLio.SchemaDiscovery;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;

namespace DrasaLio.Web
{

    [Authorize(Policy = "Administrators")]
    public class ProjectsController : Controller
    {
        /// <summary>
        /// Bound from options and changed in place by SetDefault and ToggleScheduler, which persist
        /// it through StoreConnectionSettings.
        /// </summary>
        private DefaultConnectionSettings DefaultConnection { get; set; }
        /// <summary>
        /// Data context whose CurrentProj the constructor sets from the session cache, so
        /// project-scoped queries follow the session's choice.
        /// </summary>
        private DrasaLioContext _db { get; set; }


        private IWebHostEnvironment _env { get; set; }
        private DrasaLio.ConfigurationManager.IApplicationSettings _settings { get; set; }
        private IDistributedCache SessionCache { get; set; }
        private ILogger<ProjectsController> _logger { get; set; }
        public IHubContext<MessageHub> HubContext { get; set; }
        private IHostApplicationLifetime _applifetime { get; set; }
        /// <summary>
        /// Factory for the application context, handed to ProjectImporter on import.
        /// </summary>
        private IDbContextFactory<DrasaLioAppContext> _appdb { get; set; }
        /// <summary>
        /// Used after discovery to resolve IDataDictionary and IConnectionManager so they can
        /// reload.
        /// </summary>
        private IServiceProvider _services { get; set; }

        public ProjectsController(
                DrasaLioContext db,
                IDbContextFactory<DrasaLioAppContext> appdb,
                IWebHostEnvironment env,
                DrasaLio.ConfigurationManager.IApplicationSettings appsettings,
                IDistributedCache sessionCache, ILogger<ProjectsController> logger,
                IHubContext<MessageHub> hub,
                IOptions<DefaultConnectionSettings> connSettings,
                IHostApplicationLifetime hostApplicationLifetime,
                IServiceProvider services)
        {
            DefaultConnection = connSettings.Value;
            _db = db;
            _appdb = appdb;
            _env = env;
            _settings = appsettings;
            SessionCache = sessionCache;
            _logger = logger;
            HubContext = hub;
            _applifetime = hostApplicationLifetime;
            // A new controller is built per request, so the session's project is restored here
            // each time. If the key is missing or not numeric, CurrentProj keeps whatever value
            // the context already had.
            if (int.TryParse(SessionCache.GetString("CurrentProject"), out var currentProj))
                _db.CurrentProj = currentProj;
            _services = services;
        }

        public override void OnActionExecuting(Microsoft.AspNetCore.Mvc.Filters.ActionExecutingContext filterContext)
        {
            // Lets views build URLs when the site is hosted under a path base. For example, it is
            // "/app" under that base and empty at the root.
            ViewBag.ApplicationBaseUrl = $"{this.Request.PathBase}";
            base.OnActionExecuting(filterContext);
        }

        [HttpGet]
        public IActionResult ChangeProject()
        {
            ChangeProjectModel model = new ChangeProjectModel();
            // May be null when this session has not chosen a project yet.
            model.SelectedProject = SessionCache.GetString("CurrentProject");
            // Each item shows the application name and uses the Id as a string, so the posted
            // SelectedProject parses back to a project key.
            model.AvailableProjects = _db.Projects.Select(x => new SelectListItem(x.ApplicationName, x.Id.ToString())).ToList();
            return View(model);
        }

        [HttpPost]
        public IActionResult ChangeProject(ChangeProjectModel model)
        {
            // int.Parse throws on a null or non-numeric value, so nothing is stored in that case.
            int currentProject = int.Parse(model.SelectedProject);
            // Both the session and the context are updated, so this request and later ones agree
            // on the project.
            SessionCache.SetString("CurrentProject", currentProject.ToString());
            _db.CurrentProj = currentProject;
            // The location is empty; the client reads the chosen id from the body.
            return this.Created("", model.SelectedProject);
        }

        [HttpPost]
        public IActionResult SetDefault(ChangeProjectModel model)
        {
            int currentProject = int.Parse(model.SelectedProject);
            // Unlike ChangeProject, which touches only this session, this changes the shared
            // settings object and writes it through StoreConnectionSettings.
            DefaultConnection.CurrentProject = currentProject;
            DefaultConnection.StoreConnectionSettings(_env);
            return this.Created("", model.SelectedProject);
        }

        [HttpPost]
        public IActionResult ToggleScheduler()
        {
            // The body carries the new state, e.g. true after the scheduler was switched on.
            DefaultConnection.SchedulerEnabled = !DefaultConnection.SchedulerEnabled;
            DefaultConnection.StoreConnectionSettings(_env);
            return this.Created("", DefaultConnection.SchedulerEnabled);
        }

        [HttpPost]
        public async Task<IActionResult> DeleteProject(ChangeProjectModel model)
        {
            int projectID = int.Parse(model.SelectedProject);
            // First throws if no project has this id. The Include loads the connection settings so
            // they are removed together with the project in one SaveChanges.
            var proj = _db.Projects.Include(x => x._metaDataConnectionSettings).First(x => x.Id == projectID);
            _db.RemoveRange(proj._metaDataConnectionSettings);
            _db.Projects.Remove(proj);
            await _db.SaveChangesAsync();
            // The session is read after the delete, and int.Parse throws if it holds no project.
            int currentProject = int.Parse(SessionCache.GetString("CurrentProject"));
            if (currentProject == projectID)
            {
                // Falls back to the first remaining project. If none remain, the session keeps the
                // deleted id. The body is 1 when the session's current project was the deleted one
                // and 0 otherwise.
                var newProj = await _db.Projects.FirstOrDefaultAsync();
                if (newProj != null)
                {
                    SessionCache.SetString("CurrentProject", newProj.Id.ToString());
                    _db.CurrentProj = newProj.Id;
                    currentProject = newProj.Id;
                }
                return this.Created("", 1);
            }

            return this.Created("", 0);
        }

        [HttpGet]
        public IActionResult NewProject()
        {
            // CreateProject true tells the POST NewProject to insert a new ProjectInstance instead
            // of using CurrentProj.
            var model = new NewProjectModel() { CreateProject = true };
            ViewBag.NewProject = true;
            ViewBag.RefreshDatabase = false;
            ViewBag.ButtonText = "Create Project";
            return View(model);
        }

        [HttpGet]
        public IActionResult AddDatabase()
        {
            int currentProject = int.Parse(SessionCache.GetString("CurrentProject"));
            var project = _db.Projects.FirstOrDefault(x => x.Id == currentProject);

            // CreateProject stays false, so the shared NewProject view posts a database for the
            // session's current project.
            var model = new NewProjectModel();
            model.ProjectName = project.ApplicationName;
            ViewBag.NewProject = false;
            ViewBag.RefreshDatabase = false;
            ViewBag.ButtonText = "Add Database";
            return View("NewProject", model);
        }

        [HttpGet]
        public async Task<IActionResult> RefreshDatabase(int id)
        {
            int currentProject = int.Parse(SessionCache.GetString("CurrentProject"));
            var project = _db.Projects.FirstOrDefault(x => x.Id == currentProject);

            var model = new NewProjectModel() { RefreshDatabase = true, DatabaseToRefresh = id, ProjectName = project.ApplicationName };
            ViewBag.NewProject = false;
            ViewBag.RefreshDatabase = true;
            ViewBag.ButtonText = "Refresh";
            try
            {
                // All tables are loaded and then filtered by DatabaseUId in memory. Names take the
                // form "Schema.Name", or just Name when the schema is empty, e.g. "dbo.Orders" or
                // "Orders".
                var tablesToRefresh = (await _db.Tables.ToListAsync()).Where(x => x.DatabaseUId == id).Select(x => string.IsNullOrEmpty(x.Schema) ? x.Name ?? "" : x.Schema + "." + x.Name);
                model.TablesToRefresh.AddRange(tablesToRefresh);
                var db = await _db.Databases.FindAsync(id);
                if (db is not null)
                {
                    model.ConnectionString = db.ConnectionString;

                }
                // Caching the model with an empty table list makes the next GetAllTables call
                // rediscover tables for this database.
                this.SessionCache.SetComplexData(_cachedProjectKey, model);
                this.SessionCache.SetComplexData(_cachedAvailableTables, new List<string>());
            }
            catch(Exception)
            {
            }

            // Any failure in the try block is swallowed, so the view renders with whatever model
            // fields were set before it.
            return View("NewProject", model);

        }

        [HttpPost]
        public async Task<IActionResult> NewProject(NewProjectModel model)
        {
            // The project insert and the discovery writes share this transaction. Returning or
            // throwing before Commit lets disposal roll it back, including a newly created
            // project.
            using var transaction = _db.Database.BeginTransaction();
            try
            {
                ProjectInstance project;
                if (model.CreateProject)
                {
                    ProjectInstance newProj = new ProjectInstance();
                    newProj.ApplicationName = model.ProjectName;
                    // A null ShortName falls back to ProjectName, but an empty string is kept as
                    // it is.
                    newProj.ShortApplicationName = model.ShortName == null ? model.ProjectName : model.ShortName;
                    await _db.Projects.AddAsync(newProj);
                    await _db.SaveChangesAsync();
                    project = newProj;
                }
                else
                {
                    // The existing project comes from CurrentProj, which the constructor loaded
                    // from the session.
                    project = _db.Projects.Find(_db.CurrentProj);
                }

                DrasaLio.SchemaDiscovery.SchemaDiscovery discovery = new DrasaLio.SchemaDiscovery.SchemaDiscovery(_db, null, project);
                // A refresh reuses the stored database's name, connection and delimiters.
                // Delimiters holds the begin delimiter at index 0 and the end at index 1, so "[]"
                // gives "[" and "]".
                if (model.RefreshDatabase)
                {
                    var database = _db.Databases.Find(model.DatabaseToRefresh);
                    discovery.DatabaseName = database.Name;
                    discovery.ConnectionString = database.ConnectionString;
                    discovery.BeginDelimiter = database.Delimiters[0].ToString();
                    discovery.EndDelimiter = database.Delimiters[1].ToString();
                    discovery.Refresh = true;
                    discovery.IgnoreSchema = model.IgnoreSchema;
                }
                else
                {
                    discovery.ConnectionString = model.ConnectionString;
                    discovery.BeginDelimiter = model.Delimiters[0].ToString();
                    discovery.EndDelimiter = model.Delimiters[1].ToString();
                    discovery.AlwaysAddDelimiters = model.AddDelimitersToAllNames;
                }
                discovery.Version = model.Version;
                discovery.Views = model.IncludeViews;
                discovery.HandleSubtables = model.CreateSubtablesForSelfJoins;
                discovery.StoredProcedures = model.CreateVirtualTables;
                discovery.UpdateProgress += Discovery_UpdateProgress;
                // StartUpdate and EndUpdate go to every connected client and bracket the
                // UpdateProgress messages.
                await HubContext.Clients.All.SendAsync("StartUpdate");
                // Only the listed tables are discovered when RefreshAllTables is off and the list
                // is non-empty; otherwise discovery scans everything.
                if (!model.RefreshAllTables && model.TablesToRefresh != null && model.TablesToRefresh.Count > 0)
                {
                    await discovery.FillCollections(model.TablesToRefresh);
                }
                else
                {
                    await discovery.FillCollections();
                }

                await HubContext.Clients.All.SendAsync("EndUpdate");



                // Discovery reports problems through ErrorMessage rather than by throwing.
                // Returning here skips Commit, so the transaction rolls back.
                if (!string.IsNullOrEmpty(discovery.ErrorMessage))
                {
                    return this.BadRequest(discovery.ErrorMessage);
                }
                transaction.Commit();
                if (model.CreateProject)
                {
                    // Only a new project becomes the session's current project; the context's
                    // CurrentProj is not changed here.
                    this.SessionCache.SetString("CurrentProject", project.Id.ToString());
                }
                // Runs after the commit. A project with no default table gets the ID of the first
                // table the query returns, since the query has no ordering.
                if (string.IsNullOrEmpty(project.DefaultTable) && _db.Tables.Any())
                {
                    project.DefaultTable = _db.Tables.First().ID.ToString();
                    _db.Update(project);
                    await _db.SaveChangesAsync();
                }
                // The data dictionary and data sources are reloaded so they include the newly
                // discovered tables.
                _services.GetService<IDataDictionary>().ReloadDataDictionary();
                var cm = _services.GetService<IConnectionManager>();
                cm.ReloadDataSources();
                string baseUrl = this.Request.PathBase + "/";
                // The "DefaultSettingsAdmin" identity is signed out of the cookie scheme once
                // setup succeeds and is redirected to the site base.
                if (this.HttpContext.User.Identity.Name == "DefaultSettingsAdmin")
                {
                    await this.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme,
                        new AuthenticationProperties()
                        {
                            RedirectUri = baseUrl
                        });
                }

            }
            catch (Exception ex)
            {
                // EndUpdate is sent on failure as well, so clients stop showing progress.
                await HubContext.Clients.All.SendAsync("EndUpdate");
                return this.BadRequest($"Error creating project: {ex.Message}");
            }

            return this.Created("", "1");
        }

        [HttpPost]
        public IActionResult SetProject(NewProjectModel model)
        {
            // Emptying the cached table list forces GetAllTables to run discovery for this model.
            SessionCache.SetComplexData(_cachedProjectKey, model);
            SessionCache.SetComplexData(_cachedAvailableTables, new List<string>());
            return this.Created("", "1");
        }

        /// <summary>
        /// Static, so it is shared by all requests and lets only one GetAllTables call run at a
        /// time.
        /// </summary>
        private static readonly SemaphoreSlim readLock = new SemaphoreSlim(1, 1);
        private static readonly string _cachedProjectKey = "CachedProjectModel";
        private static readonly string _cachedAvailableTables = "CachedAvailableTables";

        [HttpGet]
        public async Task<object> GetAllTables(DataSourceLoadOptions loadOptions)
        {
            // The wait comes before the try block, and the finally block always releases the
            // semaphore.
            await readLock.WaitAsync();
            var tablesToReturn = new List<string>();

            try
            {

                var cachedTables = SessionCache.GetComplexData<List<string>>(_cachedAvailableTables);
                // An empty cached list means discovery has not run yet for the cached model.
                if (cachedTables.Count == 0)
                {
                    var model = SessionCache.GetComplexData<NewProjectModel>(_cachedProjectKey);
                    if (model != null)
                    {
                        var project = _db.Projects.Find(_db.CurrentProj);
                        if (project is null)
                        {
                            // With no stored project, an unsaved ProjectInstance built from the
                            // cached model lets discovery run.
                            project = new ProjectInstance() { ApplicationName = model.ProjectName, ShortApplicationName = model.ShortName };
                        }

                        DrasaLio.SchemaDiscovery.SchemaDiscovery discovery = new DrasaLio.SchemaDiscovery.SchemaDiscovery(_db, null, project);
                        if (model.RefreshDatabase)
                        {
                            var database = _db.Databases.Find(model.DatabaseToRefresh);
                            discovery.DatabaseName = database.Name;
                            discovery.ConnectionString = database.ConnectionString;
                            discovery.BeginDelimiter = database.Delimiters[0].ToString();
                            discovery.EndDelimiter = database.Delimiters[1].ToString();
                            discovery.Refresh = true;
                        }
                        else
                        {
                            discovery.ConnectionString = model.ConnectionString;
                            discovery.BeginDelimiter = model.Delimiters[0].ToString();
                            discovery.EndDelimiter = model.Delimiters[1].ToString();
                            discovery.AlwaysAddDelimiters = model.AddDelimitersToAllNames;
                        }
                        discovery.Version = model.Version;
                        discovery.Views = model.IncludeViews;
                        discovery.HandleSubtables = model.CreateSubtablesForSelfJoins;
                        discovery.StoredProcedures = model.CreateVirtualTables;
                        var tables = discovery.GetTables(model.IncludeViews, model.CreateVirtualTables);

                        // Sorting ignores delimiters, so "[b]" and "a" come out in the order a, b.
                        tablesToReturn.AddRange(tables.OrderBy(x => x.Replace(discovery.BeginDelimiter, "")
                                                                           .Replace(discovery.EndDelimiter, "")));
                    }

                    // Even an empty result is cached, and since empty means "not yet discovered",
                    // the next call tries again.
                    this.SessionCache.SetComplexData(_cachedAvailableTables, tablesToReturn);

                }
                else
                {
                    tablesToReturn.AddRange(cachedTables);
                }

            }
            catch (Exception e)
            {
                // Errors are only logged, and the caller gets whatever names were collected, often
                // none.
                _logger.ErrorFormat("An error occurred while trying to get list of available tables", e);
            }
            finally
            {
                readLock.Release();
            }


            // Each name serves as both Name and ID, so the grid keys rows by table name.
            var toReturn = tablesToReturn.Select(x => new { Name = x, ID = x });
            return DataSourceLoader.Load(toReturn, loadOptions);
        }

        private void Discovery_UpdateProgress(object sender, UpdateProgressEventArgs e)
        {
            // Sends the text "ItemType ItemName" to every client without awaiting the send.
            HubContext.Clients.All.SendAsync("UpdateProgress", e.ItemType + " " + e.ItemName);
        }


        [HttpGet]
        public IActionResult ImportProject()
        {
            return View();
        }

        [HttpPost]
        public ActionResult ImportProject(ImportProjectModel model)
        {
            try
            {
                // The path is resolved against the root of the drive holding the content root. For
                // example, content root "C:\site" and "imports\p.json" give "C:\imports\p.json".
                var rootPath = Path.GetPathRoot(_env.ContentRootPath);
                var filePath = Path.Combine(rootPath, model.Path);
                ProjectImporter.ImportProject(_settings.ApplicationSettingsFile, filePath, _db, _appdb);
                // The location is the path as posted, not the combined file path.
                return this.Created(model.Path, "1");
            }
            catch (Exception ex)
            {
                return this.BadRequest(ex.Message);
            }
        }
    }
}
