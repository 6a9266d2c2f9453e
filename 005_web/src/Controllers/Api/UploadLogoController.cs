/*
 * Serves and replaces a logo image, either for the current user's first tenant or for the whole
 * application. Get and PostFormData use the same test to choose where the logo lives: tenant
 * support is on and the user has at least one tenant. Get reads the stored logo into a memory
 * stream, or draws a blank PNG if no file exists, and passes it to GetResponseForFile.
 * PostFormData writes the upload to a temporary GUID-named file in a Logos folder and decodes it.
 * It saves it again as PNG under a fixed name, records that path on the tenant or in app settings,
 * and then deletes the temporary file.
 */
using DevExpress.Dashboard.Model;
using DevExtreme.AspNet.Mvc;
using DrasaLio.Library;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http.Headers;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class UploadLogoController : SQBaseApiController
    {
        /// <summary>
        /// File name for the application-wide logo; unlike the tenant name, no ".png" is appended
        /// to it.
        /// </summary>
        private const string _defaultlogo = "Logo";
        Security.ISecurity _security;
        ILogger _logger;

        public UploadLogoController(Security.ISecurity security, ILogger<UploadLogoController> logger)
        {
            _security = security;
            _logger = logger;
        }

        /// <summary>
        /// rando is used only in the error log call below.
        /// </summary>
        public IActionResult Get(int rando)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

            try
            {
                string filePath = "";
                // A user with zero tenants falls back to the application logo even when tenants
                // are supported.
                if (ProjectSettings.SupportTenants && _security.CurrentUser.Tenants.Count > 0)
                {
                    filePath = _security.CurrentUser.Tenants[0].LogoPath;
                }
                else
                {
                    filePath = AppSettings.LogoPath;
                }
                MemoryStream memoryStream = null;

                //some cases where a logo has never been set up
                if (System.IO.File.Exists(filePath))
                {
                    using (FileStream fileStream = new FileStream(filePath, System.IO.FileMode.Open, FileAccess.Read))
                    {
                        memoryStream = new System.IO.MemoryStream();
                        //init memstream with actual file
                        fileStream.CopyTo(memoryStream);
                        // Rewinds the stream so the consumer reads from the first byte; left at
                        // the end after CopyTo, the response would be empty.
                        memoryStream.Position = 0;
                    }
                }
                //if there is no file, return a tiny 32 x 32 white PNG
                else
                {
                    DevExpress.Drawing.DXBitmap bitmap = new DevExpress.Drawing.DXBitmap(32, 32);
                    using(DevExpress.Drawing.DXGraphics graphics=DevExpress.Drawing.DXGraphics.FromImage(bitmap))
                    graphics.FillRectangle(DevExpress.Drawing.DXBrushes.White, 0, 0, 32, 32);
                    memoryStream = new MemoryStream();
                    bitmap.Save(memoryStream, DevExpress.Drawing.DXImageFormat.Png);
                    memoryStream.Position = 0;
                }

                // In the placeholder case filePath may be empty, and then the file name passed is
                // empty too.
                return GetResponseForFile(memoryStream, Path.GetFileName(filePath));
            }
            catch (Exception ex)
            {
                // Any failure while reading or drawing becomes a plain 400 with no body.
                _logger.ErrorFormat("Error uploading logo", ex, rando);
                return BadRequest();
            }
        }

        [HttpPost]
        public async Task<IActionResult> PostFormData()
        {
            RequestHelper.SetRequestContext(SessionCache,Security, User.Identity, () => { Web.IdentityHelper.Signout(this); });

            _logger.Info("Starting logo upload");
            //put the logos directly in the data direcotry

            string targetDirectory = Path.Combine(AppSettings.ApplicationDataDirectory, "Logos");
            // This sits outside the try, so a failure creating the folder is not turned into
            // BadRequest.
            if (!System.IO.Directory.Exists(targetDirectory))
            {
                System.IO.Directory.CreateDirectory(targetDirectory);
            }
            try
            {
                // Loop through each file in the request
                foreach (var file in Request.Form.Files)
                {
                    //get a guid for the file name
                    string newFileName = Guid.NewGuid().ToString().Replace("-","")+System.IO.Path.GetExtension(file.FileName);

                    //put the file in the logos folder
                    string newFilePath = System.IO.Path.Combine(targetDirectory, newFileName);
                    // The temporary name is 32 hex digits plus the client's extension; for
                    // example, "photo.JPG" becomes a GUID followed by ".JPG", so the client's base
                    // name never reaches the disk.
                    using (var fileStream = new FileStream(newFilePath, FileMode.Create))
                    {
                        await file.CopyToAsync(fileStream);
                    }

                    //convert file to png and store in appropriate location
                    try
                    {
                        // The write stream has been closed by the using block above, so the file
                        // is complete before it is reopened for decoding.
                        using (var fileStream = new FileStream(newFilePath, FileMode.Open)) {
                            using (var image = DevExpress.Drawing.DXImage.FromStream(fileStream))
                            {
                                string imagePath;
                                // Same tenant test as Get, so Get later reads the path stored
                                // here.
                                if(ProjectSettings.SupportTenants && _security.CurrentUser.Tenants.Count > 0)
                                {
                                    imagePath = Library.StringFunctions.ReplaceFilenameInPath(newFilePath, Library.StringFunctions.ValidFileName(_security.CurrentUser.Tenants[0].Name + ".png"));
                                    image.Save(imagePath, DevExpress.Drawing.DXImageFormat.Png);
                                    _security.CurrentUser.Tenants[0].LogoPath = imagePath;
                                    // Persisting the tenant is what lets later requests see the
                                    // new LogoPath.
                                    _security.Tenants.SaveItem(_security.CurrentUser.Tenants[0]);
                                }
                                else
                                {
                                    imagePath = Library.StringFunctions.ReplaceFilenameInPath(newFilePath, _defaultlogo);
                                    image.Save(imagePath, DevExpress.Drawing.DXImageFormat.Png);
                                    AppSettings.LogoPath = imagePath;
                                    // StoreSettings persists the changed LogoPath.
                                    AppSettings.StoreSettings();

                                }
                            }
                        }
                    }
                    finally
                    {
                        // The temporary copy is deleted even when decoding fails; that exception
                        // then reaches the outer catch and yields BadRequest.
                        System.IO.File.Delete(newFilePath);
                    }
                    // Returning inside the loop means only the first file of a multi-file form is
                    // handled; the body carries the temporary GUID name.
                    return CreatedAtAction("PostFormData", new { rando = System.Guid.NewGuid() }, newFileName);
                }
                // Reached only when the form holds no files.
                return Ok();
            }
            catch(Exception ex)
            {
                _logger.Error("There was a problem uploading the image: " + ex);
                return BadRequest();
            }
        }
    }
}
