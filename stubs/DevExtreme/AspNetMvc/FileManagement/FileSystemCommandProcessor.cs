// Stand-in for DevExtreme.AspNet.Mvc.FileManagement (not served): answers the FileManager widget's
// commands over a physical folder, as FileManagerController sets it up (browse and download only:
// the commands that change files are refused unless the configuration allows them, and it allows none).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace DevExtreme.AspNet.Mvc.FileManagement
{
	public enum FileSystemCommand
	{
		GetDirContents,
		CreateDir,
		Rename,
		Move,
		Copy,
		Remove,
		UploadChunk,
		AbortUpload,
		Download
	}

	public enum FileSystemErrorCode
	{
		NoAccess = 0,
		FileExists = 1,
		FileNotFound = 2,
		DirectoryExists = 3,
		DirectoryNotFound = 4,
		WrongFileExtension = 5,
		Other = 32767
	}

	public class FileSystemConfiguration
	{
		public HttpRequest Request { get; set; }
		public PhysicalFileSystemProvider FileSystemProvider { get; set; }
		public bool AllowDownload { get; set; }
		public string[] AllowedFileExtensions { get; set; }
	}

	public class PhysicalFileSystemProvider
	{
		public PhysicalFileSystemProvider(string rootDirectoryPath)
		{
			RootDirectoryPath = Path.GetFullPath(rootDirectoryPath);
		}

		public string RootDirectoryPath { get; }

		/// <summary>Full path of a key (a path relative to the root); refuses keys that leave the root.</summary>
		internal string GetFullPath(string key)
		{
			var full = Path.GetFullPath(Path.Combine(RootDirectoryPath, (key ?? "").TrimStart('/', '\\')));
			var root = RootDirectoryPath.EndsWith(Path.DirectorySeparatorChar) ? RootDirectoryPath : RootDirectoryPath + Path.DirectorySeparatorChar;
			if (full != RootDirectoryPath && !full.StartsWith(root, StringComparison.Ordinal))
				throw new UnauthorizedAccessException("The path is outside the root folder");
			return full;
		}

		internal string GetKey(string fullPath) => Path.GetRelativePath(RootDirectoryPath, fullPath).Replace('\\', '/');
	}

	public class FileSystemCommandProcessor
	{
		readonly FileSystemConfiguration config;

		public FileSystemCommandProcessor(FileSystemConfiguration config)
		{
			this.config = config;
		}

		public FileSystemCommandResult Execute(FileSystemCommand command, string arguments)
		{
			try
			{
				var args = string.IsNullOrEmpty(arguments) ? new JObject() : JObject.Parse(arguments);
				switch (command)
				{
					case FileSystemCommand.GetDirContents:
						return GetDirContents(PathKey(args["pathInfo"] as JArray));
					case FileSystemCommand.Download:
						if (!config.AllowDownload)
							return FileSystemCommandResult.Error(FileSystemErrorCode.NoAccess, "Download is not allowed");
						var keys = (args["pathInfoList"] as JArray ?? new JArray()).Select(p => PathKey(p as JArray)).ToList();
						return Download(keys);
					default:
						return FileSystemCommandResult.Error(FileSystemErrorCode.NoAccess, command + " is not allowed");
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				return FileSystemCommandResult.Error(FileSystemErrorCode.NoAccess, ex.Message);
			}
			catch (Exception ex)
			{
				return FileSystemCommandResult.Error(FileSystemErrorCode.Other, ex.Message);
			}
		}

		static string PathKey(JArray pathInfo)
		{
			if (pathInfo == null || pathInfo.Count == 0)
				return "";
			return pathInfo.Last["key"]?.ToString() ?? string.Join("/", pathInfo.Select(p => p["name"]?.ToString()));
		}

		bool IsAllowedFile(string path) =>
			config.AllowedFileExtensions == null || config.AllowedFileExtensions.Length == 0
			|| config.AllowedFileExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);

		FileSystemCommandResult GetDirContents(string key)
		{
			var provider = config.FileSystemProvider;
			var directory = new DirectoryInfo(provider.GetFullPath(key));
			if (!directory.Exists)
				return FileSystemCommandResult.Error(FileSystemErrorCode.DirectoryNotFound, "Directory not found");
			var items = new List<object>();
			foreach (var sub in SafeList(() => directory.GetDirectories()).Where(d => (d.Attributes & FileAttributes.Hidden) == 0))
			{
				items.Add(new
				{
					key = provider.GetKey(sub.FullName),
					name = sub.Name,
					dateModified = sub.LastWriteTime,
					isDirectory = true,
					size = 0L,
					hasSubDirectories = SafeList(() => sub.GetDirectories()).Length > 0
				});
			}
			foreach (var file in SafeList(() => directory.GetFiles()).Where(f => (f.Attributes & FileAttributes.Hidden) == 0 && IsAllowedFile(f.Name)))
			{
				items.Add(new
				{
					key = provider.GetKey(file.FullName),
					name = file.Name,
					dateModified = file.LastWriteTime,
					isDirectory = false,
					size = file.Length,
					hasSubDirectories = false
				});
			}
			return new FileSystemCommandResult { Success = true, Result = items };
		}

		static T[] SafeList<T>(Func<T[]> list)
		{
			try
			{
				return list();
			}
			catch (UnauthorizedAccessException)
			{
				return Array.Empty<T>();
			}
			catch (IOException)
			{
				return Array.Empty<T>();
			}
		}

		FileSystemCommandResult Download(List<string> keys)
		{
			var files = keys.Select(k => config.FileSystemProvider.GetFullPath(k)).ToList();
			if (files.Count == 0 || files.Any(f => !File.Exists(f)))
				return FileSystemCommandResult.Error(FileSystemErrorCode.FileNotFound, "File not found");
			if (files.Any(f => !IsAllowedFile(f)))
				return FileSystemCommandResult.Error(FileSystemErrorCode.WrongFileExtension, "File extension is not allowed");
			if (files.Count == 1)
				return new FileSystemCommandResult { Success = true, Download = new FileContentResult(File.ReadAllBytes(files[0]), "application/octet-stream") { FileDownloadName = Path.GetFileName(files[0]) } };
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				foreach (var file in files)
					archive.CreateEntryFromFile(file, Path.GetFileName(file));
			return new FileSystemCommandResult { Success = true, Download = new FileContentResult(zip.ToArray(), "application/zip") { FileDownloadName = "files.zip" } };
		}
	}

	public class FileSystemCommandResult
	{
		public bool Success { get; set; }
		public FileSystemErrorCode? ErrorCode { get; set; }
		public string ErrorText { get; set; }
		public object Result { get; set; }
		internal IActionResult Download { get; set; }

		internal static FileSystemCommandResult Error(FileSystemErrorCode code, string text) =>
			new FileSystemCommandResult { Success = false, ErrorCode = code, ErrorText = text };

		/// <summary>What the action hands back to the FileManager widget: a file to download, or the JSON answer it reads.</summary>
		public object GetClientCommandResult()
		{
			if (Download != null)
				return Download;
			return new Dictionary<string, object>
			{
				["success"] = Success,
				["errorCode"] = ErrorCode.HasValue ? (int?)ErrorCode.Value : null,
				["errorText"] = ErrorText ?? "",
				["result"] = Result
			};
		}
	}
}
