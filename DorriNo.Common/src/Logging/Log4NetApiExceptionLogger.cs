using System.Web.Http.ExceptionHandling;
using log4net;

namespace DorriNo.Common.Logging
{
    /// <summary>
    /// Logs every exception Web API reports, with the request it happened in.
    /// </summary>
    public class Log4NetApiExceptionLogger : ExceptionLogger
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Log4NetApiExceptionLogger));

        public override void Log(ExceptionLoggerContext context)
        {
            log.Error($"Unhandled exception in {context.Request?.Method} {context.Request?.RequestUri}", context.Exception);
        }
    }
}
