using System.IO;
using System.IO.Compression;

namespace DrasaLio.Web
{
	/// <summary>
	/// Packs log files into a zip archive for support.
	/// </summary>
	public static class SupportFileHelper
	{
		/// <summary>
		/// Returns a zip archive, positioned at its start, that holds each of the given files that exists.
		/// A log that the logger still writes to is read while it stays open.
		/// </summary>
		public static Stream CreateSupportZip(params string[] files)
		{
			MemoryStream ms = new MemoryStream();
			using(ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach(string file in files)
				{
					if(!File.Exists(file))
					{
						continue;
					}

					ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(file));
					using(FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
					using(Stream target = entry.Open())
					{
						source.CopyTo(target);
					}
				}
			}

			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}
	}
}
