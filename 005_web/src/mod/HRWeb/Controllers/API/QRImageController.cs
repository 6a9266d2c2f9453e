#region using directives

using System;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QRCoder;	

#endregion

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
[ApiController]
public class QRImageController : SQBaseApiController
{
	#region Public Methods

	public QRImageController() : base()
	{
	}

   public IActionResult Get(string text)
   {
      RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
      {
         IdentityHelper.Signout(this);
      });
      try
      {
         QRCoder.PayloadGenerator.OneTimePassword otp = new QRCoder.PayloadGenerator.OneTimePassword
         {
            Secret = text,
            Issuer = ProjectSettings.CompanyName!,
            Label = ProjectSettings.ShortApplicationName!
         };
         string url = otp.ToString();
         QRCodeGenerator qrGenerator = new QRCodeGenerator();
         QRCodeData qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
         PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
         byte[] qrCodeImage = qrCode.GetGraphic(5, true);
         return File(qrCodeImage, "image/png");
      }
      catch (Exception)
      {
         return BadRequest();
      }
   }
	#endregion
}
