using System;
using System.IO;
using System.Collections.Generic;
using Ionic.Zip;

namespace DrasaLio.Library
{
    public class ZipLibrary : IDisposable
    {
        private readonly ZipFile _zip;
        private readonly Stream _stream;
        private bool _alreadyDisposed;

        /// <summary>
        /// Creates a class that creates a zipped version of supplied stream or file.
        /// </summary>
        public ZipLibrary() : this(new MemoryStream())
        {
        }

        private readonly List<Stream> _streams = new List<Stream>();

        public ZipLibrary(Stream stream)
        {
            _zip = new ZipFile {ParallelDeflateThreshold = -1};
            _stream = stream;
        }

        /// <summary>
        /// Adds the current stream to the zipped version. Seeks the stream to
        /// the beginning of it, then streams it to the zip.
        /// </summary>
        public void AddEntry(Stream stream, string fileName, string password)
        {
            _zip.Password = password;
            stream.Seek(0, SeekOrigin.Begin);

            _streams.Add(stream);
            _zip.AddEntry(fileName, _streams[_streams.Count - 1]);
        }

        /// <summary>
        /// Adds a file to the zipped version.
        /// </summary>
        public void AddEntry(string fileName, string password)
        {
            _zip.Password = password;
            _zip.AddFile(fileName, Path.GetFileName(fileName));
        }

        public void AddFile(string fileName, string folder = "", string password = null)
        {
            _zip.Password = password;
            _zip.AddFile(fileName, folder);
        }

        public void AddDirectory(string directory, string folder, string password = null)
        {
            _zip.Password = password;
            _zip.AddDirectory(directory, folder);
        }
        /// <summary>
        /// Returns the stream created by the zipper. Seeks the stream so
        /// the reader is at the start of the stream
        /// </summary>
        public Stream GetZip()
        {
            _zip.Save(_stream);
            _stream.Seek(0, SeekOrigin.Begin);
            return _stream;
        }

        ~ZipLibrary()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_alreadyDisposed || !isDisposing)
            {
                return;
            }

            _zip.Dispose();
            foreach (var stream in _streams)
            {
                stream.Dispose();
            }

            _alreadyDisposed = true;
        }
    }
}
