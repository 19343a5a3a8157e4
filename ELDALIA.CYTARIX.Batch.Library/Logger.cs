/*
 * Sends each message both to the log4net logger named "CYTARIX Batch Processor" and to the
 * console. Error writes the message and the exception on separate console lines.
 */
using log4net;
using System;

namespace ELDALIA.CYTARIX.Batch.Library
{
    public static class Logger
    {
        private static ILog Logs = LogManager.GetLogger("CYTARIX Batch Processor");

        public static void Debug(object message)
        {
            Logs.Debug(message);
            Console.WriteLine(message);
        }
        public static void Info(object message)
        {
            Logs.Info(message);
            Console.WriteLine(message);
        }
        public static void Error(object message, Exception exception)
        {
            Logs.Error(message, exception);
            Console.WriteLine($"{message}\r\n{exception}");
        }
    }
}
