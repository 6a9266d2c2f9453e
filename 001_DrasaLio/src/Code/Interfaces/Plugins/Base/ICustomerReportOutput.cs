using System.IO;
using DrasaLio.ReportEngine;

namespace DrasaLio.Plugins {
    public interface ICustomReportOutputPlugin : IBasePlugin {
        string Caption { get; }

        bool PerformOutput(IReport report, Stream reportStream, string filename);
    }
}
