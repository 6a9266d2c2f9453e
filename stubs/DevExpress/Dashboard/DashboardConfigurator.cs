// Stand-in for DevExpress.DashboardWeb (not served): the dashboard configurator with the storages
// and events that SQDashboardConfigurator sets, and the storage interfaces the web implements.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DevExpress.DashboardWeb
{
	public class DashboardInfo
	{
		public string ID { get; set; }
		public string Name { get; set; }
	}

	public interface IDashboardStorage
	{
		IEnumerable<DashboardInfo> GetAvailableDashboardsInfo();
		XDocument LoadDashboard(string dashboardID);
		void SaveDashboard(string dashboardID, XDocument dashboard);
	}

	public interface IEditableDashboardStorage : IDashboardStorage
	{
		string AddDashboard(XDocument dashboard, string dashboardName);
	}

	public interface IDataSourceStorage
	{
		XDocument GetDataSource(string dataSourceID);
		IEnumerable<string> GetDataSourcesID();
	}

	public class CustomParametersWebEventArgs : EventArgs
	{
		public CustomParametersWebEventArgs(string dashboardId, IList<DevExpress.DataAccess.Parameter> parameters)
		{
			DashboardId = dashboardId;
			Parameters = parameters;
		}

		public string DashboardId { get; }
		public IList<DevExpress.DataAccess.Parameter> Parameters { get; }
	}

	public class DataLoadingWebEventArgs : EventArgs
	{
		public DataLoadingWebEventArgs(string dashboardId, string dataSourceName)
		{
			DashboardId = dashboardId;
			DataSourceName = dataSourceName;
		}

		public string DashboardId { get; }
		public string DataSourceName { get; }
		public object Data { get; set; }
	}

	public class ConfigureDataReloadingTimeoutWebEventArgs : EventArgs
	{
		public ConfigureDataReloadingTimeoutWebEventArgs(string dashboardId, TimeSpan dataReloadingTimeout)
		{
			DashboardId = dashboardId;
			DataReloadingTimeout = dataReloadingTimeout;
		}

		public string DashboardId { get; }
		public TimeSpan DataReloadingTimeout { get; set; }
	}

	public class DashboardConfigurator
	{
		public IDashboardStorage DashboardStorage { get; private set; }

		public event EventHandler<CustomParametersWebEventArgs> CustomParameters;
		public event EventHandler<DataLoadingWebEventArgs> DataLoading;
		public event EventHandler<ConfigureDataReloadingTimeoutWebEventArgs> ConfigureDataReloadingTimeout;

		public void SetDashboardStorage(IDashboardStorage storage)
		{
			DashboardStorage = storage;
		}
	}
}
