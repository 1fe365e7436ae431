/*
 * Tests of Log from Logger and of the helpers in Pelmemex.VelnoRia.Common. The log tests load an
 * XML configuration whose only writer is CommonTestLogWriter. They start the log and compare the
 * lines that writer collects with the events appended, then save the configuration and load it
 * into a new Log. The first test uses the shared Log.ActiveLog and the static
 * CommonTestLogWriter.Lines, so it clears the lines first and removes its writer and context again
 * in finally. The last test checks file-name stamping, time text, interpolation, well positions,
 * name and ID parsing, grid rotation and small collection and trace classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Logger;
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace Pelmemex.Tests.Common
{
    [Collection("Common.Sequential")]
    public class CommonLogAndUtilitiesTests
    {
        /// <summary>
        /// The writer type is given by its assembly-qualified name. The path goes into an XML
        /// attribute as it is, so it must hold no double quote, ampersand or '&lt;'. The "*" thread
        /// activations reload as LogThreadID.Any.
        /// </summary>
        static string Config(string path) =>
            "<LogConfiguration><Level>Information</Level><GenerateSourceInfo>false</GenerateSourceInfo>" +
            "<Contexts><LogContextConfiguration><Name>Main</Name><ThreadActivations><string>*</string></ThreadActivations></LogContextConfiguration></Contexts>" +
            "<Writers><LogWriterConfiguration><WriterType>" + typeof(CommonTestLogWriter).AssemblyQualifiedName + "</WriterType>" +
            "<ConfigurationTrigger>Once</ConfigurationTrigger>" +
            "<Configurations><Item Key=\"Path\" Value=\"" + path + "\"/></Configurations>" +
            "<ActivationSections><LogActivationConfiguration><Name>None</Name></LogActivationConfiguration></ActivationSections>" +
            "<ThreadActivations><string>*</string></ThreadActivations></LogWriterConfiguration></Writers></LogConfiguration>";

        [Fact]
        public void CommonLog_ConfiguredWriterReceivesEventsAndConfigurationSavesBack()
        {
            Log log = Log.ActiveLog;
            using (var tmp = new CommonTempDir())
            {
                CommonTestLogWriter.Lines.Clear();
                // The Path value holds %%date:yyyyMMdd%% and %%time:HH:mm%% placeholders.
                // ProcessedConfigurations shows them filled in once the log has started.
                log.LoadConfigurationFromString(Config("run_%%date:yyyyMMdd%%_%%time:HH:mm%%.log"));
                try
                {
                    var writer = (CommonTestLogWriter)Assert.Single(log.Writers);
                    Assert.False(writer.IsOpen);
                    log.Start();
                    Assert.True(writer.IsOpen);
                    // "run_" plus eight date digits plus "_" is 13 characters, so the date part
                    // can be compared exactly. The time part is only matched by pattern, because
                    // the minute may change between Start and this line.
                    Assert.Equal("run_" + DateTime.Today.ToString("yyyyMMdd") + "_", writer.ProcessedConfigurations["Path"].Substring(0, 13));
                    Assert.Matches(@"_\d\d:\d\d\.log$", writer.ProcessedConfigurations["Path"]);
                    Assert.Equal("Main", Log.ActiveContext.Name);

                    // The expected lines show that Verbose is dropped under the Information level,
                    // AppendError arrives as Error, and AppendHeader gives "header:System". The
                    // event appended inside the Day activation section is not recorded, and
                    // logging resumes after ExitActivationSection.
                    Log.Append(LogEventLevel.Information, "started");
                    Log.Append(LogEventLevel.Verbose, "too detailed");
                    Log.AppendError("failed");
                    Log.AppendHeader("System", new Dictionary<string, object> { { "Name", "x" } });
                    log.EnterActivationSection(KnownLogActivations.Day);
                    Log.Append(LogEventLevel.Information, "outside section");
                    log.ExitActivationSection(KnownLogActivations.Day);
                    Log.Append(LogEventLevel.Information, "back");
                    Assert.Equal(new[] { "Information:started@Main", "Error:failed@Main", "header:System", "Information:back@Main" }, CommonTestLogWriter.Lines);

                    string saved = tmp.File("log.config");
                    // The saved file keeps the Path with its placeholders unfilled, not the
                    // processed path.
                    log.SaveConfiguration(saved);
                    var reloaded = new Log();
                    reloaded.LoadConfiguration(saved);
                    LogWriter copy = Assert.Single(reloaded.Writers);
                    Assert.Equal("run_%%date:yyyyMMdd%%_%%time:HH:mm%%.log", copy.Configurations["Path"]);
                    Assert.Equal(LogThreadID.Any, Assert.Single(copy.ThreadActivations));
                    Assert.Equal("Main", reloaded.GetContext("Main").Name);
                }
                finally
                {
                    // The cleanup runs in finally so that a failed assert still stops the shared
                    // log and leaves it without this writer and context for later tests.
                    log.Stop();
                    log.Writers.Clear();
                    log.RemoveContext(log.GetContext("Main"));
                }
            }
        }

        // A configuration file that another reader holds open, sharing it for reading only, still loads.
        [Fact]
        public void CommonLog_ConfigurationLoadsFromFileOpenForReading()
        {
            using (var tmp = new CommonTempDir())
            {
                string path = tmp.File("log.config", Config("run.log"));
                // This open handle shares the file for reading only, so LoadConfiguration succeeds
                // only if it opens the file without write access. An open asking for write access
                // would fail with a sharing violation.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var log = new Log();
                    log.LoadConfiguration(path);
                    Assert.Equal("run.log", Assert.Single(log.Writers).Configurations["Path"]);
                }
            }
        }

        [Fact]
        public void CommonUtilities_TimeStampsInterpolationPositionsAndContainers()
        {
            // Expected result: "Run", the date stamp, "Error" and the extension, as "Run_" + date
            // + "_Error.txt".
            Assert.Equal("Run_" + Utilities.GetDate() + "_Error.txt", Utilities.ComposeFileName("Run", "Error", "txt", Utilities.eTimeStamp.STAMP_DATE));
            // 3725 s is 1 h (3600 s), 2 min (120 s) and 5 s, giving "01:02:05".
            Assert.Equal("01:02:05", Utilities.ConvertToTimeString(3725));
            double y = 0;
            // Linear between (0, 0) and (10, 100) gives 25 at x = 2.5. At x = 12, beyond the last
            // point, the second method (NearestNeighbor) gives the last y, 100.
            Assert.True(Utilities.GetApproximationAtX(new[] { 0.0, 10.0 }, new[] { 0.0, 100.0 }, 2, eApproximationMethod.Linear, eApproximationMethod.Linear, 2.5, ref y));
            Assert.Equal(25.0, y, 6);
            Assert.True(Utilities.GetApproximationAtX(new[] { 0.0, 10.0 }, new[] { 0.0, 100.0 }, 2, eApproximationMethod.Linear, eApproximationMethod.NearestNeighbor, 12, ref y));
            Assert.Equal(100.0, y);
            int row, col;
            // Row letter B gives row 2 (A gives 1), and the digits give column 12.
            Assert.True(Utilities.ParsePlatePosition("B12", out row, out col));
            Assert.Equal(new[] { 2, 12 }, new[] { row, col });
            Assert.Equal("plates", Utilities.GetParentFoldName(Path.Combine(Path.GetTempPath(), "plates", "p1.csv")));
            List<string> names = null, ids = null;
            // The input is split at ';', each name is read before '<' and each ID inside the angle
            // brackets, and the two null lists are filled.
            Assert.True(Utilities.ExtractNamesAndTagIDs("N1<ID1>;N2<ID2>", ref names, ref ids));
            Assert.Equal(new[] { "N1", "N2" }, names);
            Assert.Equal(new[] { "ID1", "ID2" }, ids);
            int rx = 0, ry = 0, nx = 0, ny = 0;
            // Rotating the 4-by-3 grid by 90 degrees sends index (0, 0) to (2, 0) and swaps the
            // size to 3 by 4.
            Assert.True(Utilities.RotateCoordinateIndex(0, 0, 4, 3, 90, ref rx, ref ry, ref nx, ref ny));
            Assert.Equal(new[] { 2, 0, 3, 4 }, new[] { rx, ry, nx, ny });

            // Both values stay under the one key "k".
            var map = new MultiMap();
            map.Add("k", 1); map.Add("k", 2);
            Assert.Equal(2, map["k"].Count);
            Assert.True(map.ContainsValue(2));
            var tree = new DataTree("root");
            // FindSingleNode finds "b" two levels under the root by its name.
            tree.AddChild("a").AddChild("b").DataTable["x"] = 1;
            Assert.Equal(1, tree.FindSingleNode("b").DataTableItem("x"));
            var counter = new TraceCounter();
            // Two increments and one decrement leave totalCount at 1.
            counter.Increment(); counter.Increment(); counter.Decrement();
            Assert.Equal(1, counter.totalCount);
            var timer = new TraceTimer();
            DateTime t0 = DateTime.Now;
            // Durations of 3 ms and 4 ms give an average of 3.5.
            timer.AddTime(t0, t0.AddMilliseconds(3));
            timer.AddTime(t0, t0.AddMilliseconds(4));
            Assert.Equal(3.5f, timer.average);
        }
    }
}
