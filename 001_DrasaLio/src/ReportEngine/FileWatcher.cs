using System;
using System.IO;
using DrasaLio.Library;

namespace DrasaLio.ReportEngine
{
	public class FileWatcher
	{
		private readonly FileSystemWatcher _watcher;

		public event EventHandler<FileSystemEventArgs> FileCreated;
		public event EventHandler<FileSystemEventArgs> FileModified;
		public event EventHandler<FileSystemEventArgs> FileDeleted;
		public event EventHandler<RenamedEventArgs> FileRenamed;

		public FileWatcher(string path, string ext)
		{
			_watcher = new FileSystemWatcher()
			{
				Path = StringFunctions.AddBS(path),
				Filter = $"*.{ext}",
				NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName,
				IncludeSubdirectories = true
			};

			_watcher.Changed += OnChanged;
			_watcher.Created += OnChanged;
			_watcher.Deleted += OnChanged;
			_watcher.Renamed += OnRenamed;
		}

		public void StartWatching()
		{
			_watcher.EnableRaisingEvents = true;
		}

		public void StopWatching()
		{
			_watcher.EnableRaisingEvents = false;
		}

		private void OnChanged(object sender, FileSystemEventArgs e)
		{
			if (e.ChangeType == WatcherChangeTypes.Created)
			{
				if (FileCreated != null)
				{
					FileCreated(this, e);
					return;
				}
			}
			if (e.ChangeType == WatcherChangeTypes.Changed)
			{
				if (FileModified != null)
				{
					FileModified(this, e);
					return;
				}
			}
			if (e.ChangeType == WatcherChangeTypes.Deleted)
			{
				if (FileDeleted != null)
				{
					FileDeleted(this, e);
					return;
				}
			}
		}

		private void OnRenamed(object sender, RenamedEventArgs e)
		{
			if (FileRenamed != null)
			{
				FileRenamed(this, e);
			}
		}
	}
}
