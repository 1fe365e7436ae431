/*
 * Exercises file-level helpers: encrypting a result file, building a run's Integrity.dat manifest,
 * and MD5 hashing. It also covers health records stored and trended by key, the data folder tree
 * with cache clearing and recursive copy, and export flags written to the current user's registry.
 * Each test first calls CoreUtilitiesTestEnvironment.Init and works in fresh temporary folders or
 * under unique names, so repeated runs do not collide. The registry test makes its calls in a
 * child process, so the writes land in a throwaway home directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LiteDB;
using Pelmemex.Core.Utilities;
using Xunit;

namespace Pelmemex.Tests.CoreUtilities
{
    public class CoreUtilitiesFileTests
    {
        public CoreUtilitiesFileTests() => CoreUtilitiesTestEnvironment.Init();

        [Fact]
        public void IntegrityManifestEncryptionAndMd5()
        {
            var run = CoreUtilitiesTestEnvironment.NewTempDir();
            File.WriteAllText(Path.Combine(run, "ChipRun.bml"), "abc");
            File.WriteAllText(Path.Combine(run, "Result_all.csv"), "a,b\n1,2\n");
            Directory.CreateDirectory(Path.Combine(run, "Data"));
            File.WriteAllText(Path.Combine(run, "Data", "img1.tif"), "image");

            // Encryption replaces Result_all.csv with Result_all.csvx, whose bytes differ from the
            // plain text.
            IntegrityCryto.EncryptFile(run, "Result_all.csv");
            Assert.False(File.Exists(Path.Combine(run, "Result_all.csv")));
            var encrypted = File.ReadAllBytes(Path.Combine(run, "Result_all.csvx"));
            Assert.NotEqual("a,b\n1,2\n", System.Text.Encoding.UTF8.GetString(encrypted));

            IntegrityCryto.ChipRunIntegrity(run);
            // Lines for the integrity assembly itself are filtered out; each remaining line is
            // tab-separated with the file name first.
            var lines = File.ReadAllLines(Path.Combine(run, "Integrity.dat"))
                .Where(l => !l.StartsWith("Pelmemex.Core.Integrity.dll")).Select(l => l.Split('\t')).ToArray();
            // The expected list includes ChipRun.Processed.bin and Result_heatmap.csv, which were
            // never created, and the nested image under a backslash path.
            Assert.Equal(new[] { "ChipRun.bml", "ChipRun.Processed.bin", "Result_heatmap.csv", "Result_all.csvx", "Data\\img1.tif" },
                lines.Select(l => l[0]));
            // Only those two absent files carry None in the second column; the three present files
            // carry something else.
            Assert.Equal(new[] { false, true, true, false, false }, lines.Select(l => l[1] == "None"));

            // This is the lower-case hex MD5 digest of the three-byte file holding abc written
            // above.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", IntegrityCryto.GetMD5String(Path.Combine(run, "ChipRun.bml")));
        }

        [Fact]
        public void HealthRecordsAreStoredAndTrended()
        {
            var script = "Script" + Guid.NewGuid().ToString("N");
            HealthStatistics.AddRecord(script, new BsonDocument { ["temp"] = 20.5 });
            // A non-numeric reading is stored alongside the numbers.
            HealthStatistics.AddRecord(script, new BsonDocument { ["temp"] = "n/a" });
            HealthStatistics.AddRecord(script, new BsonDocument { ["temp"] = 21.5 });

            Assert.Contains(HealthStatistics.GetKeys(), k => k.Item1 == script + "-temp" && k.Item2 == script && k.Item3 == "temp");
            // GetData returns all three records, the text one included.
            Assert.Equal(3, HealthStatistics.GetData(script, "temp").Length);
            var trend = HealthStatistics.CalculateTrendLine(script, "temp");
            // Slope 1 and intercept 19.5 fit 20.5 at x = 1 and 21.5 at x = 2, so the text record
            // is left out of the fit and the numeric points are numbered from 1.
            Assert.Equal(1.0, trend.Slope, 9);
            Assert.Equal(19.5, trend.Intercept, 9);
        }

        [Fact]
        public void DataFolderTreeCacheAndCopy()
        {
            Assert.StartsWith(RegistrySettings.DataDrive, PelmemexDirectories.Monitor);
            Assert.True(Directory.Exists(PelmemexDirectories.Monitor));
            Assert.True(Directory.Exists(PelmemexDirectories.UserWorkloads));
            Assert.True(Directory.Exists(Path.Combine(RegistrySettings.DataDrive, "Data", "Logs", "HardwareExportLogs")));

            var cached = Path.Combine(PelmemexDirectories.Cache, "c" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(cached + ".tmp", "x");
            Directory.CreateDirectory(cached);
            File.WriteAllText(Path.Combine(cached, "kept.tmp"), "x");
            // ClearCache removes the .tmp file at the cache's top level but leaves the one inside
            // a subfolder.
            PelmemexDirectories.ClearCache();
            Assert.False(File.Exists(cached + ".tmp"));
            Assert.True(File.Exists(Path.Combine(cached, "kept.tmp")));

            var src = CoreUtilitiesTestEnvironment.NewTempDir();
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            var dst = Path.Combine(CoreUtilitiesTestEnvironment.NewTempDir(), "copy");
            // The sub folder and its file are copied too.
            PelmemexDirectories.CopyDirectory(src, dst, true);
            Assert.Equal("b", File.ReadAllText(Path.Combine(dst, "sub", "b.txt")));
            // Copying again onto the now existing files is expected to throw IOException.
            Assert.Throws<IOException>(() => PelmemexDirectories.CopyDirectory(src, dst, true));
        }

        [Fact]
        public void ExportFlagsAreWrittenToTheUserRegistry()
        {
            // Mono keeps HKCU under $HOME/.mono/registry; a child process gets a temporary HOME.
            var home = CoreUtilitiesTestEnvironment.NewTempDir();
            // Mono's csharp tool loads the assembly and evaluates the three enable calls as one
            // expression.
            var start = new ProcessStartInfo("csharp",
                "-r:\"" + typeof(ExportDomain).Assembly.Location + "\" -e \"Pelmemex.Core.Utilities.ExportDomain.EnableRTAnalysisSRInletExport(); " +
                "Pelmemex.Core.Utilities.ExportDomain.EnableRTAnalysisSRInfoExport(); Pelmemex.Core.Utilities.RNDDomain.EnableRTAnalysisRNDExport();\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["HOME"] = home;
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                // The combined output serves as the failure message, so a crash or timeout in the
                // child shows its reason.
                Assert.True(process.WaitForExit(60000), output);
                Assert.True(process.ExitCode == 0, output);
            }

            // Mono stores registry keys as lower-case folders, with a values.xml file per key.
            var values = File.ReadAllText(Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "pelmemex", "velnoria",
                "velnoria real-time pcr analysis", "values.xml"));
            foreach (var name in new[] { "ExportSRInletToPlateMappings", "ExportSRPlateInfor", "ExportRnDData" })
                Assert.Matches("name=\"" + name + "\"\\s+type=\"string\">True<", values);
        }
    }
}
