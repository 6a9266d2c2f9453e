using System;
using DrasaLio.DataEngine;

namespace DrasaLio.DataEngine
{
    public class DataEngineManager : IDataEngineManager
    {
        private readonly IServiceProvider _services;
        public DataEngineManager(IServiceProvider services)
        {
            _services = services;
        }

        public IDataEngine GetDataEngine()
        {
            return new DataEngine(_services);
        }
    }
}
