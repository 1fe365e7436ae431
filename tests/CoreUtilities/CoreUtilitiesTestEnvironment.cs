/*
 * Init points XDG_DATA_HOME at a new temporary folder, reads RegistrySettings.DataDrive once so
 * the setting is taken while that variable is set, then puts the variable back. A lock and the
 * done flag make every later call return at once. NewTempDir gives each caller its own empty
 * folder under the system temp path. ReadShared returns "" for a missing file and otherwise reads
 * it while other handles may still hold it open for writing or deletion.
 */
using System;
using System.IO;
using Pelmemex.Core.Utilities;

namespace Pelmemex.Tests.CoreUtilities
{
    /// <summary>
    /// Points the data folder (RegistrySettings.DataDrive, read once per process) at a temporary
    /// folder before the first use, through the default's local application data folder.
    /// </summary>
    static class CoreUtilitiesTestEnvironment
    {
        static readonly object sync = new object();
        static bool done;

        public static void Init()
        {
            lock (sync)
            {
                if (done) return;
                // The previous value may be null when the variable was unset; restoring it in
                // finally keeps the rest of the process on its own environment even if the getter
                // throws.
                var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewTempDir());
                try { _ = RegistrySettings.DataDrive; }
                finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous); }
                // done is set only after the getter returned, so an exception from it leaves the
                // flag false and the next Init tries again.
                done = true;
            }
        }

        public static string NewTempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pmx-core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string ReadShared(string path)
        {
            if (!File.Exists(path)) return "";
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
