/*
 * Sets up an ASP.NET Core web application in two phases: ConfigureServices registers the database
 * contexts, cache, data protection, session, MVC, SignalR, cookie and external sign-in,
 * authorization and the dashboard configurator, and Configure then builds the request pipeline.
 * ConfigureServices runs first and sets the static Clustered flag, which Configure later reads.
 * Configure migrates both databases. If migration fails, it skips the default project import and
 * the block that wires report storage, the job listener and the static HTTP context accessor. The
 * user and datasource delegates handed to AddDrasaLio read that static accessor, so they only see
 * request data once Configure has stored it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using DevExpress.AspNetCore;
using DevExpress.DashboardAspNetCore;
using DevExpress.DashboardWeb;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ClientControls;
using DevExpress.XtraReports.Web.Extensions;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.CookiePolicy;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.SqlServer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using NLog;
using NLog.Web;
using Quartz;
using Quartz.Impl.Matchers;
using System.Net;
using System.Xml.Serialization;
using IHostingEnvironment = Microsoft.Extensions.Hosting.IHostingEnvironment;
using DrasaLio.Web;
using DevExpress.Security.Resources;
using DevExpress.XtraReports.Security;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;

namespace DrasaLio.Web
{
    public class Startup
    {
		/// <summary>
		/// Static so that the static GetCurrentUser and GetCurrentDatasource delegates can reach
		/// the current request. It stays null until Configure finishes successfully, and until then
		/// both delegates use their fallback lookup.
		/// </summary>
		private static IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Configuration and environment come from the host and are kept for both phases; the
        /// content root path anchors the key store, the project data folder and relative SQLite
        /// file paths.
        /// </summary>
        public Startup(IConfiguration configuration, Microsoft.AspNetCore.Hosting.IWebHostEnvironment env)
        {
            Configuration = configuration;
            HostEnvironment = env;
        }

        private IConfiguration Configuration { get; }
        private IWebHostEnvironment HostEnvironment { get; }

        /// <summary>
        /// Assigned in Configure after migration succeeds and shared with the report storage and
        /// the job listener; it is null before that point or when migration fails.
        /// </summary>
        public static IHubContext<MessageHub> HubContext { get; set; }


        /// <summary>
        /// Becomes true in ConfigureServices only when a cache connection string is configured;
        /// Configure reads it to enable forwarded headers and to force the https scheme.
        /// </summary>
        public static Boolean Clustered { get; set; }


        // This method gets called by the runtime. Use this method to add services to the container.
        // For more information on how to configure your application, visit https://go.microsoft.com/fwlink/?LinkID=398940
        public void ConfigureServices(IServiceCollection services)
        {
            // Registers the content root as an NLog variable once; ReconfigExistingLoggers makes
            // loggers that were already created pick up the new value.
            if (!LogManager.Configuration.Variables.ContainsKey("aspnet-appbasepath"))
            {
                LogManager.Configuration.Variables.Add("aspnet-appbasepath", HostEnvironment.ContentRootPath);
                LogManager.ReconfigExistingLoggers();
            }
            services.Configure<DefaultConnectionSettings>(Configuration);
            // Both factories are singletons, and their option lambdas re-read the settings each
            // time options are built. ConnectionType must match "SqlServer", "SQLite" or "MySql"
            // exactly, including case; any other value leaves no provider set.
            services.AddDbContextFactory<DrasaLioContext, DrasaLioContextFactory>(options =>
            {
                var settings = Configuration.Get<DefaultConnectionSettings>();
                if (settings.ConnectionType == "SqlServer")
                    options.UseSqlServer(settings.DefaultConnectionString, x => x.MigrationsAssembly("DrasaLio.MigrationsSqlServer"));
                if (settings.ConnectionType == "SQLite")
                {
                    // A relative SQLite file name is rewritten to sit under the content root, so
                    // the file location does not depend on the process working directory.
                    string ds = AddBasePathToDataSource(settings.DefaultConnectionString);
                    options.UseSqlite(ds, x => x.MigrationsAssembly("DrasaLio.MigrationsSQLite"));
                }
                if (settings.ConnectionType == "MySql")
                {
                    // AutoDetect connects to the server to read its version, so the MySQL server
                    // must be reachable whenever these options are built.
                    var version = ServerVersion.AutoDetect(settings.DefaultConnectionString);
                    options.UseMySql(settings.DefaultConnectionString, version, x => x.MigrationsAssembly("DrasaLio.MigrationsMySql"));
                }

            }, ServiceLifetime.Singleton);

            // The application context always uses SQLite, whatever ConnectionType is set to.
            services.AddDbContextFactory<DrasaLioAppContext, DrasaLioAppContextFactory>(options =>
            {
                var settings = Configuration.Get<DefaultConnectionSettings>();
                var ds = AddBasePathToDataSource(settings.AppDataConnectionString);
                options.UseSqlite(ds, x => x.MigrationsAssembly("DrasaLio.MigrationsSQLite"));
            }, ServiceLifetime.Singleton);

            var cacheconnstring = Configuration["CacheConnectionString"];

            // Data protection keys are written under App_Data/kstore. Cookies protected with them
            // can still be read after a restart, as long as this folder is kept.
            var securitykeypath = Path.Combine(HostEnvironment.ContentRootPath, "App_Data", "kstore");
            if (!Directory.Exists(securitykeypath))
            {
                Directory.CreateDirectory(securitykeypath);
            }
            var projectdatapath = Path.Combine(HostEnvironment.ContentRootPath, "Project_Data");
            if (!Directory.Exists(projectdatapath))
            {
                Directory.CreateDirectory(projectdatapath);
            }
            services.AddDataProtection()
                .PersistKeysToFileSystem(new DirectoryInfo(securitykeypath));


            // Without a cache connection string, the distributed cache lives in process memory and
            // is lost on restart. With one, the cache table in SQL Server is shared, and the app
            // is treated as clustered behind a proxy.
            if (string.IsNullOrEmpty(cacheconnstring))
            {
                services.AddDistributedMemoryCache();
            }
            else
            {
                Clustered = true;
                services.AddDistributedSqlServerCache(options =>
                {
                    options.ConnectionString = cacheconnstring;
                    options.SchemaName = "dbo";
                    options.TableName = "SQWebCache";

                });
                // Only the client address and scheme headers are honoured, and only in clustered
                // mode, because UseForwardedHeaders is called only there.
                services.Configure<ForwardedHeadersOptions>(options =>
                {
                    options.ForwardedHeaders = ForwardedHeaders.XForwardedFor
                                               | ForwardedHeaders.XForwardedProto;
                });
            }
            services.Configure<CookiePolicyOptions>(options =>
            {
                // Unspecified as the minimum leaves each cookie's own SameSite value alone. The
                // two callbacks then lower None to Unspecified for the user agents that
                // DisallowsSameSiteNone lists.
                options.MinimumSameSitePolicy = SameSiteMode.Unspecified;
                options.OnAppendCookie = cookieContext =>
                    CheckSameSite(cookieContext.Context, cookieContext.CookieOptions);
                options.OnDeleteCookie = cookieContext =>
                    CheckSameSite(cookieContext.Context, cookieContext.CookieOptions);
            });
            var authentication = Configuration.Get<AuthenticationSettings>();
            // Fallback base name, replaced by the CookieName setting when present. With CookieName
            // "X", the cookies become X_session, X_auth and X_external_auth.
            string cookiename = "65AF4ERB323T";
            if (!string.IsNullOrEmpty(Configuration["CookieName"]))
            {
                cookiename = Configuration["CookieName"];
            }
            services.AddSession(options =>
            {
                // A positive authentication Timeout wins; otherwise the logintimeout setting is
                // used. For example, Timeout 0 with logintimeout 30 gives a 30-minute idle
                // timeout. If both are missing, GetValue returns 0 and the timeout is zero.
                options.IdleTimeout = TimeSpan.FromMinutes(authentication.Timeout > 0 ? authentication.Timeout : Configuration.GetValue<int>("logintimeout"));
                options.Cookie.HttpOnly = true;
                options.Cookie.IsEssential = true;
                options.Cookie.Name = cookiename + "_session";
            });

            // Enums are serialized as their names, and reference loops are skipped instead of
            // raising an error during serialization.
            services
                .AddMvcCore()
                .AddNewtonsoftJson(options => {
                    options.SerializerSettings.Converters.Add(
                        new Newtonsoft.Json.Converters.StringEnumConverter());
                    options.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore;

                }); ;
            services.AddControllersWithViews();
            services.AddSignalR(options =>
            {
                options.EnableDetailedErrors = false;
            }).AddJsonProtocol(options => { options.PayloadSerializerOptions.PropertyNamingPolicy = null; });
            services.AddSingleton<IReportMonitor, ReportMonitor>();
            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();

            // The delegates are only stored here. They run later, per call, and depend on the
            // static accessor that Configure assigns.
            UserContextSettings userContext = new DrasaLio.ConfigurationManager.UserContextSettings 
                {CurrentUser = GetCurrentUser, CurrentDatasource = GetCurrentDatasource };

            services.AddDrasaLio(Configuration.GetParams(), userContext, true);

            // "Cookies" is the default scheme for the local login. Every external provider below
            // signs into the separate "ExternalCookie" scheme, so an external identity is held
            // apart from the main sign-in.
            var authenticationcookiebuilder = services.AddAuthentication("Cookies").AddCookie(options =>
                    {
                        options.LoginPath = new PathString("/Account/Login");
                        options.LogoutPath = new PathString("/Account/LogOff");
                        options.SlidingExpiration = true;
                        options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
                        options.Cookie.Name = cookiename + "_auth";
                    })
                    .AddCookie("ExternalCookie", options =>
                    {
                        options.LoginPath = new PathString("/Account/Login");
                        options.LogoutPath = new PathString("/Account/LogOff");
                        options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
                        options.Cookie.Name = cookiename + "_external_auth";
                    });
            // When clearauthsettings is true, every external provider is left out, even if its
            // settings are filled in.
            var clearauthsettings = Configuration.GetValue<bool>("clearauthsettings");
            if (!string.IsNullOrEmpty(authentication.ADFSMetadataAddress) && !clearauthsettings)
            {
                authenticationcookiebuilder.AddWsFederation(options =>
                {
                    //sets the WS-Federation metadata address, it is link to the ADFS server FederationMetadata.xml
                    options.MetadataAddress = authentication.ADFSMetadataAddress;
                    //sets the trust identifier for the realm to be used at the AD FS server
                    options.Wtrealm = authentication.ADFSRealm;
                    //sets the cookie name
                    options.SignInScheme = "ExternalCookie";

                });
            }

            if (!string.IsNullOrEmpty(authentication.GoogleClientID) && !clearauthsettings)
            {
                authenticationcookiebuilder.AddGoogle(options =>
                 {
                     options.SignInScheme = "ExternalCookie";
                     options.ClientId = authentication.GoogleClientID;
                     options.ClientSecret = authentication.GoogleClientSecret;

                 });
            }
            if (!string.IsNullOrEmpty(authentication.FacebookAppID) && !clearauthsettings)
            {
                authenticationcookiebuilder.AddFacebook(options =>
                {
                    options.SignInScheme = "ExternalCookie";
                    options.AppId = authentication.FacebookAppID;
                    options.AppSecret = authentication.FacebookAppSecret;

                });
            }
            if (!string.IsNullOrEmpty(authentication.TwitterConsumerKey) && !clearauthsettings)
            {
                authenticationcookiebuilder.AddTwitter(options =>
                {
                    options.SignInScheme = "ExternalCookie";
                    options.ConsumerKey = authentication.TwitterConsumerKey;
                    options.ConsumerSecret = authentication.TwitterConsumerSecret;

                });
            }


            if (!string.IsNullOrEmpty(authentication.OpenIdAuthority) && !clearauthsettings)
            {
                // An authority given as its discovery document address, ending in
                // /.well-known/openid-configuration, is trimmed to the base authority that the
                // handler expects. A plain authority passes through unchanged.
                var openidauth = authentication.OpenIdAuthority.Replace("/.well-known/openid-configuration", "");

                authenticationcookiebuilder.AddOpenIdConnect(options =>
                {
                    options.SignInScheme = "ExternalCookie";
                    // The "code" response type selects the authorization code flow, which uses the
                    // client secret to redeem the code.
                    options.ResponseType = "code";
                    options.Authority = openidauth;
                    options.ClientId = authentication.OpenIdClientId;
                    options.ClientSecret = authentication.OpenIdClientSecret;
                }); ;
            }


            services.AddAuthorization(options =>
            {
                options.AddPolicy("Administrators", policy =>
                                                  policy.RequireRole("Administrator"));
                // The fallback policy makes every endpoint without its own authorization attribute
                // require a signed-in user. The login path therefore needs an explicit anonymous
                // allowance to be reachable.
                options.FallbackPolicy = new AuthorizationPolicyBuilder()
                    .RequireAuthenticatedUser()
                    .Build();
            });
           
            // A new dashboard configurator is built for each request scope from the accessor, the
            // report engine and the distributed cache.
            services.AddScoped<DashboardConfigurator>(serviceProvider => new SQDashboardConfigurator(
                    serviceProvider.GetService<IHttpContextAccessor>(),
                    serviceProvider.GetService<IReportEngine>(),
                serviceProvider.GetService<IDistributedCache>()));
            


        }

        /// <summary>
        /// Prefixes a relative SQLite data source with the content root. Keys are tested in order,
        /// and a later match overrides an earlier one. The string is split on the key, ignoring
        /// case, and rejoined with key plus root plus separator, so every occurrence is rewritten.
        /// For example, with root /app, "Data Source=App_Data/db.sqlite" splits into "" and
        /// "App_Data/db.sqlite" and becomes "Data Source=/app/App_Data/db.sqlite".
        /// </summary>
        string AddBasePathToDataSource(string defaultConnectionString)
        {
            var ds = string.Empty;
            if (defaultConnectionString.Contains("Data Source=", StringComparison.InvariantCultureIgnoreCase))
            {
                ds = "Data Source=";
            }
            if (defaultConnectionString.Contains("DataSource=", StringComparison.InvariantCultureIgnoreCase))
            {
                ds = "DataSource=";
            }
            if (defaultConnectionString.Contains("Filename=", StringComparison.InvariantCultureIgnoreCase))
            {
                ds = "Filename=";
            }


            var sa = Regex.Split(defaultConnectionString, Regex.Escape(ds), RegexOptions.IgnoreCase);
            // The string is returned unchanged when no key was found, when the key has nothing
            // after it, or when the path already starts with the directory separator and so counts
            // as rooted.
            if (string.IsNullOrEmpty(ds) || sa.Length < 2 || sa[1].AsSpan().StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return defaultConnectionString;
            }
            else
            {
                return string.Join(ds + HostEnvironment.ContentRootPath + Path.DirectorySeparatorChar, sa);
            }

        }


        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(
            Microsoft.Extensions.Logging.ILogger<Startup> logger,
            IApplicationBuilder app, Microsoft.Extensions.Hosting.IHostEnvironment env,
            IWebHostEnvironment webenv,
            IOptions<DefaultConnectionSettings> connSettings
            
            )
        {
            // Set to true only when a migration throws. Default project import and the later
            // service wiring then run only while it is still false.
            var dbupgraded = false;
            using (var scope = app.ApplicationServices.GetService<IServiceScopeFactory>().CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<DrasaLioContext>();
                var apcontext = scope.ServiceProvider.GetRequiredService<DrasaLioAppContext>();
                try
                {
                    // The application context is migrated before the main one. Any exception from
                    // either is logged, and startup continues with a reduced setup.
                    apcontext.Database.Migrate();
                    context.Database.Migrate();
                    if (connSettings.Value != null)
                    {
                        context.CurrentProj = connSettings.Value.CurrentProject;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.ToString());
                    dbupgraded = true;
                }
            }

            if (Clustered)
            {
                logger.Info("Running in a clustered environment.");
                app.UseForwardedHeaders();

                // Runs after forwarded headers are applied and marks every request as https, so
                // redirects are built with https and SameAsRequest auth cookies are flagged
                // Secure.
                app.Use((context, next) =>
                {
                    context.Request.Scheme = "https";
                    return next();
                });
            }
            if (!dbupgraded)
            {
                var dbcontextFactory = app.ApplicationServices.GetRequiredService<IDbContextFactory<DrasaLioAppContext>>();
                // Needs the migrated application database, so it is skipped when migration failed.
                app.ImportDefaultProject(new ConfigurationManager.ConfigurationSettings(Configuration.GetParams(), env, dbcontextFactory));
            }

            // Cookie policy is placed before later middleware so that the SameSite callbacks apply
            // to cookies those components write.
            app.UseCookiePolicy();
            app.UseDevExpressControls();

            if (Configuration.GetValue<bool>("forcehttps"))
            {
                app.UseHttpsRedirection();
            }
            // The bitwise OR adds TLS 1.2 to the protocols already enabled for outgoing
            // connections, without removing any.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Static files are served before routing and authorization, so the fallback policy
            // does not cover them. The headers tell clients not to cache these files.
            app.UseStaticFiles(new StaticFileOptions
            {
                OnPrepareResponse = ctx =>
                {
                    ctx.Context.Response.Headers["Cache-Control"] = "no-cache, no-store";
                    ctx.Context.Response.Headers["Pragma"] = "no-cache";
                    ctx.Context.Response.Headers["Expires"] = "-1";
                }
            });
            // Authentication and authorization must sit between routing and endpoints so that
            // endpoint authorization metadata is checked. Session comes after them here.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseSession();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // Dashboard API requests under api/dashboards are routed to the DXDashboard
                // controller.
                endpoints.MapDashboardRoute("api/dashboards", "DXDashboard");
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller=Home}/{action=Start}/{id?}");
                endpoints.MapHub<MessageHub>("/messageHub");
                endpoints.MapHub<ReportMonitorHub>("/reportMonitorHub");
            });
            


            if (!dbupgraded)
            {
                // HubContext must be set before it is passed to the report storage and the job
                // listener below.
                HubContext = app.ApplicationServices.GetRequiredService<IHubContext<MessageHub>>();
                var httpContextAccessor = app.ApplicationServices.GetRequiredService<IHttpContextAccessor>();
                var reportStorageLogger = app.ApplicationServices.GetRequiredService<ILogger<CustomReportStorage>>();
                _httpContextAccessor = httpContextAccessor;

                var distributedCache = app.ApplicationServices.GetRequiredService<IDistributedCache>();
                // Registered globally, so every report open and save in the reporting controls
                // goes through this storage, together with its hub, cache and logger.
                ReportStorageWebExtension.RegisterExtensionGlobal(new CustomReportStorage(httpContextAccessor, HubContext, distributedCache, reportStorageLogger));

                var sqsecurity = app.ApplicationServices.GetService<ISecurity>();
                var sqscheduler = app.ApplicationServices.GetService<Scheduling.IScheduler>();
                // The listener is attached to jobs in every group, giving it the hub context and
                // security service for each scheduled job.
                sqscheduler.Quartz.ListenerManager.AddJobListener(new SQJobListener(HubContext, sqsecurity), GroupMatcher<JobKey>.AnyGroup());

                var sqreportengine = app.ApplicationServices.GetService<IReportEngine>();
                // The app service is cast to HRApplication so that AfterSetup runs once, after all
                // services are built.
                var appservice = app.ApplicationServices.GetService<IDrasaLioAppService>();
                ((appservice as HRApplication)).AfterSetup();

                var appsettings = app.ApplicationServices.GetService<IApplicationSettings>();

                 var projectsettings = app.ApplicationServices.GetService<IProjectSettings>();
                    string imagefolder = "images";
                    // If the configured logo is missing under wwwroot/images but present in the
                    // project data folder below the application root, it is copied into wwwroot,
                    // overwriting any existing file. Copy errors are ignored.
                    var sourceLogoPath = Path.Combine(webenv.WebRootPath, imagefolder, projectsettings.LogoImage);
                    var destLogoPath = Path.Combine(Configuration.GetValue<string>(Defaults.ApplicationRootParameter),Defaults.ProjectDataFolder,projectsettings.LogoImage);
                    if (!System.IO.File.Exists(sourceLogoPath) && System.IO.File.Exists(destLogoPath))
                    {
                        try
                        {
                            System.IO.File.Copy(destLogoPath, sourceLogoPath, true);
                        }
                        catch (Exception ex) { }
                    }
                
                // This line is logged only after a successful setup, and it includes the
                // application version from the settings.
                logger.InfoFormat("Startup finished for application version {0}", appsettings.Version);
            }
            // Runs whether or not migration succeeded, so reporting log output always goes through
            // the startup logger.
            LoggerService.Initialize(new DevExpLogger(logger));
            LoadThemes(webenv);
            try
            {
                // Permits URL data resources and XML report serialization. Static resources are
                // then limited to the content root, App_Data and its Logo and ReportImages
                // folders. Any exception in this block is caught, and startup continues.
                AccessSettings.DataResources.SetRules(UrlAccessRule.Allow());
                AccessSettings.ReportingSpecificResources.SetRules(SerializationFormatRule.Allow(DevExpress.XtraReports.UI.SerializationFormat.Xml));
                string rootPath = env.ContentRootPath;
                string appDataPath = Path.Combine(rootPath, "App_Data");
                string logoPath = Path.Combine(appDataPath, "Logo");
                string imagePath = Path.Combine(appDataPath, "ReportImages");

                AccessSettings.StaticResources.TrySetRules(DirectoryAccessRule.Allow(rootPath));
                AccessSettings.StaticResources.TrySetRules(DirectoryAccessRule.Allow(appDataPath));
                AccessSettings.StaticResources.TrySetRules(DirectoryAccessRule.Allow(logoPath));
                AccessSettings.StaticResources.TrySetRules(DirectoryAccessRule.Allow(imagePath));
            }



            catch(Exception ex) { }
        }

        /// <summary>
        /// The themes list is reset to empty first, so if themes.xml is missing or cannot be
        /// deserialized, Globals.Themes stays an empty list.
        /// </summary>
        private static void LoadThemes(Microsoft.AspNetCore.Hosting.IWebHostEnvironment env)
        {
            Globals.Themes = new List<Theme>();
            XmlSerializer deserializer = new XmlSerializer(typeof(List<Theme>));
            try
            {
                string filepath = Path.Combine(env.WebRootPath, "css", "themes", "themes.xml");
                
                using (FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                    Globals.Themes = (List<Theme>)deserializer.Deserialize(fileStream);
            }
            catch (Exception ex) { }

        }

        /// <summary>
        /// The user id comes from the current request identity. When there is no request, no
        /// accessor yet or no id, the "CurrentUser" context value is used instead. The result is
        /// pushed as an NLog scope property so that log entries carry it.
        /// </summary>
        private static string GetCurrentUser()
        {
            string currentUser = null;
            if (_httpContextAccessor != null && _httpContextAccessor.HttpContext != null)
            {
                currentUser = _httpContextAccessor.HttpContext.User.Identity.GetUserID();
            }

            if (string.IsNullOrEmpty(currentUser))
            {
                currentUser = Library.ContextHelper.GetContextValue("CurrentUser");
            }
            NLog.ScopeContext.PushProperty("CurrentUser", currentUser);
            return currentUser;
        }
        /// <summary>
        /// Inside a request, the datasource comes from the per-user context properties looked up
        /// through the request's cache and security services. Outside a request, or when that value
        /// is empty, the "CurrentDatasource" context value is used.
        /// </summary>
        private static string GetCurrentDatasource()
        {
            string currentDatasource = null;
            if (_httpContextAccessor != null && _httpContextAccessor.HttpContext != null)
            {
                var cache = _httpContextAccessor.HttpContext.RequestServices.GetService<IDistributedCache>();
                var security = _httpContextAccessor.HttpContext.RequestServices.GetService<ISecurity>();
                var userId = _httpContextAccessor.HttpContext.User.Identity.GetUserID();
                var settings = RequestHelper.GetContextPropertiesForUser(cache, userId, security);
                currentDatasource = settings.Datasource;
            }
            if (string.IsNullOrEmpty(currentDatasource))
            {
                currentDatasource = Library.ContextHelper.GetContextValue("CurrentDatasource");
            }
            return currentDatasource;
        }

        /// <summary>
        /// This is called for every cookie appended or deleted through the cookie policy. Only a
        /// SameSite value of None is changed, and only for agents that reject it.
        /// </summary>
        private static void CheckSameSite(HttpContext httpContext, CookieOptions options)
        {
            if (options.SameSite == SameSiteMode.None)
            {
                // A missing header gives an empty string here, so the Contains checks below simply
                // find no match.
                var userAgent = httpContext.Request.Headers["User-Agent"].ToString();
                if (DisallowsSameSiteNone(userAgent))
                {
                    options.SameSite = SameSiteMode.Unspecified;
                }
            }
        }
        /// <summary>
        /// The checks are ordinal and case-sensitive substring tests on the raw user agent. Any
        /// match means None is replaced by Unspecified for that cookie.
        /// </summary>
        public static bool DisallowsSameSiteNone(string userAgent)
        {
            // Cover all iOS devices with the same iOS 12 bug.
            if (userAgent.Contains("CPU iPhone OS 12") ||
                userAgent.Contains("iPad; CPU OS 12"))
            {
                return true;
            }

            // Cover Mac OS X based browsers that use the Mac OS networking stack.
            // This includes: Safari on Mac OS X.
            // This does not include: Chrome on Mac OS X
            // Because they do not use the Mac OS networking stack.
            if (userAgent.Contains("Macintosh; Intel Mac OS X 10_14") &&
                userAgent.Contains("Version/") && userAgent.Contains("Safari"))
            {
                return true;
            }

            // Cover Chrome 50-69, because some versions are broken by SameSiteNone,
            // and none in this range require it.
            // Note: this covers some pre-Chromium Edge versions,
            // but pre-Chromium Edge does not require SameSiteNone.
            if (userAgent.Contains("Chrome/5") || userAgent.Contains("Chrome/6"))
            {
                return true;
            }

            return false;
        }
    }
}
