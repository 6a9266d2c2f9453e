using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The first-run path on a new folder, as a new user takes it: the login page sends to project setup, where
	/// the project is made from a SQLite data source by schema discovery, on the default connection settings;
	/// then ADMIN / admin logs in.
	/// </summary>
	public sealed class FirstRun : IDisposable
	{
		public FirstRun()
		{
			Program = new WebProgram();
			DataFile = Path.Combine(Program.Root, "northwind.db");
			using (var connection = new SQLiteConnection("Data Source=" + DataFile))
			{
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "CREATE TABLE Customers (ID INTEGER PRIMARY KEY, Name TEXT, City TEXT);" +
						"CREATE TABLE Orders (ID INTEGER PRIMARY KEY, CustomerID INTEGER REFERENCES Customers(ID), Amount REAL);" +
						"INSERT INTO Customers VALUES (1, 'Alfreds', 'Berlin'), (2, 'Bottom-Dollar', 'Tsawassen');" +
						"CREATE TABLE OrderLines (ID INTEGER PRIMARY KEY, OrderID INTEGER REFERENCES Orders(ID), Quantity INTEGER, Price DECIMAL(10,2));" +
						"INSERT INTO Orders VALUES (1, 1, 10.5), (2, 1, 20), (3, 2, 7.25);" +
						"INSERT INTO OrderLines VALUES (1, 1, 2, 18), (2, 1, 3, 19.5), (3, 3, 1, 23.25);";
					command.ExecuteNonQuery();
				}
			}
			SQLiteConnection.ClearAllPools();

			// the project is made straight from project setup, on the default connection settings
			var client = Program.Client;
			var create = client.GetAsync("/").GetAwaiter().GetResult();
			Steps.Add(create.RequestMessage.RequestUri.AbsolutePath);
			string page = create.Content.ReadAsStringAsync().GetAwaiter().GetResult();
			NewProject = Post("/Projects/NewProject", page, new Dictionary<string, string>
			{
				["CreateProject"] = "true",
				["FirstProject"] = "true",
				["ProjectName"] = "Northwind",
				["ShortName"] = "NW",
				["ConnectionString"] = "Provider=System.Data.SQLite;Data Source=" + DataFile,
				["Delimiters"] = "[]",
				["AddAllTables"] = "true",
				["RefreshAllTables"] = "true",
			});

			LoggedIn = LogIn();
			Steps.Add(LoggedIn.RequestMessage.RequestUri.AbsolutePath);
		}

		/// <summary>ADMIN / admin logs in on the login page</summary>
		public HttpResponseMessage LogIn()
		{
			string page = Program.Client.GetStringAsync("/Account/Login").GetAwaiter().GetResult();
			return Post("/Account/Login", page, new Dictionary<string, string> { ["UserName"] = "ADMIN", ["Password"] = "admin" });
		}

		/// <summary>Reloads the program as Home/Reload does (it stops the host and starts it again), then logs in again</summary>
		public void Restart()
		{
			int starts = Starts();
			Program.NoRedirectClient.GetAsync("/Home/Reload").GetAwaiter().GetResult();
			for (var deadline = DateTime.UtcNow.AddMinutes(2); Starts() == starts && DateTime.UtcNow < deadline;)
				System.Threading.Thread.Sleep(200);
			Program.WaitUntilAnswering();
			LogIn();
		}

		private int Starts()
		{
			lock (Program.Log)
				return Regex.Matches(Program.Log.ToString(), "Application started").Count;
		}

		public WebProgram Program { get; }
		public string DataFile { get; }
		public List<string> Steps { get; } = new List<string>();
		public HttpResponseMessage NewProject { get; }
		public HttpResponseMessage LoggedIn { get; }

		/// <summary>Posts a form as the browser does, with the anti-forgery token of the page that shows it.</summary>
		public HttpResponseMessage Post(string url, string page, Dictionary<string, string> form, HttpClient client = null)
		{
			string token = WebProgram.FormToken(page);
			if (token != null)
				form["__RequestVerificationToken"] = token;
			return (client ?? Program.Client).PostAsync(url, new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
		}

		public void Dispose() => Program.Dispose();
	}

	public class WebProgramTests : IClassFixture<FirstRun>
	{
		private readonly FirstRun _run;

		public WebProgramTests(FirstRun run) => _run = run;

		private HttpClient Client => _run.Program.Client;

		[Fact]
		public void FirstStartSetsUpTheProjectAndAdminLogsIn()
		{
			Assert.Equal(new[] { "/SetupConnection/CreateProject", "/" }, _run.Steps);
			Assert.Equal(HttpStatusCode.Created, _run.NewProject.StatusCode);
			Assert.Equal(HttpStatusCode.OK, _run.LoggedIn.StatusCode);
			Assert.Contains("Account/LogOff", _run.LoggedIn.Content.ReadAsStringAsync().Result);
			Assert.Contains("Northwind", Client.GetStringAsync("/Studio/Index").Result);
			string tree = Client.GetStringAsync("/DatabaseTreeView/GetHierarchicalData").Result;
			Assert.Contains("\"Customers\"", tree);
			Assert.Contains("\"Orders\"", tree);
		}

		[Fact]
		public void AWrongPasswordIsRefusedAndLogOffEndsTheSession()
		{
			var cookies = new CookieContainer();
			using var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = _run.Program.BaseAddress };
			string page = client.GetStringAsync("/Account/Login").Result;
			var form = new Dictionary<string, string> { ["UserName"] = "ADMIN", ["Password"] = "wrong", ["__RequestVerificationToken"] = WebProgram.FormToken(page) };
			var refused = client.PostAsync("/Account/Login", new FormUrlEncodedContent(form)).Result;
			Assert.Equal("/Account/Login", refused.RequestMessage.RequestUri.AbsolutePath);

			page = refused.Content.ReadAsStringAsync().Result;
			form = new Dictionary<string, string> { ["UserName"] = "ADMIN", ["Password"] = "admin", ["__RequestVerificationToken"] = WebProgram.FormToken(page) };
			page = client.PostAsync("/Account/Login", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
			Assert.Equal(HttpStatusCode.OK, client.GetAsync("api/Users").Result.StatusCode);

			client.PostAsync("/Account/LogOff", new FormUrlEncodedContent(new Dictionary<string, string> { ["__RequestVerificationToken"] = WebProgram.FormToken(page) })).Wait();
			Assert.Equal("/Account/Login", client.GetAsync("/Studio/Index").Result.RequestMessage.RequestUri.AbsolutePath);
		}

		[Fact]
		public void AfterAReloadTheProjectKeepsItsFieldsAndEachEventIsLoggedOnceAndWhole()
		{
			_run.Restart();
			Assert.Contains("Customers.City", JArray.Parse(Client.GetStringAsync("api/Fields").Result).Select(x => (string)x["name"]));

			string log;
			using (var reader = new StreamReader(new FileStream(Path.Combine(_run.Program.Root, "Logs", "applog.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				log = reader.ReadToEnd();
			string output;
			lock (_run.Program.Log)
				output = _run.Program.Log.ToString();
			// the first start and the start after the reload, in the log file and on the console: once each, a line of its own
			foreach (string written in new[] { log, output })
			{
				var starts = written.Split('\n').Where(x => x.Contains("Startup finished")).ToList();
				Assert.Equal(2, starts.Count);
				Assert.All(starts, x => Assert.Single(Regex.Matches(x, @"\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{4}")));
			}
		}

		[Fact]
		public void EveryPageOpens()
		{
			var pages = new[]
			{
				"/Home/Start", "/Account/Error", "/Setup/Setup",
				"/Projects/ChangeProject", "/Projects/NewProject", "/Projects/ImportProject",
				"/Studio/Index", "/Studio/Datagroups", "/Studio/Roles", "/Studio/Jointrees", "/Studio/Configuration", "/Studio/ConfigSettings",
				"/Studio/UserResources", "/Studio/CustomSettings", "/Studio/Databases", "/Studio/BuildConnectionString",
				"/Studio/DatabaseEditor/1", "/Studio/TableEditor/1", "/Studio/FieldEditor/1",
				"/DatabaseTreeView/HierarchicalDataStructure", "/FileManager/BindingToFileSystem", "/ReportMonitor/Index",
				"/ManageObjectsGrid/ManageObjects", "/ManageObjectsGrid/ManageReports", "/ManageObjectsGrid/ManageSchedules", "/ManageObjectsGrid/ManageTags",
				"/Account/ResetPassword?rt=x&user=ADMIN", "/Studio/JoinEditor/1",
				"/ReportDesigner/Index", "/ReportDesigner/ErrorLoading", "/Dashboards/Designer",
				"/ReportPreview/PreviewManager", "/ReportPreview/DashboardManager", "/ReportPreview/ExportOptions",
			};
			var failed = new List<string>();
			foreach (var page in pages)
			{
				var response = Client.GetAsync(page).Result;
				if (response.StatusCode != HttpStatusCode.OK)
					failed.Add(page + " " + (int)response.StatusCode);
			}
			Assert.Empty(failed);
		}

		[Fact]
		public void EveryApiAnswersJsonForTheProject()
		{
			var apis = new[]
			{
				"api/QuickReport", "api/CrossTabReport", "api/ChartReport", "api/LabelReport", "api/Reports", "api/TagHeaders", "api/Tags",
				"api/Schedules", "api/Formulas", "api/Users", "api/Roles", "api/Tenants", "api/Licenses", "api/Enumerations", "api/LanguageResources",
			};
			var failed = new List<string>();
			foreach (var api in apis)
			{
				var response = Client.GetAsync(api).Result;
				string body = response.Content.ReadAsStringAsync().Result;
				if (response.StatusCode != HttpStatusCode.OK || !(body.TrimStart().StartsWith("{") || body.TrimStart().StartsWith("[")))
					failed.Add(api + " " + (int)response.StatusCode + " " + body.Substring(0, Math.Min(200, body.Length)));
			}
			Assert.Empty(failed);
			var users = JArray.Parse(Client.GetStringAsync("api/Users").Result);
			Assert.Contains(users, x => (string)x["name"] == "ADMIN" && (bool)x["currentlyLoggedIn"]);
		}
	}
}
