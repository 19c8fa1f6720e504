/*
 * Logging contract with five levels. Each level offers a plain message, a message with an
 * exception, and a composite-format overload; LogFactory backs it with log4net.
 */
using System;

namespace TaxOne.Tipos.Log
{
    public interface ILog
    {
        void Debug(object message);
        void Debug(object message, Exception exception);
        void DebugFormat(string format, params object[] args);
        void Info(object message);
        void Info(object message, Exception exception);
        void InfoFormat(string format, params object[] args);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormat(string format, params object[] args);
        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void FatalFormat(string format, params object[] args);
    }

    /// <summary>
    /// The same five levels, from Debug (0) to Fatal (4) in rising severity.
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
