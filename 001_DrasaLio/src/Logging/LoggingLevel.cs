namespace DrasaLio.Logging {
    public enum LoggingLevel {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
}
