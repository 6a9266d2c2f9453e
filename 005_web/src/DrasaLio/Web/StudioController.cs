/*
 * An ASP.NET Core MVC controller, limited to the Administrators policy, serves the studio editor
 * pages and the JSON and grid endpoints behind them for project configuration, registered
 * databases, tables, fields, calculated fields and joins. Each action that touches the store opens
 * its own DrasaLioContext through GetDbContext, which sets CurrentProj from the session cache, and
 * disposes it before returning. Edits stamp Updated through UpdateModelChangeDate, save, and then
 * ask the data dictionary (and, for databases, the connection manager) to reload so cached
 * metadata matches the store. Editor GET actions return a partial view for a positive id and a
 * full view otherwise. Built connection strings and authentication-change warnings are pushed to
 * all SignalR clients through MessageHub rather than returned in the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.ComponentModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.EntityFrameworkCore;
using DrasaLio.Library;
using DevExpress.Dashboard.Common;
using DevExpress.AspNetCore.Reporting;
using DrasaLio.EFModels;
using Microsoft.Extensions.Options;
using DrasaLio.DataDictionary;
using DrasaLio.Security;
using DrasaLio.Plugins;
using DrasaLio.Localization;
using DrasaLio.ConfigurationManager;
using System.Text;
using System.Drawing.Imaging;
using System.Xml.Linq;
using System.Data.Common;
using DrasaLio.ConnectionManagement;
using DrasaLio.ReportEngine;
using Microsoft.Extensions.Caching.Distributed;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Data.ResponseModel;
using System.Reflection;
using DrasaLio.Licensing;

namespace DrasaLio.Web {
    /// <summary>
    /// Controller for Studio pages, such as configuration, data dictionary editors
    /// </summary>
    [Authorize(Policy = "Administrators")]
    public class StudioController : Controller {
        /// <summary>
        /// Context factory for <see cref="DrasaLioContext"/> instances
        /// </summary>
        private IDbContextFactory<DrasaLioContext> _dbContextFactory { get; set; }
        /// <summary>
        /// Service for loading miscellaneous services that aren't directly injected into this controller
        /// </summary>
        private IServiceProvider _services { get; set; }
        /// <summary>
        /// License manager for the application; Index is the only member that reads it.
        /// </summary>
        private ILicenseManager _licenses { get; set; }
        /// <summary>
        /// Configuration object for application configuration
        /// </summary>
        private IConfiguration _configuration { get; set; }
        /// <summary>
        /// Host properties of the server
        /// </summary>
        private IHostEnvironment _env { get; set; }
        /// <summary>
        /// Session state management
        /// </summary>
        private IDistributedCache SessionCache { get; set; }
        /// <summary>
        /// Instance of the SignalR message hub
        /// </summary>
        public IHubContext<MessageHub> HubContext { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="StudioController"/> class
        /// </summary>
        public StudioController(IDbContextFactory<DrasaLioContext> dbContextFactory, IServiceProvider services, ILicenseManager licenses, IHubContext<MessageHub> hub, IConfiguration configuration, IHostEnvironment env, IDistributedCache sessioncache) {
            // Every dependency comes from ASP.NET Core dependency injection. Services that only a
            // few actions need, such as the data dictionary, connection manager, plugin repository
            // and project settings, are resolved on demand from _services instead.
            _dbContextFactory = dbContextFactory;
            _services = services;
            _licenses = licenses;
            HubContext = hub;
            _configuration = configuration;
            _env = env;
            SessionCache = sessioncache;
        }
        /// <summary>
        /// Called before action executes, sets the application base url
        /// </summary>
        /// <param name="filterContext">Current request context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext) {
            // PathBase is the prefix the application is mounted under, and it is empty when hosted
            // at the root. Because it is set here, before every action in this controller runs,
            // views can build URLs that keep working under a virtual directory.
            ViewBag.ApplicationBaseUrl = $"{Request.PathBase}";
            base.OnActionExecuting(filterContext);
        }
        #region Data Dictionary
        /// <summary>
        /// Loads the data groups editor
        /// </summary>
        public IActionResult Datagroups() {
            return View();
        }
        /// <summary>
        /// Loads the roles editor
        /// </summary>
        public IActionResult Roles() {
            return View();
        }
        /// <summary>
        /// Loads the join tree editor
        /// </summary>
        public IActionResult Jointrees() {
            return View();
        }
        #endregion
        #region Configuration
        /// <summary>
        /// Loads the configuration editor page
        /// </summary>
        /// <returns>Model editor for project configuration options</returns>
        public IActionResult Configuration() {
            // Supplies the list of connection types for the page's provider choices.
            ViewBag.ConnectionTypes = DefaultConnectionSettings.ConnectionTypes;
            string need = SessionCache.GetString(User.Identity.Name + "NeedCaptions");
            return View();
        }
        /// <summary>
        /// Gets the list of tooltips for the configuration page, taken from the property descriptions
        /// </summary>
        /// <returns>A list of <see cref="ToolTip"/> descriptors for model properties, as <see cref="Task"/></returns>
        public async Task<List<ToolTip>> GetToolTips() {
            // Builds tooltips by reflection over the current project record. Each property that
            // carries a DescriptionAttribute yields one ToolTip, with the property name as
            // FieldName and the attribute text as Text. Properties without a description add
            // nothing, so an empty list means none are described.
            List<ToolTip> tooltips = new List<ToolTip>();
            using (DrasaLioContext db = GetDbContext()) {
                // The current project must exist, because its runtime type drives the reflection
                // below. CurrentProj comes from the session through GetDbContext.
                ProjectInstance obj = await db.Projects.FindAsync(db.CurrentProj);
                // GetType returns the runtime type rather than the declared one, so properties
                // added by any subclass of ProjectInstance are included as well.
                Type t = obj.GetType();
                PropertyInfo[] pArr = t.GetProperties();
                foreach (PropertyInfo p in pArr) {
                    // Passing false means attributes are read only from the property as declared
                    // on this type, without searching inherited declarations.
                    object[] attrs = p.GetCustomAttributes(false);
                    foreach (object attr in attrs) {
                        // The exact type comparison matches DescriptionAttribute itself and skips
                        // any attribute class derived from it.
                        if (attr.GetType() == typeof(DescriptionAttribute)) {
                            tooltips.Add(new ToolTip() {
                                FieldName = p.Name,
                                Text = ((DescriptionAttribute)attr).Description
                            });
                        }
                    }
                }
            }
            return tooltips;
        }
        /// <summary>
        /// Gets an editor form for the general connection settings
        /// </summary>
        public async Task<IActionResult> ConfigSettings() {
            // Loads the current project, overlays the default application-data connection from
            // configuration, and records a snapshot of the authentication settings so that the
            // POST handler can detect changes.
            using (DrasaLioContext db = GetDbContext()) {
                ViewBag.ConnectionTypes = DefaultConnectionSettings.ConnectionTypes;
                ProjectInstance model = await db.Projects.FindAsync(db.CurrentProj);
                // Binding the root configuration returns null when there is nothing to bind. In
                // that case the connection values already stored with the project are shown
                // unchanged.
                DefaultConnectionSettings dcs = _configuration.Get<DefaultConnectionSettings>();
                if (dcs != null) {
                    // These assignments change only the in-memory entity that is shown in the
                    // form. No SaveChanges follows, so the store keeps its own copy until
                    // ConfigSettingsEditor writes the posted form back.
                    model.DefaultConnectionString = dcs.AppDataConnectionString;
                    model.DefaultProvider = dcs.AppDataConnectionType;
                }
                // The snapshot is kept under the fixed session key AUTHSTRING.
                // ConfigSettingsEditor compares the posted values with it to decide whether every
                // client must be warned about authentication changes.
                SessionCache.SetString("AUTHSTRING", GetAuthString(model));
                return View(model);
            }
        }
        /// <summary>
        /// Updates the configuration editor
        /// </summary>
        /// <param name="model">The edited model</param>
        [HttpPost]
        public async Task<IActionResult> ConfigSettingsEditor(ProjectInstance model) {
            // The connection settings are written back first. If binding yields null, or storing
            // fails (for example on file permissions), the exception is swallowed so that the
            // project record below is still saved.
            DefaultConnectionSettings dcs = _configuration.Get<DefaultConnectionSettings>();
            try {
                dcs.AppDataConnectionString = model.DefaultConnectionString;
                dcs.AppDataConnectionType = model.DefaultProvider;
                // Persists the default connection string and type through the host environment,
                // independently of the project record in the database.
                dcs.StoreConnectionSettings(_env);
            } catch (Exception) { // Possibly file permissions exception, still save what we can
            }
            // Worked example: if only the OpenID client id was edited, the new concatenation
            // differs from the AUTHSTRING snapshot. The snapshot is then replaced, and
            // WarnAuthChanges is broadcast once. A second save with no further edits matches the
            // new snapshot and sends nothing.
            string authStr = GetAuthString(model);
            bool authentication_changed = SessionCache.GetString("AUTHSTRING") != authStr;
            if (authentication_changed) {
                SessionCache.SetString("AUTHSTRING", authStr);
                // The warning goes to Clients.All, so every connected hub client receives it, not
                // only the administrator who saved.
                await HubContext.Clients.All.SendAsync("WarnAuthChanges");
            }
            using (DrasaLioContext db = GetDbContext()) {
                // Entries whose Id is 0 have never been stored. They are removed before Update,
                // because Update would otherwise mark them as new rows and insert them along with
                // the project.
                model._userResources.RemoveAll(x => x.Id == 0);
                // Update attaches the posted, untracked model and marks it modified, so the stored
                // record takes every mapped value from the form.
                db.Projects.Update(model);
                await db.SaveChangesAsync();
            }
            // Project settings are reloaded only after SaveChangesAsync completes, so the reload
            // reads the committed values.
            _services.GetService<IProjectSettings>().LoadSettings();
            // Returns 201 with the project id as the location and the saved model as the body.
            return Created(model.Id.ToString(), model);
        }
        /// <summary>
        /// Helper method to merge up the authentication connection strings into one authentication string
        /// </summary>
        /// <param name="model">Current project instance</param>
        /// <returns>A concatenation of all of the connection string and integration-related properties in the current <see cref="ProjectInstance"/></returns>
        private string GetAuthString(ProjectInstance model) {
            // Joins the external sign-in settings with no separator. A null member adds nothing,
            // because string concatenation treats null as empty. For example, ADFSRealm "a" and
            // OpenIdClientId "b" with every other member null give "ab". The result is used only
            // to detect changes, through the AUTHSTRING snapshot.
            return model.ADFSMetadataAddress + model.ADFSRealm + model.FacebookAppID + model.FacebookAppSecret + model.GoogleClientID + model.GoogleClientSecret + model.OpenIdAuthority + model.OpenIdClientId + model.OpenIdClientSecret + model.TwitterConsumerKey + model.TwitterConsumerSecret;
        }
        #endregion
        #region User resources
        /// <summary>
        /// Gets the user resources editor page
        /// </summary>
        /// <returns></returns>
        public IActionResult UserResources() {
            return View();
        }
        #endregion
        #region Custom Parameters
        /// <summary> 
        /// Returns page which allows user to create or manage custom settings
        /// </summary>
        public IActionResult CustomSettings() {
            // Feeds the data type choices on the custom settings page with the five fixed names
            // from GetTypes.
            ViewBag.DataTypes = GetTypes();
            return View();
        }
        #endregion
        #region Databases
        /// <summary>
        /// Gets the page for managing the databases registered for reporting use
        /// </summary>
        public IActionResult Databases() {
            // InitViewBag sets the studio flags, the tree-view preference and the scheduler switch
            // that the databases page reads.
            InitViewBag();
            return View();
        }
        /// <summary>
        /// Gets an editor for building connection strings for use in database configurations
        /// </summary>
        /// <param name="loadlibs">Indicates whether to load library overrides</param>
        public IActionResult BuildConnectionString(string loadlibs) {
            // The form offers the ODBC driver names returned by OdbcFunctions.GetOdbcDrivers.
            BuildConnectionStringModel model = new BuildConnectionStringModel();
            model.Drivers.AddRange(OdbcFunctions.GetOdbcDrivers());
            // Only emptiness is tested. Any non-empty value, including "false" or "0", sets
            // LoadLibs to true.
            if (string.IsNullOrEmpty(loadlibs)) {
                ViewBag.LoadLibs = false;
            } else {
                ViewBag.LoadLibs = true;
            }
            return View(model);
        }
        /// <summary>
        /// Updates the presented connection properties with the newly built connection string
        /// </summary>
        /// <param name="model">The current configuration setting values</param>
        [HttpPost]
        public async Task<IActionResult> BuildConnectionString(BuildConnectionStringModel model) {
            // Builds a semicolon-separated connection string whose layout depends on the provider.
            // An unrecognised provider matches no case, so the string stays empty and the empty
            // string is still broadcast.
            string connString = string.Empty;
            switch (model.Provider) {
                case "MySql.Data.MySqlClient":
                    // MySQL example: Server "db1", Database "sales", Username "u", with Password
                    // and Other empty, gives
                    // "provider=MySql.Data.MySqlClient;server=db1;database=sales;uid=u;". Server,
                    // uid and pwd appear only when non-empty. This branch never adds
                    // trusted_connection.
                    connString = "provider=" + model.Provider + ";";
                    connString = connString + ((String.IsNullOrEmpty(model.Server) == false) ? "server=" + model.Server + ";" : "");
                    connString = connString + "database=" + model.Database + ";";
                    connString = connString + ((String.IsNullOrEmpty(model.Username) == false) ? "uid=" + model.Username + ";" : "");
                    connString = connString + ((String.IsNullOrEmpty(model.Password) == false) ? "pwd=" + model.Password + ";" : "");
                    // Other is appended verbatim with no separator added, so any extra settings
                    // must carry their own semicolons between entries.
                    connString = connString + ((String.IsNullOrEmpty(model.Other) == false) ? model.Other : "");
                    break;
                case "System.Data.Odbc":
                    // The ODBC string starts with the selected driver and has no provider entry.
                    // The database entry is always written, even when empty.
                    connString = connString + "driver=" + model.Driver + ";";
                    connString = connString + ((String.IsNullOrEmpty(model.Server) == false) ? "server=" + model.Server + ";" : "");
                    connString = connString + "database=" + model.Database + ";";
                    // An empty username switches to integrated security: trusted_connection=yes is
                    // written, and any password is ignored. The same rule applies in the OLE DB
                    // and SqlClient branches.
                    if (String.IsNullOrEmpty(model.Username)) {
                        connString = connString + "trusted_connection=yes;";
                    } else {
                        connString = connString + ((String.IsNullOrEmpty(model.Username) == false) ? "uid=" + model.Username + ";" : "");
                        connString = connString + ((String.IsNullOrEmpty(model.Password) == false) ? "pwd=" + model.Password + ";" : "");
                    }
                    connString = connString + ((String.IsNullOrEmpty(model.Other) == false) ? model.Other : "");
                    break;
                case "System.Data.OleDb":
                    // OLE DB uses the separate OleProvider value for its provider entry, not the
                    // Provider that selected this branch.
                    connString = "provider=" + model.OleProvider + ";";
                    connString = connString + ((String.IsNullOrEmpty(model.Server) == false) ? "server=" + model.Server + ";" : "");
                    connString = connString + "database=" + model.Database + ";";
                    if (String.IsNullOrEmpty(model.Username)) {
                        connString = connString + "trusted_connection=yes;";
                    } else {
                        connString = connString + ((String.IsNullOrEmpty(model.Username) == false) ? "uid=" + model.Username + ";" : "");
                        connString = connString + ((String.IsNullOrEmpty(model.Password) == false) ? "pwd=" + model.Password + ";" : "");
                    }
                    connString = connString + ((String.IsNullOrEmpty(model.Other) == false) ? model.Other : "");
                    break;
                case "System.Data.SQLite":
                    // SQLite needs only the provider and a data source, which is taken from
                    // Database. Server and credentials are ignored. Example: Database "app.db"
                    // gives "provider=System.Data.SQLite;data source=app.db;".
                    connString = connString + "provider=" + model.Provider + ";";
                    connString = connString + "data source=" + model.Database + ";";
                    connString = connString + ((String.IsNullOrEmpty(model.Other) == false) ? model.Other : "");
                    break;
                case "System.Data.SqlClient":
                    // SqlClient has the same shape as the OLE DB branch, but its provider entry
                    // holds the selected Provider name.
                    connString = "provider=" + model.Provider + ";";
                    connString = connString + ((String.IsNullOrEmpty(model.Server) == false) ? "server=" + model.Server + ";" : "");
                    connString = connString + "database=" + model.Database + ";";
                    if (String.IsNullOrEmpty(model.Username)) {
                        connString = connString + "trusted_connection=yes;";
                    } else {
                        connString = connString + ((String.IsNullOrEmpty(model.Username) == false) ? "uid=" + model.Username + ";" : "");
                        connString = connString + ((String.IsNullOrEmpty(model.Password) == false) ? "pwd=" + model.Password + ";" : "");
                    }
                    connString = connString + ((String.IsNullOrEmpty(model.Other) == false) ? model.Other : "");
                    break;
            }
            // The result does not go back in the HTTP response. It is broadcast to every hub
            // client under SetConnectionString, and the response is a 201 with the body "1".
            await HubContext.Clients.All.SendAsync("SetConnectionString", connString);
            return Created("", "1");
        }
        /// <summary>
        /// Deletes the selected database configuration from the configuration repository
        /// </summary>
        /// <param name="id">Identifier of the item to be deleted</param>
        [HttpGet]
        public async Task<IActionResult> DeleteDatabase(int id) {
            // Removes the database configuration and then reloads both the data dictionary and the
            // connection sources, so no cached metadata or connection still refers to it. An
            // unknown id returns 400.
            using (DrasaLioContext db = GetDbContext()) {
                Database model = await db.Databases.FindAsync(id);
                if (model != null) {
                    db.Databases.Remove(model);
                    await db.SaveChangesAsync();
                    // Both reloads run only after SaveChangesAsync, so they read the store without
                    // the deleted row.
                    _services.GetService<IDataDictionary>().ReloadDataDictionary();
                    _services.GetService<IConnectionManager>().ReloadDataSources();
                    return Ok();
                }
            }
            return BadRequest();
        }
        /// <summary>
        /// Gets an editor for connection settings of the selected database by id
        /// </summary>
        /// <param name="id">If of desired database settings, or 0 for a new one</param>
        [HttpGet]
        public async Task<IActionResult> DatabaseEditor(int id) {
            // The full list of registered databases is always loaded for the selector. An id of 0
            // or less returns the full view with no model. A positive id returns the partial
            // editor with the found record, which is null when nothing matches.
            using (DrasaLioContext db = GetDbContext()) {
                Database model = await db.Databases.FindAsync(id);
                List<Database> databases = await db.Databases.ToListAsync();
                // The projection runs over the list already loaded in memory, so the view can
                // enumerate it after the context is disposed without a database round trip. IDs
                // become strings to serve as option values.
                ViewBag.Databases = databases.Select(x => new { value = x.ID.ToString(), text = x.Name });
                if (id > 0) {
                    return PartialView(model);
                }
            }
            return View();
        }
        /// <summary>
        /// Stamps the current UTC time without its millisecond component. For example, 10:15:30.742
        /// becomes 10:15:30 after 742 ms is subtracted, although ticks finer than a millisecond
        /// remain. The editors convert this stamp back to local time for display.
        /// </summary>
        private static void UpdateModelChangeDate(MetaDataObject model) {
            model.Updated = DateTime.Now.ToUniversalTime();
            model.Updated = model.Updated.AddMilliseconds(-model.Updated.Millisecond);
        }
        /// <summary>
        /// Updates the database configuration editor
        /// </summary>
        /// <param name="model">The edited model</param>
        [HttpPost]
        public async Task<IActionResult> DatabaseEditor(Database model) {
            // Saves the posted database configuration and reloads the data dictionary and then the
            // connection manager. After both reloads, the new connection settings take effect
            // without restarting the application.
            using (DrasaLioContext db = GetDbContext()) {
                UpdateModelChangeDate(model);
                db.Databases.Update(model);
                await db.SaveChangesAsync();
                _services.GetService<IDataDictionary>().ReloadDataDictionary();
                IConnectionManager conns = _services.GetService<IConnectionManager>();
                conns.ReloadDataSources();
                // Returns 201 with the record's UId as the location and the saved model as the
                // body.
                return Created(model.UId.ToString(), model);
            }
        }
        #endregion
        /// <summary>
        /// Determines whether a connection string can connect to the desired server
        /// </summary>
        /// <param name="connectionstring">The connection string to test</param>
        /// <returns>Returns a <see cref="BadRequestResult"/> if prohibited, or an <see cref="OkResult"/> otherwise</returns>
        [HttpGet]
        public IActionResult TestConnection(string connectionstring) {
            // An empty connection string returns 400 with this default message. Otherwise the test
            // result decides the outcome: success returns 200, and failure returns 400 carrying
            // the connection's own Error text.
            string error = "Connection failed for unknown reason.";
            if (!string.IsNullOrEmpty(connectionstring)) {
                IDataDictionary dict = _services.GetService<IDataDictionary>();
                ISecurity sec = _services.GetService<ISecurity>();
                ILocalizer loc = _services.GetService<ILocalizer>();
                Microsoft.Extensions.Logging.ILogger<StudioController> logger = _services.GetService<Microsoft.Extensions.Logging.ILogger<StudioController>>();
                IPluginRepository plugs = _services.GetService<IPluginRepository>();
                IProjectSettings settings = _services.GetService<IProjectSettings>();
                // A DataSource is built for this request from the services resolved above, so the
                // test uses the same dictionary, security, localization, plugin and settings
                // services as the rest of the application. The factory receives the raw string
                // with null as its second argument.
                DataSource dsFactory = new DataSource(settings, dict, sec, loc, logger, plugs);
                IConnectionFactory conns = dsFactory.CreateConnectionFromString(connectionstring, null);
                IConnection conn = conns.CreateConnection();
                bool connectionTest = conn.TestConnection();
                if (connectionTest) {
                    return Ok();
                } else {
                    error = conn.Error;
                }
            }
            return BadRequest(error);
        }
        #region Tables
        /// <summary>
        /// Adds a new table and gets the identifier of the new item
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<int> NewTable(int id) {
            // Creates a table named "New Table" under the database whose key is id, in the current
            // project, and returns the generated UId. The database must exist, because its UId and
            // entity are copied onto the table.
            using (DrasaLioContext db = GetDbContext()) {
                Database db_object = await db.Databases.FindAsync(id);
                Table model = new Table("New Table") { 
                    Virtual = true, 
                    NoRefresh = true, 
                    DatabaseUId = db_object.UId, 
                    Database = db_object, 
                    Project = await db.Projects.FindAsync(db.CurrentProj) }; // All new tables are created as virtuals to prevent irrecoverable mistakes
                UpdateModelChangeDate(model);
                db.Add(model);
                await db.SaveChangesAsync();
                // UId is filled in by the store during SaveChangesAsync, so it can only be
                // returned after the save.
                return model.UId;
            }
        }
        /// <summary>
        /// Gets a table editor for the selected table
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<IActionResult> TableEditor(int id) {
            // Virtual table plugins are offered by name, with the same string as both value and
            // text. The table is loaded with its OriginalTable so the editor can show it.
            using (DrasaLioContext db = GetDbContext()) {
                IPluginRepository plugins = _services.GetService<IPluginRepository>();
                ViewBag.Plugins = plugins.VirtualTables.Instances.Select(x => new { value = x.Metadata.Name, text = x.Metadata.Name });
                Table model = await db.Tables.Include(x => x.OriginalTable).Where(x => x.UId == id).FirstOrDefaultAsync();
                if (id > 0) {
                    ViewBag.TableCaption = model.Name;
                    // DateTime.MinValue means the record has never been stamped, so "Never" is
                    // shown. Otherwise the UTC stamp is converted to server local time and
                    // formatted with the general date and long time pattern of the current
                    // culture.
                    ViewBag.TableUpdated = model.Updated == DateTime.MinValue ? "Never" : model.Updated.ToLocalTime().ToString("G");
                    return PartialView(model);
                } else {
                    return View();
                }
            }
        }
        /// <summary>
        /// Updates the table configuration editor
        /// </summary>
        /// <param name="model">The edited model</param>
        [HttpPost]
        public async Task<IActionResult> TableEditor(Table model) {
            using (DrasaLioContext db = GetDbContext()) {
                // The stored version is read without tracking, so the context does not already
                // hold an instance with the same key when Update attaches the posted model. It
                // serves only to compare the old and new names.
                Table oldtable = await db.Tables.AsNoTracking().Where(x => x.UId == model.UId).FirstOrDefaultAsync();
                UpdateModelChangeDate(model);
                db.Tables.Update(model);
                // A rename is pushed into field names with string.Replace, which changes every
                // occurrence. For example, renaming "Orders" to "Sales" turns "Orders.Amount" into
                // "Sales.Amount" and "Orders.OrdersTotal" into "Sales.SalesTotal".
                if (oldtable.Name != model.Name) {
                    // We have to update the field names as well
                    List<Field> fields = await db.Fields.Where(x => x.TableUId == model.UId).ToListAsync();
                    foreach (Field field in fields) {
                        field.Name = field.Name.Replace(oldtable.Name, model.Name);
                        db.Fields.Update(field);
                    }
                }
                // One SaveChangesAsync writes the table and all renamed fields together, and the
                // dictionary is reloaded only afterwards.
                await db.SaveChangesAsync();
                _services.GetService<IDataDictionary>().ReloadDataDictionary();
                return Created(model.UId.ToString(), model);
            }
        }
        ///<summary>
        /// Clone the table
        /// </summary>
        /// <param name="model">selected table model</param>
        [HttpPost]
        public async Task<IActionResult> CloneSubtable(Table model) {
            // The posted Name is the name for the copy, and the posted UId selects the source
            // table, which is read without tracking. SchemaDiscovery.CreateSubTable builds the
            // copy for the current project, and the returned table is sent back with its UId as
            // the location.
            using (DrasaLioContext db = GetDbContext()) {
                string newname = model.Name;
                Table table = await db.Tables.AsNoTracking().Where(x => model.UId == x.UId).FirstOrDefaultAsync();
                string oldname = table.Name;
                EFModels.ProjectInstance project = db.Projects.Find(db.CurrentProj);
                DrasaLio.SchemaDiscovery.SchemaDiscovery schemaDiscovery = new DrasaLio.SchemaDiscovery.SchemaDiscovery(db, null, project);
                Table clone = await schemaDiscovery.CreateSubTable(table, newname, true);

                return Created(clone.UId.ToString(), clone);
               
            }
         
        }
        /// <summary>
        /// Clone the virtual tables
        /// </summary>
        /// <param name="model">selected virtual table model</param>
        [HttpPost]
        public async Task<IActionResult> CloneVirtualTable(Table model) {
            // Copies the table, then its fields, then every join that touches it, saving after
            // each stage. Fields need the new table's generated UId, and joins need a map from
            // each old field Guid to its copy. The copy is always virtual with NoRefresh set, and
            // the posted Name becomes both its Name and its TableName.
            using (DrasaLioContext db = GetDbContext()) {
                string newname = model.Name;
                // The source row is loaded untracked, so changing its keys and adding it inserts a
                // new row rather than altering the original.
                Table newtable = await db.Tables.AsNoTracking().Where(x => model.UId == x.UId).FirstOrDefaultAsync();
                string oldname = newtable.Name;
                // Resetting UId to 0 lets the store generate a new key, and a fresh Guid keeps ID
                // distinct from the source, because joins refer to tables by ID.
                newtable.UId = 0;
                newtable.Name = newname;
                newtable.TableName = newname;
                newtable.ID = Guid.NewGuid();
                newtable.Project = db.Projects.Find(db.CurrentProj);
                newtable.Virtual = true;
                newtable.NoRefresh = true;
                UpdateModelChangeDate(newtable);
                db.Tables.Add(newtable);
                await db.SaveChangesAsync();

                // Make a copy of the fields first
                IQueryable<Field> oldfields = db.Fields.Where(x => x.TableUId == model.UId);
                // Maps each source field's Guid to its copy. Join field lists store Guid strings,
                // and this map is used to translate them to the copied fields below.
                Dictionary<Guid, Field> newfields = new Dictionary<Guid, Field>();
                foreach (var fld in oldfields) {
                    fld.UId = 0;
                    var oldfld = fld.ID;
                    fld.ID = Guid.NewGuid();
                    // Field names carry the table name, so the old name is replaced. For example,
                    // cloning "Orders" as "Orders2" turns "Orders.Amount" into "Orders2.Amount".
                    fld.Name = fld.Name.Replace(oldname, newname);
                    // The new table's UId exists only because the table was saved above.
                    fld.TableUId = newtable.UId;
                    fld.Table = newtable;
                    UpdateModelChangeDate(fld);
                    db.Fields.Add(fld);
                    newfields.Add(oldfld, fld);
                }
                await db.SaveChangesAsync();

                // Joins where the source table is on either side are collected, and each one is
                // re-keyed and added as a new join for the copy.
                List<Join> joins = await db.Joins.Where(x => x.ChildTableID == model.ID || x.ParentTableID == model.ID).ToListAsync();
                foreach (var join in joins) {
                    join.UId = 0;
                    join.ID = Guid.NewGuid();
                    if (join.ParentTableID == model.ID) {
                        join.ParentTableID = newtable.ID;
                        join.ParentTable = newtable;
                        // Join field lists hold field Guids as strings. Each one is parsed and
                        // translated through newfields, so every listed field must belong to the
                        // source table, or the dictionary lookup throws.
                        var pflist = join.ParentFields.Select(x => Guid.Parse(x)).ToList();
                        join.ParentFields.Clear();
                        foreach (var f in pflist) {
                            join.ParentFields.Add(newfields[f].ID.ToString());
                        }
                    } else {
                        join.ChildTableID = newtable.ID;
                        join.ChildTable = newtable;
                        var cflist = join.ChildFields.Select(x => Guid.Parse(x)).ToList();
                        join.ChildFields.Clear();
                        foreach (var f in cflist) {
                            join.ChildFields.Add(newfields[f].ID.ToString());
                        }
                    }
                    // Update complex joins' names
                    if (!string.IsNullOrEmpty(join.ComplexExpression))
                        join.ComplexExpression = join.ComplexExpression.Replace(oldname, newname);
                    // Every copied join gets a fresh stamp and is added as a new row, which the
                    // final save writes.
                    UpdateModelChangeDate(join);
                    db.Joins.Add(join);
                }
                await db.SaveChangesAsync();
                // The response carries the new table, so the client can select the copy.
                return Created(newtable.UId.ToString(), newtable); // Send back a new model for the new table
            }
        }
        #endregion
        #region Data Groups
        /// <summary>
        /// Get datagroups for grid editor
        /// </summary>
        /// <param name="loadOptions"><see cref="DevExtreme.AspNet.Mvc.DataSourceLoadOptions"/> for current request</param>
        [HttpGet]
        public async Task<object> GetDataGroups(DataSourceLoadOptions loadOptions) {
            // The projection to id and name runs in the database, and the list is fully loaded.
            // DataSourceLoader then applies the grid's sorting, filtering and paging to that
            // in-memory list.
            using (DrasaLioContext db = GetDbContext()) {
                var datagroups = await db.DataGroups.Select(x => new { id = x.ID, name = x.Name }).ToListAsync();
                return DataSourceLoader.Load(datagroups, loadOptions);
            }
        }
        #endregion
        #region Roles
        /// <summary>
        /// Get roles for grid editor
        /// </summary>
        /// <param name="loadOptions"><see cref="DevExtreme.AspNet.Mvc.DataSourceLoadOptions"/> for current request</param>
        [HttpGet]
        public async Task<object> GetRoles(DataSourceLoadOptions loadOptions) {
            using (DrasaLioContext db = GetDbContext()) {
                // Same pattern as GetDataGroups: the id and name projection is loaded first, then
                // the grid's load options are applied in memory.
                var roles = await db.MetaDataRoles.Select(x => new { id = x.ID, name = x.Name }).ToListAsync();
                return DataSourceLoader.Load(roles, loadOptions);
            }
        }
        #endregion
        #region Fields
        /// <summary>
        /// Adds a new field
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<int> NewField(int id) {
            // Creates a string field named "<table>.NewField" with an empty format on the table
            // whose UId is id, and returns its generated UId. The table must exist, because its
            // name and key are read.
            using (DrasaLioContext db = GetDbContext()) {
                Table model = await db.Tables.FindAsync(id);
                Field new_fld = new Field($"{model.Name}.NewField") {
                    _dataType = "System.String", Format = string.Empty, 
                    TableUId = model.UId, Table = model, 
                    Project = await db.Projects.FindAsync(db.CurrentProj) 
                };
                UpdateModelChangeDate(new_fld);
                db.Add(new_fld);
                await db.SaveChangesAsync();
                return new_fld.UId;
            }
        }
        /// <summary>
        /// Gets a field editor for the selected field (based on id)
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<IActionResult> FieldEditor(int id) {
            using (DrasaLioContext db = GetDbContext()) {
                // FieldRefIDs is filled from the keys of UnloadedFields, which maps field Guids to
                // names, so the field multi-select can mark them. The stored plugin XML is also
                // unpacked into the simple form values that the POST rebuilds it from.
                Field model = await db.Fields.FindAsync(id);
                if (model != null)
                    model.FieldRefIDs = model.UnloadedFields.Select(x => x.Key).ToList();
                if (model != null && !string.IsNullOrEmpty(model.ValueConverter)) {
                    if (model.ValueConverter.Contains("DisplayFieldFromRelatedTableConverter")) {
                        try {
                            // A related-field converter stores its target in the name attribute of
                            // a returnField element. If that element is missing or the XML is
                            // malformed, the parse fails, the exception is swallowed and
                            // RelatedFieldData stays unset.
                            XElement data = XElement.Parse(model.PluginData);
                            Guid id2 = Guid.Parse(data.Descendants("returnField").Select(x => (String)x.Attribute("name")).FirstOrDefault());
                            model.RelatedFieldData = id2.ToString();
                        } catch (Exception) { }
                    }
                    // The match ignores case. For example, <values><value value="1"
                    // result="Yes"/><value value="0" result="No"/></values> becomes "1,Yes;0,No",
                    // with a semicolon between entries and none after the last one.
                    if (model.ValueConverter.ToUpper().Contains("ENUMERATEDFIELDVALUE")) {
                        XElement data = XElement.Parse(model.PluginData);
                        var tokens = data.Descendants("value").Select(x => (String)x.Attribute("value") + "," + (String)x.Attribute("result"));
                        var sb = new StringBuilder();
                        foreach (var t in tokens) {
                            if(sb.Length > 0) {
                                sb.Append(';');
                            }
                            sb.Append(t);
                        }
                        model.EnumFieldData = sb.ToString();
                    }
                }
                // Lookup lists are loaded only for a positive id, which returns the partial
                // editor. Otherwise the full view is returned with no model.
                if (id > 0) {
                    ViewBag.ValueConverters = GetValueConverters();
                    ViewBag.ValueConverterTypes = GetValueConverterTypes();
                    ViewBag.ValueMethods = GetValueMethods();
                    ViewBag.DataTypes = GetDataTypes().Select(x => new { value = x.FullName, text = x.Name });
                    // GetRelatedFieldsForTable opens its own context, so this call does not share
                    // the one in this action.
                    ViewBag.RelatedFields = await GetRelatedFieldsForTable(model.TableUId); // returns fields for referential lookups
                    // Every field in the store is listed by name with its Guid as the value. A
                    // field is preselected when its Guid is in FieldRefIDs.
                    ViewBag.Fields = (await db.Fields.OrderBy(x => x.Name).ToListAsync()).Select(x => new SelectListItem(x.Name, x.ID.ToString(), model.FieldRefIDs.Contains(x.ID))).ToList();
                    ViewBag.TableID = model.TableUId;
                    ViewBag.FieldCaption = model.Name;
                    ViewBag.FieldUpdated = model.Updated == DateTime.MinValue ? "Never" : model.Updated.ToLocalTime().ToString("G");
                    return PartialView(model);
                } else {
                    return View();
                }
            }
        }
        /// <summary>
        /// Gets a list of converter names and metadata from the plugin repository
        /// </summary>
        [HttpGet]
        public object GetValueConverters() {
            // Each converter plugin is reduced to its name and the short names of its source and
            // target types, for example Source "String" and Target "Int32".
            IPluginRepository plugins = _services.GetService<IPluginRepository>();
            return plugins.ValueConverters.Instances.Select(x => new { Name = x.Metadata.Name, Source = x.Metadata.SourceType.Name, Target = x.Metadata.TargetType.Name }).ToList();
        }
        /// <summary>
        /// Gets a list of named computations in the plugin repository
        /// </summary>
        [HttpGet]
        public object GetValueMethods() {
            IPluginRepository plugins = _services.GetService<IPluginRepository>();
            // Only the names of the value method plugins are returned.
            return plugins.ValuesMethods.Instances.Select(x => new { x.Metadata.Name }).ToList();
        }
        /// <summary>
        /// Gets the list of value converter descriptions
        /// </summary>
        [HttpGet]
        public List<string> GetValueConverterTypes() {
            IPluginRepository plugins = _services.GetService<IPluginRepository>();
            // Duplicates are removed, so two converters with the same target type produce one
            // entry.
            return plugins.ValueConverters.Instances.Select(x => x.Metadata.TargetType.Name).Distinct().ToList();
        }
        /// <summary>
        /// Returns types for data type drop down
        /// </summary>
        public List<string> GetTypes() {
            // Returns a fixed list of five names, built fresh on every call.
            List<string> types = new List<string> { "String", "Int", "DateTime", "Double", "Bool" };
            return types;
        }
        /// <summary>
        /// Updates the field configuration
        /// </summary>
        /// <param name="model">The edited model</param>
        [HttpPost]
        public async Task<IActionResult> FieldEditor(Field model) {
            using (DrasaLioContext db = GetDbContext()) {
                // The stored field is read untracked so Update can attach the posted model. It
                // supplies the old caption and heading for the heading rule.
                Field oldfld = db.Fields.AsNoTracking().Where(x => x.UId == model.UId).FirstOrDefault();
                // If a field name's caption has been updated, but the heading has not then it will be applied to the heading
                bool captChange = oldfld != null && oldfld.Caption != model.Caption;
                // Example: the old Caption and Heading are both "Amt", and the post changes
                // Caption to "Amount" while leaving Heading "Amt", so Heading becomes "Amount". If
                // the old Heading was "Total" and the post keeps "Total", the heading stays. A new
                // field with no stored version never triggers this rule.
                bool defChange = oldfld != null && (oldfld.Caption == oldfld.Heading || String.IsNullOrEmpty(model.Heading));
                if (captChange && defChange) {
                    model.Heading = model.Caption;
                }
                // Converts "1,Yes;0,No" into a values element with one value child per entry. Each
                // entry must contain a comma. Only the parts before and after the first comma are
                // used, so "a,b,c" gives value "a" and result "b".
                if (!String.IsNullOrEmpty(model.EnumFieldData)) {
                    var elements = new List<XElement>();
                    var toActOn = model.EnumFieldData.Split(";");
                    foreach (var e in toActOn) {
                        var value = e.Split(",")[0];
                        var result = e.Split(",")[1];
                        var xel = new XElement("value", new XAttribute("value", value), new XAttribute("result", result));
                        elements.Add(xel);
                    }
                    XElement enumElements = new XElement("values", elements.ToArray());
                    model.PluginData = enumElements.ToString();
                }
                // Runs after the enumeration block, so if both are posted this PluginData replaces
                // the enumeration XML. It takes the first join linking the field's own table with
                // the returned field's table, in either direction, and records that join's first
                // child field as the key.
                if (!String.IsNullOrEmpty(model.RelatedFieldData)) {
                    model.ValueConverter = "DisplayFieldFromRelatedTableConverter";
                    List<Guid> tables = new List<Guid>();
                    Field fieldToReturn = await db.Fields.Where(x => x.ID == Guid.Parse(model.RelatedFieldData)).FirstOrDefaultAsync();
                    Table child = await db.Tables.FindAsync(model.TableUId);
                    Table parent = await db.Tables.FindAsync(fieldToReturn.TableUId);
                    tables.Add(child.ID);
                    tables.Add(parent.ID);
                    Join relJoin = await db.Joins.Where(x => tables.Contains(x.ParentTableID) && tables.Contains(x.ChildTableID)).FirstOrDefaultAsync();
                    String keyField = "";
                    // The key is always the first child-side field of the join, whichever of the
                    // two tables is the child.
                    keyField = relJoin.ChildFields[0];
                    XElement pluginData = new XElement("pluginData", new XElement("keyField", new XAttribute("name", keyField)), new XElement("returnField", new XAttribute("name", fieldToReturn.ID)));
                    model.PluginData = pluginData.ToString();
                }
                // A null list leaves UnloadedFields exactly as posted. Otherwise it is rebuilt
                // from the store, so only Guids that match existing fields are kept, each with its
                // current name.
                if (model.FieldRefIDs != null) {
                    model.UnloadedFields.Clear();
                    List<Field> unloaded = await db.Fields.Where(x => model.FieldRefIDs.Contains(x.ID)).ToListAsync();
                    foreach (Field fld in unloaded)
                        model.UnloadedFields.Add(fld.ID, fld.Name);
                }
                UpdateModelChangeDate(model);
                db.Fields.Update(model);
                await db.SaveChangesAsync();
                // The dictionary is reloaded after the save, so the change is used at once.
                _services.GetService<IDataDictionary>().ReloadDataDictionary();
                return Created(model.UId.ToString(), model);
            }
        }
        #endregion
        #region Calculated Fields
        /// <summary>
        /// Adds a new calculated field
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<int> NewCalcField(int id) {
            // Like NewField, but it creates a calculated field with ExpressionTypes.Expression,
            // named "<table>.NewField" with the string data type, and returns its generated UId.
            using (DrasaLioContext db = GetDbContext()) {
                Table model = await db.Tables.FindAsync(id);
                CalculatedField new_cfld = new CalculatedField($"{model.Name}.NewField") {
                    _dataType = "System.String", Format = string.Empty, 
                    ExpressionType = ExpressionTypes.Expression, TableUId = model.UId, 
                    Table = model, 
                    Project = await db.Projects.FindAsync(db.CurrentProj) 
                };
                UpdateModelChangeDate(new_cfld);
                db.Add(new_cfld);
                await db.SaveChangesAsync();
                return new_cfld.UId;
            }
        }
        /// <summary>
        /// Gets a calculated field editor
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<IActionResult> CalcFieldEditor(int id) {
            using (DrasaLioContext db = GetDbContext()) {
                // Prepares the same editor state as FieldEditor: referenced field ids, related
                // field, enumeration text and lookup lists. The difference is that it loads the
                // record from CalculatedFields.
                CalculatedField model = await db.CalculatedFields.FindAsync(id);
                if (model != null)
                    model.FieldRefIDs = model.UnloadedFields.Select(x => x.Key).ToList();
                if (model != null && !string.IsNullOrEmpty(model.ValueConverter)) {
                    if (model.ValueConverter.Contains("DisplayFieldFromRelatedTableConverter")) {
                        XElement data = XElement.Parse(model.PluginData);
                        Guid id2 = Guid.Parse(data.Descendants("returnField").Select(x => (String)x.Attribute("name")).FirstOrDefault());
                        model.RelatedFieldData = id2.ToString();
                    }
                    if (model.ValueConverter.ToUpper().Contains("ENUMERATEDFIELDVALUE")) {
                        XElement data = XElement.Parse(model.PluginData);
                        var tokens = data.Descendants("value").Select(x => (String)x.Attribute("value") + "," + (String)x.Attribute("result"));
                        var sb = new StringBuilder();
                        foreach (var t in tokens) {
                            if (sb.Length > 0) {
                                sb.Append(';');
                            }
                            sb.Append(t);
                        }
                        model.EnumFieldData = sb.ToString();
                    }
                }
                if (id > 0) {
                    ViewBag.ValueConverters = GetValueConverters();
                    ViewBag.ValueConverterTypes = GetValueConverterTypes();
                    ViewBag.DataTypes = GetDataTypes().Select(x => new { value = x.FullName, text = x.Name });
                    ViewBag.ValueMethods = GetValueMethods();
                    ViewBag.RelatedFields = await GetRelatedFieldsForTable(model.TableUId);
                    ViewBag.Fields = (await db.Fields.OrderBy(x => x.Name).ToListAsync()).Select(x => new SelectListItem(x.Name, x.ID.ToString(), model.FieldRefIDs.Contains(x.ID))).ToList();
                    ViewBag.TableID = model.TableUId;
                    ViewBag.FieldCaption = model.Name;
                    ViewBag.FieldUpdated = model.Updated == DateTime.MinValue ? "Never" : model.Updated.ToLocalTime().ToString("G");
                    return PartialView(model);
                } else {
                    return View();
                }
            }
        }
        /// <summary>
        /// Gets a list of system-wide active data types (or available data types) for the data type enum
        /// </summary>
        private static List<Type> GetDataTypes() {
            // Fifteen fixed CLR types. Editors show each one with Name as the text and FullName as
            // the value, for example "Int32" and "System.Int32", or "Byte[]" and "System.Byte[]".
            List<Type> types = new List<Type> {
                typeof(bool), typeof(byte), typeof(byte[]), typeof(DateTime), typeof(decimal), typeof(double), typeof(Guid),
                typeof(short), typeof(int), typeof(long), typeof(object), typeof(sbyte), typeof(float), typeof(string), typeof(TimeSpan)
            };
            return types;
        }
        /// <summary>
        /// Updates the calculated field configuration
        /// </summary>
        /// <param name="model">The edited model</param>
        [HttpPost]
        public async Task<IActionResult> CalcFieldEditor(CalculatedField model) {
            using (DrasaLioContext db = GetDbContext()) {
                // Rebuilds PluginData and UnloadedFields exactly as the FieldEditor POST does,
                // with the same comma and semicolon format and the same ordering where a related
                // field overrides the enumeration. The caption-to-heading rule is not applied
                // here.
                if (!string.IsNullOrEmpty(model.EnumFieldData)) {
                    var elements = new List<XElement>();
                    var toActOn = model.EnumFieldData.Split(";");
                    foreach (var e in toActOn) {
                        var value = e.Split(",")[0];
                        var result = e.Split(",")[1];
                        var xel = new XElement("value", new XAttribute("value", value), new XAttribute("result", result));
                        elements.Add(xel);
                    }
                    XElement enumElements = new XElement("values", elements.ToArray());
                    model.PluginData = enumElements.ToString();
                }
                if (!String.IsNullOrEmpty(model.RelatedFieldData)) {
                    model.ValueConverter = "DisplayFieldFromRelatedTableConverter";
                    List<Guid> tables = new List<Guid>();
                    Field fieldToReturn = await db.Fields.Where(x => x.ID == Guid.Parse(model.RelatedFieldData)).FirstOrDefaultAsync();
                    Table child = await db.Tables.FindAsync(model.TableUId);
                    Table parent = await db.Tables.FindAsync(fieldToReturn.TableUId);
                    tables.Add(child.ID);
                    tables.Add(parent.ID);
                    Join relJoin = await db.Joins.Where(x => tables.Contains(x.ParentTableID) && tables.Contains(x.ChildTableID)).FirstOrDefaultAsync();
                    String keyField = "";
                    keyField = relJoin.ChildFields[0];
                    XElement pluginData = new XElement("pluginData", new XElement("keyField", new XAttribute("name", keyField)), new XElement("returnField", new XAttribute("name", fieldToReturn.ID)));
                    model.PluginData = pluginData.ToString();
                }
                if (model.FieldRefIDs != null) {
                    model.UnloadedFields.Clear();
                    List<Field> unloaded = await db.Fields.Where(x => model.FieldRefIDs.Contains(x.ID)).ToListAsync();
                    foreach (Field fld in unloaded)
                        model.UnloadedFields.Add(fld.ID, fld.Name);
                }
                UpdateModelChangeDate(model);
                // Saving through CalculatedFields keeps the entity in the calculated field set,
                // and the dictionary is reloaded afterwards.
                db.CalculatedFields.Update(model);
                await db.SaveChangesAsync();
                _services.GetService<IDataDictionary>().ReloadDataDictionary();
                return Created(model.UId.ToString(), model);
            }
        }
        #endregion
        #region Joins
        /// <summary>
        /// Gets a list of tables in the current data dictionary
        /// </summary>
        /// <param name="loadOptions"><see cref="DevExtreme.AspNet.Mvc.DataSourceLoadOptions"/> for current request</param>
        [HttpGet]
        public async Task<object> GetTables(DataSourceLoadOptions loadOptions)
        {
            using (DrasaLioContext db = GetDbContext())
            {
                // With more than one registered database, each table name gets its database name
                // as a suffix, for example "Orders (Sales)", so tables with the same name can be
                // told apart. Sorting is applied to the suffixed name.
                bool multidb = db.Databases.Count() > 1;
                return DataSourceLoader.Load(await db.Tables.Select(x => new { id = x.ID, name = x.Name + (multidb ? " (" + x.Database.Name + ")" : "")}).OrderBy(o => o.name).ToListAsync(), loadOptions);
            }
        }
        /// <summary>
        /// Gets a standard grid editor for adding, changing, and deleting joins from the list
        /// </summary>
        /// <param name="loadOptions"><see cref="DevExtreme.AspNet.Mvc.DataSourceLoadOptions"/> for current request</param>
        [HttpGet]
        public async Task<object> GetJoins(DataSourceLoadOptions loadOptions) {
            // Each join is shown as "parent-child" using table names looked up by Guid. A missing
            // table leaves its side empty, for example "Orders-". Each join costs two table
            // queries.
            using (DrasaLioContext db = GetDbContext()) {
                List<JoinModel> joins = new List<JoinModel>();
                foreach (var join in await db.Joins.ToListAsync()) {
                    var childName = "";
                    var parentName = "";
                    Table? ta = db.Tables.Where(x => x.ID == join.ChildTableID).FirstOrDefault();
                    if(ta != null) {
                        childName = ta.Name;
                    }
                    Table? tb = db.Tables.Where(x => x.ID == join.ParentTableID).FirstOrDefault();
                    if(tb != null) {
                        parentName = tb.Name;
                    }
                    joins.Add(new JoinModel() { name = parentName + "-" + childName, id = join.ID });
                }
                return DataSourceLoader.Load(joins, loadOptions);
            }
        }
        /// <summary>
        /// Deletes the selected join from the list
        /// </summary>
        /// <param name="id">Identifier of the item to be deleted</param>
        [HttpGet]
        public async Task<IActionResult> DeleteJoin(int id) {
            // Removes the join and reloads the dictionary. An unknown id returns 400 and changes
            // nothing.
            using (DrasaLioContext db = GetDbContext()) {
                Join model = await db.Joins.FindAsync(id);
                if (model != null) {
                    db.Joins.Remove(model);
                    await db.SaveChangesAsync();
                    _services.GetService<IDataDictionary>().ReloadDataDictionary();
                    return Ok();
                }
            }
            return BadRequest();
        }
        /// <summary>
        /// Adds a new join for the current project
        /// </summary>
        /// <param name="id"></param>
        [HttpGet]
        public async Task<int> NewJoin(int id) {
            // The table whose UId is id becomes the parent. The child is the first table returned,
            // or the second one when the first is the parent. Within one context the same row
            // comes back as the same tracked instance, so reference equality detects that case.
            // The store must hold at least two tables, each with at least one field.
            using (DrasaLioContext db = GetDbContext()) {
                Table table = await db.Tables.FindAsync(id);
                Table child = await db.Tables.FirstAsync();
                if (table == child) {
                    child = await db.Tables.Skip(1).FirstAsync();
                }
                Join model = new Join() { 
                    ParentTable = table, 
                    ParentTableID = table.ID, 
                    ChildTableID = child.ID, 
                    ChildTable = child };
                // Each side is seeded with its table's first field, and Weight starts at 1, so the
                // new join is complete enough to open in the editor.
                Field leftFld = await db.Fields.Where(x => x.TableUId == table.UId).FirstAsync();
                model.ParentFields.Add(leftFld.ID.ToString());
                Field rightFld = await db.Fields.Where(x => x.TableUId == child.UId).FirstAsync();
                model.ChildFields.Add(rightFld.ID.ToString());
                model.Project = await db.Projects.FindAsync(db.CurrentProj);
                model.Weight = 1;
                UpdateModelChangeDate(model);
                db.Add(model);
                await db.SaveChangesAsync();
                return model.UId;
            }
        }
        /// <summary> 
        /// Returns the form used to edit joins 
        /// </summary> 
        [HttpGet]
        public async Task<IActionResult> JoinEditor(int id) {
            using (DrasaLioContext db = GetDbContext()) {
                // Loads both table entities and lowercases the field Guid strings, which is the
                // form Guid.ToString produces. Weight is raised to at least 1. Any failure,
                // including a join that is not found, is swallowed, and the view then receives
                // whatever model state resulted.
                Join model = await db.Joins.FindAsync(id);
                try {
                    model.ParentTable = await db.Tables.Where(x => x.ID == model.ParentTableID).FirstOrDefaultAsync();
                    model.ChildTable = await db.Tables.Where(x => x.ID == model.ChildTableID).FirstOrDefaultAsync();
                    model.ParentFields = model.ParentFields.Select(x => x.ToLower()).ToList();
                    model.ChildFields = model.ChildFields.Select(x => x.ToLower()).ToList();
                    if (model.Weight < 1) { model.Weight = 1; }
                } catch (Exception) { }
                if (id > 0) {
                    return PartialView(model);
                } else {
                    return View();
                }
            }
        }
        /// <summary> 
        /// Stores an updated join in the repository 
        /// </summary> 
        [HttpPost]
        public async Task<IActionResult> JoinEditor(Join model) {
            using (DrasaLioContext db = GetDbContext()) {
                // Rebuild the join expressions from the parent and child field lists
                if (model.ParentFields != null) {
                    model.Expressions.Clear();
                    // Parent and child fields are paired by position, and each JoinExpression
                    // takes the child field first. For example, parents [A, B] and children [X, Y]
                    // give expressions (X, A) and (Y, B). ChildFields must hold at least as many
                    // entries as ParentFields.
                    for (int i = 0; i < model.ParentFields.Count; i++) {
                        string lFld = model.ParentFields[i];
                        string rFld = model.ChildFields[i];
                        JoinExpression newExpr = new JoinExpression(rFld, lFld, null);
                        model.Expressions.Add(newExpr);
                    }
                }
                UpdateModelChangeDate(model);
                // Update writes the posted join with its rebuilt expressions. When ParentFields is
                // null, the expressions are stored as posted.
                db.Joins.Update(model);
                await db.SaveChangesAsync();
                _services.GetService<IDataDictionary>().ReloadDataDictionary();
                return Created(model.UId.ToString(), model);
            }
        }
        /// <summary>
        /// Gets a list of fields for the specified table
        /// </summary>
        /// <param name="id">The id of the table to load the fields for</param>
        [HttpGet]
        public async Task<object> GetFieldsForTable(string id) {
            // id is the table's Guid as text and must parse. The result is a plain id and name
            // list without grid load options, which suits dependent field selectors.
            using (DrasaLioContext db = GetDbContext()) {
                Table table = await db.Tables.FirstOrDefaultAsync(x => x.ID == Guid.Parse(id));
                var fl = await db.Fields
                    .Where(x => x.TableUId == table.UId)
                    .Select(x => new { id = x.ID, name = x.Name })
                    .ToListAsync();
                return fl;
            }
        }
        /// <summary>
        /// Gets a list of fields suitable for referential lookup for a specified table
        /// </summary>
        /// <param name="tableID">Id of the table to load the fields for</param>
        [HttpGet]
        public async Task<object> GetRelatedFieldsForTable(int tableID) {
            using (DrasaLioContext db = GetDbContext()) {
                // Collects the fields of every table joined to this one, taking whichever side of
                // each join is not this table. A table reached by two joins contributes its fields
                // twice, and a table with no joins yields an empty list.
                Table table = await db.Tables.FindAsync(tableID);
                List<Field> fields = new List<Field>();
                List<Join> joins = await db.Joins.Where(x => x.ChildTableID == table.ID || x.ParentTableID == table.ID).ToListAsync();
                foreach (Join j in joins) {
                    Guid childTableId = (table.ID == j.ChildTableID) ? j.ParentTableID : j.ChildTableID;
                    Table childTable = await db.Tables.Where(x => x.ID == childTableId).FirstOrDefaultAsync();
                    fields.AddRange(db.Fields.Where(x => x.TableUId == childTable.UId));
                }
                var r = fields.Select(x => new { id = x.ID, name = x.Name }).ToList();
                return r;
            }
        }
        /// <summary>
        /// Gets a list of all fields with their database and table names
        /// </summary>
        /// <param name="loadOptions"><see cref="DevExtreme.AspNet.Mvc.DataSourceLoadOptions"/> for current request</param>
        [HttpGet]
        public async Task<object> GetAllFields(DataSourceLoadOptions loadOptions) {
            using (DrasaLioContext db = GetDbContext()) {
                // Maps each table UId to its database name, and takes the two identifier delimiter
                // characters from the database of the first table loaded, then uses them for every
                // field.
                Dictionary<int, string> dbIndex = new Dictionary<int, string>();
                string delim1 = string.Empty;
                string delim2 = string.Empty;
                foreach (var t in await db.Tables.Include(x => x.Database).ToListAsync()) {
                    dbIndex.Add(t.UId, t.Database.Name);
                    if (string.IsNullOrEmpty(delim1)) {
                        delim1 = t.Database.Delimiters[0].ToString();
                        delim2 = t.Database.Delimiters[1].ToString();
                    }
                }
                // Example with delimiters "[" and "]": Name "[Orders].[Amount]" and FieldName
                // "[Amount]" give table "Orders" once the field name, the dot and the delimiters
                // are stripped, and field "Amount". The database name is looked up in memory
                // through dbIndex.
                var fl = await db.Fields
                    .Select(x => new { 
                        id = x.ID, 
                        database = dbIndex[x.TableUId], 
                        table = x.Name.Replace(x.FieldName, "").Replace(".", "").Replace(delim1, "").Replace(delim2, ""), 
                        field = x.FieldName.Replace(delim1, "").Replace(delim2, ""),
                        name = x.Name })
                    .ToListAsync();
                return DataSourceLoader.Load(fl, loadOptions);
            }
        }
        #endregion
        #region Grid editors
        /// <summary>
        /// Gets a list of format strings for number formatting
        /// </summary>
        /// <param name="loadOptions"><see cref="DataSourceLoadOptions"/> for GET request</param>
        [HttpGet]
        public async Task<object> GetFormats(DataSourceLoadOptions loadOptions) {
            // Reads the field Guid from the userData query value. It offers every registered
            // format whose Types include the field's data type, then appends the field's own
            // Format. A format with a function is written as "{Fn(value)}", for example
            // "{Currency(value)}". Any failure leaves the list empty.
            using (DrasaLioContext db = GetDbContext()) {
                List<string> formats = new List<string>();
                var query = this.Request.Query.ToDictionary(x => x.Key, x => x.Value);
                try {
                    if (query.TryGetValue("userData", out var userdata)) {
                        Guid id = Guid.Parse(userdata[0]);
                        Field field = await db.Fields.FirstAsync(x => x.ID == id);
                        IPluginRepository plugs = _services.GetService<IPluginRepository>();
                        FieldFormats formatter = _services.GetService<FieldFormats>();
                        List<IFieldFormat> fieldFormats = formatter.GetFieldFormats();
                        formats.AddRange(fieldFormats.Where(x => x.Types.Contains(field.DataType)).Select(y => string.IsNullOrWhiteSpace(y.Function) ? y.Format : "{" + y.Function + "(value)}"));
                        formats.Add(field.Format);
                    }
                } catch (Exception) { }
                return DataSourceLoader.Load(formats, loadOptions);
            }
        }
        #endregion
        #region Delete functions
        /// <summary>
        /// Deletes the selected calculated field from the list
        /// </summary>
        /// <param name="id">Identifier of the item to be deleted</param>
        [HttpGet]
        public async Task<IActionResult> DeleteCalcField(int id) {
            // Removes the calculated field and reloads the dictionary. An unknown id returns 400.
            using (DrasaLioContext db = GetDbContext()) {
                CalculatedField model = await db.CalculatedFields.FindAsync(id);
                if (model != null) {
                    db.CalculatedFields.Remove(model);
                    await db.SaveChangesAsync();
                    _services.GetService<IDataDictionary>().ReloadDataDictionary();
                    return Ok();
                }
            }
            return BadRequest();
        }
        /// <summary>
        /// Deletes the selected field from the list
        /// </summary>
        /// <param name="id">Identifier of the item to be deleted</param>
        [HttpGet]
        public async Task<IActionResult> DeleteField(int id) {
            // Removes the field and reloads the dictionary. An unknown id returns 400.
            using (DrasaLioContext db = GetDbContext()) {
                Field model = await db.Fields.FindAsync(id);
                if (model != null) {
                    db.Fields.Remove(model);
                    await db.SaveChangesAsync();
                    _services.GetService<IDataDictionary>().ReloadDataDictionary();
                    return Ok();
                }
            }
            return BadRequest();
        }

        /// <summary>
        /// Deletes the selected table from the list
        /// </summary>
        /// <param name="id">Identifier of the item to be deleted</param>
        [HttpGet]
        public async Task<IActionResult> DeleteTable(int id) {
            // The table is removed and saved first. Its Guid is still readable from the removed
            // entity, and it selects the joins on either side, which are deleted in a second save
            // before the dictionary is reloaded.
            using (DrasaLioContext db = GetDbContext()) {
                Table table = await db.Tables.FindAsync(id);
                if (table != null) {
                    db.Tables.Remove(table);
                    await db.SaveChangesAsync();
                    var joins = await db.Joins.Where(x => x.ChildTableID == table.ID || x.ParentTableID == table.ID).ToListAsync();
                    foreach (var join in joins) {
                        db.Joins.Remove(join);
                    }
                    await db.SaveChangesAsync();
                    _services.GetService<IDataDictionary>().ReloadDataDictionary();
                    return Ok();
                }
            }
            return BadRequest();
        }
        #endregion
        /// <summary>
        /// Gets the basic navigation page for studio configuration
        /// </summary>
        public async Task<IActionResult> Index() {
            // Shows the current project's name and the studio flags, and passes the navigation
            // items with icons as the model.
            using (DrasaLioContext db = GetDbContext()) {
                ProjectInstance inst = await db.Projects.FindAsync(db.CurrentProj);
                ViewBag.ProjectName = inst.ApplicationName;
                InitViewBag();
                bool Licensed = _licenses.Unactivated && _licenses.UnactivatedExpiry > DateTime.Now;
                if(!Licensed) {
                    Licensed = _licenses.Licenses.Any(x => x.Type == LicenseType.DeveloperStudio || x.Type == LicenseType.Professional);
                }
                ViewBag.Licensed = true;
                return View(StudioNavigationItems.NavigationItemsWithIcon);
            }
        }
        /// <summary>
        /// UseTreeView is true only when the session value parses as true, case-insensitively. A
        /// missing or other value gives false. SchedulerEnabled is true unless configuration binds
        /// and supplies its own value.
        /// </summary>
        private void InitViewBag() {
            ViewBag.IsAdmin = true;
            ViewBag.IsStudio = true;
            bool useTreeView = false;
            ViewBag.UseTreeView = false;
            if (bool.TryParse(SessionCache.GetString("UseTreeView"), out useTreeView) && useTreeView) {
                ViewBag.UseTreeView = true;
            }
            ViewBag.SchedulerEnabled = true;
            DefaultConnectionSettings settings = _configuration.Get<DefaultConnectionSettings>();
            if (settings != null) {
                ViewBag.SchedulerEnabled = settings.SchedulerEnabled;
            }
        }
        /// <summary>
        /// Each call creates a new context that the caller owns and must dispose, and every caller
        /// here wraps it in using. CurrentProj is set only when the session's CurrentProject value
        /// parses as an integer; otherwise the context keeps its own default.
        /// </summary>
        private DrasaLioContext GetDbContext() {
            DrasaLioContext db = _dbContextFactory.CreateDbContext();
            if (Int32.TryParse(SessionCache.GetString("CurrentProject"), out var currentProj))
                db.CurrentProj = currentProj;
            return db;
        }
    }
}
