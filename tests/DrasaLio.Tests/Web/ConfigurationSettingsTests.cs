using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DrasaLio.ConfigurationManager;
using DrasaLio.Tests.Reports;
using DrasaLio.Web;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Xunit;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The options page's configuration settings and the support log package, through their API controllers.
	/// </summary>
	public class ConfigurationSettingsTests : IDisposable
	{
		private readonly string _folder;

		public ConfigurationSettingsTests()
		{
			_folder = Path.Combine(Path.GetTempPath(), "DrasaLioConfiguration" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			// as Startup loads them from the web root
			Globals.Themes ??= new List<Theme>();
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void UserSettingsPostedAsJsonAreKeptAfterARestart()
		{
			using (var host = new WebApiHost(_folder))
			{
				var api = host.Controller<ConfigurationSettingsController>();
				ConfigurationSettingsModel settings = api.Get();
				Assert.Equal(host.Get<IProjectSettings>().ProjectID, settings.Project.ProjectID);
				Assert.Equal("Northwind reports", settings.Project.ApplicationName);
				Assert.True(settings.User.IsAdministrator);
				Assert.False(settings.User.Use24HourTime);

				settings.User.Use24HourTime = true;
				settings.User.Email.Address = "admin@example.com";
				// the page sends back what it got, as JSON
				var posted = JsonConvert.DeserializeObject<ConfigurationSettingsModel>(JsonConvert.SerializeObject(settings));
				var created = Assert.IsType<CreatedAtActionResult>(api.Post(posted));
				Assert.Equal(settings.Project.ProjectID, created.Value);
			}

			using (var host = new WebApiHost(_folder))
			{
				ConfigurationSettingsModel settings = host.Controller<ConfigurationSettingsController>().Get();
				Assert.True(settings.User.Use24HourTime);
				Assert.Equal("admin@example.com", settings.User.Email.Address);
			}
		}

		[Fact]
		public void LogPackageHoldsTheApplicationLogWhileTheLoggerWritesIt()
		{
			using var host = new WebApiHost(_folder);
			var api = host.Controller<CurrentApplogController>();
			Assert.IsType<BadRequestResult>(api.Get());

			Directory.CreateDirectory(Path.Combine(_folder, "Logs"));
			using (var log = new FileStream(Path.Combine(_folder, "Logs", "applog.txt"), FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				log.Write(System.Text.Encoding.UTF8.GetBytes("Startup finished"));
				log.Flush();

				var package = Assert.IsType<FileContentResult>(api.Get());
				Assert.Equal("LogPackage.zip", package.FileDownloadName);
				using var zip = new ZipArchive(new MemoryStream(package.FileContents));
				var entry = Assert.Single(zip.Entries);
				Assert.Equal("applog.txt", entry.Name);
				using var reader = new StreamReader(entry.Open());
				Assert.Equal("Startup finished", reader.ReadToEnd());
			}
		}
	}
}
