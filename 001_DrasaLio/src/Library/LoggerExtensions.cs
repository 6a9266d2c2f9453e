using System;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace DrasaLio
{
    /// <summary>
    /// log4net style calls (Info, InfoFormat, Error, ErrorFormat) on Microsoft.Extensions.Logging.ILogger
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Info(this ILogger logger, object message)
        {
            Write(logger, LogLevel.Information, message?.ToString(), null);
        }

        public static void InfoFormat(this ILogger logger, string format, params object[] args)
        {
            Write(logger, LogLevel.Information, Format(format, null, args), null);
        }

        public static void Error(this ILogger logger, object message)
        {
            Write(logger, LogLevel.Error, message?.ToString(), null);
        }

        public static void Error(this ILogger logger, object message, Exception exception)
        {
            Write(logger, LogLevel.Error, message?.ToString(), exception);
        }

        public static void ErrorFormat(this ILogger logger, string format, params object[] args)
        {
            Write(logger, LogLevel.Error, Format(format, null, args), null);
        }

        /// <summary>
        /// Logs the formatted message with the exception. Where the arguments alone don't fill the format,
        /// the exception counts as its first argument (as it stands first in the call).
        /// </summary>
        public static void ErrorFormat(this ILogger logger, string format, Exception exception, params object[] args)
        {
            Write(logger, LogLevel.Error, Format(format, exception, args), exception);
        }

        private static string Format(string format, Exception exception, object[] args)
        {
            args ??= [];
            if (format == null)
            {
                return string.Join(", ", args);
            }
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
            }
            if (exception != null)
            {
                try
                {
                    return string.Format(CultureInfo.InvariantCulture, format, args.Prepend(exception).ToArray());
                }
                catch (FormatException)
                {
                }
            }
            return args.Length == 0 ? format : format + " " + string.Join(", ", args);
        }

        private static void Write(ILogger logger, LogLevel level, string message, Exception exception)
        {
            if (logger == null || !logger.IsEnabled(level))
            {
                return;
            }
            logger.Log(level, default(EventId), message ?? string.Empty, exception, (state, ex) => state);
        }
    }
}
