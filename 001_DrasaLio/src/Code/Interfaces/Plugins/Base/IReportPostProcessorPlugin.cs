using System.ComponentModel.Composition;
using System.IO;
using DrasaLio.ReportEngine;

namespace DrasaLio.Plugins {
    public interface IReportPostProcessingPlugin: IBasePlugin {
        void AfterReportOutputStreamGenerated(IReport report, Stream reportStream);
        void AfterReportOutputFileGenerated(IReport report, string reportFile);
    }
}
