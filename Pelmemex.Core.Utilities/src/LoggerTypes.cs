/*
 * The logger contract shared by MultiLoggers and Serilogger, the categories a message is logged
 * under, and the callback that LogListener and SerilogListener raise with each rendered message.
 * Declaring ILogger here also keeps the name from binding to Serilog.ILogger in Loggers.cs.
 */
using System;

namespace Pelmemex.Core.Utilities
{
    public interface ILogger
    {
        void Log(Exception ex);
        void Log(Exception ex, LoggerCategory category);
        void Log(string message, params object[] parameters);
        void Log(LoggerCategory category, string message, params object[] parameters);
        void RunLog(string message, params object[] parameters);
    }

    /// <summary>
    /// Serilogger writes Information and Error events and ignores any other category.
    /// </summary>
    public enum LoggerCategory
    {
        Information,
        Error
    }

    public delegate void LogProcessed(string message);
}
