namespace DrasaLio.Messaging{
    public enum Messages {
        RefreshDataDictionary,
        RefreshSchedules,
        RefreshSecurity,
        RefreshUIReports,
        RefreshDatasources,
        RefreshReports,
        RefreshUITemplates
    }
}
