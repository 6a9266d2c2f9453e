using System;
using System.IO;
using DrasaLio.Library;
using DrasaLio.Licensing;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DrasaLio.Tests.Security
{
	/// <summary>
	/// The licence check with no licence installed: the product's own 30-day trial (no licence server called).
	/// </summary>
	public class LicenseTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "DrasaLioLicense" + Guid.NewGuid().ToString("N"));
		private readonly string _projectID = Guid.NewGuid().ToString();

		public LicenseTests()
		{
			Directory.CreateDirectory(_folder);
		}

		private LicenseManager Open(string trialEnd)
		{
			return new LicenseManager(Path.Combine(_folder, "SFQuery.lic"), trialEnd, _projectID, NullLogger.Instance);
		}

		[Fact]
		public void WithNoLicenceTheTrialRunsThirtyDays()
		{
			LicenseManager manager = Open("");

			Assert.Equal(LicenseValidation.Valid, manager.CheckValidLicenses());
			Assert.True(manager.Unactivated);
			Assert.Empty(manager.Licenses);
			Assert.Equal(DateTime.Today.AddDays(30), manager.UnactivatedExpiry);
		}

		[Fact]
		public void AfterTheTrialAndForAMadeUpCodeTheCheckRefuses()
		{
			LicenseManager manager = Open(DateTime.Today.AddDays(-1).ToString("d").EncryptString(_projectID));

			Assert.Equal(LicenseValidation.DemoExpired, manager.CheckValidLicenses());
			Assert.Equal("activationCode", Assert.Throws<ArgumentException>(() => manager.AddLicense("ABCDEFGHIJKLMNOPQRSTUVWXYZ123456789", "1234567890", LicenseType.ReportDesigner, 5, DateTime.Today.AddYears(1))).ParamName);
			Assert.True(manager.Unactivated);
		}

		public void Dispose()
		{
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
