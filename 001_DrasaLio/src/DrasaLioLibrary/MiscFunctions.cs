/*
 * Wraps FTP (FluentFTP) and SFTP (SSH.NET) behind one set of file operations. The constructor
 * parses the server string once to pick the protocol, host and port. Each operation then opens a
 * fresh connection through GetClient or GetSFTPClient, performs one action, and disposes the
 * connection. Failures are reported through a false or empty result, with text in Error and, for
 * folder uploads, the failing local path in ErrorFile, instead of an exception. UploadFolder
 * drives the recursive case: it calls CreateDirectory and then UploadFile for each level.
 */
using System.Net;
namespace DrasaLio.Library
{
    /// <summary>
    /// Error holds the text of the latest reported failure. Several operations reset it to "" when
    /// they start.
    /// </summary>
    public class FTPFunctions
    {
        private string _server;
        private string _username;
        private string _password;

        public bool UseSFTP { get; private set; }

        public string Error { get; private set; }

        //The file that had the last error.
        public string ErrorFile {get; private set; }
        private int _port = 21;


        public FTPFunctions(string server, string username, string password)
        {
            if (server.StartsWith("sftp://"))
            {
                _server = server.Replace("sftp://", "");
                UseSFTP = true;
                _port = 22;
            }
            else if (server.StartsWith("ftp://"))
            {
                _server = server.Replace("ftp://", "");
            }
            else
            {
                _server = server;
            }

            _username = username;
            _password = password;

            try
            {
                // Only the text before the first colon is kept as the host, and parts[1] becomes
                // the port. _server is assigned before int.Parse, so a non-numeric port is
                // swallowed and the scheme's default port remains.
                if (_server.Contains(':'))
                {
                    var parts = _server.Split(":");
                    _server = parts[0];
                    _port = int.Parse(parts[1]);
                }
            }
            catch (Exception ex) { }
            
         }

        public bool UploadFile(string source, string target)
        {
            // An exception from opening a missing or locked local file is not caught here. The
            // file is closed once the upload returns.
            using (var inputStream = File.OpenRead(source))
            {
                return Upload(inputStream, target);
            }
        }

        public bool Upload(Stream source, string target)
        {
            if (UseSFTP)
            {
                return UploadSFTP(source, target);
            }
            else
            {
                return UploadFTP(source, target);
            }
        }
        

        /// <summary>
        /// With Overwrite, an existing remote file is replaced. The result is true only for
        /// FtpStatus.Success.
        /// </summary>
        private bool UploadFTP(Stream source, string target)
        {
            bool result = false;
            Error = "";
            try
            {
                using (var client = GetClient())
                {
                    client.Connect();
                    //A server that refuses the file after the transfer makes the upload fail without an exception
                    result = client.UploadStream(source, target, FluentFTP.FtpRemoteExists.Overwrite) == FluentFTP.FtpStatus.Success;
                    if (!result)
                    {
                        Error = client.LastReply.ErrorMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                // Stores the full exception text, including the stack trace.
                Error = ex.ToString();   // description
            }

            return result;
        }
        /// <summary>
        /// Error is written only on failure. A non-seekable source makes Seek throw, which is
        /// caught and returns false.
        /// </summary>
        private bool UploadSFTP(Stream source, string target)
        {
            bool result = false;
            try
            {
                using (var client = new Renci.SshNet.SftpClient(_server, port: _port, _username, _password))
                {
                    //Make sure that the input stream position is reset to the beginning.
                    source.Seek(0, SeekOrigin.Begin);
                    client.Connect();
                    // Sets a 4096-byte buffer for the transfer.
                    client.BufferSize = 4096;
                    client.UploadFile(source, target);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes one remote file by path over whichever protocol was chosen. Returns false and
        /// sets Error on any exception.
        /// </summary>
        public bool DeleteFile(string file)
        {
            bool result = false;
            Error = "";
            try
            {
                if (UseSFTP)
                {
                    using (var client = GetSFTPClient())
                    {
                        client.Connect();
                        client.DeleteFile(file);
                        result = true;
                    }
                }
                else
                {
                    using (var client = GetClient())
                    {
                        client.Connect();
                        client.DeleteFile(file);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error = ex.ToString();
            }

            return result;
        }


        //Upload a directory
        public bool UploadFolder(string source, string target)
        {
            // result starts true, so a local folder with no files and no subfolders still succeeds
            // once the remote folder exists. Files are uploaded first, and subfolders only if
            // every file succeeded. The first failure stops the work and returns false through
            // each recursion level.
            bool result = true;
            ErrorFile = "";
            //Create directory on server if it doesn't exist
            if (CreateDirectory(target))
            {

                //get files in the directory and upload.
                var files = Directory.EnumerateFiles(source);

                foreach (var file in files)
                {
                    // Remote paths are joined with "/". For example, local file "report.csv" under
                    // target "/in" goes to "/in/report.csv".
                    result = UploadFile(file, target + "/" + Path.GetFileName(file));
                    if (!result)
                    {
                        ErrorFile = file;
                        break;
                    }
                }
                if (result)
                {
                    //get folders in the directory and recursively call this function.
                    var folders = Directory.EnumerateDirectories(source);
                    foreach (var folder in folders)
                    {
                        var info = new DirectoryInfo(folder);
                        var newtarget = target + "/" + info.Name;
                        result = UploadFolder(folder, newtarget);
                        if (!result)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // Here Error holds the remote path that could not be created, not an exception
                // message.
                Error = target;
                result = false;
            }



            return result;
        }

        /// <summary>
        /// Exceptions are swallowed. The method returns false and leaves Error unchanged.
        /// </summary>
        public bool CreateDirectory(string path)
        {
            bool result = false;

            try
            {
                if (UseSFTP)
                {
                    using (var client = GetSFTPClient())
                    {
                        client.Connect();
                        //Create each missing folder of the path, as the FTP client does
                        var folder = path.StartsWith("/") ? "/" : "";
                        foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                        {
                            folder += part;
                            if (!client.Exists(folder))
                            {
                                client.CreateDirectory(folder);
                            }
                            folder += "/";
                        }
                        result = true;
                    }
                }
                else
                {
                    using (var client = GetClient())
                    {

                        client.Connect();
                        // With true as the second argument, FluentFTP also creates any missing
                        // parent folders.
                        client.CreateDirectory(path, true);

                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Removes a remote folder over whichever protocol was chosen. Returns false and sets Error
        /// on any exception.
        /// </summary>
        public bool RemoveDirectory(string path)
        {
            bool result = false;
            Error = "";
            try 
            {
                if (UseSFTP)
                {
                    using (var client = GetSFTPClient())
                    {
                        client.Connect();
                        client.DeleteDirectory(path);
                        result = true;
                    }
                }
                else
                {
                    using (var client = GetClient())
                    {

                        client.Connect();
                        client.DeleteDirectory(path);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error = ex.ToString();
            }

            return result;
        }

        public List<string> ListDirectory(string path)
        {
            // Returns entry names only, not full paths. On failure it returns an empty list and
            // sets Error.
            var result = new List<string>();
            Error = "";
            try
            {
                if (UseSFTP)
                {
                    using (var client = GetSFTPClient())
                    {
                        client.Connect();
                        //The SFTP listing holds the folder itself and its parent, which the FTP listing leaves out
                        result.AddRange(client.ListDirectory(path).Select(x => x.Name).Where(x => x != "." && x != ".."));
                    }
                }
                else
                {
                    using (var client = GetClient())
                    {

                        client.Connect();
                        var list = client.GetListing(path);
                        foreach(var item in list)
                        {
                            var name = item.Name;
                            result.Add(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error = ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// Returns an unconnected client that the caller must Connect and dispose.
        /// </summary>
        private Renci.SshNet.SftpClient GetSFTPClient()
        {
            return new Renci.SshNet.SftpClient(_server, port: _port, _username, _password);
        }

        /// <summary>
        /// Builds an unconnected client that uses passive data connections, no TLS and socket
        /// keep-alive, with the credentials and port taken from the constructor.
        /// </summary>
        private FluentFTP.FtpClient GetClient()
        {
            FluentFTP.FtpClient _client = new FluentFTP.FtpClient(_server);
            _client.Credentials = new NetworkCredential(_username, _password);
            _client.Port = _port;

            _client.Config.DataConnectionType = FluentFTP.FtpDataConnectionType.PASV;
            _client.Config.EncryptionMode = FluentFTP.FtpEncryptionMode.None;
            _client.Config.SocketKeepAlive = true;
            return _client;
        }
    }
}
