using log4net.Config;

namespace DorriNo.Common.Logging
{
    public static class LogConfig
    {
        /// <summary>
        /// Configures log4net from the log4net section of the application's config file.
        /// </summary>
        public static void Configure()
        {
            XmlConfigurator.Configure();
        }
    }
}
