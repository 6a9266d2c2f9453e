using System.Data;
using DrasaLio.ReportEngine;

namespace DrasaLio.Plugins {
    public interface ILinkActionPlugin : IBasePlugin {
        string Caption { get; }

        void PerformLinkAction(object value, IReport report, DataTable data);
    }
}
