using DrasaLio.Library;
using OtpNet;
using Xunit;

namespace DrasaLio.Tests.Library
{
	public class TwoFactorAndTokenTests
	{
		[Fact]
		public void OneTimePasswordFromTheAuthenticatorIsAcceptedAndAWrongOneRefused()
		{
			string psk = TimeSensitivePassCode.GeneratePresharedKey();
			// what an authenticator app shows for the Base32 key it was given
			string shown = new Totp(Base32Encoding.ToBytes(psk)).ComputeTotp(DateTime.UtcNow);
			string old = new Totp(Base32Encoding.ToBytes(psk)).ComputeTotp(DateTime.UtcNow.AddMinutes(-5));

			Assert.Contains(shown, TimeSensitivePassCode.GetListOfOTPs(psk));
			Assert.DoesNotContain(old, TimeSensitivePassCode.GetListOfOTPs(psk));
			Assert.DoesNotContain(shown, TimeSensitivePassCode.GetListOfOTPs(TimeSensitivePassCode.GeneratePresharedKey()));
			Assert.Empty(TimeSensitivePassCode.GetListOfOTPs(string.Empty));
		}

		[Fact]
		public void UserTokenCarriesTheCredentialsThroughAnUrl()
		{
			string token = SecurityFunctions.GenerateUserToken("ADMIN", "p@ss:w+rd/=");

			Assert.Equal(token, Uri.EscapeDataString(token));
			Assert.Equal("ADMIN", SecurityFunctions.GetUserNameFromToken(token));
			Assert.Equal("p@ss:w+rd/=", SecurityFunctions.GetPasswordFromToken(token));

			string tampered = token.Substring(0, token.Length - 4) + (token.EndsWith("AAAA") ? "BBBB" : "AAAA");
			Assert.Equal(string.Empty, SecurityFunctions.GetUserNameFromToken(tampered));
			Assert.Equal(string.Empty, SecurityFunctions.GetPasswordFromToken("not a token"));
		}
	}
}
