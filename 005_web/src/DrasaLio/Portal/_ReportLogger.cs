using Microsoft.Extensions.Logging;
using DevExpress.XtraReports.Web.ClientControls;

namespace DrasaLio.Web
{
    public class DevExpLogger : LoggerService
    {
        private readonly ILogger _logger;
        
        public DevExpLogger(ILogger logger)
        {
            this._logger = logger;
        }

        public override void Info(string message)
        {
            this._logger.Info(message);
        }

        public override void Error(System.Exception exception, string message)
        {
            _logger.Error(message, exception);
        }
    }
}
