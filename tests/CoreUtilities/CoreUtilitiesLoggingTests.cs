/*
 * Sends messages through each logging target and reads them back. The targets are the daily
 * instrument text file, the Diagnostics collection in the LiteDB system file, the script logger
 * with its live listener and file, the console logger, and the per-run device log. String
 * arguments are rendered in quotes and numbers bare, as bad "door" versus script 7 shows. A GUID
 * token keeps these lines apart from those of earlier runs in the same shared files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelmemex.Core.Utilities;
using Xunit;

namespace Pelmemex.Tests.CoreUtilities
{
    public class CoreUtilitiesLoggingTests
    {
        public CoreUtilitiesLoggingTests() => CoreUtilitiesTestEnvironment.Init();

        [Fact]
        public void CategorizedMessagesReachFileLiteDbConsoleListenerAndRunFile()
        {
            var token = Guid.NewGuid().ToString("N");

            // text file: General rolls daily, the level is appended for Error
            Logging.Log(LoggerCategory.Error, "bad {0} " + token, "door");
            var instrumentLog = Path.Combine(PelmemexDirectories.InstrumentLogs, "InstrumentLog" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Contains("bad \"door\" " + token + " : Error", CoreUtilitiesTestEnvironment.ReadShared(instrumentLog));

            // LiteDB collection of system.db
            Logging.Diagnostics.Log("diag {0}", token);
            // A shared connection lets the test open the database while the logger may still hold
            // it.
            using (var db = new LiteDB.LiteDatabase(new LiteDB.ConnectionString { Connection = LiteDB.ConnectionType.Shared, Filename = Logging.SystemFile }))
            {
                var messages = db.GetCollection("Diagnostics").FindAll().Select(d => d["RenderedMessage"].AsString).ToList();
                // The Initialize Log entry shows that setup has already logged to this collection.
                Assert.Contains("Initialize Log", messages);
                Assert.Contains("diag \"" + token + "\"", messages);
            }

            // MultiLoggers: Script goes to its file and to the live listener
            var heard = new List<string>();
            LogProcessed handler = m => heard.Add(m);
            Logging.ScriptLogListener.OnLogProcessed += handler;
            try { Logging.Script.Log("script {0}", 7); }
            finally { Logging.ScriptLogListener.OnLogProcessed -= handler; }
            Assert.Contains("script 7", heard);
            var scriptLog = Path.Combine(PelmemexDirectories.ScriptLogs, "ScriptLog" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Contains("script 7", CoreUtilitiesTestEnvironment.ReadShared(scriptLog));

            // console
            var console = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(console);
            try { new ConsoleLoggers().Log("console " + token); }
            finally { Console.SetOut(stdout); }
            Assert.Contains("console " + token, console.ToString());

            // per-run file: a folder path ending in a separator gets DeviceRunLog.txt; setting the
            // same path again must not leave the file locked and drop the lines
            var runFolder = CoreUtilitiesTestEnvironment.NewTempDir() + Path.DirectorySeparatorChar;
            try
            {
                Logging.RunScriptPath = runFolder;
                Logging.RunLog("first {0}", token);
                // Setting the same folder twice checks that the second line still reaches
                // DeviceRunLog.txt.
                Logging.RunScriptPath = runFolder;
                Logging.RunLog("second {0}", token);
            }
            finally { Logging.RunScriptPath = null; }
            var runLog = File.ReadAllText(Path.Combine(runFolder, "DeviceRunLog.txt"));
            Assert.Contains("first \"" + token + "\"", runLog);
            Assert.Contains("second \"" + token + "\"", runLog);
            // Run log lines are expected in the instrument log as well.
            Assert.Contains("second \"" + token + "\"", CoreUtilitiesTestEnvironment.ReadShared(instrumentLog));
        }
    }
}
