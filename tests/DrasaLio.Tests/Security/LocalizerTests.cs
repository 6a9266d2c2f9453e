using System.Linq;
using DrasaLio.Localization;
using DrasaLio.Security;
using Xunit;

namespace DrasaLio.Tests.Security
{
	public class LocalizerTests
	{
		[Fact]
		public void EnumMembersAreListedOncePerValueAndMissingKeysGiveTheirOwnText()
		{
			ILocalizer localizer = new Localizer();

			Assert.Equal("wrongUsernamePasswordError", localizer.LanguageResources["wrongUsernamePasswordError"]);

			// the drifted names are aliases: the pages pick a member by value with SingleOrDefault
			var rights = localizer.GetLocalizedEnumMembers(typeof(AccessRights)).ToList();
			Assert.Equal(new[] { "None", "Read", "Full" }, rights.Select(x => x.Key));
			Assert.Equal("ENUM_CAP_ACCESSRIGHT_FULL", rights.Single(x => (AccessRights)x.Value == AccessRights.FullControl).LocalizedString);
			Assert.Single(localizer.GetLocalizedEnumMembers(typeof(LoginResult)), x => (LoginResult)x.Value == LoginResult.UserNotFound);
		}
	}
}
