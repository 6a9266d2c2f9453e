/*
 * Provides a page for a file manager widget and a DevExtreme file system endpoint that runs the
 * widget's commands against the application's content root folder. Each call builds its own
 * configuration, hands the command and its arguments to a command processor, and returns the
 * result in the shape the client expects.
 */
using DevExtreme.AspNet.Mvc.FileManagement;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;

namespace DrasaLio.Web
{
    public class FileManagerController : Controller
    {
        public IActionResult BindingToFileSystem()
        {
            return View();
        }
    }

    public class FileManagerScriptsApiController : Controller
    {
        private readonly IWebHostEnvironment _hostingEnvironment;

        public FileManagerScriptsApiController(IWebHostEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }

        [Route("api/file-manager-file-system", Name = "FileManagementFileSystemApi")]
        public object FileSystem(FileSystemCommand command, string arguments)
        {
            string rootPath = _hostingEnvironment.ContentRootPath;

            var config = new FileSystemConfiguration
            {
                Request = Request,
                FileSystemProvider = new PhysicalFileSystemProvider(rootPath),

                AllowDownload = true,
                AllowedFileExtensions = new string[] { ".xml" }
            };

            var processor = new FileSystemCommandProcessor(config);
            var result = processor.Execute(command, arguments);

            return result.GetClientCommandResult();
        }

    }
}
