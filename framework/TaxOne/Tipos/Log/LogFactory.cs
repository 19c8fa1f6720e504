/*
 * Gives callers an ILog without a direct log4net dependency. Every overload ends in a private
 * wrapper that forwards each call unchanged to a log4net logger. Loggers come by type (GetLog<T>,
 * GetLog(Type) and GetLogger share one path) or by a free name, and each call builds a new
 * wrapper.
 */
using System;
using System.Reflection;

namespace TaxOne.Tipos.Log
{
    // Logs do TaxOne e do InvoiceOne, gravados pelo log4net (os programas configuram os seus appenders).
    public static class LogFactory
    {
        public static ILog GetLog<T>()
        {
            return GetLog(typeof(T));
        }

        public static ILog GetLog(Type type)
        {
            // log4net names a type's logger after its full name, so configuration for a namespace
            // applies to the classes in it.
            return new Log4NetLog(log4net.LogManager.GetLogger(type));
        }

        public static ILog GetLog(string name)
        {
            // The logger repository is taken from the assembly that called this method, not from a
            // type.
            return new Log4NetLog(log4net.LogManager.GetLogger(Assembly.GetCallingAssembly(), name));
        }

        public static ILog GetLogger(Type type)
        {
            return GetLog(type);
        }

        private class Log4NetLog : ILog
        {
            private readonly log4net.ILog _log;

            public Log4NetLog(log4net.ILog log)
            {
                _log = log;
            }

            /// <summary>
            /// Each member passes its arguments straight through, so formatting and level filtering
            /// are left to log4net.
            /// </summary>
            public void Debug(object message) => _log.Debug(message);
            public void Debug(object message, Exception exception) => _log.Debug(message, exception);
            public void DebugFormat(string format, params object[] args) => _log.DebugFormat(format, args);
            public void Info(object message) => _log.Info(message);
            public void Info(object message, Exception exception) => _log.Info(message, exception);
            public void InfoFormat(string format, params object[] args) => _log.InfoFormat(format, args);
            public void Warn(object message) => _log.Warn(message);
            public void Warn(object message, Exception exception) => _log.Warn(message, exception);
            public void WarnFormat(string format, params object[] args) => _log.WarnFormat(format, args);
            public void Error(object message) => _log.Error(message);
            public void Error(object message, Exception exception) => _log.Error(message, exception);
            public void ErrorFormat(string format, params object[] args) => _log.ErrorFormat(format, args);
            public void Fatal(object message) => _log.Fatal(message);
            public void Fatal(object message, Exception exception) => _log.Fatal(message, exception);
            public void FatalFormat(string format, params object[] args) => _log.FatalFormat(format, args);
        }
    }
}
