/*
 * Lets an administrator choose and check the database connection. The GET form is prefilled with a
 * SQLite default only when no connection string is configured yet. On POST, TestConnection tries
 * to open a connection with the submitted settings. Only if that succeeds are the settings stored
 * and copied into the injected settings object; the user is then signed out and the host is told
 * to stop before the browser is redirected to the site root. Any failure message from the test is
 * shown on the form instead.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Options;
using System.Net.Mail;
using Microsoft.Extensions.DependencyInjection;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using MySqlConnector;
using Microsoft.Extensions.Hosting;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Data.SqlClient;

namespace DrasaLio.Web
{
    /// <summary>
    /// Every action here requires the "Administrators" policy, including the first-time setup form.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    public class SetupConnectionController : SQBaseController
    {
        /// <summary>
        /// The POST action overwrites this object's fields after a successful test.
        /// </summary>
        private DefaultConnectionSettings DefaultConnection { get; set; }
        private readonly IHostEnvironment _env;
        private readonly ILogger<SetupConnectionController> _logger;
        private IHostApplicationLifetime _applifetime { get; set; }
        private DrasaLioContext _db { get; set; }

        public SetupConnectionController(IOptions<DefaultConnectionSettings> connSettings, IHostApplicationLifetime applifetime, DrasaLioContext db, IHostEnvironment env, ILogger<SetupConnectionController> logger)
        {
            DefaultConnection = connSettings.Value;
            _applifetime = applifetime;
            _db = db;
            _env = env;
            _logger = logger;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Runs before each action and gives every view of this controller the request's path
            // base.
            ViewBag.ApplicationBaseUrl = $"{this.Request.PathBase}";
            base.OnActionExecuting(filterContext);
        }

        public IActionResult Index()
        {
            var model = new DefaultConnectionSettings();
            // An existing connection string leaves the model at its type defaults, so the SQLite
            // sample is offered only on first setup.
            if(String.IsNullOrEmpty(DefaultConnection.DefaultConnectionString))
            {
                model.ConnectionType = "SQLite";
                model.DefaultConnectionString = "Data Source=Project_Data/drasalio.db";
            }
            return View(model);
        }

        [HttpPost()]
        public IActionResult Index(DefaultConnectionSettings model)
        {
            // An empty string means the connection opened; any other text is the error to report.
            string message = TestConnection(model);
            if (String.IsNullOrEmpty(message))
            {
                // Settings are persisted before the in-memory copy is changed, so the stored
                // values match what was tested.
                model.StoreConnectionSettings(_env);

                DefaultConnection.DefaultConnectionString = model.DefaultConnectionString;
                DefaultConnection.ConnectionType = model.ConnectionType;
                var redirectURL = this.Request.PathBase + "/";

                // Sign-out so our cookie doesn't break the next run
                IdentityHelper.Signout(this);

                // Stopping the host ends this run, yet the redirect is still returned to the
                // client; with a path base of "/app" it goes to "/app/".
                _applifetime.StopApplication();
                return new RedirectResult(redirectURL);
            }
            else
            {
                this.ModelState.AddModelError("", "The connection to the database failed. The error message was: " + message);
                return View(model);
            }
        }

        public IActionResult CreateProject()
        {
            var model = new NewProjectModel() { CreateProject = true, FirstProject = true };
            ViewBag.NewProject = true;
            ViewBag.RefreshDatabase = false;
            ViewBag.ButtonText = "Create Project";
            return View(model);
        }

        /// <summary>
        /// Returns "" on success, the exception message when opening throws, or "Failed" when
        /// ConnectionType matches none of the three names or the connection is not Open afterwards.
        /// </summary>
        private string TestConnection(DefaultConnectionSettings model)
        {
            try
            {
                var connString = model.DefaultConnectionString;

                IDbConnection? conn = null;
                switch (model.ConnectionType)
                {
                    case "SQLite":
                        conn = new SQLiteConnection(connString);
                        break;
                    case "MySql":
                        // Trailing semicolons are trimmed before the timeout is appended, so
                        // "Server=x;" becomes "Server=x;Connection Timeout=5"; SQLite gets no
                        // timeout.
                        conn = new MySqlConnection(connString?.TrimEnd(';') + ";Connection Timeout=5");
                        break;
                    case "SqlServer":
                        conn = new SqlConnection(connString?.TrimEnd(';') + ";Connection Timeout=5");
                        break;
                }

                if (conn != null) {
                    // Disposal runs on every path out of the block, including when Open throws.
                    using (conn)
                    {
                        conn.Open();
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                            return "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, but only its message reaches the form.
                _logger.Error(ex.ToString());
                return ex.Message;
            }
            return "Failed";
        }
    }
}
