using Microsoft.Extensions.Caching.Distributed;
using System.IO;
using DrasaLio.ReportEngine;

namespace DrasaLio
{
    public class WebSubreportStorage : ISubreportProvider
    {
        IDistributedCache Cache { get; set; }
        public WebSubreportStorage(IDistributedCache cache)
        {
            Cache = cache;
        }
        public bool Contains(string key)
        {
            var bytes = Cache.Get(key);
            return bytes != null;
        }

        public object Get(string key)
        {
            var bytes = Cache.Get(key);
            if (bytes != null)
            {
                using var ms = new MemoryStream(bytes);
                ReportLayout layout = new ReportLayout();
                layout.LoadLayoutFromXml(ms);
                return layout;
            }
            return null;
        }

        public void Remove(string key)
        {
            Cache.Remove(key);
        }

        public void Set(string key, object layout)
        {
            if (layout is ReportLayout l)
            {
                using var ms = new MemoryStream();
                l.SaveLayoutToXml(ms);
                Cache.Set(key, ms.ToArray());
            }
        }
    }
}
