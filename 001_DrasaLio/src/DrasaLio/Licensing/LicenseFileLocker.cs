using System.Collections.Generic;
using System.IO;
using System;
using DrasaLio.ConfigurationManager;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Licensing
{
	public class LicenseFileLocker : ILicenseLockProvider
	{
		#region Declarations

		private readonly string _lockFileFolder;
		private readonly FileInfo _licenseFile;
		private readonly ILogger _logger;
		private readonly ConcurrentDictionary<string, FileStream> _fileStreams = new ConcurrentDictionary<string, FileStream>();
		private const string LOCK_FILE_EXTENSION = ".lck";
		private const string ESCAPED_BS = "%bs%";

		#endregion

		#region Constructor(s)

		public LicenseFileLocker(IProjectSettings projectSettings, IApplicationSettings applicationSettings, ILogger<LicenseFileLocker> logger) {
			_logger = logger;
			var fileNamePath = Path.Combine(applicationSettings.LicensesDirectory, projectSettings.LicenseFile);
			_licenseFile = new FileInfo(fileNamePath);
			_lockFileFolder = CreateLicenseLockFolder();
		}

		#endregion

		public void Dispose(bool isDisposing)
		{
			if (!isDisposing)
			{
				return;
			}

			foreach (var fs in _fileStreams.Values)
			{
				var fileName = fs.Name;
				fs.Dispose();
				try
				{
					File.Delete(fileName);
				}
				catch {}
			}
		}

		private string CreateLicenseLockFolder()
		{
			var fileNamePath = Path.Combine(_licenseFile.DirectoryName!, "Licenses" + Path.DirectorySeparatorChar);
			if (!Directory.Exists(fileNamePath))
			{
				try
				{
					Directory.CreateDirectory(fileNamePath);
				}
				catch
				{
					fileNamePath = _licenseFile.DirectoryName;
				}
			}
			return fileNamePath;
		}

		private bool TestFileLock(string file, bool releaseLock, bool updateCollection)
		{
			var result = false;
			try
			{
				FileStream localStream;
				if (releaseLock)
				{
					// Actually close if items were in docs. This will release the file
					localStream = _fileStreams[file];
					localStream.Close();
					_logger.InfoFormat("Lock on file {0} released", file);
					if (updateCollection)
					{
						// Remove item from docs
						_fileStreams.TryRemove(file, out var fileStream);

						// When we removed the stream from the list we already closed it
						fileStream?.Close();
					}
				}
				else
				{
					// else do a file open, then close/dispose of the file... We should get errors for locked files
					localStream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
					result = true;

					if (updateCollection)
					{
						// Add item to docs
						try
						{
							_fileStreams[file] = localStream;
							_logger.InfoFormat("File {0} locked for user", file);
						}
						catch
						{
							// This dictionary accessor should never fail. If it still does, don't hang on to the stream
							if (_fileStreams.ContainsKey(file))
							{
								_fileStreams[file].Dispose();
								_fileStreams[file] = localStream;
							}
						}
					}
					else
					{
						// We opened this, we should close it
						localStream.Close();
					}
				}
			}
			catch (IOException)
			{
				result = false;
			}
			catch (Exception exception)
			{
				_logger.ErrorFormat("Error occurred trying to lock {1}", exception, file);
				result = false;
			}
			return result;
		}

		private bool TryToLockFile(string file)
		{
			return TestFileLock(file, false, true);
		}

		private bool IsFileLocked(string file)
		{
			return !TestFileLock(file, false, false);
		}

		public bool LockLicense(string lockName)
		{
			var result = TryToLockFile(Path.Combine(_lockFileFolder, lockName + LOCK_FILE_EXTENSION));
			return result;
		}

		public IList<string> GetLicenseLocks()
		{
			var all = new List<string>();

			var files = Directory.EnumerateFiles(_lockFileFolder, "*" + LOCK_FILE_EXTENSION);

			foreach (var file in files)
			{
				if (IsFileLocked(file))
				{
					all.Add(Path.GetFileNameWithoutExtension(file));
				}
			}

			return all;
		}

		public void UnlockLicense(string user)
		{
			var lockFiles = Directory.EnumerateFiles(_lockFileFolder, "*" + LOCK_FILE_EXTENSION);

			foreach (var file in lockFiles)
			{
				var fileNameNoExt = Path.GetFileNameWithoutExtension(file);
				var firstDash = fileNameNoExt.IndexOf('-');
				var secondDash = fileNameNoExt.IndexOf('-', firstDash + 1);

				if (fileNameNoExt.Substring(secondDash + 1).Replace(ESCAPED_BS, "\\").ToUpper() == user.ToUpper())
				{
					TestFileLock(file, true, true);
					File.Delete(file);
				}
			}
		}
	}
}
