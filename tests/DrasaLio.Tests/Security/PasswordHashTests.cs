using DrasaLio.Library;
using Xunit;

namespace DrasaLio.Tests.Security
{
	public class PasswordHashTests
	{
		[Fact]
		public void SaltedSha256HashVerifiesOnlyTheSamePassword()
		{
			string stored = HashFunctions.ComputeHash("admin", "SHA256");

			Assert.NotEqual(stored, HashFunctions.ComputeHash("admin", "SHA256"));
			Assert.True(HashFunctions.VerifyHash("admin", "SHA256", stored));
			Assert.False(HashFunctions.VerifyHash("Admin", "SHA256", stored));
			Assert.False(HashFunctions.VerifyHash("admin", "MD5", stored));
		}
	}
}
