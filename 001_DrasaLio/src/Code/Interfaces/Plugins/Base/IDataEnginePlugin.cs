using DrasaLio.ConnectionManagement;

namespace DrasaLio.Plugins {
    public interface IDataEnginePlugin: IBasePlugin {
        bool GetDataSources(IDataSourceCollection dataSources);
        string GetCurrentDataSource(IDataSourceCollection dataSources);
    }
}
