using DevExpress.XtraReports.UI;
using DrasaLio.Library;
using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace DrasaLio.Library
{
    public static class FileFunctions
    {
        public static MemoryStream AppendFileStream(Stream stream1, Stream stream2)
        {
            //join the streams, there is an inherit assumption that they are the same "type of file"
            //either two excels or two PDFs.  
            var outputstream = new MemoryStream();
            stream1.CopyTo(outputstream);
            stream2.CopyTo(outputstream);
            outputstream.Position = 0;

            return outputstream;
        }
    }
}
