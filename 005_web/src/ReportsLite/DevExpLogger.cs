/*
 * Forwards DevExpress reporting log calls to an injected ILogger, so informational messages and
 * errors with their exceptions reach the application's own logging.
 */
using System;
using Microsoft.Extensions.Logging;
using DevExpress.XtraReports.Web.ClientControls;

public class DevExpLogger : LoggerService {

    private ILogger _logger;

    public DevExpLogger(ILogger logger) {
        _logger = logger;
    }
    public override void Info(string message) {
        _logger.Info(message);
    }
    public override void Error(Exception exception, string message) {
        _logger.Error(message, exception);
    }
}
