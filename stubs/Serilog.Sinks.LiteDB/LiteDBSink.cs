/*
 * A stand-in for the Serilog.Sinks.LiteDB package, which no registry serves. It holds only the
 * WriteTo.LiteDB(file, collectionName) extension the loggers call: each event becomes one
 * document in that collection of the LiteDB file. The file is opened for each write in shared
 * mode, so other connections to the same file (in this process or another) may stay open.
 */
using System;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sinks.LiteDB
{
    public static class LiteDBSinkExtensions
    {
        public static LoggerConfiguration LiteDB(this LoggerSinkConfiguration loggerConfiguration, string databaseFile, string logCollectionName)
        {
            return loggerConfiguration.Sink(new LiteDBSink(databaseFile, logCollectionName));
        }
    }

    public class LiteDBSink : ILogEventSink
    {
        readonly string databaseFile;
        readonly string collectionName;
        readonly object sync = new object();

        public LiteDBSink(string databaseFile, string collectionName)
        {
            this.databaseFile = databaseFile;
            this.collectionName = collectionName;
        }

        public void Emit(LogEvent logEvent)
        {
            var document = new global::LiteDB.BsonDocument
            {
                ["Timestamp"] = logEvent.Timestamp.LocalDateTime,
                ["Level"] = logEvent.Level.ToString(),
                ["MessageTemplate"] = logEvent.MessageTemplate.Text,
                ["RenderedMessage"] = logEvent.RenderMessage(),
                ["Exception"] = logEvent.Exception?.ToString()
            };

            var connectionString = new global::LiteDB.ConnectionString
            {
                Connection = global::LiteDB.ConnectionType.Shared,
                Filename = databaseFile
            };

            lock (sync)
            {
                using (var db = new global::LiteDB.LiteDatabase(connectionString))
                {
                    db.GetCollection(collectionName).Insert(document);
                }
            }
        }
    }
}
