/*
 * Provides the application's named loggers on top of Serilog. Serilogger subclasses each build one
 * Serilog logger in their constructor, writing to a text file, a LiteDB collection, the console,
 * or an event that listeners subscribe to. MultiLoggers passes each call on to several of these.
 * The Logging static class wires them into fixed channels (general, install, calibration,
 * diagnostics, script, notes) plus a per-run file chosen at runtime through RunScriptPath. File
 * output is formatted by LocalCompactJsonFormatter as one plain text line per event.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Sinks.LiteDB;
using Serilog.Configuration;
using Serilog.Formatting.Display;
using Serilog.Formatting.Json;
using Serilog.Sinks.SystemConsole.Themes;
#endregion

namespace Pelmemex.Core.Utilities
{
    /// <summary>
    /// Forwards each call to every logger in list order. The list is kept by reference, not copied,
    /// and an exception from one logger stops delivery to the ones after it.
    /// </summary>
    public class MultiLoggers : ILogger
    {
        List<ILogger> loggers;
        public MultiLoggers(List<ILogger> loggers)
        {
            this.loggers = loggers;
        }

        public void Log(Exception ex)
        {
            foreach (var logger in loggers)
            {
                logger.Log(ex);
            }
        }

        public void Log(Exception ex, LoggerCategory category)
        {
            foreach (var logger in loggers)
            {
                logger.Log(ex, category);
            }
        }

        /// <summary>
        /// Forwarded with the Information category, which is how Serilogger treats an uncategorized
        /// message anyway.
        /// </summary>
        public void Log(string message, params object[] parameters)
        {
            foreach (var logger in loggers)
            {
                logger.Log(LoggerCategory.Information, message, parameters);
            }
        }

        public void Log(LoggerCategory category, string message, params object[] parameters)
        {
            foreach (var logger in loggers)
            {
                logger.Log(category, message, parameters);
            }
        }
        public void RunLog(string message, params object[] parameters)
        {
            foreach (var logger in loggers)
            {
                logger.RunLog(message, parameters);
            }
        }

    }


    /// <summary>
    /// Stores events in the named collection of the given LiteDB file, so several loggers can share
    /// one file using different collections.
    /// </summary>
    public class LiteDBLoggers : Serilogger
    {
        public LiteDBLoggers(string file, string logCollectionName)
        {
            logger = new LoggerConfiguration()
            .WriteTo.LiteDB(file, logCollectionName
            ).CreateLogger();
        }
    }

    public class ConsoleLoggers : Serilogger
    {
        public ConsoleLoggers()
        {
            logger = new LoggerConfiguration()
           .WriteTo.Console().CreateLogger();
        }
    }

    /// <summary>
    /// Raises OnLogProcessed with each rendered message, so a UI or script host can show log output
    /// live.
    /// </summary>
    public class LogListener : Serilogger
    {
        public LogListener()
        {
            logger = new LoggerConfiguration()
           .WriteTo.ListenerSink(out listener).CreateLogger();
            // The listener is created by ListenerSink through its out parameter, so it already
            // exists when this subscription runs.
            listener.OnLogProcessed += Listener_OnLogProcessed;
        }

        public event LogProcessed OnLogProcessed;
        SerilogListener listener;

        private void Listener_OnLogProcessed(string message)
        {
            OnLogProcessed?.Invoke(message);
        }
    }

    /// <summary>
    /// Writes one-line text events to a file, creating its folder if missing. By default the file
    /// rolls daily and Serilog adds the day's date to the name before the extension, keeping the
    /// newest 31 files. With InfLogging true, the single file keeps the exact name given.
    /// </summary>
    public class FileLoggers : Serilogger
    {
        string filePath;

        public FileLoggers(string filePath, bool InfLogging=false)
        {
            this.filePath = filePath;

            var dir = new FileInfo(filePath).Directory;

            if (!dir.Exists)
            {
                dir.Create();
            }

            if (!InfLogging)
            {
                // Each file is capped at 1073741824 bytes (1 GiB). Since rollOnFileSizeLimit is
                // false, events past the cap are dropped until the next roll.
                logger = new LoggerConfiguration()
               .WriteTo.File(new LocalCompactJsonFormatter(), filePath, buffered: false, fileSizeLimitBytes: 1073741824, shared: false, flushToDiskInterval: null, rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: false, retainedFileCountLimit: 31, encoding: null, hooks: null).CreateLogger();
            }
            else
            {
                logger = new LoggerConfiguration()
                  .WriteTo.File(new LocalCompactJsonFormatter(), filePath, buffered: false, fileSizeLimitBytes: 1073741824, shared: false, flushToDiskInterval: null, rollingInterval: RollingInterval.Infinite, rollOnFileSizeLimit: false, retainedFileCountLimit: 31, encoding: null, hooks: null).CreateLogger();
            }//end if


        }
    }

    /// <summary>
    /// Behaves like FileLoggers with InfLogging true: one file at the exact path, never rolled by
    /// time.
    /// </summary>
    public class RunLoggers : Serilogger
    {
        string filePath;

        public RunLoggers(string filePath)
        {
            this.filePath = filePath;

            var dir = new FileInfo(filePath).Directory;

            if (!dir.Exists)
            {
                dir.Create();
            }

            logger = new LoggerConfiguration()
             .WriteTo.File(new LocalCompactJsonFormatter(), filePath, buffered: false, fileSizeLimitBytes: 1073741824, shared: false, flushToDiskInterval: null, rollingInterval: RollingInterval.Infinite, rollOnFileSizeLimit: false, retainedFileCountLimit: 31, encoding: null, hooks: null).CreateLogger();
        }
    }

    /// <summary>
    /// Subclasses must assign logger in their constructor before any call. The lock serializes
    /// calls on one instance only. Categories other than Error and Information are ignored, so
    /// nothing is written for them.
    /// </summary>
    public abstract class Serilogger : ILogger, IDisposable
    {
        protected Serilog.Core.Logger logger { get; set; }

        /// <summary>
        /// Closes the sinks, releasing their files.
        /// </summary>
        public void Dispose()
        {
            logger?.Dispose();
        }

        object lockObject = new object();
        /// <summary>
        /// Always logged at Error level, with the message and stack trace on separate lines.
        /// </summary>
        public void Log(Exception ex)
        {
            lock (lockObject)
            {
                logger.Error("Exception\t" + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
        }

        public void Log(Exception ex, LoggerCategory category)
        {
            lock (lockObject)
            {
                if (category == LoggerCategory.Error)
                    logger.Error("Exception\t" + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);

                if (category == LoggerCategory.Information)
                    logger.Information("Exception\t" + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
        }

        public void Log(string message, params object[] parameters)
        {
            Log(LoggerCategory.Information, message, parameters);
        }

        /// <summary>
        /// Same as Log here; separate run output comes only from Logging.RunLog writing to a
        /// RunLoggers instance.
        /// </summary>
        public void RunLog(string message, params object[] parameters)
        {
            Log(LoggerCategory.Information, message, parameters);
        }
 
        public void Log(LoggerCategory category, string message, params object[] parameters)
        {
            lock (lockObject)
            {
                if (category == LoggerCategory.Error)
                    logger.Error(message, parameters);

                if (category == LoggerCategory.Information)
                    logger.Information(message, parameters);
            }
        }
    }

    public static class SerialogListenerSinkExtensions
    {
        /// <summary>
        /// Hands the new listener back through out, so the caller can subscribe to it before any
        /// event is emitted.
        /// </summary>
        public static LoggerConfiguration ListenerSink(
                  this LoggerSinkConfiguration loggerConfiguration,
                  out SerilogListener listener,
                  IFormatProvider formatProvider = null)
        {
            listener = new SerilogListener(formatProvider);
            return loggerConfiguration.Sink(listener);
        }
    }

    public class SerilogListener : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public event LogProcessed OnLogProcessed;

        public SerilogListener(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // Only the message template with its values is rendered, without timestamp or level.
            // The event is raised on the thread that logged.
            string renderedLog = logEvent.RenderMessage(_formatProvider);
            OnLogProcessed?.Invoke(renderedLog);
        }
    }

    /// <summary>
    /// Despite its name, it writes plain text rather than JSON, for example a local timestamp : 7 :
    /// Door opened : Error. The value formatter is only checked for null.
    /// </summary>
    public class LocalCompactJsonFormatter : ITextFormatter
    {
        readonly JsonValueFormatter _valueFormatter;

        public LocalCompactJsonFormatter(JsonValueFormatter valueFormatter = null)
        {
            _valueFormatter = valueFormatter ?? new JsonValueFormatter(typeTagName: "$type");
        }

        public void Format(LogEvent logEvent, TextWriter output)
        {
            FormatEvent(logEvent, output, _valueFormatter);
            output.WriteLine();
        }

        public static void FormatEvent(LogEvent logEvent, TextWriter output, JsonValueFormatter valueFormatter)
        {
            if (logEvent == null) throw new ArgumentNullException(nameof(logEvent));
            if (output == null) throw new ArgumentNullException(nameof(output));
            if (valueFormatter == null) throw new ArgumentNullException(nameof(valueFormatter));

            // DateTimeOffset.DateTime drops the offset, so the round-trip format prints local
            // clock time with no zone suffix.
            output.Write(logEvent.Timestamp.DateTime.ToString("O"));
            output.Write(" : ");

            // This is the id of the thread that formats the event, which for these synchronous
            // file sinks is the logging thread.
            output.Write(System.Threading.Thread.CurrentThread.ManagedThreadId);
            output.Write(" : ");

            string str = logEvent.MessageTemplate.Render(logEvent.Properties);
            output.Write(str);

            // The level is appended only for levels other than Information.
            if (logEvent.Level != LogEventLevel.Information)
            {
                output.Write(" : ");
                output.Write(logEvent.Level);
            }

            if (logEvent.Exception != null)
            {
                output.Write(" : ");
                output.Write(logEvent.Exception);
            }

        }
    }

  
    /// <summary>
    /// Static field initializers run in textual order before the static constructor. SystemFile
    /// must come before Calibration and Diagnostics, and ScriptLogListener before Script, or they
    /// would receive null.
    /// </summary>
    public static class Logging
    {
        public static ILogger General { get; private set; } = new FileLoggers(Path.Combine(PelmemexDirectories.InstrumentLogs, "InstrumentLog.txt"));
        public static ILogger Install { get; private set; } = new FileLoggers(Path.Combine(PelmemexDirectories.InstallLogs, "InstallLog.txt"),true);

        public static string LogFile = PelmemexDirectories.Log + "logs.db";
        public static string SystemFile = PelmemexDirectories.Log + "system.db";

        public static ILogger Calibration { get; private set; } = new MultiLoggers(new List<ILogger>()
        {
            new LiteDBLoggers(SystemFile,"Calibration") ,
        });
        public static ILogger Diagnostics { get; private set; } = new MultiLoggers(new List<ILogger>()
        {
            new LiteDBLoggers(SystemFile,"Diagnostics") ,
        });

        public static LogListener ScriptLogListener = new LogListener();
        public static ILogger Script { get; private set; } = new MultiLoggers(new List<ILogger>()
        {
             new FileLoggers(Path.Combine(PelmemexDirectories.ScriptLogs, "ScriptLog.txt")),
              ScriptLogListener
        });
  
        /// <summary>
        /// Shares the General instance, so notes go to InstrumentLog.txt.
        /// </summary>
        public static ILogger Notes { get; private set; } = General;
       


        static string runscriptpath;
        /// <summary>
        /// A value with an extension is used as the file path; otherwise DeviceRunLog.txt is
        /// appended directly. For example, a folder path ending in a separator gives that folder's
        /// DeviceRunLog.txt, while one without the separator merges the names. A folder name
        /// containing a dot counts as having an extension. Null or empty clears RunLogger.
        /// </summary>
        public static string RunScriptPath { get { return runscriptpath; } set 
            {
                runscriptpath = value;
                // The previous run file is closed first, so setting the same path again reopens it.
                (RunLogger as IDisposable)?.Dispose();

                if (!string.IsNullOrEmpty(value))
                {
                    if (Path.HasExtension(value))
                        RunLogger = new RunLoggers(value);
                    else
                        RunLogger = new RunLoggers(value + "DeviceRunLog.txt");
                }
                else
                    RunLogger = null;



            } }


        /// <summary>
        /// Opens system.db in shared mode and writes an Initialize Log entry into the Calibration
        /// and Diagnostics collections when either is empty. This ensures both collections exist
        /// with at least one entry.
        /// </summary>
        static Logging()
        {
            //LiteDB is multiple read single write. 

            var connectionString = new LiteDB.ConnectionString
            {
                Connection = LiteDB.ConnectionType.Shared,
                Filename = SystemFile
            };

            using (var db = new LiteDB.LiteDatabase(connectionString))
            {
                var calibration = db.GetCollection("Calibration");
                var diagnostics = db.GetCollection("Diagnostics");

                if (calibration.Count() == 0)
                {
                    Calibration.Log("Initialize Log");
                }

                if (diagnostics.Count() == 0)
                {
                    Diagnostics.Log("Initialize Log");
                }
            }
        }
        /// <summary>
        /// Extension method, so callers can write ex.Log(). The default category is Information.
        /// </summary>
        public static void Log(this Exception ex, LoggerCategory category = LoggerCategory.Information)
        {
            General.Log(ex, category);

        }

        public static void Log(string message, params object[] parameters)
        {
            General.Log(LoggerCategory.Information, message, parameters);
        }

        public static void Log(LoggerCategory category, string message, params object[] parameters)
        {
            General.Log(category, message, parameters);
        }

        /// <summary>
        /// Writes to the current run file when one is set, and always to the general log as well.
        /// </summary>
        public static void RunLog(string message, params object[] parameters)
        {
            RunLogger?.RunLog(message, parameters);
            General.Log(message, parameters);
        }

        /// <summary>
        /// Stays null until RunScriptPath is set to a non-empty value.
        /// </summary>
        public static ILogger RunLogger { get; private set; }
    }


  
}
