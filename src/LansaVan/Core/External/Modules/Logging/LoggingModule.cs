/*
 * Holds the SDK's log level, which is ERROR until it is set. Setting UNKNOWN is ignored, which
 * lets Initialize pass UNKNOWN to keep the current level. The field is volatile so that reads on
 * other threads see the latest level.
 */
namespace LansaVan.Core.External.Modules.Logging
{
    internal sealed class LoggingModule
    {
        private volatile ELogLevel logLevel = ELogLevel.ERROR;

        /// <summary>
        /// UNKNOWN leaves the level as it is.
        /// </summary>
        public ELogLevel LogLevel
        {
            get { return logLevel; }
            set
            {
                if (value != ELogLevel.UNKNOWN)
                {
                    logLevel = value;
                }
            }
        }
    }
}
