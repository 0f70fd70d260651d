/*
 * Routes log messages: each level helper calls Write, which drops any level above the configured
 * one. Write then passes the text to the handler if one is set, or else prints it to the console.
 */
using System;
using LansaVan.Core.External;
using LansaVan.Core.External.Modules.Logging;

namespace LansaVan.Core.Internal.Logs
{
    internal delegate void LogMessageHandler(ELogLevel level, object sender, string message);

    internal static class Log
    {
        /// <summary>
        /// Receives every message within the log level; while it is null they go to the console.
        /// </summary>
        public static LogMessageHandler LogMessageEventHandler { get; set; }

        public static void Error(object sender, object message)
        {
            Write(ELogLevel.ERROR, sender, message);
        }

        public static void Warning(object sender, object message)
        {
            Write(ELogLevel.WARNING, sender, message);
        }

        public static void Info(object sender, object message)
        {
            Write(ELogLevel.INFO, sender, message);
        }

        public static void Debug(object sender, object message)
        {
            Write(ELogLevel.DEBUG, sender, message);
        }

        private static void Write(ELogLevel level, object sender, object message)
        {
            // NO is below ERROR, so it passes nothing.
            if (level > CoreModulesMediator.Logging.LogLevel)
            {
                return;
            }
            var text = message?.ToString();
            // The handler is read once into a local, so if another thread clears it between the
            // check and the call, the code can't invoke null.
            var handler = LogMessageEventHandler;
            if (handler != null)
            {
                handler(level, sender, text);
            }
            else
            {
                // A Type sender prints its own name and any other object its class's name, for
                // example [ERROR] CoreContext: text; a null sender prints an empty name.
                Console.WriteLine("[{0}] {1}: {2}", level, (sender as Type ?? sender?.GetType())?.Name, text);
            }
        }
    }
}
